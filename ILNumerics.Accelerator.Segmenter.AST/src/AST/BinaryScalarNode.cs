/*
 * Defines the binary comparison and bit-shift node types of the tree. Each class is generic only
 * so that it can pass typeof(T) as the node type to BinaryNode. It passes that type together with
 * a fixed operation name, the operands A and B, and an optional tag. None of these classes adds
 * members or its own XML handling, so the name string is the only thing that tells the nodes
 * apart.
 */
using System.Runtime.Serialization;
using AST = System.Linq.Expressions;

namespace ILNumerics.Accelerator.Segmenter.AST {
    #region comperators

    [DataContract]
    public class BitLShiftNode<T> : BinaryNode {
        /// <summary>
        /// A and B are passed on in the order given, so swapping them changes the node for the
        /// non-symmetric operations such as the shifts and the ordered comparisons.
        /// </summary>
        public BitLShiftNode(BaseNode A, BaseNode B, object tag = null) :
            base("BitLShift", typeof(T), A, B, tag) {
        }
        /// <summary>
        /// The parameterless constructor sets no name, type or operands, so all base state stays at
        /// its defaults until something fills it in.
        /// </summary>
        protected BitLShiftNode() { }
    }

    [DataContract]
    public class BitRShiftNode<T> : BinaryNode {
        public BitRShiftNode(BaseNode A, BaseNode B, object tag = null) :
            base("BitRShift", typeof(T), A, B, tag) {
        }
        protected BitRShiftNode() { }
    }

    [DataContract]
    public class EqualNode<T> : BinaryNode {
        public EqualNode(BaseNode A, BaseNode B, object tag = null) :
            base("Equal", typeof(T), A, B, tag) {
        }
        protected EqualNode() { }
    }

    [DataContract]
    public class NotEqualNode<T> : BinaryNode {
        public NotEqualNode(BaseNode A, BaseNode B, object tag = null) :
            base("NotEqual", typeof(T), A, B, tag) {
        }
        protected NotEqualNode() { }
    }

    /// <summary>
    /// T sets the node's own Type and is not derived from A or B, so callers choose it, for example
    /// bool for a comparison of double operands.
    /// </summary>
    [DataContract]
    public class LowerThanNode<T> : BinaryNode {
        public LowerThanNode(BaseNode A, BaseNode B, object tag = null) :
            base("LowerThan", typeof(T), A, B, tag) {
        }
        protected LowerThanNode() { }
    }

    [DataContract]
    public class GreaterThanNode<T> : BinaryNode {
        public GreaterThanNode(BaseNode A, BaseNode B, object tag = null) :
            base("GreaterThan", typeof(T), A, B, tag) {
        }
        protected GreaterThanNode() { }
    }

    [DataContract]
    public class LowerOrEqualNode<T> : BinaryNode {
        public LowerOrEqualNode(BaseNode A, BaseNode B, object tag = null) :
            base("LowerOrEqual", typeof(T), A, B, tag) {
        }
        protected LowerOrEqualNode() { }
    }

    [DataContract]
    public class GreaterOrEqualNode<T> : BinaryNode {
        public GreaterOrEqualNode(BaseNode A, BaseNode B, object tag = null) :
            base("GreaterOrEqual", typeof(T), A, B, tag) {
        }
        protected GreaterOrEqualNode() { }
    }

    #endregion

}
