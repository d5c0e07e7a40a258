using System;
using System.Collections.Generic;
using ILNumerics.Accelerator.Segmenter.AST;
using ILNumerics.Core.Runtime;
using BaseNode = ILNumerics.Accelerator.AST.BaseNode;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Reduction based on comparison against non-zero values.
    /// </summary>
    /// <remarks>Bascially the mathematical equivalent to the 'any' function. Returns 1 if any input is non-zero.</remarks>
    public class AnyNode<T> : ReductionNode
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="A">Input argument node.</param>
        /// <param name="axis">The axis over which to reduce the input.</param>
        /// <param name="I">The target for the index of the minimum (or maximum).</param>
        public AnyNode(BaseNode A, uint axis,OutputArray I = null)
            : base("Any", typeof(T), A, axis, I,true,false)
        {
        }

        // for internal use
        internal AnyNode(Segmenter.AST.AnyNode<T> source, params BaseNode[] children) 
            : base("Any", typeof(T), children?[0], source.Axis, 
                  source.I.AsCoreAST() as OutputArray, source.ReductionDimIsOne, false) {
            this.Tag = source.Tag;
        }

        // for internal use (cloning)
        private AnyNode(AnyNode<T> source) : base(source)
        {
        }

        #region Member overrides

        /// <inheritdoc />
        public override BaseNode Clone()
        {
            return new AnyNode<T>(this);
        }

        /// <summary>
        /// Returns the initial value for the accumulation variable.
        /// </summary>
        /// <param name="outputIndex">The index of the output to be initialized or null for the accumulation value.</param>
        /// <param name="kernelKind">The kind of kernel code to be generated.</param>
        /// <returns>The initial value or empty string if none required.</returns>
        /// <remarks>If output index array will be returned (outputIndex is not null), the value will be -1 as the index 
        /// value is set only correctly if a value will actually be found.</remarks>
        public override string GetInitValueExpressionString(uint? outputIndex, ILNumerics.SegmentKernelKind kernelKind)
        {
            // A missing output index means the accumulator itself. Only Double and Int64 on CLR,
            // GPU and CPU get a zero start value; every other combination falls through to an empty
            // string.
            if (!outputIndex.HasValue)
            {
                var ty = Type.Name;
                switch (kernelKind) {
                    case SegmentKernelKind.CLR: case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                        switch (ty) {
                            case "Double": return "0.0";
                            case "Int64": return "0";
                        }
                    // This break leaves both the inner switch, when the type is not matched, and
                    // the outer case.
                    break;
                }
            }
            else if ((outputIndex ?? 0) < Outputs.Length && Outputs[(int)outputIndex.Value] != null)
            { 
                 // An index output starts at -1, so "not found" can be told apart from a valid
                 // index 0.
                 return "-1";
            }
            return String.Empty;
        }

        /// <summary>
        /// Gets the expression representing the post processing for a result value.
        /// </summary>
        /// <param name="newValue">The reduced value.</param>
        /// <param name="oldValue">The previous value.</param>
        /// <param name="composer">The composite expression builder.</param>
        /// <param name="inVectorizedSection">'True' if the current reduction is in a vectorized SIMD block.</param>
        /// <param name="auxExpressions">Receives auxiliary expressions, e.g. for index array processing.</param>
        /// <returns>Post processing expression for use by <see cref="RecursiveWriter"/>.</returns>
        public override T1 GetOuterReductionExpression<T1>(T1 newValue, T1 oldValue, Composer<T1> composer, bool inVectorizedSection, IList<T1> auxExpressions)
        {
            switch (composer.Kind) {
                case SegmentKernelKind.Legacy:
                    // Legacy mode ignores oldValue and writes a single any(...) call along Axis.
                    return (T1)(object)String.Format( "any({0}, dim: {1})", newValue, Axis );
                case SegmentKernelKind.Scalar:
                    if (auxExpressions != null && Outputs.Length > 0 && Outputs[0] != null)
                        auxExpressions[0] = (T1)(object)(Outputs[0].GetVariableName().ToLower() + " = 0;");
                    else if (auxExpressions != null)
                        auxExpressions[0] = default(T1);
                    // For example, for Double this gives "x != default(Double)", true for any
                    // non-zero element.
                    return (T1)(object)String.Format("{0} != default({1})", newValue, Type.Name);
                case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                    // The GPU and CPU kinds are not handled by this node.
                    throw new NotImplementedException();
                default:
                    return base.GetOuterReductionExpression<T1>(newValue, oldValue, composer, inVectorizedSection, auxExpressions);
            }
        }

        /// <summary>
        /// Gets the integral output type for relational reductions on the given input type.
        /// </summary>
        /// <param name="inputValueTypeName">native CLR .NET name of the input used in the reduction operation (as string)</param>
        /// <param name="vectorTypes">'True' when the input value is in a vectorized (SIMD) input array. input value names are different then (for adik)</param>
        /// <param name="segmentKind">The output target language - value type mapping.</param>
        /// <returns>the appropriate native CLR .NET integral type the method should output for the given input type.</returns>
        private string getOutBaseTypeFromInputTypeRelational(string inputValueTypeName, bool vectorTypes, SegmentKernelKind segmentKind)
        {
            switch (segmentKind) {
                case SegmentKernelKind.GPU: case SegmentKernelKind.CPU:
                    // Vectorized double input uses long, matching the 64-bit element width;
                    // everything else uses int.
                    if (vectorTypes && inputValueTypeName.ToLower() == "double")
                        return "long";
                    else 
                        return "int";
                default:
                    return "<unknow relational outBase type>";
            }
        }

        #endregion

    }
}
