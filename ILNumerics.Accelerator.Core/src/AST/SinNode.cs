/*
 * Builds the code text for an element-wise sine for each kernel kind the composer targets. Only
 * output index 0 is translated; other indices, and kinds without a case, return the input
 * expression unchanged. Its complexity is a fixed 100.
 */
using ILNumerics.Accelerator.Segmenter;
using System;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Specialized node for element wise trigonometric sinus
    /// </summary>
    public class SinNode<T> : UnaryNode
    {

        public SinNode(BaseNode A) : base("Sin", typeof(T), A) { }

        protected SinNode(SinNode<T> source) : base(source) { }

        internal SinNode(Segmenter.AST.SinNode<T> source, params BaseNode[] children) : base(name: "Sin",
                                                                                             type: typeof(T),
                                                                                             A: children[0])
        {
            Tag = source.Tag;
        }

        #region overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new SinNode<T>(this);
        }

        /// <inheritdoc />
        public override T1 GetComputationExpression<T1>(T1 varInName, Composer<T1> composer, int targetOutputIndex = 0)
        {
            if (targetOutputIndex == 0) 
            {
                switch (composer.Kind)
                {
                    case SegmentKernelKind.Scalar:
                        // The cast uses the CLR type name, e.g. T float gives
                        // "(Single)System.Math.Sin(x)", because Math.Sin returns double.
                        return composer.Compose("(" + typeof(T).Name  + ")System.Math.Sin({0})", varInName);

                    case SegmentKernelKind.Legacy:
                        // Name is "Sin", so the Legacy text is "sin(x)".
                        return composer.Compose(Name.ToLower() + "({0})", varInName);
                    case SegmentKernelKind.CLR:
                        // The CLR text is a runtime choice. When the vector length is not 1 it
                        // uses the vector method call; otherwise it uses Math.Sin with a cast.
                        CodeExpression defAction = new CompoundExpression("({0}).Sin()", varInName as CodeExpression);
                        CodeExpression elseAction = new CompoundExpression("(" + typeof(T).Name + ")System.Math.Sin({0})", varInName as CodeExpression);
                        ConditionalExpression ifelse = new ConditionalExpression(defAction, elseAction, new IsVectorLenUnequalCondition(1));

                        return composer.Compose("{0}", ifelse as T1);


                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        // GPU and CPU kernels call the built-in sin function directly.
                        return composer.Compose("sin({0})", varInName);
                }
            }
            return varInName;
        }

        /// <inheritdoc />
        public override int GetComplexity()
        {
            return 100;
        }
        #endregion

    }
}
