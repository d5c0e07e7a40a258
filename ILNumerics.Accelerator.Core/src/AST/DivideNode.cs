/*
 * Emits element-wise division of two operands. Scalar, CLR, GPU, CPU and Legacy kernels all
 * receive the same infix a / b text, and any other kind yields default(V). WriteScalar returns the
 * bare operator. Nodes are built from two operands, cloned, or converted from segmenter nodes with
 * their Tag kept.
 */
using ILNumerics.Accelerator.Intermediate;
using ILNumerics.Storage;
using ILNumerics.Accelerator.Intermediate.Writer;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Memory;


namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Node representing a element wise n-ary division node 
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class DivideNode<T> : BinaryNode {

        public DivideNode(BaseNode A, BaseNode B)
            : base("Divide", typeof(T), A, B) { }

        DivideNode(DivideNode<T> source) : base(source) {}
        
        /// <summary>
        /// A null children array gives null operands. A non-null array must hold at least two
        /// entries.
        /// </summary>
        internal DivideNode(ILNumerics.Accelerator.Segmenter.AST.DivideNode<T> source, params BaseNode[] children)
            : base("Divide", typeof(T), children != null ? children[0] : null, children != null ? children[1] : null) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new DivideNode<T>(this);
        }

        public override string WriteScalar() {
            return " / ";
        }

        public override V GetBinaryExpression<V>(V varInNameL, V varInNameR, Composer<V> composer, int v) {
            switch (composer.Kind) {
            case SegmentKernelKind.Scalar:
            case SegmentKernelKind.CLR:
            case SegmentKernelKind.GPU:
            case SegmentKernelKind.CPU:
                return composer.Compose(@"{0} / {1}", varInNameL, varInNameR);
            case SegmentKernelKind.Legacy:
                // Legacy emits the same text as the other kinds, so no function-call form is
                // needed here.
                return composer.Compose(@"{0} / {1}", varInNameL, varInNameR);
            default:
                return default(V);
            }
        }
    }
}
