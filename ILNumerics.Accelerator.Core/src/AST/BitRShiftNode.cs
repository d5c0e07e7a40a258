/*
 * Emits element-wise right shift. Scalar, GPU, CPU and Legacy kernels get a plain >>. For CLR the
 * vector form is built from subtraction, masking and division, with the shift count read from
 * element 0 of the right operand. That form is valid only when the right child is scalar or
 * constant, and any other right operand throws. The vector and native forms are combined in a
 * ConditionalExpression.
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
    /// Node representing an element wise bitwise right shift node 
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class BitRShiftNode<T> : BinaryNode {

        public BitRShiftNode(BaseNode A, BaseNode B)
            : base("BitRShift", typeof(T), A, B) { }

        BitRShiftNode(BitRShiftNode<T> source) : base(source) {}
        
        /// <summary>
        /// A null children array yields null operands. A shorter array than two entries throws on
        /// indexing.
        /// </summary>
        internal BitRShiftNode(ILNumerics.Accelerator.Segmenter.AST.BitRShiftNode<T> source, params BaseNode[] children)
            : base("BitRShift", typeof(T), children != null ? children[0] : null, children != null ? children[1] : null) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new BitRShiftNode<T>(this);
        }

        public override string WriteScalar() {
            return " >> ";
        }

        public override V GetBinaryExpression<V>(V varInNameL, V varInNameR, Composer<V> composer, int v) {
            switch (composer.Kind) {
            case SegmentKernelKind.CLR:
                CodeExpression cecheck = null; 
                // Reading {1}[0] uses one shift count for all lanes, which is only correct when
                // the right side is a single value.
                if ((Children[1].IsScalar || Children[1].IsConstant)) {
                    // The vector form clears the low n bits and divides by 2^n, reading n from element 0
                    // of the right operand; for example 40 >> 2 becomes (40 - 0) / 4 = 10.
                    cecheck = new CompoundExpression(
                        "({{0}} - ({{0}} & new Vector<{0}>((({1})1 << (int)({{1}}[0])) - 1))) / new Vector<{0}>(({1})1 << (int)({{1}}[0]))"
                        .Build(Children[0].Type, Children[0].Type)
                        , varInNameL as CodeExpression, varInNameR as CodeExpression);
                } else {
                    // Raised while composing a CLR kernel with a non-scalar, non-constant right
                    // operand. No code is produced in that case.
                    throw new NotSupportedException(
                        "The second/right argument to the operator '>>' (bitshift right) must be scalar!");
                }
                // The native form is the plain operator. IsVectorLenUnequalCondition(1) on the
                // ConditionalExpression decides between it and the vector form.
                CodeExpression cenative =
                    new CompoundExpression(@"{0} >> {1}",
                                            varInNameL as CodeExpression, varInNameR as CodeExpression);
                ConditionalExpression ce =
                    new ConditionalExpression(cecheck, cenative, new IsVectorLenUnequalCondition(1));
                return composer.Compose("{0}", ce as V);
            case SegmentKernelKind.Scalar:
            case SegmentKernelKind.GPU:
            case SegmentKernelKind.CPU:
            case SegmentKernelKind.Legacy:
                // These four kinds share one infix text.
                return composer.Compose(@"{0} >> {1}", varInNameL, varInNameR);
            default:
                return default(V);
            }
        }
    }
}
