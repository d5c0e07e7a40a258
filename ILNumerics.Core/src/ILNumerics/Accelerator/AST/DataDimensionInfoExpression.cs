/*
 * Renders a size or index for one nesting level of the execution context. Level 0 reads WDim0;
 * higher levels read the Index of a node counted from the end of the context's node list. An unset
 * WDim0 or an out-of-range level raises an exception instead of producing code. The level is saved
 * after the base data.
 */
using System;
using System.Linq;
using ILNumerics.Core.Misc;
using System.IO;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Specifies the size of a given node / nested loop level
    /// </summary>
    public class DataDimensionInfoExpression : CodeExpression
    {
        /// <summary>
        /// Nesting level: 0 selects WDim0, a positive value selects a node, and a negative value is
        /// rejected in ToString.
        /// </summary>
        protected int m_recLevel;

        public override string ToString()
        {

            if (m_recLevel == 0)
            {
                if (Kernel.Context.WDim0 == null)
                    throw new InvalidOperationException("The property 'WDim0' of the execution context has not been set yet. Call 'DetermineDevice' first (or contact support@vendor.example)!");
                return Kernel.Context.WDim0.ToString();
            }
            else if (m_recLevel > 0)
            {
                if (m_recLevel >= Kernel.Context.Nodes.Count)
                    throw new InvalidOperationException(string.Format(
                        "Invalid value specified for 'recLevel': {0}. Please contact: support@vendor.example",
                        m_recLevel));
                // Counts back from the last node, skipping recLevel nodes. Example: with 3 nodes
                // and level 1 it reads Nodes[1]. A level at or above the node count throws above.
                return Kernel.Context.Nodes[Kernel.Context.Nodes.Count - 1 - m_recLevel].Index.ToString();
            }
            else
                throw new ArgumentException(string.Format(
                    "Invalid argument value: 'recLevel' must be positive. Found: {0}.", m_recLevel));

        }

        protected DataDimensionInfoExpression() { }

        public DataDimensionInfoExpression(int recLevel) : base() { m_recLevel = recLevel; }


        #region Serialization

        internal override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            m_recLevel = reader.ReadInt32();
       }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            bytes.Write(m_recLevel); pos += 4;
        }
        #endregion

    }
}
