/*
 * Repeats one child expression once per vector lane and joins the copies with a delimiter. Each
 * copy is filled with the lane index and, depending on three flags, with the vector width, a lane
 * component accessor and the index of the vectorized dimension. The child's text is rendered once
 * and then used as the format string for every lane, so its placeholders must match the flags. The
 * flags and the delimiter are saved after the base data and take part in equality and hashing.
 */
using System;
using System.Linq;
using System.Text;
using ILNumerics.Core.Misc;
using System.IO;


namespace ILNumerics.Accelerator.AST
{
    public class CompoundVectorReplicateCode : CompoundExpression
    {
        /// <summary>
        /// Text placed between lane copies, never before the first one.
        /// </summary>
        private string m_delimiter;
        private bool m_usesVectorWidth;
        private bool m_usesVectorDimIndex;
        private bool m_usesVectorComponents;
        /// <summary>
        /// Makes index2Component produce "[i]" indexing instead of ".sN" component names.
        /// </summary>
        private bool m_CLRComponents;

        public CompoundVectorReplicateCode(CodeExpression expr, string delimiter, 
            bool usesVectorWidth = false,
            bool usesVectorComponents = false,
            bool usesVectorDimIndex = false,
            bool CLRComponents = false)
            : base("", new CodeExpression[] { expr })
        {
            m_delimiter = delimiter;
            m_usesVectorWidth = usesVectorWidth;
            m_usesVectorComponents = usesVectorComponents;
            m_usesVectorDimIndex = usesVectorDimIndex;
            m_CLRComponents = CLRComponents;
        }

        protected internal CompoundVectorReplicateCode() { }


        public override string ToString()
        {
            // The lane count uses the root kernel's vectorizing flag. When it is off, only lane 0
            // is emitted and no delimiter is added.
            uint factor = (uint)((Kernel.Root.Vectorizing) ? Kernel.VectorDim.Factor : 1);
            StringBuilder sb = new StringBuilder();
            var expr = Expressions[0];
            expr.Kernel = Kernel;
            string exprText = expr.ToString();
            for (int i = 0; i < factor; i++)
            {
                if (i > 0)
                    sb.Append(m_delimiter);
                // Arguments always start with the lane index at {0}. Width, component and
                // dimension index follow in that order, each only when its flag is set, so the
                // placeholder numbers shift. Example: with width and dimension index set, factor 4
                // and dimension 1, lane 2 gets {0}=2, {1}=4 and {2}=1.
                if (m_usesVectorWidth)
                {
                    if (m_usesVectorComponents)
                    {
                        if (m_usesVectorDimIndex)
                            sb.Append(string.Format(exprText, i, factor, index2Component(i), Kernel.VectorDim.Index));
                        else
                            sb.Append(string.Format(exprText, i, factor, index2Component(i)));
                    }
                    else
                    {
                        if (m_usesVectorDimIndex)
                            sb.Append(string.Format(exprText, i, factor, Kernel.VectorDim.Index));
                        else
                            sb.Append(string.Format(exprText, i, factor));
                    }
                }
                else if (m_usesVectorComponents)
                {
                    if (m_usesVectorDimIndex)
                        sb.Append(string.Format(exprText, i, index2Component(i), Kernel.VectorDim.Index));
                    else
                        sb.Append(string.Format(exprText, i, index2Component(i)));
                }
                else
                {
                    if (m_usesVectorDimIndex)
                        sb.Append(string.Format(exprText, i, Kernel.VectorDim.Index));
                    else
                        sb.Append(string.Format(exprText, i));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the accessor for lane i. It is empty when the current kernel is not vectorizing
        /// or has fewer than two lanes, so scalar code keeps a plain name.
        /// </summary>
        private string index2Component(int i)
        {
            if (Kernel.VectorDim.Factor < 2 || !Kernel.Vectorizing)
                return "";
            if (m_CLRComponents)
                return string.Format("[{0}]", i);
            // Lanes 0 to 9 become ".s0" to ".s9". From lane 10 on, a letter counted from 'a' is
            // used, so lane 10 gives ".sa" and lane 15 gives ".sf".
            if (i < 10)
                return ".s" + i;
            return ".s" + (char)(97 + (i % 10));
        }


        internal override void FromBytes(BinaryReader bytes)
        {
            base.FromBytes(bytes);
            // Reads in the order ToBytes writes. First comes the delimiter's byte count and its
            // UTF-16 bytes. Then, for each flag, a size word is read and dropped, followed by the
            // flag value as 0 or 1.
            int cnt = bytes.ReadInt32();
            m_delimiter = Encoding.Unicode.GetString(bytes.ReadBytes(cnt));
            bytes.ReadInt32();
            m_usesVectorWidth = bytes.ReadInt32() != 0;
            bytes.ReadInt32();
            m_usesVectorComponents = bytes.ReadInt32() != 0;
            bytes.ReadInt32();
            m_usesVectorDimIndex = bytes.ReadInt32() != 0;
            bytes.ReadInt32();
            m_CLRComponents = bytes.ReadInt32() != 0;

        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            byte[] del = Encoding.Unicode.GetBytes(m_delimiter);
            // Every write advances pos by its byte count, so the caller can track the stream
            // offset.
            bytes.Write(del.Length); pos += 4; bytes.Write(del, 0, del.Length); pos += del.Length;
            bytes.Write(4); pos += 4;
            bytes.Write(m_usesVectorWidth == true ? 1: 0); pos += 4;
            bytes.Write(4); pos += 4;
            bytes.Write(m_usesVectorComponents == true ? 1: 0); pos += 4;
            bytes.Write(4); pos += 4;
            bytes.Write(m_usesVectorDimIndex == true ? 1 : 0); pos += 4;
            bytes.Write(4); pos += 4;
            bytes.Write(m_CLRComponents == true ? 1 : 0); pos += 4;
        }

        /// <summary>
        /// Equal only to another instance of this type whose base data, delimiter and all four
        /// flags match.
        /// </summary>
        public override bool Equals(object obj)
        {
            CompoundVectorReplicateCode t = obj as CompoundVectorReplicateCode;
            if (t == null)
                return false;
            return base.Equals(obj) &&
                t.m_delimiter == m_delimiter &&
                t.m_usesVectorComponents == m_usesVectorComponents &&
                t.m_usesVectorDimIndex == m_usesVectorDimIndex &&
                t.m_usesVectorWidth == m_usesVectorWidth &&
                t.m_CLRComponents == m_CLRComponents; 
        }

        /// <summary>
        /// Mixes the delimiter, the four flags and the base hash, so instances that are equal under
        /// Equals get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + m_delimiter.GetHashCode();
            hash = hash * 23 + m_usesVectorComponents.GetHashCode();
            hash = hash * 23 + m_usesVectorWidth.GetHashCode();
            hash = hash * 23 + m_usesVectorDimIndex.GetHashCode();
            hash = hash * 23 + m_CLRComponents.GetHashCode();
            hash = hash * 23 + base.GetHashCode();
            return hash;
        }
    }
}
