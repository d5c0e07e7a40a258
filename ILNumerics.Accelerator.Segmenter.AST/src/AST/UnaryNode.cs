/*
 * Unary element-wise operation nodes. UnaryNode keeps one operand A as its child plus an optional
 * InputType. Each generic subclass only fixes the operation name and passes typeof(T) as the node
 * type. ToFloatNode and ToIntegerNode are the only subclasses that let the caller set InputType.
 * All other subclasses pass null, so InputType stays null for them unless it is later assigned
 * through the public setter.
 */
using AST = System.Linq.Expressions;
using System.Runtime.Serialization;
using System;

namespace ILNumerics.Accelerator.Segmenter.AST {
    [DataContract]
    public class UnaryNode : BaseNode {

        /// <summary>
        /// InputType is kept apart from the node's own Type and can differ from it. The conversion
        /// nodes can use it to record a second type beside T.
        /// </summary>
        public Type InputType {
            get; set;
        }
        /// <summary>
        /// A becomes the single child through BaseNode, and type is the node's own type. The
        /// constructor is protected, so only the subclasses below create unary nodes.
        /// </summary>
        protected UnaryNode(string name, Type type, BaseNode A, Type inputType, object tag = null) 
            : base(name, A, type, tag) {
            this.InputType = inputType;
        }
        /// <summary>
        /// The parameterless constructor leaves InputType null and all base state at its defaults.
        /// </summary>
        protected UnaryNode() : base() { }
    }

    #region ArithUnary
    
    /// <summary>
    /// Like every subclass here except the two conversions, this constructor passes null for
    /// inputType, so the node's type comes only from T.
    /// </summary>
    [DataContract]
    public class AbsNode<T> : UnaryNode {

        public AbsNode(BaseNode A, object tag = null) : base("Abs", typeof(T), A, null, tag) {
        }
        protected AbsNode() : base() { }
    }
    
    [DataContract]
    public class AcosNode<T> : UnaryNode {

        public AcosNode(BaseNode A, object tag = null) : base("Acos", typeof(T), A, null, tag) {
        }
        protected AcosNode() : base() { }
    }
    
    [DataContract]
    public class AsinNode<T> : UnaryNode {

        public AsinNode(BaseNode A, object tag = null) : base("Asin", typeof(T), A, null, tag) {
        }
        protected AsinNode() : base() { }
    }
    
    [DataContract]
    public class AtanNode<T> : UnaryNode {

        public AtanNode(BaseNode A, object tag = null) : base("Atan", typeof(T), A, null, tag) {
        }
        protected AtanNode() : base() { }
    }
    
    /// <summary>
    /// BitNegNode follows the same pattern, and T is chosen by the caller; nothing here checks that
    /// T suits the operation.
    /// </summary>
    [DataContract]
    public class BitNegNode<T> : UnaryNode {

        public BitNegNode(BaseNode A, object tag = null) : base("BitNeg", typeof(T), A, null, tag) {
        }
        protected BitNegNode() : base() { }
    }
    
    [DataContract]
    public class CeilNode<T> : UnaryNode {

        public CeilNode(BaseNode A, object tag = null) : base("Ceil", typeof(T), A, null, tag) {
        }
        protected CeilNode() : base() { }
    }
    
    [DataContract]
    public class CosNode<T> : UnaryNode {

        public CosNode(BaseNode A, object tag = null) : base("Cos", typeof(T), A, null, tag) {
        }
        protected CosNode() : base() { }
    }
    
    [DataContract]
    public class CoshNode<T> : UnaryNode {

        public CoshNode(BaseNode A, object tag = null) : base("Cosh", typeof(T), A, null, tag) {
        }
        protected CoshNode() : base() { }
    }
    
    [DataContract]
    public class ExpNode<T> : UnaryNode {

        public ExpNode(BaseNode A, object tag = null) : base("Exp", typeof(T), A, null, tag) {
        }
        protected ExpNode() : base() { }
    }
    
    [DataContract]
    public class FixNode<T> : UnaryNode {

        public FixNode(BaseNode A, object tag = null) : base("Fix", typeof(T), A, null, tag) {
        }
        protected FixNode() : base() { }
    }
    
    [DataContract]
    public class FloorNode<T> : UnaryNode {

        public FloorNode(BaseNode A, object tag = null) : base("Floor", typeof(T), A, null, tag) {
        }
        protected FloorNode() : base() { }
    }
    
    /// <summary>
    /// The IsFinite, IsInf, IsNaN and infinity-check nodes also take their Type from T rather than
    /// from A, so a caller can give them a result type that differs from the operand's, for example
    /// bool over a double operand.
    /// </summary>
    [DataContract]
    public class IsFiniteNode<T> : UnaryNode {

        public IsFiniteNode(BaseNode A, object tag = null) : base("IsFinite", typeof(T), A, null, tag) {
        }
        protected IsFiniteNode() : base() { }
    }
    
    [DataContract]
    public class IsInfNode<T> : UnaryNode {

        public IsInfNode(BaseNode A, object tag = null) : base("IsInf", typeof(T), A, null, tag) {
        }
        protected IsInfNode() : base() { }
    }
    
    [DataContract]
    public class IsNaNNode<T> : UnaryNode {

        public IsNaNNode(BaseNode A, object tag = null) : base("IsNaN", typeof(T), A, null, tag) {
        }
        protected IsNaNNode() : base() { }
    }
    
    [DataContract]
    public class IsNegativeInfinityNode<T> : UnaryNode {

        public IsNegativeInfinityNode(BaseNode A, object tag = null) : base("IsNegativeInfinity", typeof(T), A, null, tag) {
        }
        protected IsNegativeInfinityNode() : base() { }
    }
    
    [DataContract]
    public class IsPositiveInfinityNode<T> : UnaryNode {

        public IsPositiveInfinityNode(BaseNode A, object tag = null) : base("IsPositiveInfinity", typeof(T), A, null, tag) {
        }
        protected IsPositiveInfinityNode() : base() { }
    }
    
    [DataContract]
    public class LogNode<T> : UnaryNode {

        public LogNode(BaseNode A, object tag = null) : base("Log", typeof(T), A, null, tag) {
        }
        protected LogNode() : base() { }
    }
    
    [DataContract]
    public class Log10Node<T> : UnaryNode {

        public Log10Node(BaseNode A, object tag = null) : base("Log10", typeof(T), A, null, tag) {
        }
        protected Log10Node() : base() { }
    }
    
    /// <summary>
    /// NegateNode and NotNode differ only in their name string; both store A and the tag in the
    /// same way.
    /// </summary>
    [DataContract]
    public class NegateNode<T> : UnaryNode {

        public NegateNode(BaseNode A, object tag = null) : base("Negate", typeof(T), A, null, tag) {
        }
        protected NegateNode() : base() { }
    }
    
    [DataContract]
    public class NotNode<T> : UnaryNode {

        public NotNode(BaseNode A, object tag = null) : base("Not", typeof(T), A, null, tag) {
        }
        protected NotNode() : base() { }
    }
    
    [DataContract]
    public class RoundNode<T> : UnaryNode {

        public RoundNode(BaseNode A, object tag = null) : base("Round", typeof(T), A, null, tag) {
        }
        protected RoundNode() : base() { }
    }
    
    /// <summary>
    /// RoundP1Node is a separate node name from RoundNode, so code that matches on names must
    /// handle both.
    /// </summary>
    [DataContract]
    public class RoundP1Node<T> : UnaryNode {

        public RoundP1Node(BaseNode A, object tag = null) : base("RoundP1", typeof(T), A, null, tag) {
        }
        protected RoundP1Node() : base() { }
    }
    
    [DataContract]
    public class SignNode<T> : UnaryNode {

        public SignNode(BaseNode A, object tag = null) : base("Sign", typeof(T), A, null, tag) {
        }
        protected SignNode() : base() { }
    }
    
    [DataContract]
    public class SinNode<T> : UnaryNode {

        public SinNode(BaseNode A, object tag = null) : base("Sin", typeof(T), A, null, tag) {
        }
        protected SinNode() : base() { }
    }
    
    [DataContract]
    public class SinhNode<T> : UnaryNode {

        public SinhNode(BaseNode A, object tag = null) : base("Sinh", typeof(T), A, null, tag) {
        }
        protected SinhNode() : base() { }
    }
    
    [DataContract]
    public class SqrtNode<T> : UnaryNode {

        public SqrtNode(BaseNode A, object tag = null) : base("Sqrt", typeof(T), A, null, tag) {
        }
        protected SqrtNode() : base() { }
    }
    
    /// <summary>
    /// SquaredNode keeps one child A; the name alone marks the operation, and no second operand is
    /// stored.
    /// </summary>
    [DataContract]
    public class SquaredNode<T> : UnaryNode {

        public SquaredNode(BaseNode A, object tag = null) : base("Squared", typeof(T), A, null, tag) {
        }
        protected SquaredNode() : base() { }
    }
    
    [DataContract]
    public class TanNode<T> : UnaryNode {

        public TanNode(BaseNode A, object tag = null) : base("Tan", typeof(T), A, null, tag) {
        }
        protected TanNode() : base() { }
    }
    
    [DataContract]
    public class TanhNode<T> : UnaryNode {

        public TanhNode(BaseNode A, object tag = null) : base("Tanh", typeof(T), A, null, tag) {
        }
        protected TanhNode() : base() { }
    }
    
    /// <summary>
    /// The conversion nodes take an optional inputType ahead of tag, so a caller that passes a tag
    /// positionally must also supply inputType, or null, first.
    /// </summary>
    [DataContract]
    public class ToFloatNode<T> : UnaryNode {

        /// <summary>
        /// inputType defaults to null. When given, it is stored in InputType while T becomes the
        /// node's Type, so the node carries both types.
        /// </summary>
        public ToFloatNode(BaseNode A, Type inputType = null, object tag = null) : base("ToFloat", typeof(T), A, inputType, tag) {
        }
        protected ToFloatNode() : base() { }
    }

    [DataContract]
    public class ToIntegerNode<T> : UnaryNode {

        /// <summary>
        /// ToIntegerNode mirrors ToFloatNode: T sets the node Type and inputType goes to InputType.
        /// </summary>
        public ToIntegerNode(BaseNode A, Type inputType = null, object tag = null) : base("ToInteger", typeof(T), A, inputType, tag) {
        }
        protected ToIntegerNode() : base() { }
    }
    
    #endregion

}
