/*
 * Generates element-wise square root code for each kernel kind. It handles output index 0 and
 * passes the input through for other indices and for kinds without a case. Scalar code casts the
 * Math.Sqrt result back to the element type, GPU and CPU use the built-in sqrt, and Legacy uses
 * the lower-cased node name.
 */
using ILNumerics.Accelerator.Segmenter;
using System;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Specialized node for element wise Sqrt operation
    /// </summary>
    public class SqrtNode<T> : UnaryNode
    {

        public SqrtNode(BaseNode A) : base("Sqrt",typeof(T),A) { }

        protected SqrtNode(SqrtNode<T> source) : base(source) { }

        internal SqrtNode(Segmenter.AST.SqrtNode<T> source, params BaseNode[] children) : base( name: "Sqrt",
                                                                                                type: typeof(T),
                                                                                                A: children[0])
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new SqrtNode<T>(this);
        }

        /// <inheritdoc />
        public override T1 GetComputationExpression<T1>(T1 inpExpr, Composer<T1> composer, int targetOutputIndex = 0)
        {
            if (targetOutputIndex == 0)
            {
                switch (composer.Kind)
                {
                    case SegmentKernelKind.Scalar:
                        return composer.Compose("(" + typeof(T).Name + ")System.Math.Sqrt({0})", inpExpr);

                    case SegmentKernelKind.Legacy:
                        return composer.Compose(Name.ToLower() + "({0})", inpExpr);
                    case SegmentKernelKind.CLR:
                        // For CLR, the vector call Vector.SquareRoot and the scalar cast call are
                        // both passed to WriterBase.CreateVectorLenSwitchNotEqual1. Its result
                        // becomes the function name in front of the parenthesised input; e.g. with
                        // T double the scalar alternative reads "(Double)Math.Sqrt(x)".
                        return composer.Compose("{0}({1})", WriterBase.CreateVectorLenSwitchNotEqual1("Vector.SquareRoot", "(" + typeof(T).Name + ")Math.Sqrt") as T1,
                                                                    inpExpr);

                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        return composer.Compose("sqrt({0})", inpExpr);
                }
            }
            return inpExpr;
        }
        #endregion

    }

}
