using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Types;
using System;
using C2_BaseNode = ILNumerics.Accelerator.Segmenter.AST.BaseNode;
using ILNumerics.Accelerator.Segmenter;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Represents a modulo dyadic operation with two input arrays (right and left hand side).
    /// </summary>
    public class ModuloNode<T> : BinaryNode {
        /// <summary>
        /// Create a new node instance
        /// </summary>
        /// <param name="B">Needs to be a node with primitive type as output type</param>
        public ModuloNode(BaseNode A, BaseNode B) : base("Modulo", typeof(T), A, B) { }

        /// <summary>
        /// Cloning ctor
        /// </summary>
        private ModuloNode(ModuloNode<T> source) : base(source) { }

        /// <summary>
        /// Both children are indexed, so a non-null children array must hold at least two nodes.
        /// </summary>
        internal ModuloNode(ILNumerics.Accelerator.Segmenter.AST.ModuloNode<T> source, params BaseNode[] children) : base("Modulo", typeof(T), (children != null ? children[0] : null), (children != null ? children[1] : null)) {
            this.Tag = source.Tag;
        }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new ModuloNode<T>(this);
        }

        /// <summary>
        /// Operator character as used for scalar mono kernels
        /// Must be overriden by binary operators which support scalar operation (e.g. +, -, *)
        /// </summary>
        public override string WriteScalar() {
            return " % ";
        }

        /// <summary>
        /// Implements code generation for the general binary operation.
        /// </summary>
        public override T1 GetBinaryExpression<T1>(T1 varInNameL, T1 varInNameR, Composer<T1> composer, int v) {
            switch (composer.Kind) {
                case SegmentKernelKind.CPU:
                case SegmentKernelKind.GPU:
                    // The left child's type decides. Floating types need fmod, because % is not
                    // defined for them in OpenCL C.
                    if (Children[0].Type == typeof(double) || Children[0].Type == typeof(float)) {
                        return composer.Compose("fmod({0},{1})", varInNameL, varInNameR);
                    } else {
                        return composer.Compose("({0} % {1})", varInNameL, varInNameR);
                    }
                case SegmentKernelKind.CLR:
                    CodeExpression condExpr = varInNameL as CodeExpression;
                    CodeExpression valueExpr = varInNameR as CodeExpression;
                    CodeExpression vzero2;
                    // Vectorized remainder as a - b * trunc(a / b) through an integer round trip,
                    // e.g. 7.5 and 2 give 7.5 - 2 * 3 = 1.5. The sign follows the dividend, as
                    // with %.
                    if (Children[0].Type == typeof(double))
                        vzero2 = new CompoundExpression(@"{0} - {1} * System.Numerics.Vector.ConvertToDouble(System.Numerics.Vector.ConvertToInt64({0} / {1}))", condExpr, valueExpr);
                    else if (Children[0].Type == typeof(float))
                        vzero2 = new CompoundExpression(@"{0} - {1} * System.Numerics.Vector.ConvertToSingle(System.Numerics.Vector.ConvertToInt32({0} / {1}))", condExpr, valueExpr);
                    else 
                        // not really vectorized
                        vzero2 = new CompoundExpression(@"{0}.Modulo({1})", condExpr, valueExpr);
                    // Used when the vector length is 1.
                    CodeExpression scalarExpr = new CompoundExpression("{0} % {1}", varInNameL as CodeExpression, varInNameR as CodeExpression);
                    ConditionalExpression v3 = new ConditionalExpression(vzero2, scalarExpr, new IsVectorLenUnequalCondition(1));
                    return composer.Compose("{0}", v3 as T1);
                case SegmentKernelKind.Scalar:
                case SegmentKernelKind.Legacy:
                    return composer.Compose("{0} % {1}", varInNameL, varInNameR);
                default:
                    // Unknown kernel kinds yield default(T1).
                    return default(T1);
            }
        }
    }
}
