using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Types;
using System;
using System.Linq;
using System.Reflection;
namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Describes an elementwise negation of a single input array.
    /// Output array will have same shape and the target type (see Type).
    /// </summary>
    public class NegateNode<T> : UnaryNode {
        /// <summary>
        /// Create a node instance
        /// </summary>
        public NegateNode(BaseNode A) : base("Negate", typeof(T), A) { }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        /// <param name="source">Source to clone from</param>
        protected NegateNode(NegateNode<T> source) : base(source) { }

        /// <summary>
        /// children[0] is required; a null or empty array throws here.
        /// </summary>
        internal NegateNode(ILNumerics.Accelerator.Segmenter.AST.NegateNode<T> source, params BaseNode[] children) : base("Negate", typeof(T), children[0]) {
            Tag = source.Tag;
        }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new NegateNode<T>(this);
        }

        /// <summary>
        /// Implements code generation for the negation.
        /// </summary>
        /// <param name="varInName">Variable name of the input variable.</param>
        /// <param name="composer">Provides current code generation state</param>
        /// <param name="targetOutputIndex">Will be 0 if no other nodes are present in the current kernel -> returns
        /// computation expression string. Otherwise an inner node is involved and it is ok to just return the variabe name.</param>
        public override T1 GetComputationExpression<T1>(T1 varInName, Composer<T1> composer, int targetOutputIndex = 0) {
            // Only the outermost expression negates; inner positions pass the input name through.
            if (targetOutputIndex == 0) {

                switch (composer.Kind) {
                    case SegmentKernelKind.Scalar:
                    case SegmentKernelKind.Legacy:
                        // The parentheses keep compound operands intact, e.g. -(a + b) instead of
                        // -a + b.
                        return composer.Compose(" -({0})", varInName);
                    case SegmentKernelKind.CLR:
                        // apply to single values
                        CodeExpression v1 = new CompoundExpression(@"System.Numerics.Vector.Negate({0})", varInName as CodeExpression);
                        CodeExpression v2 = new CompoundExpression("-({0})", varInName as CodeExpression);
                        CodeExpression v3 = new CompoundExpression("({0}).Negate()", varInName as CodeExpression);
                        // System.Numerics.Vector.Negate is used when the runtime exposes it as a
                        // public static method; otherwise the instance form .Negate() is emitted.
                        CodeExpression v4 = new ConditionalExpression(v1, v3, new IsFeatureSupportedByCLRCondition("System.Numerics.Vector", "Negate", BindingFlags.Static | BindingFlags.Public));
                        // With a vector length of 1, plain unary minus is emitted.
                        ConditionalExpression v = new ConditionalExpression(v4, v2, new IsVectorLenUnequalCondition(1));
                        return composer.Compose("{0}", v as T1);
                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        return composer.Compose(@"-({0})", varInName);
                }
            }
            return varInName;
        }
    }
}
