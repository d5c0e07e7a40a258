using System;
using System.Runtime.Serialization;
using System.Xml;
using AST = System.Linq.Expressions;

namespace ILNumerics.Accelerator.Segmenter.AST {

    [DataContract]
    public abstract class ReductionNode : BaseNode {
        public uint Axis { get; set; }
        public OutputArray I { get; set; }
        public bool ReductionDimIsOne { get; set; }


        /// <summary>
        /// A becomes the node's single child through BaseNode, and type is the node's own element
        /// type, independent of A's type.
        /// </summary>
        protected ReductionNode(string name, Type type, BaseNode A, uint axis, OutputArray I, bool reductionDimIsOne, object tag = null) : base(name, A, type, tag) {
            this.I = I;
            this.Axis = axis;
            this.ReductionDimIsOne = reductionDimIsOne;
        }
        protected ReductionNode() : base() { }
        
        protected override void ContentToXml(XmlWriter writer) {
            
            base.ContentToXml(writer);
            writer.WriteStartElement("I");
            if (I != null)
                I.ToXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("Axis");
            writer.WriteValue(this.Axis);
            writer.WriteEndElement();

            writer.WriteStartElement("ReductionDimIsOne");
            writer.WriteValue(this.ReductionDimIsOne);
            writer.WriteEndElement();
        }

        protected override void ContentFromXml(XmlReader reader) {
            
            base.ContentFromXml(reader);
            this.I = null;
            if (!reader.IsEmptyElement) {
                reader.Read();
                // The as cast yields null if the nested node is not an OutputArray, instead of
                // throwing.
                this.I = BaseNode.FromXml(reader) as OutputArray;
                reader.Read();
            }
            reader.Read();
            // ReadInnerXml returns the element's text and moves past its end tag, so the second
            // call reads ReductionDimIsOne. WriteValue wrote the bool as true or false, which
            // bool.Parse accepts.
            this.Axis = uint.Parse( reader.ReadInnerXml());
            this.ReductionDimIsOne = bool.Parse( reader.ReadInnerXml());
        }
    }

    [DataContract]
    public class SumNode<T> : ReductionNode {
        public SumNode(BaseNode A, uint axis) :
            base("Sum", typeof(T), A, axis, null, false) {
        }
        protected SumNode() { }
    }

    [DataContract]
    public class ProdNode<T> : ReductionNode {
        public ProdNode(BaseNode A, uint axis) :
            base("Prod", typeof(T), A, axis, null, false) {
        }
        protected ProdNode() { }
    }

    [DataContract]
    public class MaxNode<T> : ReductionNode {
        public MaxNode(BaseNode A, uint axis, OutputArray I) :
            base("Max", typeof(T), A, axis, I, false) {
        }
        protected MaxNode() { }
    }

    [DataContract]
    public class MinNode<T> : ReductionNode {
        public MinNode(BaseNode A, uint axis, OutputArray I) :
            base("Min", typeof(T), A, axis, I, false) {
        }
        protected MinNode() { }
    }

    /// <summary>
    /// Any and All pass true for ReductionDimIsOne, unlike Sum, Prod, Max and Min.
    /// </summary>
    [DataContract]
    public class AnyNode<T> : ReductionNode {
        public AnyNode(BaseNode A, uint axis) :
            base("Any", typeof(T), A, axis, null, true) {
        }
        protected AnyNode() { }
    }

    [DataContract]
    public class AllNode<T> : ReductionNode {
        public AllNode(BaseNode A, uint axis) :
            base("All", typeof(T), A, axis, null, true) {
        }
        protected AllNode() { }
    }
}
