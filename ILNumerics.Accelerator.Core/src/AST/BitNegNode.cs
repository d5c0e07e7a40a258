/*
 * Emits element-wise bitwise complement (~) of a single operand for the composer's kernel kind.
 * The internal constructor takes the first child and Tag from a segmenter node, and Clone uses the
 * private copy constructor. Scalar, GPU and CPU kernels get ~(x). The Legacy kind calls the
 * lowercased node name. CLR wraps a Vector .BitNeg() form and the ~ form in a conditional
 * expression.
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
    public class BitNegNode<T> : UnaryNode {

        public BitNegNode(BaseNode A)
            : base("BitNeg", typeof(T), A) { }

        BitNegNode(BitNegNode<T> source) : base(source) {}

        /// <summary>
        /// First() requires a non-empty, non-null children array, and only the first child is used.
        /// </summary>
        internal BitNegNode(ILNumerics.Accelerator.Segmenter.AST.BitNegNode<T> source, params BaseNode[] children)
            : base("BitNeg", typeof(T), children.First()) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new BitNegNode<T>(this);
        }

        public override V GetComputationExpression<V>(V varInName, Composer<V> composer, int targetOutputIndex = 0) {
            if (targetOutputIndex == 0) {
                switch (composer.Kind) {
                case SegmentKernelKind.Scalar:
                    return composer.Compose(@" ~({0})", varInName);
                case SegmentKernelKind.Legacy:
                    // A node named BitNeg becomes the call text bitneg({0}).
                    return composer.Compose(@"{0}({{0}})"
                        .Build(Name.ToLower()), varInName);
                case SegmentKernelKind.CLR:
                    CodeExpression cecheck =
                        new CompoundExpression(@"{0}.BitNeg()", varInName as CodeExpression);
                    CodeExpression cenative =
                        new CompoundExpression(@"~({0})",
                            varInName as CodeExpression);
                    ConditionalExpression ce =
                        new ConditionalExpression(cecheck, cenative,
                                                  new IsVectorLenUnequalCondition(1));
                    return composer.Compose("{0}", ce as V);
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    return composer.Compose(@" ~({0})", varInName);
                }
            }
            // Nonzero output indices and unlisted kinds return the input expression unchanged.
            return varInName;
        }
    }
}
