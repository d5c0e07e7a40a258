/*
 * Renders how many elements one work item covers along a dimension. The vector width and the
 * unroll factor are multiplied in when their dimension matches.
 */
using System;
using ILNumerics.Core.Misc;

namespace ILNumerics.Accelerator.AST
{
    public class ParallelElementsStrideExpression : DimensionExpression
    {
        public ParallelElementsStrideExpression(uint dimensionIndex) : base(dimensionIndex) { }

        protected ParallelElementsStrideExpression() : base() { }

        public override string ToString()
        {
            // The Vectorizing and Unrolling flags are not checked here. Example: with vector and
            // unroll both on dimension 0 and factors 4 and 2, dimension 0 gives "8" and dimension
            // 1 gives "1".
            int factor = 1;
            if (Kernel.VectorDim.Index == Dimension)
                factor *= (int)Kernel.VectorDim.Factor;
            if (Kernel.UnrollDim.Index == Dimension)
                factor *= (int)Kernel.UnrollDim.Factor;
            return factor.ToString();
        }
    }
}
