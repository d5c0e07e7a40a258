/*
 * Emits element-wise bitwise OR between two operands. Scalar, CLR, GPU and CPU kernels all use the
 * infix | operator. Legacy calls bitor(a,b), and any other kind returns default(V). WriteScalar
 * gives the operator text on its own.
 */
using ILNumerics.Accelerator.Intermediate;
using ILNumerics.Storage;
using ILNumerics.Accelerator.Intermediate.Writer;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Memory;


namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Node representing an element wise bitwise OR node 
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class BitOrNode<T> : BinaryNode {

        public BitOrNode(BaseNode A, BaseNode B)
            : base("BitOr", typeof(T), A, B) { }

        BitOrNode(BitOrNode<T> source) : base(source) {}
        
        /// <summary>
        /// With a null children array both operands are null. Otherwise the array must hold at
        /// least two entries.
        /// </summary>
        internal BitOrNode(ILNumerics.Accelerator.Segmenter.AST.BitOrNode<T> source, params BaseNode[] children)
            : base("BitOr", typeof(T), children != null ? children[0] : null, children != null ? children[1] : null) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new BitOrNode<T>(this);
        }

        public override string WriteScalar() {
            return " | ";
        }

        public override V GetBinaryExpression<V>(V varInNameL, V varInNameR, Composer<V> composer, int v) {
            switch (composer.Kind) {
            case SegmentKernelKind.Scalar:
            case SegmentKernelKind.CLR:
            case SegmentKernelKind.GPU:
            case SegmentKernelKind.CPU:
                return composer.Compose(@"{0} | {1}", varInNameL, varInNameR);
            case SegmentKernelKind.Legacy:
                // Legacy kernels take the function-call form, not the infix operator.
                return composer.Compose(@"bitor({0},{1})", varInNameL, varInNameR);
            default:
                return default(V);
            }
        }
    }
}
