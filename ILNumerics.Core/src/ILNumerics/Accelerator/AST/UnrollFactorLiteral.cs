/*
 * Renders the unroll factor, either formatted into Value or appended to it. With force set, the
 * factor is used even when the root kernel does not unroll; otherwise 1 is used.
 */
using System;
using ILNumerics.Core.Misc;
using System.IO;

namespace ILNumerics.Accelerator.AST
{
    public class UnrollFactorLiteral : CodeExpression
    {
        private bool m_force = false;

        public UnrollFactorLiteral(string value, bool containsPlaceHolders = false, bool force = false) :
            base(value, containsPlaceHolders)
        {
            m_force = force;
        }

        protected internal UnrollFactorLiteral() { }

        public override string ToString()
        {
            // Example: factor 4 with Value "n" and no placeholders gives "n4". When the kernel is
            // not unrolling and force is off, the result is "n1".
            UInt32 factor = (UInt32)((Kernel.Root.Unrolling || m_force) ? Kernel.UnrollDim.Factor : 1);

            if (PlaceHolders)
            {
                return string.Format(Value, factor);
            }
            else
            {
                return string.Format("{0}{1}", Value, factor);
            }
        }

        internal override void FromBytes(BinaryReader bytes)
        {
            // The force flag comes before the base data in the stream, in the order ToBytes writes
            // it.
            int count = bytes.ReadInt32();
            m_force = count != 0;
            base.FromBytes(bytes);
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            bytes.Write(m_force == true ? 1 : 0);
            base.ToBytes(bytes, ref pos);
        }
    }
}
