/*
 * Condition that is true when the stored dimension is the kernel's vector dimension and its factor
 * differs from 1; the dimension is stored as a 4-byte unsigned value.
 */
using System; 
using System.IO;

namespace ILNumerics.Accelerator.AST { 
    public class IsVectorizedWDimensionCondition : ConditionEvaluator {
        protected uint Dimension { get; set; }

        public override bool Evaluate(DynamicKernel kernel) {
            // Unlike the vector length conditions, Vectorizing is not checked; only the index and
            // the factor decide.
            bool eval(uint dim) => kernel.VectorDim.Index == dim && kernel.VectorDim.Factor != 1; 
            return eval(Dimension);
        }

        public IsVectorizedWDimensionCondition(uint value = 0) {
            Dimension = value;
        }
        public override int GetCode() => 0x3ED;

        protected override void FromBytes(BinaryReader reader) {
            base.FromBytes(reader);
            Dimension = reader.ReadUInt32(); 
        }

        protected internal override void ToBytes(BinaryWriter bytes, ref int pos) {
            base.ToBytes(bytes, ref pos);
            bytes.Write(Dimension);
            pos += 4;
        } 
    }
}
