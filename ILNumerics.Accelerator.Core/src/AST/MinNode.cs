using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using C2_DataNode = ILNumerics.Accelerator.Segmenter.AST.DataNode;
using C2_BaseNode = ILNumerics.Accelerator.Segmenter.AST.BaseNode;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Represents a reduction operation on an array (which may or may not have a 3rd argument output which contains the indices of the values changed during reduction).
    /// </summary>
    public class MinNode<T> : ReductionNode {
        /// <summary>
        /// Create a new instance of an Min reduction node.
        /// </summary>
        /// <param name="A">Input array (may be some unary node)</param>
        /// <param name="axis">Axis defining the reduction dimension (0-based)</param>
        public MinNode(BaseNode A, uint axis, OutputArray I = null) : base("Min", typeof(T), A, axis, I) { }

        internal MinNode(ILNumerics.Accelerator.Segmenter.AST.MinNode<T> source, params BaseNode[] children) : base("Min", typeof(T), children != null ? children[0] : null, source.Axis, source.I.AsCoreAST() as OutputArray, source.ReductionDimIsOne) {
            this.Tag = source.Tag;
        }
        /// <summary>
        /// cloning ctor
        /// </summary>
        /// <param name="source">source to clone from</param>
        protected MinNode(MinNode<T> source) : base(source) { }

        /// <inheritdoc cref="BaseNode.Clone"/>
        public override BaseNode Clone() {
            return new MinNode<T>(this);
        }

        /// <summary>
        /// generates an inital value for the reduction accumulator. Must be a typed value (no literal conversion possible)
        /// </summary>
        public override string GetInitValueExpressionString(uint? outputIndex, SegmentKernelKind kernelKind) {
            // Without an output index the start value for the main accumulator is requested.
            // Scalar kernels get an empty string, so no typed start value is emitted.
            if (!outputIndex.HasValue) {
                switch (kernelKind) {
                    case SegmentKernelKind.Scalar:
                        return "";
                    case SegmentKernelKind.CLR:
                        // CLR start value is the largest value of the type, so the first element
                        // always replaces it.
                        switch (Type.Name) {
                            case "Double":
                                return "Double.MaxValue";
                            case "Int64":
                                return "long.MaxValue";
                            case "Int32":
                                return "int.MaxValue";
                            case "Int16":
                                return "short.MaxValue";
                            case "SByte":
                                return "sbyte.MaxValue";
                            case "Single":
                                return "float.MaxValue";
                            case "UInt64":
                                return "ulong.MaxValue";
                            case "UInt32":
                                return "uint.MaxValue";
                            case "UInt16":
                                return "ushort.MaxValue";
                            case "Byte":
                                return "byte.MaxValue";
                            default:
                                throw new NotImplementedException(Type.Name + " not implemented.");
                        }
                    case SegmentKernelKind.GPU:
                    case SegmentKernelKind.CPU:
                        // OpenCL start values are the largest finite values from the OpenCL limit
                        // macros, e.g. DBL_MAX for double and UCHAR_MAX for byte.
                        switch (Type.Name) {
                            case "Double":
                                return "DBL_MAX";
                            case "Single":
                                return "FLT_MAX";
                            case "Int64":
                                return "LONG_MAX";
                            case "Int32":
                                return "INT_MAX";
                            case "Int16":
                                return "SHRT_MAX";
                            case "SByte":
                                return "SCHAR_MAX";
                            case "UInt64":
                                return "ULONG_MAX";
                            case "UInt32":
                                return "UINT_MAX";
                            case "UInt16":
                                return "USHRT_MAX";
                            case "Byte":
                                return "UCHAR_MAX";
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
        /// or (a < b) in the .Net case)
        /// </summary>
        public override T1 GetOuterReductionExpression<T1>(T1 newValue, T1 oldValue, Composer<T1> composer, bool inVectorizedSection, IList<T1> auxExpressions) {
            switch (composer.Kind) {
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    // isless(new, old) becomes the condition; the base class then builds the
                    // accumulator update from it.
                    CodeExpression nv = new CompoundExpression("isless({0},{1})", newValue as CodeExpression, oldValue as CodeExpression);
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
                        return string.Format("min({0}, I: {1}l, dim: {2})", newValue, Outputs[0].GetVariableName().ToUpper(), Axis) as T1;
                    } else {
                        return string.Format("min({0}, dim: {1})", newValue, Axis) as T1;
                    }
                default:
                    return base.GetOuterReductionExpression(newValue, oldValue, composer, inVectorizedSection, auxExpressions);
            }
        }

        /// <summary>
        /// Writes the inner reduction expression operand: a simple less equal expression in most cases.
        /// Attention: Care must be taken to keep the expression parts in the right order. Otherwise false output for
        /// index computation might be the result.
        /// </summary>
        public override T2 GetInnerReductionExpression<T2>(T2 newValue, T2 oldValue, Composer<T2> composer, bool inVectorizedSection, IList<T2> auxExpressions) {
            // Only CLR kernels are supported; every other kind throws. The literal is just the
            // operator, so operand order is the caller's duty and decides which index is kept.
            if (composer.Kind == SegmentKernelKind.CLR) {
                if (inVectorizedSection)
                    return new CodeLiteral("Vector.LessThan") as T2;
                else
                    return new CodeLiteral("<") as T2;
            } else {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Determines the output base type for the comparison required in outer reduction expressions,
        /// based on the input value type 
        /// </summary>
        private string getOutBaseTypeFromInputTypeRelational(string inputValueTypeName, bool vectorTypes, SegmentKernelKind segmentKind) {
            // Relational results on double vectors need a 64-bit integer lane type (long); all
            // other inputs use int. Other kernel kinds get a placeholder string.
            switch (segmentKind) {
                case SegmentKernelKind.CLR:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    if (vectorTypes && inputValueTypeName.ToLower() == "double")
                        return "long";
                    return "int";
                default:
                    return "<unknow relational outBase type>";
            }
        }
    }
}
