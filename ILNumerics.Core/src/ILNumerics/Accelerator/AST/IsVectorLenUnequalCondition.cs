/*
 * Condition that is true when the kernel is vectorizing with a vector factor different from a
 * stored comparand, which is stored as a 4-byte int.
 */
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
    public class IsVectorLenUnequalCondition : ConditionEvaluator {
        protected int Comparand { get; set; }

        public override bool Evaluate(DynamicKernel kernel) {
            // When the kernel is not vectorizing, the result is false for any comparand, so this
            // is not simply the negation of IsVectorLenEqualCondition.
            bool eval(uint dim) => kernel.Vectorizing && kernel.VectorDim.Factor != dim; 
            return eval((uint)Comparand); 
        }

        /// <summary>
        /// With the default comparand 1, the condition asks whether the kernel vectorizes with a
        /// factor other than 1.
        /// </summary>
        public IsVectorLenUnequalCondition(int comparand = 1) {
            Comparand = comparand;
        }
        public override int GetCode() => 0x3EC;

        protected override void FromBytes(BinaryReader reader) {
            base.FromBytes(reader);
            Comparand = reader.ReadInt32(); 
        }

        protected internal override void ToBytes(BinaryWriter bytes, ref int pos) {
            base.ToBytes(bytes, ref pos);
            bytes.Write(Comparand);
            pos += 4;
        } 
    }
}
