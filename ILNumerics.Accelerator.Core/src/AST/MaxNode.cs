using ILNumerics.Accelerator.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using C2_DataNode = ILNumerics.Accelerator.Segmenter.AST.DataNode;
using C2_BaseNode = ILNumerics.Accelerator.Segmenter.AST.BaseNode;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Represents a reduction operation on an array (which may or may not have a 3rd argument output which contains the indices of the values changed during reduction).
    /// </summary>
    public class MaxNode<T> : ReductionNode {
        /// <summary>
        /// Define a max reduction operation
        /// </summary>
        /// <param name="A">Input array node</param>
        /// <param name="axis">Axis defining the reduction dimension (0-based)</param>
        public MaxNode(BaseNode A, uint axis, OutputArray I = null) : base("Max", typeof(T), A, axis, I) { }

        internal MaxNode(ILNumerics.Accelerator.Segmenter.AST.MaxNode<T> source, params BaseNode[] children) : base("Max", typeof(T), children != null ? children[0] : null, source.Axis, source.I.AsCoreAST() as OutputArray, source.ReductionDimIsOne) {
            this.Tag = source.Tag;
        }

        /// <summary>
        /// cloning ctor
        /// </summary>
        /// <param name="source">source to clone from</param>
        protected MaxNode(MaxNode<T> source) : base(source) { }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new MaxNode<T>(this);
        }

        /// <summary>
        /// generates an inital value for the reduction accumulator. Must be a typed value (no literal conversion possible)
        /// </summary>
        public override string GetInitValueExpressionString(uint? outputIndex, SegmentKernelKind kernelKind) {
            // Without an output index the start value for the main accumulator is requested.
            // Scalar kernels get an empty string, so no typed start value is emitted there.
            if (!outputIndex.HasValue) {
                switch (kernelKind) {
                    case SegmentKernelKind.Scalar:
                        return "";
                    case SegmentKernelKind.CLR:
                        // CLR start value is the smallest value of the type, so the first element
                        // always replaces it. For unsigned types this is 0.
                        switch (Type.Name) {
                            case "Double":
                                return "Double.MinValue";
                            case "Int64":
                                return "long.MinValue";
                            case "Int32":
                                return "int.MinValue";
                            case "Int16":
                                return "short.MinValue";
                            case "SByte":
                                return "sbyte.MinValue";
                            case "Single":
                                return "float.MinValue";
                            case "UInt64":
                                return "ulong.MinValue";
                            case "UInt32":
                                return "uint.MinValue";
                            case "UInt16":
                                return "ushort.MinValue";
                            case "Byte":
                                return "byte.MinValue";
                            default:
                                throw new NotImplementedException(Type.Name + " not implemented.");
                        }
                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        // OpenCL start values: the most negative finite value for floating types,
                        // the type minimum for signed integers and 0 for unsigned ones.
                        switch (Type.Name) {
                            case "Double":
                                return "-DBL_MAX";
                            case "Single":
                                return "-FLT_MAX";
                            case "Int64":
                                return "LONG_MIN";
                            case "Int32":
                                return "INT_MIN";
                            case "Int16":
                                return "SHRT_MIN";
                            case "SByte":
                                return "SCHAR_MIN";
                            case "UInt64":
                                return "0";
                            case "UInt32":
                                return "0";
                            case "UInt16":
                                return "0";
                            case "Byte":
                                return "0";
                            default:
                                throw new NotImplementedException(Type.Name + " not implemented.");
                        }
                    default:
                        return "";
                }
            } else {
                // auxilliary values are used, track the position
                if (outputIndex.Value < Outputs.Length && Outputs[outputIndex.Value] != null) {
                    return "-1";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the final accumulator comparisson (e.g. isless(a,b) in the CL case
        /// or (b < a) in the scalar case)
        /// </summary>
        public override T1 GetOuterReductionExpression<T1>(T1 newValue, T1 oldValue, Composer<T1> composer, bool inVectorizedSection, IList<T1> auxExpressions) {
            switch (composer.Kind) {
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    // isgreater(new, old) becomes the condition; the base class then builds the
                    // accumulator update from it.
                    CodeExpression nv = new CompoundExpression("isgreater({0},{1})", newValue as CodeExpression, oldValue as CodeExpression);
                    return base.GetOuterReductionExpression(nv as T1, oldValue, composer, inVectorizedSection, auxExpressions);
                case SegmentKernelKind.Scalar:
                    if (auxExpressions != null) {
                        if (Outputs.Length > 0 && Outputs[0] != null) {
                            if (composer as ScalarComposer != null && (composer as ScalarComposer).IsScalarShortCut) {
                                // in this case, the main expression will be called on every element of the reduction range
                                //  before the accumulator is reset to zero; indices will be kept constant - => circumvent the initial declaration
                                // with index 0 and save a temp variable
                                auxExpressions[0] = "if (!object.Equals(" + Outputs[0].GetVariableName().ToUpper() + ", null)) " +
                                    Outputs[0].GetVariableName().ToUpper() + ".a = 0;" as T1;
                            } else {
                                // Outside the shortcut the index variable (lower-case name) is
                                // reset to 0 before the reduction runs.
                                auxExpressions[0] = Outputs[0].GetVariableName().ToLower() + " = 0;" as T1;
                            }
                        } else {
                            // simply ignore aux assignment
                            auxExpressions[0] = default(T1);
                        }
                    }
                    // Scalar kernels take the new value unchanged here; the comparison is written
                    // elsewhere.
                    return newValue;
                case SegmentKernelKind.Legacy:
                    if (Outputs.Count() > 0 && Outputs[0] != null) {
                        return string.Format("max({0}, I: {1}l, dim: {2})", newValue, Outputs[0].GetVariableName().ToUpper(), Axis) as T1;
                    } else {
                        return string.Format("max({0}, dim: {1})", newValue, Axis) as T1;
                    }
                default:
                    return base.GetOuterReductionExpression(newValue, oldValue, composer, inVectorizedSection, auxExpressions);
            }
        }

        /// <summary>
        /// Writes the inner reduction expression operand: a simple greater than expression in most cases.
        /// Attention: Care must be taken to keep the expression parts in the right order. Otherwise false output for
        /// index computation might be the result.
        /// </summary>
        public override T2 GetInnerReductionExpression<T2>(T2 newValue, T2 oldValue, Composer<T2> composer, bool inVectorizedSection, IList<T2> auxExpressions) {
            // Only CLR kernels are supported; every other kind throws, so callers must not request
            // them. The returned literal is only the operator; the caller places the operands in
            // the right order.
            if (composer.Kind == SegmentKernelKind.CLR) {
                if (inVectorizedSection)
                    return new CodeLiteral("Vector.GreaterThan") as T2;
                else
                    return new CodeLiteral(">") as T2;
            } else {
                throw new NotImplementedException();
            }
        }
    }
}
