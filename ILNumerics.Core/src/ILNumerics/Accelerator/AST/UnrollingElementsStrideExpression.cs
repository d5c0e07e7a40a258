/*
 * Renders a stride factor for a dimension. It is 0 unless the kernel unrolls along that dimension;
 * then it is 1, or the vector width if the kernel also vectorizes along it.
 */
using System;
using ILNumerics.Core.Misc;

namespace ILNumerics.Accelerator.AST
{
    public class UnrollingElementsStrideExpression : DimensionExpression
    {
        public UnrollingElementsStrideExpression(uint dimensionIndex) : 
            base(dimensionIndex) { }
        protected UnrollingElementsStrideExpression() : base() { }

        public override string ToString()
        {
            // Example: with unroll and vector both on dimension 1 and width 4, dimension 1 gives
            // "4" and every other dimension gives "0".
            int factor = (Kernel.Unrolling && Kernel.UnrollDim.Index == Dimension) ? 1 : 0; 
            if (Kernel.Vectorizing && Kernel.VectorDim.Index == Dimension)
                factor *= (int)Kernel.VectorDim.Factor; 
            return factor.ToString();
        }
    }
}
