/*
 * Condition that is true when a given dimension is parallelized in the kernel, by unrolling or by
 * vectorization; a negative dimension matches any kernel.
 */
using System; 
using ILNumerics; 
using ILNumerics.Core; 
using ILNumerics.Core.Engine; 
using ILNumerics.Core.Exceptions; 
using ILNumerics.Core.Memory; 
using ILNumerics.Accelerator.Memory; 
using ILNumerics.Accelerator.VirtualProcessor; 
using ILNumerics.Accelerator.VirtualCL;
using System.IO;

namespace ILNumerics.Accelerator.AST { 
    public class IsParallelDimensionCondition : ConditionEvaluator {
        /// <summary>
        /// No constructor sets this, so it is 0 unless FromBytes sets it.
        /// </summary>
        protected int Dimension { get; set; }

        /// <summary>
        /// The unroll branch needs a factor above 1, while the vector branch accepts any factor
        /// other than 1. Example: Dimension 2 with UnrollDim index 2 and factor 4 gives true; a
        /// factor of 1 on both gives false.
        /// </summary>
        public override bool Evaluate(DynamicKernel kernel) {
            bool eval(uint dim) => kernel.UnrollDim.Index == dim && kernel.UnrollDim.Factor > 1 || 
                                    kernel.VectorDim.Index == dim && kernel.VectorDim.Factor != 1;
            if (Dimension < 0) return true; 
            return eval((uint) Dimension);
        }

        public override int GetCode() => 0x3EA;

        protected override void FromBytes(BinaryReader reader) {
            base.FromBytes(reader);
            Dimension = reader.ReadInt32(); 
        }

        protected internal override void ToBytes(BinaryWriter bytes, ref int pos) {
            base.ToBytes(bytes, ref pos);
            bytes.Write(Dimension);
            pos += 4;
        } 
    }
}
