/*
 * Return node that wraps one child under the name "Ret", with the element type given by the caller
 * instead of taken from the child.
 */
using System.Runtime.Serialization;
using AST = System.Linq.Expressions;

namespace ILNumerics.Accelerator.Segmenter.AST {
    [DataContract]
    public class ReturnArray : BaseNode {
        public ReturnArray(System.Type elementType, BaseNode child) : base("Ret", child, elementType) {
        }
        protected ReturnArray() : base() { }

    };

}
