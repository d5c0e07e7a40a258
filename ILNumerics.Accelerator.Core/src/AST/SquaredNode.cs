/*
 * Squares each element by multiplying the input expression by itself, the same way for scalar,
 * CLR, GPU and CPU kernels; Legacy code calls "squared" on the input instead. Only output index 0
 * is translated, and other kernel kinds return the input unchanged.
 */
using ILNumerics.Accelerator.Segmenter;
using System;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Specialized node for element wise Squared (square) operation
    /// </summary>
    public class SquaredNode<T> : UnaryNode
    {

        public SquaredNode(BaseNode A) : base("Squared", typeof(T), A) { }

        protected SquaredNode(SquaredNode<T> source) : base(source) { }

        internal SquaredNode(Segmenter.AST.SquaredNode<T> source, params BaseNode[] children) : base(name: "Squared",
                                                                                                      type: typeof(T),
                                                                                                      A: children[0])
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new SquaredNode<T>(this);
        }

        /// <inheritdoc />
        public override T1 GetComputationExpression<T1>(T1 varInName, Composer<T1> composer, int targetOutputIndex = 0)
        {
            if (targetOutputIndex == 0)
            {
                switch (composer.Kind)
                {

                    case SegmentKernelKind.Scalar:
                    case SegmentKernelKind.CLR:
                        // The input text is repeated, e.g. x gives "(x * x)", so a complex input
                        // expression appears twice in the result.
                        return composer.Compose("({0} * {0})", varInName);
                    

                    case SegmentKernelKind.Legacy:
                        // Name is "Squared", which lowers to "squared".
                        return composer.Compose(Name.ToLower() + "({0})", varInName);

                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        return composer.Compose("({0} * {0})", varInName);
                        
                }
            }
            return varInName;
        }

        /// <inheritdoc />
        public override int GetComplexity()
        {
            // Reports 2 more than the inherited complexity.
            return base.GetComplexity() + 2;
        }
        #endregion

    }
}
