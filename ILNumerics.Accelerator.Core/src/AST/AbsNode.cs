using System;
using System.Linq;
using System.Numerics;
using ILNumerics.Accelerator.Segmenter.AST;
using BaseNode = ILNumerics.Accelerator.AST.BaseNode;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Computes the absolute value (fabs) on all components of the input.
    /// </summary>
    /// <typeparam name="T">The value type applied in the function.</typeparam>
    /// <see cref="UnaryNode"/>
    public class AbsNode<T> : UnaryNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="A">The node representing the variable input.</param>
        public AbsNode(BaseNode A)
            : base("Abs", typeof(T), A) { }

        // For cloning
        private AbsNode(AbsNode<T> source)
            : base(source) { }

        // Created from a segmenter node
        internal AbsNode(Segmenter.AST.AbsNode<T> source, params BaseNode[] children) 
            : base("Abs", typeof(T), children.First()) {
            this.Tag = source.Tag;
        }

        /// <summary>
        /// Returns an identical copy of this instance.
        /// </summary>
        /// <returns>A (deep) clone of this node.</returns>
        public override BaseNode Clone()
        {
            return new AbsNode<T>(this);
        }


        /// <summary>
        /// Builds an expression resembling the absolute value (fabs) of all components of the input.
        /// </summary>
        /// <typeparam name="T1">The output medium for the expressions.</typeparam>
        /// <param name="varInName">The represenation of the variable to be processed. May depend on the target language.</param>
        /// <param name="composer">The composer which is solely used for composition.</param>
        /// <param name="targetOutputIndex">Only output index 0 is computed.</param>
        /// <returns>Expression representing absolute value of all components of the input.</returns>
        public override T1 GetComputationExpression<T1>(T1 varInName, Composer<T1> composer, int targetOutputIndex = 0)
        {
            if (targetOutputIndex == 0) {
                switch (composer.Kind)
                {
                    case SegmentKernelKind.Scalar:
                        // This tests the generic type argument T, not the value. Complex
                        // magnitudes come back as their real type (double or float), not as the
                        // complex type.
                        if (default(T) is complex) {
                            return composer.Compose("(double)ILNumerics.complex.Abs({0})", varInName, default(T1));
                        }
                        if (default(T) is fcomplex)
                        {
                            return composer.Compose("(float)ILNumerics.fcomplex.Abs({0})", varInName, default(T1));
                        }
                        // The cast back to T is needed because Math.Abs overloads can return a
                        // wider type than T.
                        return composer.Compose("(" + typeof(T).Name + ")System.Math.Abs({0})", varInName, default(T1));
                    case SegmentKernelKind.CLR:
                        CodeExpression @absV = new CompoundExpression("System.Numerics.Vector.Abs({0})", varInName as CodeExpression);
                        CodeExpression @absS = new CompoundExpression("(" + typeof(T).Name + ")System.Math.Abs({0})", varInName as CodeExpression);
                        // When the vector length is not 1 the System.Numerics vector form is used;
                        // otherwise the scalar Math form is used.
                        ConditionalExpression @abs = new ConditionalExpression(
                            absV, absS, new IsVectorLenUnequalCondition(1));
                        // The CLR case builds its own conditional expression and only wraps it
                        // with "{0}", so T1 must be a CodeExpression here.
                        return composer.Compose("{0}", (T1)(object)@abs, default(T1));
                    case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                        return composer.Compose("fabs({0})", varInName, default(T1));
                    case SegmentKernelKind.Legacy:
                        return composer.Compose("abs({0})", varInName, default(T1));
                }
            }
            // Other output indices, and kinds without a case (such as SetSize), return the input
            // unchanged.
            return varInName;
        }

    }

}
