/*
 * Repeats Value once per unroll index of the root kernel and joins the copies. The index is
 * inserted at {0}, or appended when Value has no placeholders.
 */
using System.Linq;
using System.Text;
using ILNumerics.Core.Misc;
using ILNumerics.Core.Logging;


namespace ILNumerics.Accelerator.AST
{
    public class UnrolledCode : CodeExpression
    {
        public UnrolledCode(string value, bool containsPlaceHolders = true) : 
            base (value, containsPlaceHolders) { }

        protected internal UnrolledCode() { }

        public override string ToString()
        {
            StringBuilder code = new StringBuilder();

            uint factor = (uint)((Kernel.Root.Unrolling) ? Kernel.UnrollDim.Factor : 1);
            // Example: Value "x{0};" with factor 3 gives "x0;x1;x2;". Without unrolling, only
            // index 0 is emitted.
            for (int i = 0; i < factor; i++)
            {
                string unrollExprValue = i.ToString();
                if (PlaceHolders)
                {
                    code.Append(string.Format(Value, unrollExprValue));
                }
                else
                {
                    code.Append(Value + unrollExprValue);
                }
            }
            return code.ToString();
        }

    }
}
