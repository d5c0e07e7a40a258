/*
 * Represents a sum reduction along one axis and gives the kernel writers the accumulator start
 * value and the per-element update. A node is built from an input and an axis, or copied through
 * Clone. It can also be converted from a Segmenter node together with its axis,
 * reduction-dimension flag, optional output array and tag.
 */
using ILNumerics.Accelerator.Segmenter;
using System;
using System.Collections.Generic;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Implements sum over all elements of an axes  
    /// </summary>
    public class SumNode<T> : ReductionNode
    {
        public SumNode(BaseNode A, uint axis) : base("Sum",typeof(T), A, axis) { }

        protected SumNode(SumNode<T> source) : base(source) { }

        internal SumNode(Segmenter.AST.SumNode<T> source, params BaseNode[] children) : base(name: "Sum",
                                                                                             type: typeof(T),
                                                                                             A: children?[0],
                                                                                             axis: source.Axis,
                                                                                             I:source.I?.AsCoreAST() as OutputArray,
                                                                                             reduceDimIsOne: source.ReductionDimIsOne)
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {

            return new SumNode<T>(this);
        }

        /// <inheritdoc />
        public override string GetInitValueExpressionString(uint? outputIndex, SegmentKernelKind kernelKind)
        {
            // Without an output index the sum starts at 0, the additive identity; e.g. summing 2,
            // 3 and 4 accumulates 0+2+3+4 = 9. Any output index gives "-1".
            return outputIndex == null ? "0" : "-1";
        }

        

        /// <inheritdoc />
        public override T1 GetOuterReductionExpression<T1>(T1 newValue, T1 oldValue, Composer<T1> composer, bool inVectorizedSection, IList<T1> auxExpressions)
        {
            switch (composer.Kind)
            {

                case SegmentKernelKind.Scalar:
                    return newValue;

                case SegmentKernelKind.Legacy:
                    // The Legacy text is cast with as, so it is null for any T1 other than string.
                    return String.Format("sum({0}, dim: {1})", newValue, Axis) as T1;

                case SegmentKernelKind.CLR:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:

                    // The statement accumulates into oldValue, e.g. "acc = (x + acc);" for new
                    // value x and accumulator acc. Scalar kernels take the new value unchanged,
                    // and SetSize defers to the base class.
                    return new CompoundExpression("{1} = ({0} + {1});", newValue as CodeExpression,
                                                                        oldValue as CodeExpression) as T1;

                case SegmentKernelKind.SetSize:
                    return base.GetOuterReductionExpression<T1>(newValue, oldValue, composer, inVectorizedSection, auxExpressions);
                default:
                    return default(T1);
            }
        }
        #endregion

    }


}
