/*
 * Condition that is true when the kernel unrolls the stored dimension with a factor other than 1;
 * the dimension is stored as a 4-byte unsigned value.
 */
using System; 
using System.IO;

namespace ILNumerics.Accelerator.AST { 
    public class IsUnrolledWDimensionCondition : ConditionEvaluator {
        protected uint Dimension { get; set; }

        /// <summary>
        /// Only the unroll setting is checked; vectorizing the same dimension does not count.
        /// </summary>
        public override bool Evaluate(DynamicKernel kernel) {
            bool eval(uint dim) => kernel.UnrollDim.Index == dim && kernel.UnrollDim.Factor != 1;
            return eval(Dimension);
        }

        public IsUnrolledWDimensionCondition(uint value = 0) {
            Dimension = value;
        }
        public override int GetCode() => 0x3F2;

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
