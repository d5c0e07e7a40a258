/*
 * Scalar leaves of the tree. ScalarNode adds a TypeDefined type to Parameter, ScalarVariable is a
 * named scalar with an optional tag, ScalarConstant stores a literal Value, and SizeDefinition
 * groups dimension parameters as children of element type long. Serialization chains through the
 * base classes, so a constant's XML holds Parameter's "Value" element, then TypeDefined, then its
 * own second "Value" element with the literal.
 */
using System.Runtime.Serialization;
using System.Xml;
using System;
using AST = System.Linq.Expressions;

namespace ILNumerics.Accelerator.Segmenter.AST {
    #region Constants

    [DataContract]
    public class ScalarConstant : ScalarNode {

        public object Value {
            get; private set;
        }

        public ScalarConstant(System.Type elementType, System.Type typeDefined, object literal) :
            base("Constant", elementType, typeDefined) {
            this.Value = literal;
        }
        protected ScalarConstant() : base() { }

        protected override void ContentToXml(XmlWriter writer) {
            base.ContentToXml(writer);
            // A null literal is written as an empty element and becomes null again on reading only
            // for convertible non-string types; for a string type it comes back as an empty
            // string.
            writer.WriteElementString("Value", this.Value == null ? "" : this.Value.ToString());
        }

        protected override void ContentFromXml(XmlReader reader) {
            base.ContentFromXml(reader);
            string s = reader.ReadElementString("Value");
            System.Type t = this.Type;
            // The conversion depends on this.Type, which the base read has already restored. With
            // no type, a string type or a type without IConvertible the raw text is kept. Enums go
            // through Enum.Parse. Otherwise ChangeType is used: with Type int and text "5", Value
            // becomes a boxed 5.
            if (t == null || t == typeof(string) || !typeof(IConvertible).IsAssignableFrom(t)) {
                this.Value = s;
            } else if (s.Length == 0) {
                this.Value = null;
            } else if (t.IsEnum) {
                this.Value = Enum.Parse(t, s);
            } else {
                this.Value = Convert.ChangeType(s, t);
            }
        }
    }
    #endregion

    #region Variables
    [DataContract]
    public class ScalarNode : Parameter {
        public System.Type TypeDefined {get; private set;}

        protected ScalarNode(string name, System.Type elementType, System.Type typeDefined) : base(name, elementType) {
            this.TypeDefined = typeDefined;
        }
        protected ScalarNode() : base() { }

        protected override void ContentToXml(XmlWriter writer) {
            
            base.ContentToXml(writer);
            // When TypeDefined is null, the node's own Type name is written instead, so a
            // read-back node gets a TypeDefined even if the original had none.
            writer.WriteElementString("TypeDefined", this.TypeDefined == null ? Type.FullName : this.TypeDefined.FullName);
        }

        protected override void ContentFromXml(XmlReader reader) {

            base.ContentFromXml(reader);
            // Type.GetType with only a full name resolves types from the core library or the
            // calling assembly and returns null otherwise.
            this.TypeDefined = System.Type.GetType( reader.ReadElementString("TypeDefined"));
        }
    }

    [DataContract]
    public class ScalarVariable : ScalarNode {

        public ScalarVariable(string name, System.Type type, System.Type typeDefined,  object tag = null) 
            : base(name, type, typeDefined) {
            Tag = tag;
        }
        protected ScalarVariable() : base() { }
    }

    [DataContract]
    public class SizeDefinition : Parameter {

        /// <summary>
        /// Each specifier becomes a child through the Parameter constructor that skips nulls, and
        /// the size node's element type is fixed to long.
        /// </summary>
        public SizeDefinition(params Parameter[] dimSpecifiers) : base("Size", typeof(long), dimSpecifiers) {
        }
        protected SizeDefinition() : base() { }
    }

    #endregion

}
