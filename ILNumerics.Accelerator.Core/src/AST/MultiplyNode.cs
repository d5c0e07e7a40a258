using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Types;
using System;
using System.Linq;
using C2_BaseNode = ILNumerics.Accelerator.Segmenter.AST.BaseNode;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Describes a binary operation with two input arrays (right and left hand side) of equal shape
    /// and of implictly convertible type. Output array will have same shape and the target type (see Type).
    /// </summary>
    public class MultiplyNode<T> : BinaryNode {
        /// <summary>
        /// Create a node instance
        /// </summary>
        public MultiplyNode(BaseNode A, BaseNode B) : base("Multiply", typeof(T), A, B) { }

        /// <summary>
        /// Cloning constructor
        /// </summary>
        /// <param name="source">Source to clone from</param>
        protected MultiplyNode(MultiplyNode<T> source) : base(source) { }

        internal MultiplyNode(ILNumerics.Accelerator.Segmenter.AST.MultiplyNode<T> source, params BaseNode[] children) : base("Multiply", typeof(T), children != null ? children[0] : null, children != null ? children[1] : null) {
            this.Tag = source.Tag;
        }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new MultiplyNode<T>(this);
        }

        /// <summary>
        /// Operator character as used for scalar mono kernels
        /// Must be overriden by binary operators which support scalar operation (e.g. +, -, *)
        /// </summary>
        public override string WriteScalar() {
            return " * ";
        }

        /// <summary>
        /// Implements code generation for the general binary operation.
        /// </summary>
        public override T1 GetBinaryExpression<T1>(T1 varInNameL, T1 varInNameR, Composer<T1> composer, int v) {
            // Saturation is only considered for types that IsTypeSaturatable accepts.
            bool saturate = IsTypeSaturatable();
            switch (composer.Kind) {
                case SegmentKernelKind.CLR:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    string mul_sat = composer.Kind == SegmentKernelKind.CLR ? "CLRKernelBase.mul_sat" : "mad_sat";
                    // OpenCL mad_sat takes three arguments; a zero addend of the mapped scalar
                    // type turns it into a saturated a * b. CLR mul_sat takes two arguments, so no
                    // addend is added.
                    string zeroOffsetCL = composer.Kind == SegmentKernelKind.CLR ? "" : ", (" + Helper.MapCLR2OCLScalarType(InputType.Name) + ")0";
                    CodeExpression vmulsat = new CompoundExpression(mul_sat + "({0}, {1}" + zeroOffsetCL + ")", varInNameL as CodeExpression, varInNameR as CodeExpression);
                    CodeExpression vmul = new CompoundExpression("{0} * {1}", varInNameL as CodeExpression, varInNameR as CodeExpression);
                    // SaturateIntegerOps == null means the choice is left open, so the generated
                    // code switches on the array style at runtime.
                    if (saturate && composer.Context.UserCodeSettings.SaturateIntegerOps == null) {
                        // can't decide whether with saturation or not
                        // => compute indicator for Settings.ArrayStyle >= Styles.ILNumericsV4 at runtime
                        ConditionalExpression v3 = new ConditionalExpression(vmulsat, vmul,
                            new ValueEqualsCondition(new ContextPropertyExpression("get_ArrayStyle"), new CodeLiteral("ILNumericsV4")));
                        return composer.Compose("{0}", v3 as T1);
                    } else if (saturate && composer.Context.UserCodeSettings.SaturateIntegerOps == true) {
                        return composer.Compose("{0}", vmulsat as T1);
                    } else {
                        // Reached for types that cannot saturate or when saturation is switched
                        // off.
                        return composer.Compose("{0}", vmul as T1);
                    }
                case SegmentKernelKind.Scalar:
                    if (saturate && composer.Context.UserCodeSettings.SaturateIntegerOps == null) {
                        // can't decide whether with saturation or not at compile time
                        // => compute indicator for Settings.ArrayStyle >= Styles.ILNumericsV4 at runtime
                        return composer.Compose("Settings.ArrayStyle == ArrayStyles.ILNumericsV4 ? CLRKernelBase.mul_sat({0}, {1}) : ({0} * {1})", varInNameL, varInNameR);
                    } else if (saturate && composer.Context.UserCodeSettings.SaturateIntegerOps == true) {
                        return composer.Compose("CLRKernelBase.mul_sat({0}, {1})", varInNameL, varInNameR);
                    } else {
                        return composer.Compose("{0} * {1}", varInNameL, varInNameR);
                    }
                case SegmentKernelKind.Legacy:
                    // Legacy always uses plain multiplication, whatever the saturation setting.
                    return composer.Compose("{0} * {1}", varInNameL, varInNameR);
                default:
                    return default(T1);
            }
        }
    }
}
