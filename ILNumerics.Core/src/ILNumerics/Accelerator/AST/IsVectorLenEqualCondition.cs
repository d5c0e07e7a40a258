/*
 * Condition that is true when the kernel is vectorizing and its vector factor equals a stored
 * comparand, which is stored as a 4-byte int.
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
    public class IsVectorLenEqualCondition : ConditionEvaluator {
        protected int Comparand { get; set; }

        public override bool Evaluate(DynamicKernel kernel) {
            // Both parts must hold, so a matching factor still gives false while Vectorizing is
            // false.
            bool eval(uint dim) => kernel.Vectorizing && kernel.VectorDim.Factor == dim;
            // The comparand is cast to uint before comparing; with the default unchecked
            // arithmetic, -1 becomes 4294967295 and matches no small factor.
            return eval((uint)Comparand);
        }

        public IsVectorLenEqualCondition(int comparand = 0) {
            Comparand = comparand;
        }
        public override int GetCode() => 0x3EB;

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
