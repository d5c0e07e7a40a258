/*
 * Acts as the top node of one segment's tree, holding the segment's expression as its single child
 * and closing the generated kernel. It adds no cost. When the split dimension lies below its
 * working dimension, it sets a fixed loop start "i0 = 0;". For CLR, GPU and CPU kernels it writes
 * the closing code, then the inherited end code, then a final brace, in that order.
 */
using ILNumerics.Accelerator.Core.Compiler;
using ILNumerics.Accelerator.Segmenter;
using System;
using System.Linq;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Implements the control node for one segment
    /// </summary>
    public class RootNode : WorkingDimensionNode
    {

        public RootNode(BaseNode A) : base("Root", A.Type, 1, 0)
        {
            this.Children[0] = A;
            if (A != null)
                A.Parent = this;
        }

        protected RootNode(RootNode source) : base(source) { }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {

            return new RootNode(this);
        }

        internal RootNode(Segmenter.AST.RootNode source, params BaseNode[] children)
            : this(children[0])
        {
            Tag = source.Tag;
        }

        /// <inheritdoc />
        /// <remarks>The root computes nothing itself.</remarks>
        public override string GetCostExpression(DeviceTypes deviceCategory)
        {
            return "0";
        }

        #region WriteExpressions

        /// <inheritdoc />
        protected override CodeExpression GetLoopStart(SegmentKernelKind kind, WriterContext context, out string varName)
        {
            varName = "";
            // SplitDim is compared as a long against the working dimension index; e.g. SplitDim 0
            // with index 1 takes the literal and leaves varName empty.
            if (context.SplitDim < (long)WorkingDimension.Index)
                return new CodeLiteral("i0 = 0;");
            return base.GetLoopStart(kind, context, out varName);
        }

        /// <inheritdoc />
        internal override void WriteEndExpression<T>(T consumer, SegmentKernelKind kind,  WriterContext context)
        {
            switch (kind)
            {
                case SegmentKernelKind.CLR:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:

                    // For these kinds the consumer must be a DynamicKernel. The brace is added
                    // after the base end code, so it comes last.
                    DynamicKernel kernel = consumer as DynamicKernel;
                    KernelWriterBase.WriteCloseExpression(kernel, kind, context);
                    base.WriteEndExpression<T>(consumer, kind, context);
                    kernel.Add(new CodeLiteral("}"));
                    break;

                case SegmentKernelKind.Scalar:
                case SegmentKernelKind.SetSize:
                case SegmentKernelKind.Segment:

                    break;
            }
        }


        #endregion

        #endregion

    }
}
