using System.Runtime.Serialization;

namespace ILNumerics.Accelerator.Segmenter.AST {
    /// <summary>
    /// An expression that has no typed node: the segmenter's method analysis keeps its syntax (a
    /// Roslyn ExpressionSyntax) as the tag, so later stages still have the source of what could not
    /// be translated.
    /// </summary>
    [DataContract]
    public class OpaqueNode : BaseNode {
        public OpaqueNode(object syntax) : base("Opaque", null, typeof(object), syntax) {
        }
        protected OpaqueNode() : base() { }
    }
}
