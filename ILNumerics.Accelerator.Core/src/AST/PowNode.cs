using ILNumerics.Accelerator.Core;
using System;
using C2_BaseNode = ILNumerics.Accelerator.Segmenter.AST.BaseNode;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Describes a dyadic operation with two input arrays (right and left hand side) of equal shape
    /// and of implictly convertible type. Output array will have same shape and the target type (see Type).
    /// </summary>
    public class PowNode<T> : BinaryNode {
        /// <summary>
        /// Create a new node instance
        /// </summary>
        /// <param name="B">Needs to be a node with primitive type as output type</param>
        public PowNode(BaseNode A, BaseNode B) : base("Pow", typeof(T), A, B) { }

        internal PowNode(ILNumerics.Accelerator.Segmenter.AST.PowNode<T> source, params BaseNode[] children) : base("Pow", typeof(T), children != null ? children[0] : null, children != null ? children[1] : null) {
            Tag = source.Tag;
        }

        /// <summary>
        /// Cloning ctor
        /// </summary>
        private PowNode(PowNode<T> source) : base(source) { }


        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new PowNode<T>(this);
        }

        /// <summary>
        /// Partial fragment of a scalar expression: the cast and the start of the Math.Pow call
        /// </summary>
        public override string BeginWriteScalar() {
            return "(" + Type.Name + ")Math.Pow(";
        }

        /// <summary>
        /// Partial fragment of a scalar expression: the separator of the Math.Pow arguments
        /// </summary>
        public override string WriteScalar() {
            return ", ";
        }

        /// <summary>
        /// Implements code generation for the general binary operation.
        /// </summary>
        public override T1 GetBinaryExpression<T1>(T1 varInNameL, T1 varInNameR, Composer<T1> composer, int v) {

            // Only the OpenCL cases set cmp; all other cases return directly.
            CodeExpression cmp = null;

            switch (composer.Kind) {
                case SegmentKernelKind.GPU:
                    // pow is the OpenCL built-in used for floating point arguments.
                    cmp = new CompoundExpression("pow({0}, {1})", varInNameL as CodeExpression, varInNameR as CodeExpression);
                    break;
                case SegmentKernelKind.CPU:
                    cmp = new CompoundExpression("pow({0}, {1})", varInNameL as CodeExpression, varInNameR as CodeExpression);
                    break;
                case SegmentKernelKind.CLR:
                    CodeExpression v111 = new CompoundExpression("({0}).Pow({1})", varInNameL as CodeExpression, varInNameR as CodeExpression);
                    CodeExpression v222 = new CompoundExpression("(" + Type.Name + ")System.Math.Pow({0},{1})",
                        varInNameL as CodeExpression, varInNameR as CodeExpression);
                    // The vector Pow() form is used when the vector length is not 1; otherwise
                    // System.Math.Pow is used.
                    ConditionalExpression v333 = new ConditionalExpression(v111, v222, new IsVectorLenUnequalCondition(1));
                    return composer.Compose("{0}", v333 as T1);
                case SegmentKernelKind.Scalar:
                    // Math.Pow computes in double and the cast truncates for integer element
                    // types, e.g. 2 to the power 0.5 as int gives 1.
                    return composer.Compose("(" + Type.Name + ")Math.Pow({0}, {1})", varInNameL, varInNameR);
                case SegmentKernelKind.Legacy:
                    return composer.Compose("pow({0}, {1})", varInNameL, varInNameR);
            }
            // Kinds not handled in the switch reach here with cmp still null.
            return composer.Compose("{0}", cmp as T1);
        }
    }
}
