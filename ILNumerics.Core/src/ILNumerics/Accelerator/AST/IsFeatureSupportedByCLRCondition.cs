/*
 * Condition that is true when a type, and optionally a method on it, can be found by reflection at
 * run time, so a kernel can check whether some code is available before relying on it. The type
 * name, method name and binding flags are stored with the condition. They are written as
 * length-prefixed UTF-16 strings followed by the flags.
 */
using System; 
using System.IO;
using System.Reflection; 

namespace ILNumerics.Accelerator.AST {

    /// <summary>
    /// Condition evaluating to true, when corresponding class (type) and method are present within this CLR or it's libs. 
    /// Use this to check at run-time, whether or not intrinsics or external library code is available.
    /// </summary>
    public class IsFeatureSupportedByCLRCondition : ConditionEvaluator {

        protected string ClassName { get; set; } 

        protected string MethodName { get; set; }

        protected BindingFlags BindingFlags { get; set; }

        /// <summary>
        /// Type.GetType returns null for a name it cannot resolve, which gives false; types outside
        /// the calling assembly and the core library may need an assembly-qualified name. A null or
        /// empty MethodName makes the type alone sufficient. Otherwise any method of that name
        /// matching the flags counts, so one overload among several is enough.
        /// </summary>
        public override bool Evaluate(DynamicKernel kernel) {
            Type a_type = Type.GetType(ClassName);
            if (a_type == null) return false; 
            if (string.IsNullOrEmpty(MethodName)) return true;
            MemberInfo[] methods = a_type.GetMember(MethodName, MemberTypes.Method, BindingFlags);
            return methods.Length > 0;
        }

        /// <summary>
        /// Used by Load; the properties stay unset until FromBytes fills them.
        /// </summary>
        internal IsFeatureSupportedByCLRCondition() {

        }

        public IsFeatureSupportedByCLRCondition(string className, string methodName, BindingFlags flags) {
            ClassName = className;
            MethodName = methodName;
            BindingFlags = flags; 
        }

        public override int GetCode() => 0x3F6;

        public override bool Equals(object obj) {
            if (!base.Equals(obj)) return false; 
            IsFeatureSupportedByCLRCondition other = obj as IsFeatureSupportedByCLRCondition; 
            if (other == null) return false; 
            return ClassName == other.ClassName && BindingFlags == other.BindingFlags && MethodName == other.MethodName;
        }

        public override int GetHashCode() {
            int result = 17; 
            result = result * 23 + ClassName.GetHashCode(); 
            result = result * 23 + BindingFlags.GetHashCode(); 
            // MethodName may be null and then contributes 0 to the hash.
            result = result * 23 + (MethodName?.GetHashCode() ?? 0);
            result = result * 23 + base.GetHashCode();
            return result;
        }



        protected override void FromBytes(BinaryReader reader) {
            base.FromBytes(reader);
            int len = reader.ReadInt32();
            ClassName = System.Text.Encoding.Unicode.GetString(reader.ReadBytes(len)); 
            len = reader.ReadInt32();
            MethodName = System.Text.Encoding.Unicode.GetString(reader.ReadBytes(len)); 
            // Skips the int that ToBytes writes ahead of the flags; its value is not checked.
            reader.ReadInt32();
            BindingFlags = (BindingFlags)reader.ReadInt32(); 
        }

        protected internal override void ToBytes(BinaryWriter bytes, ref int pos) {
            base.ToBytes(bytes, ref pos);
            byte[] b = System.Text.Encoding.Unicode.GetBytes(ClassName);
            bytes.Write(b.Length);
            pos += 4;
            bytes.Write(b, 0, b.Length);
            pos += b.Length;
            // A null MethodName is written as zero bytes and reads back as an empty string, which
            // Evaluate treats the same as null.
            b = System.Text.Encoding.Unicode.GetBytes(MethodName ?? string.Empty);
            bytes.Write(b.Length);
            pos += 4;
            bytes.Write(b, 0, b.Length);
            pos += b.Length;
            // Writes the constant 4 ahead of the flags; FromBytes reads it and discards it.
            bytes.Write(4);
            pos += 4;
            bytes.Write((int) BindingFlags);
            pos += 4;
        }
    }
}
