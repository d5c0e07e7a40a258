/*
 * Renders the index of the kernel's unroll dimension as a decimal number; the class has no data of
 * its own to serialize.
 */
using System;
using ILNumerics.Core.Misc;

namespace ILNumerics.Accelerator.AST
{
    public class UnrollDimIndexLiteral : CodeExpression
    {

        public UnrollDimIndexLiteral() : base("", false) { }

        public override string ToString()
        {
            return Kernel.UnrollDim.Index.ToString();
        }
    }
}
