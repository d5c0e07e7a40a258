/*
 * Renders the integer type for the result of a relational operation on the type named in Value.
 * Scalars get "int"; vectors get "long" plus the width for double, otherwise "int" plus the width.
 */
using System;
using ILNumerics.Core.Misc;

namespace ILNumerics.Accelerator.AST
{
    internal class LogicalRelationalVectorType : CodeExpression
    {
        public LogicalRelationalVectorType(string v) : base(v, false) { }

        protected LogicalRelationalVectorType() : base() { }

        public override string ToString()
        {
            if (Kernel.VectorDim.Factor > 1 && Kernel.Vectorizing)
            {
                // The comparison ignores case and surrounding spaces. Example: width 4 gives
                // "long4".
                if (Value.ToLower().Trim() == "double")
                    return "long" + Kernel.VectorDim.Factor;
                else
                    return "int" + Kernel.VectorDim.Factor;
            }
            else return "int";
        }
    }
}
