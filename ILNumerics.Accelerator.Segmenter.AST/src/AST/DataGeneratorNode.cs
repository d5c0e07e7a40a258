/*
 * Nodes that fill an array of a given size with ones or zeros. Each passes its SizeDefinition to
 * BaseNode as the single child and typeof(T) as the element type.
 */
using System.Runtime.Serialization;
using AST = System.Linq.Expressions;

namespace ILNumerics.Accelerator.Segmenter.AST {
    #region One

    [DataContract]
    public class OnesNode<T> : BaseNode {
        public OnesNode(SizeDefinition size) : base("Ones", size, typeof(T) ) { }
        protected OnesNode() : base() { }

    };

    #endregion

    #region Zero

    [DataContract]
    public class ZerosNode<T> : BaseNode {
        public ZerosNode(SizeDefinition size) : base("Zeros", size, typeof(T)) {
        }
        protected ZerosNode() : base() { }

    };
    #endregion

}
