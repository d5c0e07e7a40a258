using System;
using System.Linq;
using ILNumerics.Accelerator.Segmenter.AST;
using BaseNode = ILNumerics.Accelerator.AST.BaseNode;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Represents a calculation for (element wise) computation of the arc cosinus of one input.
    /// </summary>
    /// <typeparam name="T">The value type applied in the function.</typeparam>
    public class AcosNode<T> : UnaryNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="A">The node representing the variable input.</param>
        public AcosNode(BaseNode A)
            : base("Acos", typeof(T), A) { }

        // For cloning
        private AcosNode(AcosNode<T> source) : base(source) { }

        // Created from a segmenter node
        internal AcosNode(Segmenter.AST.AcosNode<T> source, params BaseNode[] children) 
            : base("Acos", typeof(T), children.First()) {
            this.Tag = source.Tag;
        }

        /// <summary>
        /// Returns an identical copy of this instance.
        /// </summary>
        /// <returns>A (deep) clone of this node.</returns>
        public override BaseNode Clone() { return new AcosNode<T>(this); }


        /// <summary>
        /// Builds an expression which represents the (element wise) arc cosinus of an input.
        /// </summary>
        /// <param name="varInName">The represenation of the variable to be processed. May depend on the target language.</param>
        /// <param name="composer">The composer which is solely used for composition.</param>
        /// <param name="targetOutputIndex">Only output index 0 is computed.</param>
        /// <returns>An expression resembling the (element wise) arc cosinus of an input.</returns>
        public override T1 GetComputationExpression<T1>(T1 varInName, Composer<T1> composer, int targetOutputIndex = 0)
        {
            if (targetOutputIndex == 0) {
                switch (composer.Kind)
                {
                    case SegmentKernelKind.Scalar:
                        // There is no complex branch here, unlike AbsNode; the result is cast to T
                        // by its type name.
                        return composer.Compose("(" + typeof(T).Name + ")System.Math.Acos({0})", varInName, default(T1));

                    case SegmentKernelKind.Legacy:
                        // The legacy call name comes from the node name, so "Acos" becomes "acos".
                        return composer.Compose(this.Name.ToLower() + "({0})", (T1)(object)varInName, default(T1));
                    case SegmentKernelKind.CLR:
                        // The vector form relies on an Acos() member being available on the vector
                        // expression; the scalar fallback uses Math.Acos.
                        CodeExpression @absV = new CompoundExpression("{0}.Acos()", varInName as CodeExpression);
                        CodeExpression @absS = new CompoundExpression("(" + typeof(T).Name + ")System.Math.Acos({0})", varInName as CodeExpression);
                        ConditionalExpression @abs = new ConditionalExpression(
                            absV, absS, new IsVectorLenUnequalCondition(1));
                        return composer.Compose("{0}", (T1)(object)@abs, default(T1));
                    case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                        return composer.Compose("acos({0})", varInName, default(T1));
                }
            }
            // Other output indices and unhandled kinds pass the input through unchanged.
            return varInName;
        }
    }
}
