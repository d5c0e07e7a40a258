/*
 * Named output array leaf with no child. ReductionNode.I holds such a node for Max and Min.
 */
using System.Runtime.Serialization;
namespace ILNumerics.Accelerator.Segmenter.AST {

    [DataContract]
    public class OutputArray : BaseNode {
        public OutputArray(string name, System.Type elementType, object tag = null) : base(name, null, elementType) {
            Tag = tag;
        }
        protected OutputArray() { }

    };

}
