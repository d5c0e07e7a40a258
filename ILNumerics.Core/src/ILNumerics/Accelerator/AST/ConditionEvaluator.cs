/*
 * Base for conditions that test a DynamicKernel's configuration, plus a binary format for storing
 * them. Save writes an int code from GetCode and lets the subclass append its fields through
 * ToBytes. Load reads that code, creates the matching subclass with its parameterless constructor,
 * and lets it read the same fields back through FromBytes. Each subclass's FromBytes must read
 * exactly what its ToBytes writes, in the same order, or every condition read after it from the
 * stream is misaligned.
 */
using System.IO;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// The base class for all kind of conditions to apply
    /// </summary>
    public abstract class ConditionEvaluator {
        public abstract bool Evaluate(DynamicKernel kernel);

        /// <summary>
        /// Type tag written first by ToBytes and matched by the switch in Load; each subclass
        /// returns its own value.
        /// </summary>
        public abstract int GetCode(); 

        #region Load        
        public static ConditionEvaluator Load(BinaryReader reader) {
            ConditionEvaluator result = null; 
            int code = reader.ReadInt32(); 
            switch (code) {
                case 0x3E9:
                    result = new KernelParallelDimsEqualCondition();
                    break;
                case 0x3EA: 
                    result = new IsParallelDimensionCondition();
                    break;
                case 0x3EB: 
                    result = new IsVectorLenEqualCondition();
                    break; 
                case 0x3EC:
                    result = new IsVectorLenUnequalCondition();
                    break;
                case 0x3ED: 
                    result = new IsVectorizedWDimensionCondition();
                    break;
                case 0x3EE: 
                    result = new IsVectorizingCondition();
                    break;
                case 0x3F0:
                    result = new ValueEqualsCondition(); 
                    break;
                case 0x3F2:
                    result = new IsUnrolledWDimensionCondition();
                    break;
                case 0x3F4:
                    result = new SpecializingCondition(); 
                    break;
                case 0x3F6: 
                    result = new IsFeatureSupportedByCLRCondition();
                    break;
            }  
            // The subclass reads its fields right after the code, in the order its ToBytes wrote
            // them.
            result.FromBytes(reader);
            return result; 
        }

        protected virtual void FromBytes(BinaryReader reader) {
        }
        #endregion

        #region Save 
        /// <summary>
        /// pos starts at 0 and is discarded afterwards; only the stream contents matter here.
        /// </summary>
        public void Save(BinaryWriter writer) {
            int pos = 0; 
            ToBytes(writer, ref pos); 
        }

        /// <summary>
        /// Overrides call this first so that the code comes before their fields, and they add to
        /// pos the number of bytes they write.
        /// </summary>
        protected internal virtual void ToBytes(BinaryWriter bytes, ref int pos) {
            bytes.Write(GetCode()); 
            pos += 4; 
        }
        #endregion
    }
}
