/*
 * Emits element-wise left shift. For CLR kernels the vector path does not shift but multiplies by
 * a precomputed power of two. VisitProlog, run as a kernel prolog hook, writes that power-of-two
 * vector once into a local. It also stores the local's name in localConstVectValName.
 * GetBinaryExpression later reads that field, so for CLR the prolog visit must come first. Other
 * kernel kinds emit a plain << and need no prolog.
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
    /// Node representing an element wise bitwise left shift node 
    /// </summary>
    /// <typeparam name="T">Underlying type</typeparam>
    public class BitLShiftNode<T> : BinaryNode, IKernelPrologHook {
        
        public BitLShiftNode(BaseNode A, BaseNode B)
            : base("BitLShift", typeof(T), A, B) { }

        BitLShiftNode(BitLShiftNode<T> source) : base(source) {}
        
        internal BitLShiftNode(ILNumerics.Accelerator.Segmenter.AST.BitLShiftNode<T> source, params BaseNode[] children)
            : base("BitLShift", typeof(T), children != null ? children[0] : null, children != null ? children[1] : null) {
            Tag = source.Tag;
        }

        public override BaseNode Clone() {
            return new BitLShiftNode<T>(this);
        }

        public override string WriteScalar() {
            return " << ";
        }

        public override V GetBinaryExpression<V>(V varInNameL, V varInNameR, Composer<V> composer, int v) {
            switch (composer.Kind) {
            case SegmentKernelKind.CLR: 
                CodeExpression cecheck = null;
                // Multiplying by a vector holding 2^n in every lane equals shifting by n. For
                // example, with n = 3 the lane value is 8 and 5 * 8 = 40 = 5 << 3.
                if (localConstVectValName != null) {
                    // one constant value - RHS
                    cecheck = new CompoundExpression(@"{0} * {1}", 
                        varInNameL as CodeExpression, localConstVectValName);
                } else {
                    // Reached when no prolog wrote the vector. This happens when VisitProlog has
                    // not run for a CLR writer, or when the right child is not a Parameter.
                    throw new NotImplementedException(
                        "Non-scalar right hand side arguments need to get implemented on BitLShiftNode!");
                }
                CodeExpression cenative =
                    new CompoundExpression(@"{0} << {1}",
                                            varInNameL as CodeExpression, varInNameR as CodeExpression);
                ConditionalExpression ce =
                    new ConditionalExpression(cecheck, cenative, new IsVectorLenUnequalCondition(1));
                return composer.Compose("{0}", ce as V);
            case SegmentKernelKind.Scalar:
            case SegmentKernelKind.GPU:
            case SegmentKernelKind.CPU:
                // Scalar, GPU, CPU and Legacy all emit the same infix shift text.
                return composer.Compose(@"{0} << {1}", varInNameL, varInNameR);
            case SegmentKernelKind.Legacy:
                return composer.Compose(@"{0} << {1}", varInNameL, varInNameR);
            default:
                return default(V);
            }
        }

        /// <summary>
        /// Set only by VisitProlog for CLR writers, and reassigned on every such visit. It stays
        /// null when the right operand is not a Parameter.
        /// </summary>
        private CodeExpression localConstVectValName;

        void IKernelPrologHook.VisitProlog<V>(V consumer, BaseNode root, WriterContext context, WriterBase writer) {
            switch (writer.KernelKind) {
                case SegmentKernelKind.CLR:
                    if (Children[1] is Parameter ) {
                        // write constant RHS value for comparison, as soon as *any* 
                        // segment is written:
                        /// <see cref="GetBinaryExpression"/>
                        string rhs = Children[1].GetVariableName();
                        // The local is named after this node's variable name in lower case plus
                        // _v. The declaration fills every Vector lane with (T)1 shifted by the
                        // right operand, so a shift of 2 stores 4.
                        localConstVectValName = new CodeLiteral(GetVariableName().ToLower() + "_v");
                        consumer.Consume(new CompoundExpression(
                            ("Vector<{0}> {{0}} = new Vector<{1}>(({2})1 << (int)({3}));")
                            .Build(Children[0].Type, Children[0].Type, Children[0].Type, rhs),
                            localConstVectValName));
                    }                   
                    break;
                // Non-CLR writers need no prolog, so nothing is written and the field is left
                // untouched.
                default: return;
            }
        }
    }
}
