/*
 * Emits element-wise rounding toward zero for the composer's kernel kind. A segmenter node is
 * converted by keeping its first child and Tag, and Clone uses the private copy constructor. For
 * output 0, Scalar and CLR kernels call System.Math.Truncate and cast to T. The Legacy kind calls
 * the lowercased node name, and GPU and CPU kernels emit trunc(x).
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
    /// Node representing a <see cref="ILNumerics.ILMath.fix"/> function call.
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class FixNode<T> : UnaryNode {

        public FixNode(BaseNode A)
            : base("Fix", typeof(T), A) { }

        FixNode(FixNode<T> source) : base(source) {}

        /// <summary>
        /// First() requires at least one child, and an empty or null array throws.
        /// </summary>
        internal FixNode(Segmenter.AST.FixNode<T> source, params BaseNode[] children)
            : base("Fix", typeof(T), children.First()) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new FixNode<T>(this);
        }

        public override V GetComputationExpression<V>(V varInName, Composer<V> composer, int targetOutputIndex = 0) {
            if (targetOutputIndex == 0) {
                switch (composer.Kind) {
                    case SegmentKernelKind.Scalar:
                        // Truncate drops the fraction toward zero, so -2.7 gives -2 and 2.7 gives
                        // 2. The (T) cast converts the result back to T.
                        return composer.Compose(@"({0})System.Math.Truncate({{0}})".Build(typeof(T).Name),
                                                varInName);
                    case SegmentKernelKind.Legacy:
                        // A node named Fix yields the call text fix({0}).
                        return composer.Compose(@"{0}({{0}})".Build(Name.ToLower()),
                                                varInName);
                    case SegmentKernelKind.CLR:
                        CodeExpression cecheck =
                            new CompoundExpression(@"{0}.Fix()", varInName as CodeExpression);
                        CodeExpression cenative =
                            new CompoundExpression(@"({0})System.Math.Truncate({{0}})".Build(typeof(T).Name),
                                varInName as CodeExpression);
                        ConditionalExpression ce =
                            new ConditionalExpression(cecheck, cenative,
                                                      new IsVectorLenUnequalCondition(1));
                        return composer.Compose("{0}", ce as V);
                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        // GPU and CPU kernels use trunc, which also rounds toward zero.
                        return composer.Compose(@"trunc({0})", varInName);
                }
            }
            // Other output indices and unlisted kinds return the input expression unchanged.
            return varInName;
        }
    }
}
