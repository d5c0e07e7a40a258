using Microsoft.CodeAnalysis;

namespace ILNumerics.Accelerator.Segmenter.Transformers
{
    /// <summary>
    /// Transformers are those classes which implement processing a syntax node and transform (e.g: rewrite) it somehow . 
    /// Any preparative step is done inside <seealso cref="ITransformer.Process(SyntaxNode)"/> as well.
    /// </summary>
    public interface ITransformer
    {
        /// <summary>
        /// The compilation that type names such as ILNumerics.InArray`1 are resolved against.
        /// </summary>
        Compilation Compilation { get; }
        /// <summary>
        /// The semantic model used to bind syntax nodes to symbols. It must belong to the tree
        /// whose nodes are passed in.
        /// </summary>
        SemanticModel Model { get; }
        SegmenterContext Context { get; }
        /// <summary>
        /// Returns the rewritten tree. The returned node may be the same as the input when nothing
        /// applies.
        /// </summary>
        SyntaxNode Process(SyntaxNode node);
    }
}
