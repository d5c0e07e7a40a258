/*
 * Emits element-wise equality as a numeric result. Scalar, CLR, GPU and CPU kernels get (a == b) ?
 * 1 : 0. No case exists for Legacy, so that kind falls through to default(V). WriteScalar returns
 * the bare == operator.
 */
using ILNumerics.Accelerator.Intermediate;
using ILNumerics.Storage;
using ILNumerics.Accelerator.Intermediate.Writer;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Memory;


namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Node representing a element wise n-ary equality node 
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class EqualNode<T> : ComparisonNode {

        public EqualNode(BaseNode A, BaseNode B)
            : base("Equal", typeof(T), A, B) { }

        EqualNode(EqualNode<T> source) : base(source) {}
        
        /// <summary>
        /// A null children array yields null operands. Otherwise at least two entries are required.
        /// </summary>
        internal EqualNode(ILNumerics.Accelerator.Segmenter.AST.EqualNode<T> source, params BaseNode[] children)
            : base("Equal", typeof(T), children != null ? children[0] : null, children != null ? children[1] : null) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new EqualNode<T>(this);
        }

        public override string WriteScalar() {
            return " == ";
        }

        public override V GetBinaryExpression<V>(V varInNameL, V varInNameR, Composer<V> composer, int v) {
            switch (composer.Kind) {
            case SegmentKernelKind.Scalar:
            case SegmentKernelKind.CLR:
            case SegmentKernelKind.GPU:
            case SegmentKernelKind.CPU:
                // The ternary turns the boolean into a number, so 3 == 3 gives 1 and 3 == 4 gives
                // 0.
                return composer.Compose(@"({0} == {1}) ? 1 : 0", varInNameL, varInNameR);
            default:
                // Legacy and any unlisted kind end here.
                return default(V);
            }
        }
    }
}
