/*
 * Builds an index expression for a parameter. It adds lane and unroll offsets, scaled by the
 * parameter's strides along the vector and unroll dimensions, to the base index in Value. The two
 * children render the stride names. The result still holds placeholders: {0} is consumed by the
 * next string.Format pass, and {{0}} survives that pass as {0} for a later one.
 */
using System;
using System.Linq;
using ILNumerics.Core.Misc;
using System.IO;

namespace ILNumerics.Accelerator.AST
{
    public class ParallelIndexingLiteral : CompoundExpression
    {
        protected int ParameterIndex { get; set; }

        /// <summary>
        /// Child 0 renders the stride along the vector dimension (-1); child 1 renders the stride
        /// along the unroll dimension (-2).
        /// </summary>
        public ParallelIndexingLiteral(string value, int pIndex, int baseNodeID) : 
            base(value, new CodeExpression[] { new ParameterPropertyExpression(pIndex, 
                ParameterPropertyKinds.Stride, -1, baseNodeID),
                new ParameterPropertyExpression(pIndex, 
                ParameterPropertyKinds.Stride, -2, baseNodeID) }) 
        {
            ParameterIndex = pIndex;
        }

        protected internal ParallelIndexingLiteral() { }

        public override string ToString()
        {
            string valueFormat = null;
            Expressions[0].Kernel = Kernel;
            Expressions[1].Kernel = Kernel;
            string strideValue = Expressions[0].ToString();
            string strideRedValue = Expressions[1].ToString();
            if (Kernel.Unrolling && Kernel.Vectorizing)
            {
                if (Kernel.UnrollDim.Index != Kernel.VectorDim.Index)
                {
                    // Separate dimensions get separate strides. Example: Value "i" with strides
                    // "v3str0" and "v3str1" gives "i + {{0}} * v3str1 + {0} * v3str0".
                    valueFormat = Value + " + {{0}} * " + strideRedValue +
                        " + {0} * " + strideValue;
                }
                else
                {
                    // When both use the same dimension, the unroll index counts whole vectors.
                    // Example: width 4, unroll index 1 and lane 2 give an offset of (1*4+2)=6
                    // times the stride.
                    valueFormat = Value + " + ({{0}} * " + Kernel.VectorDim.Factor + " + {0}) * " + strideValue;
                }
            }
            else if (Kernel.Unrolling)
            {
                valueFormat = Value + " + {{0}} * " + strideRedValue;
            }
            else if (Kernel.Vectorizing)
            {
                valueFormat = Value + " + {0} * " + strideValue;
            }
            else
            {
                valueFormat = Value;
            }
            return valueFormat;
        }

        internal override void FromBytes(BinaryReader bytes)
        {
            base.FromBytes(bytes);
            ParameterIndex = bytes.ReadInt32();
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            bytes.Write(ParameterIndex); pos += 4;
        }
    }
}
