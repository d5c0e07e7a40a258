/*
 * Renders the index of the kernel's vector dimension as a decimal number; the class has no data of
 * its own to serialize.
 */
using System;
using System.Linq;
using ILNumerics.Core.Misc;

namespace ILNumerics.Accelerator.AST
{
    public class VectorDimIndexLiteral : CodeExpression
    {

        public VectorDimIndexLiteral() : base("", false) { }


        public override string ToString()
        {
            return string.Format("{0}", Kernel.VectorDim.Index);
        }
    }
}
