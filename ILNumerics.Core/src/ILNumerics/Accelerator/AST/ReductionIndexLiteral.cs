/*
 * Builds the index into the reduced dimension. Unroll and lane offsets are added when that
 * dimension is unrolled or vectorized with a factor above 1. The lane offset uses {0}, which the
 * next formatting pass fills. The unroll offset uses {{0}}, which a later pass fills.
 */
using System;
using System.Text;
using ILNumerics.Core.Misc;
using System.IO;

namespace ILNumerics.Accelerator.AST
{
    public class ReductionIndexLiteral : CodeExpression
    {
        /// <summary>
        /// Multiplier text for the offset. A value of "1", after trimming, adds no multiplication.
        /// </summary>
        protected string StrideName0 { get; set; }

        public ReductionIndexLiteral(string value, string factor = "1") : 
            base (value, false) 
        {
            StrideName0 = factor;
        }

        protected internal ReductionIndexLiteral() {  }

        public override string ToString()
        {
            string valueFormat = null;

            // The kernel's current reduction index, as raised and lowered by
            // VariableReductionVectorUnrollExpression around its children.
            int redDim = Kernel.GetReductionIndex();

            bool multiInUnroll = (Kernel.UnrollDim.Index == redDim) && (Kernel.UnrollDim.Factor > 1);
            bool multiInVec = (Kernel.VectorDim.Index == redDim) && (Kernel.VectorDim.Factor > 1);

            string strideTerm = StrideName0.Trim() != "1" ? " * " + StrideName0 : "";

            // Example: Value "r", width 4, both factors on the reduction dimension and stride "s"
            // give "r + ({{0}} * 4 + {0}) * s". With vectorizing only, the result is "r + {0} *
            // s".
            if (multiInUnroll && multiInVec)
                valueFormat = Value + " + ({{0}} * " + Kernel.VectorDim.Factor.ToString() + " + {0})" + strideTerm;
            else if (multiInUnroll)
                valueFormat = Value + " + {{0}}" + strideTerm;
            else if (multiInVec)
                valueFormat = Value + " + {0}" + strideTerm;
            else
                valueFormat = Value;

            return valueFormat;
        }


        #region Serialization

        internal override void FromBytes(BinaryReader bytes)
        {
            base.FromBytes(bytes);
            int count = bytes.ReadInt32(); 
            StrideName0 = Encoding.Unicode.GetString(bytes.ReadBytes(count));
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            byte[] buff = Encoding.Unicode.GetBytes(StrideName0); 
            bytes.Write(buff.Length); pos += 4; bytes.Write(buff, 0, buff.Length); pos += buff.Length; 
        }
        #endregion

    }
}
