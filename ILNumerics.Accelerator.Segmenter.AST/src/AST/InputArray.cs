/*
 * Named input array leaf. It passes no child to BaseNode, only the name, the element type and an
 * optional tag.
 */
using System.Runtime.Serialization;

namespace ILNumerics.Accelerator.Segmenter.AST {

    [DataContract]
    public class InputArray : BaseNode {
        public InputArray(string name, System.Type elementType, object tag = null) 
            : base(name, null, elementType) {
            Tag = tag;
        }
        protected InputArray() { }

    };

}
