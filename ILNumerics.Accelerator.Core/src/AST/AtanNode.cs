/*
 * Turns an element-wise atan call into code text for the kernel kind the composer targets.
 * Segmenter nodes arrive through the internal constructor, which keeps the first child and the
 * Tag. Clone goes through the private copy constructor. Only output index 0 is translated. Scalar
 * and CLR kernels use System.Math.Atan with a cast to T, the Legacy kind calls the lowercased node
 * name, and GPU and CPU kernels emit atan(x).
 */
using System;
using System.Linq;
using ILNumerics.Accelerator.Intermediate;
using ILNumerics.Misc.Text;
using ILNumerics.Storage;
using ILNumerics.Accelerator.Intermediate.Writer;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Memory;

namespace ILNumerics.Accelerator.AST {

    /// <summary>
    /// Node representing a <see cref="ILNumerics.ILMath.atan"/> function call.
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class AtanNode<T> : UnaryNode {

        public AtanNode(BaseNode A)
            : base("Atan", typeof(T), A) { }

        AtanNode(AtanNode<T> source) : base(source) {}

        /// <summary>
        /// An empty or null children array makes First() throw. Any children past the first are
        /// ignored.
        /// </summary>
        internal AtanNode(Segmenter.AST.AtanNode<T> source, params BaseNode[] children)
            : base("Atan", typeof(T), children.First()) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new AtanNode<T>(this);
        }

        public override V GetComputationExpression<V>(V varInName, Composer<V> composer, int targetOutputIndex = 0) {
            if (targetOutputIndex == 0) {
                switch (composer.Kind) {
                    case SegmentKernelKind.Scalar:
                        // For T = float, Build leaves (Single)System.Math.Atan({0}). Compose then
                        // fills the {0} with the input expression.
                        return composer.Compose(@"({0})System.Math.Atan({{0}})".Build(typeof(T).Name),
                                                varInName);
                    case SegmentKernelKind.Legacy:
                        // Name.ToLower() turns a node named Atan into a call text of atan({0}).
                        return composer.Compose(@"{0}({{0}})".Build(Name.ToLower()),
                                                varInName);
                    case SegmentKernelKind.CLR:
                        // The Vector form calls .Atan() on the operand, and the native form is the
                        // System.Math call. The ConditionalExpression holds both under
                        // IsVectorLenUnequalCondition(1).
                        CodeExpression cecheck =
                            new CompoundExpression(@"{0}.Atan()", varInName as CodeExpression);
                        CodeExpression cenative =
                            new CompoundExpression(@"({0})System.Math.Atan({{0}})".Build(typeof(T).Name),
                                varInName as CodeExpression);
                        ConditionalExpression ce =
                            new ConditionalExpression(cecheck, cenative,
                                                      new IsVectorLenUnequalCondition(1));
                        return composer.Compose("{0}", ce as V);
                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        return composer.Compose(@"atan({0})", varInName);
                }
            }
            // Reached for nonzero output indices and unlisted kinds. The input expression is
            // returned as is.
            return varInName;
        }
    }
}
