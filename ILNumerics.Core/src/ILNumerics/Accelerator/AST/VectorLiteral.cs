/*
 * Renders the vector width, used to build vector type names. The width is either formatted into
 * Value together with a matching integer type or appended to Value. The width text depends on
 * whether the kernel vectorizes or the literal forces it, and on whether a width of 1 is hidden.
 * Both flags are saved before the base data.
 */
using ILNumerics.Core;
using ILNumerics.Core.Misc;
using ILNumerics.Core.Logging;
using System.IO;

namespace ILNumerics.Accelerator.AST
{
    public class VectorLiteral : CodeExpression
    {
        /// <summary>
        /// When set, the kernel's width is used even if the kernel is not vectorizing.
        /// </summary>
        private bool m_forceVector = false;
        /// <summary>
        /// When set, a width of 1 renders as empty text.
        /// </summary>
        private bool m_hideOne = true;


        public VectorLiteral(string value, bool containsPlaceHolder,
                bool hideOne = true, bool forceVector = false) : 
            base(value, containsPlaceHolder)
        {
            m_hideOne = hideOne;
            m_forceVector = forceVector;
        }

        protected internal VectorLiteral() { }

        /// <summary>The vector width appended to <paramref name="value"/>, empty for a width of 1.</summary>
        public VectorLiteral(string value) : this(value, false) { }

        /// <summary>The vector width alone, as the suffix of an OpenCL vector type; with <paramref name="ignoreForSimd"/>
        /// a width of 1 renders empty ("double", not "double1").</summary>
        public VectorLiteral(bool ignoreForSimd) : this("", false, ignoreForSimd, false) { }


        internal override void FromBytes(BinaryReader bytes)
        {
            // Reads hideOne and then forceVector before the base data, in the order ToBytes writes
            // them.
            int ho = bytes.ReadInt32();
            m_hideOne = (ho != 0);
            int fv = bytes.ReadInt32();
            m_forceVector = (fv != 0);
            base.FromBytes(bytes);
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            bytes.Write(m_hideOne == true ? 1 : 0);
            bytes.Write(m_forceVector == true ? 1 : 0);
            base.ToBytes(bytes, ref pos);
        }

        public override string ToString()
        {
            string factor = "";
            // Example with Value "double": vectorizing with width 4 gives "double4", and width 1
            // gives "double". When not vectorizing, hideOne off gives "double1".
            if (Kernel.Vectorizing || m_forceVector)
            {
                if (Kernel.VectorDim.Factor > 1 || !m_hideOne)
                    factor = Kernel.VectorDim.Factor.ToString();
            }
            else
            {
                if(!m_hideOne)
                    factor = "1";
            }

            // Slot {1} gets "long" only for an active vector width above 1; otherwise it gets
            // "int".
            string vectorType = (((Kernel.Vectorizing || m_forceVector) && (Kernel.VectorDim.Factor > 1))) ?
                "long" : "int";

            if (PlaceHolders)
                return string.Format(Value, factor, vectorType);
            else
                return Value + factor;
        }
    }
}
