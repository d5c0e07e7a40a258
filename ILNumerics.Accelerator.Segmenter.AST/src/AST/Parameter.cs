/*
 * Abstract base for scalar and size parameter nodes. It carries an optional ArgumentName and
 * serializes it after the base content as a "Value" element, which derived classes must read back
 * in the same order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System;
using AST = System.Linq.Expressions;

namespace ILNumerics.Accelerator.Segmenter.AST {
    [DataContract]
    public abstract class Parameter : BaseNode {

        public string ArgumentName {
            get; set;
        }

        protected Parameter(string name, System.Type elementType)
            : base(name, null, elementType) {
        }

        protected Parameter(string name, System.Type elementType, IEnumerable<BaseNode> children)
            : base(name, null, elementType) {
            // Null entries are skipped, so the children keep the non-null specifiers in their
            // original order, and an all-null array leaves the node without children.
            foreach (BaseNode c in children)
                if (c != null)
                    AddChild(c);
        }
        protected Parameter() : base() { }

        protected override void ContentToXml(XmlWriter writer) {
            base.ContentToXml(writer);
            // A null ArgumentName is written as an empty element, so after a round trip it comes
            // back as an empty string, not null.
            writer.WriteElementString("Value", (this.ArgumentName == null ? "" : this.ArgumentName.ToString()));
        }

        protected override void ContentFromXml(XmlReader reader) {
            base.ContentFromXml(reader);
            this.ArgumentName =  reader.ReadElementString("Value");
        }

    }
}
