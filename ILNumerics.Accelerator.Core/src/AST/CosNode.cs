/*
 * Emits element-wise cosine for the composer's kernel kind. Scalar and CLR kernels use
 * System.Math.Cos cast to T, the Legacy kind calls the lowercased node name, and GPU and CPU
 * kernels emit cos(x). The node also overrides GetComplexity with a fixed value of 100, which no
 * other node in these files does.
 */
using System;
using ILNumerics.Accelerator.Intermediate;
using ILNumerics.Misc.Text;
using ILNumerics.Storage;
using ILNumerics.Accelerator.Intermediate.Writer;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Memory;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Node representing a <see cref="ILNumerics.ILMath.cos"/> function call.
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class CosNode<T> : UnaryNode {

        public CosNode(BaseNode A)
            : base("Cos", typeof(T), A) { }

        private CosNode(CosNode<T> source) : base(source) {}

        /// <summary>
        /// The operand is taken as children[0]. A null array therefore throws
        /// NullReferenceException and an empty one throws IndexOutOfRangeException.
        /// </summary>
        internal CosNode(Segmenter.AST.CosNode<T> source, params BaseNode[] children)
            : base("Cos", typeof(T), children[0]) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new CosNode<T>(this);
        }

        public override V GetComputationExpression<V>(V varInName, Composer<V> composer, int targetOutputIndex = 0) {
            if (targetOutputIndex == 0) {
                switch (composer.Kind) {
                case SegmentKernelKind.Scalar:
                    // Math.Cos returns double, so the (T) cast narrows the result. For T = double
                    // the text is (Double)System.Math.Cos({0}).
                    return composer.Compose(@"({0})System.Math.Cos({{0}})".Build(typeof(T).Name),
                        varInName);
                case SegmentKernelKind.Legacy:
                    return composer.Compose(@"{0}({{0}})".Build(Name.ToLower()),
                        varInName);
                case SegmentKernelKind.CLR:
                    CodeExpression cecheck =
                        new CompoundExpression(@"({0}).Cos()", varInName as CodeExpression);
                    CodeExpression cenative =
                        new CompoundExpression(@"({0})System.Math.Cos({{0}})".Build(typeof(T).Name),
                            varInName as CodeExpression);
                    ConditionalExpression ce =
                        new ConditionalExpression(cecheck, cenative,
                            new IsVectorLenUnequalCondition(1));
                    return composer.Compose("{0}", ce as V);
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    return composer.Compose(@"cos({0})", varInName);
                }
            }
            // Any other output index or kind returns the input expression unchanged.
            return varInName;
        }

        /// <summary>
        /// Reports a fixed complexity of 100 regardless of the operand.
        /// </summary>
        public override int GetComplexity() {
            return 100;
        }
    }
}
