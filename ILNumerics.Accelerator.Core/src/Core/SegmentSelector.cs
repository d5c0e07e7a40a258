/*
 * Searches a syntax tree for array operations, entered through CreateAllSegmentASTs with a root
 * node and its semantic model. Each binary or invocation expression that is an array operation is
 * handed to a new SegmentASTBuilder, while non-array binary expressions are searched further.
 * Builders hand non-array parts back to a new selector, and all walkers created this way share one
 * segments list.
 */
using ILNumerics.Accelerator.AST;
using ILNumerics.Core;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;

namespace ILNumerics.Accelerator.Core {
    public partial class SegmentSelector : CSharpSyntaxWalker {

        private SemanticModel m_semanticModel;
        /// <summary>
        /// This initial list is replaced by the constructor argument.
        /// </summary>
        private List<RootNode> m_segments = new List<RootNode>();

        public SegmentSelector(SemanticModel semanticModel, List<RootNode> segments) : base(SyntaxWalkerDepth.Node) {
            m_semanticModel = semanticModel;
            m_segments = segments;
        }


        /// <summary>
        /// Without a call to base, the arguments of an invocation that is not an array operation
        /// are not searched.
        /// </summary>
        public override void VisitInvocationExpression(InvocationExpressionSyntax node) {
            if (isArrayOperationNode (node, m_semanticModel)) {
                new SegmentASTBuilder(m_semanticModel, m_segments).Visit(node);
            } 
        }


        public override void VisitBinaryExpression(BinaryExpressionSyntax node) {
            if (isArrayOperationNode (node, m_semanticModel)) {
                new SegmentASTBuilder(m_semanticModel, m_segments).Visit(node);
            } else {
                base.VisitBinaryExpression(node);
            }
        }


        internal static IList<RootNode> CreateAllSegmentASTs(SyntaxNode root, SemanticModel semMod) {
            var segments = new List<RootNode>();
            new SegmentSelector(semMod, segments).Visit(root);
            return segments;

        }


    }
}
