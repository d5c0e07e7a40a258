/*
 * Emits element-wise bitwise exclusive OR between two operands. Scalar, CLR, GPU and CPU kernels
 * use the infix ^ operator. Legacy calls bitxor(a,b), and any other kind returns default(V). Nodes
 * are built from two operands, copied via Clone, or converted from segmenter nodes with their Tag
 * kept.
 */
using ILNumerics.Accelerator.Intermediate;
using ILNumerics.Storage;
using ILNumerics.Accelerator.Intermediate.Writer;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Memory;


namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Node representing an element wise bitwise XOR node 
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class BitXOrNode<T> : BinaryNode {

        /// <summary>
        /// The name passed to the base here is "BitXOr", as the segmenter constructor passes
        /// "BitXOr".
        /// </summary>
        public BitXOrNode(BaseNode A, BaseNode B)
            : base("BitXOr", typeof(T), A, B) { }

        BitXOrNode(BitXOrNode<T> source) : base(source) {}
        
        /// <summary>
        /// A null children array gives null operands. A non-null array needs at least two entries.
        /// </summary>
        internal BitXOrNode(ILNumerics.Accelerator.Segmenter.AST.BitXOrNode<T> source, params BaseNode[] children)
            : base("BitXOr", typeof(T), children != null ? children[0] : null, children != null ? children[1] : null) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new BitXOrNode<T>(this);
        }

        public override string WriteScalar() {
            return " ^ ";
        }

        public override V GetBinaryExpression<V>(V varInNameL, V varInNameR, Composer<V> composer, int v) {
            switch (composer.Kind) {
            case SegmentKernelKind.Scalar:
            case SegmentKernelKind.CLR:
            case SegmentKernelKind.GPU:
            case SegmentKernelKind.CPU:
                return composer.Compose(@"{0} ^ {1}", varInNameL, varInNameR);
            case SegmentKernelKind.Legacy:
                // For Legacy the XOR becomes a function call rather than an operator.
                return composer.Compose(@"bitxor({0},{1})", varInNameL, varInNameR);
            default:
                return default(V);
            }
        }
    }
}
