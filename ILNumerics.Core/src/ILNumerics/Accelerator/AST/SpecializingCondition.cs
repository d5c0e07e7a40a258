/*
 * Condition that is true when the kernel's specialize flags share at least one set bit with a
 * stored flag mask, which is stored as a 4-byte unsigned value.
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
using ILNumerics.Core.Segments;

namespace ILNumerics.Accelerator.AST { 
    public class SpecializingCondition : ConditionEvaluator {
        
        private SpecializeFlags m_property;

        public override bool Evaluate(DynamicKernel kernel) {
            // Any overlap is enough, so a mask of two flags is met when the kernel has either of
            // them. A mask with no bits set is never met.
            bool eval() => (kernel.SpecializeFlags & m_property) != 0;
            return eval();
        }

        public SpecializingCondition(SpecializeFlags property = SpecializeFlags.None) {
            m_property = property; 
        }
        public override int GetCode() => 0x3F4;

        protected override void FromBytes(BinaryReader reader) {
            base.FromBytes(reader); 
            m_property = (SpecializeFlags) reader.ReadUInt32(); 
        } 

        protected internal override void ToBytes(BinaryWriter bytes, ref int pos) {
            base.ToBytes(bytes, ref pos);
            bytes.Write((uint) m_property); 
            pos += 4;
        } 
    }
}
