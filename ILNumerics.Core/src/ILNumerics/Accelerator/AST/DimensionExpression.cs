/*
 * Abstract base for expressions that render something about one dimension index. It stores the
 * index and serializes it as a 32-bit unsigned value after the base data. Rendering is left to
 * derived classes.
 */
using System;
using System.Linq;
using ILNumerics.Core.Misc;
using System.IO;

namespace ILNumerics.Accelerator.AST
{
    public abstract class DimensionExpression : CodeExpression
    {
        protected uint Dimension { get; set; }

        public DimensionExpression(uint dimensionIndex) : base("", false) 
        {
            Dimension = dimensionIndex;
        }
        protected DimensionExpression() { }

        internal override void FromBytes(BinaryReader bytes)
        {
            base.FromBytes(bytes);
            Dimension = bytes.ReadUInt32();
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            bytes.Write(Dimension); pos += 4;
        }

        /// <summary>
        /// A derived class that does not override ToString throws here when it is rendered.
        /// </summary>
        public override string ToString()
        {
            throw new InvalidOperationException("Classes derived from DimensionExpression must override the ToString() method!");
        }
    }
}
