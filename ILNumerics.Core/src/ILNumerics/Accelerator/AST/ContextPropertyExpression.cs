/*
 * Renders the result of a method on the kernel's execution context, looked up by name through
 * reflection at render time. The name is saved after the base data.
 */
using ILNumerics.Core.Misc;
using ILNumerics.Core;
using System.Reflection;
using System.IO;



namespace ILNumerics.Accelerator.AST
{
    public class ContextPropertyExpression : CodeExpression
    {
        public string PropertyName { get; private set;}

        public override string ToString()
        {
            // GetMethod looks for a public method with exactly this name, which is then invoked
            // with no arguments. If more than one public method has that name, GetMethod throws. A
            // null result renders as an empty string.
            object value = Kernel.Context.GetType().GetMethod(PropertyName).Invoke(Kernel.Context, new object[] { });
            return value?.ToString() ?? "";
        }

        public ContextPropertyExpression(string propertyName) : 
            base("", false)
        {
            PropertyName = propertyName;
        }

        protected ContextPropertyExpression() { }

        internal override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            PropertyName = CodeExpression.ReadString(reader);
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            CodeExpression.WriteString(bytes, PropertyName, ref pos);
        }

        
    }
}
