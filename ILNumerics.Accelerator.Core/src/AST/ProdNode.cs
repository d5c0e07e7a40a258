/*
 * Represents a product reduction along one axis and supplies the text a kernel writer needs for
 * it: the accumulator start value and the statement that folds each new value into the running
 * result. The element type comes from typeof(T). Clone makes copies through the protected copy
 * constructor. The internal constructor converts a Segmenter node, taking its axis, reduction
 * flag, optional output array and tag.
 */
using ILNumerics.Accelerator.Segmenter;
using System;
using System.Collections.Generic;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// product reduction over an axis of an input array
    /// </summary>
    public class ProdNode<T> : ReductionNode
    {
        public ProdNode(BaseNode A, uint axis) : base("Prod", typeof(T), A, axis) { }

        protected ProdNode(ProdNode<T> source) : base(source) { }

        /// <summary>
        /// A null children array gives a null input. The output array is null when the source has
        /// none or when it does not convert to an OutputArray.
        /// </summary>
        internal ProdNode(Segmenter.AST.ProdNode<T> source, params BaseNode[] children) : base(name: "Prod",
                                                                                                type: typeof(T),
                                                                                                A: children?[0],
                                                                                                axis: source.Axis,
                                                                                                I: source.I?.AsCoreAST() as OutputArray,
                                                                                                reduceDimIsOne: source.ReductionDimIsOne)
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {

            return new ProdNode<T>(this);
        }



        /// <inheritdoc />
        public override string GetInitValueExpressionString(uint? outputIndex, SegmentKernelKind kernelKind)
        {
            // With no output index the accumulator starts at 1, the neutral value of a product.
            // Any given output index gets "-1".
            return outputIndex == null ? "1" : "-1";
        }

        /// <inheritdoc />
        public override T1 GetOuterReductionExpression<T1>(T1 newValue, T1 oldValue, Composer<T1> composer, bool inVectorizedSection, IList<T1> auxExpressions)
        {
            // For CLR, GPU and CPU kernels the statement updates oldValue in place, e.g. new value
            // x and accumulator acc give "acc = (x * acc);". The Legacy text is cast with as, so
            // it is null unless T1 is string.
            switch (composer.Kind)
            {

                case SegmentKernelKind.Scalar:
                    return newValue;

                case SegmentKernelKind.Legacy:
                    return String.Format("prod({0}, dim: {1})", newValue, Axis) as T1; 

                case SegmentKernelKind.CLR:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:

                    return new CompoundExpression("{1} = ({0} * {1});", newValue as CodeExpression,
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
