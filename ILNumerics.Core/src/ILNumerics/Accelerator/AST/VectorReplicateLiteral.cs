using System.IO;
using System.Text;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Repeats a format once per vector component and joins the copies with a separator, e.g. "{0}" gives
    /// "0,1,2,3" for a vector width of 4. The format receives the component index, then (if the flags say
    /// so) the width, the component accessor and the vector dimension index, like <see cref="CompoundVectorReplicateCode"/>.
    /// </summary>
    public class VectorReplicateLiteral : CodeExpression
    {
        /// <summary>
        /// This default holds only for the parameterless constructor until FromBytes sets the
        /// value.
        /// </summary>
        private string m_separator = ",";
        private bool m_usesVectorWidth, m_usesVectorComponents, m_usesVectorDimIndex, m_CLRComponents, m_forceVector;

        public VectorReplicateLiteral(string format, string separator = ",", bool usesVectorWidth = false, bool usesVectorComponents = false,
            bool usesVectorDimIndex = false, bool CLRComponents = false, bool forceVector = false) : base(format, true)
        {
            m_separator = separator;
            m_usesVectorWidth = usesVectorWidth;
            m_usesVectorComponents = usesVectorComponents;
            m_usesVectorDimIndex = usesVectorDimIndex;
            m_CLRComponents = CLRComponents;
            m_forceVector = forceVector;
        }

        protected VectorReplicateLiteral() { }

        public override string ToString()
        {
            // Without vectorizing, and unless forced, the format is emitted once, with index 0.
            uint factor = (Kernel.Root.Vectorizing || m_forceVector) ? Kernel.VectorDim.Factor : 1;
            var sb = new StringBuilder();
            for (int i = 0; i < factor; i++)
            {
                if (i > 0) sb.Append(m_separator);
                // Arguments are added only for set flags, so the placeholder numbers shift: with
                // width off and components on, the accessor is {1}.
                var args = new System.Collections.Generic.List<object> { i };
                if (m_usesVectorWidth) args.Add(factor);
                // A single component has no accessor. Past 9, letters follow: i = 10 gives ".sa",
                // 15 gives ".sf".
                if (m_usesVectorComponents) args.Add(factor < 2 ? "" : m_CLRComponents ? "[" + i + "]" : ".s" + (i < 10 ? i.ToString() : ((char)(97 + i % 10)).ToString()));
                if (m_usesVectorDimIndex) args.Add(Kernel.VectorDim.Index);
                sb.Append(string.Format(Value, args.ToArray()));
            }
            return sb.ToString();
        }

        internal override void FromBytes(BinaryReader bytes)
        {
            base.FromBytes(bytes);
            m_separator = ReadString(bytes);
            // These bits and the field order must match ToBytes exactly, or read flags land on the
            // wrong fields.
            int flags = bytes.ReadInt32();
            m_usesVectorWidth = (flags & 1) != 0;
            m_usesVectorComponents = (flags & 2) != 0;
            m_usesVectorDimIndex = (flags & 4) != 0;
            m_CLRComponents = (flags & 8) != 0;
            m_forceVector = (flags & 16) != 0;
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            WriteString(bytes, m_separator, ref pos);
            bytes.Write((m_usesVectorWidth ? 1 : 0) | (m_usesVectorComponents ? 2 : 0) | (m_usesVectorDimIndex ? 4 : 0)
                | (m_CLRComponents ? 8 : 0) | (m_forceVector ? 16 : 0));
            // Advances pos by the four bytes of the Int32 flags just written.
            pos += 4;
        }
    }
}
