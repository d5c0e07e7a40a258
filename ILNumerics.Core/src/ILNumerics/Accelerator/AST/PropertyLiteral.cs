/*
 * Renders a number read at render time from a static property or field of a type named by a
 * string. The number is either formatted into Value or appended to it. The lookup uses the stored
 * binding flags and tries a property before a field. The type name, member name and flags are
 * saved after the base data and take part in equality and hashing.
 */
using System;
using System.Text;
using ILNumerics.Core;
using ILNumerics.Core.Misc;
using ILNumerics.Core.Logging;
using System.IO;
using System.Reflection;

namespace ILNumerics.Accelerator.AST
{
    internal class PropertyLiteral : CodeExpression
    {
        /// <summary>
        /// Resolved with Type.GetType, so a type outside the calling assembly and the core library
        /// needs an assembly-qualified name.
        /// </summary>
        private string ClassName; 
        private string PropertyName;
        private BindingFlags BindingFlags;

        public PropertyLiteral(string value, string className, string propertyName, 
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public,
            bool placeHolders = true) :
            base(value, placeHolders)
        {
            ClassName = className;
            PropertyName = propertyName;
            BindingFlags = flags;
            // The member is later read with GetValue(null), which only works for a static member.
            if ((flags & BindingFlags.Static) == 0)
                throw new ArgumentException("Only static properties can be used with PropertyLiteral!");
        }

        protected internal PropertyLiteral() { }

        public override string ToString()
        {
            object propValue = 0;

            // A property with this name wins; a field is looked up only when no such property is
            // found.
            PropertyInfo pi = Type.GetType(ClassName)?.GetProperty(PropertyName, BindingFlags);
            if(pi != null)
                propValue  = pi.GetValue(null);
            else
            {
                FieldInfo fi = Type.GetType(ClassName)?.GetField(PropertyName, BindingFlags);
                propValue = fi.GetValue(null);
            }
            // The value's text must parse as an int, so a fractional or non-numeric value throws
            // here. Example: a value of 8 with Value "x{0}" gives "x8"; without placeholders,
            // Value "x" also gives "x8".
            int factor = int.Parse(propValue.ToString());
            if (PlaceHolders)
                return string.Format(Value, factor);
            else
                return string.Format("{0}{1}", Value, factor);
        }

        /// <summary>
        /// Equal when the base data match and the other object is a PropertyLiteral with the same
        /// type name, member name and flags.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;
            PropertyLiteral other = obj as PropertyLiteral;
            if (other == null) return false;
            return (this.ClassName == other.ClassName &&
                this.BindingFlags == other.BindingFlags &&
                this.PropertyName == other.PropertyName);
        }

        /// <summary>
        /// Mixes the type name, flags, member name and base hash, so instances that are equal under
        /// Equals get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + ClassName.GetHashCode();
            hash = hash * 23 + BindingFlags.GetHashCode();
            hash = hash * 23 + PropertyName.GetHashCode();
            hash = hash * 23 + base.GetHashCode();
            return hash;
        }

        internal override void FromBytes(BinaryReader bytes)
        {
            base.FromBytes(bytes);
            // Reads in the order ToBytes writes. The type name and member name come first, each as
            // UTF-16 after its byte count. Then a size word is dropped and the flags are read.
            int count = bytes.ReadInt32();
            ClassName = Encoding.Unicode.GetString(bytes.ReadBytes(count));
            count = bytes.ReadInt32();
            PropertyName = Encoding.Unicode.GetString(bytes.ReadBytes(count));
            bytes.ReadInt32();
            BindingFlags = (BindingFlags)bytes.ReadInt32();
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            byte[] buff = Encoding.Unicode.GetBytes(ClassName);
            bytes.Write(buff.Length); pos += 4; bytes.Write(buff, 0, buff.Length); pos += buff.Length;
            buff = Encoding.Unicode.GetBytes(PropertyName);
            bytes.Write(buff.Length); pos += 4; bytes.Write(buff, 0, buff.Length); pos += buff.Length;
            bytes.Write(4); pos += 4; bytes.Write((int)BindingFlags); pos += 4;
        }

    }



}
