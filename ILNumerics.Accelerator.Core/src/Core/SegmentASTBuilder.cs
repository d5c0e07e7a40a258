/*
 * Walks a syntax subtree that belongs to an array operation segment, working in tandem with
 * SegmentSelector over one shared list of RootNode segments. While binary and invocation
 * expressions are array operations it keeps descending into them. The first one that is not is
 * handed to a new SegmentSelector, which searches that subtree for further array operations and
 * may start a new builder of its own.
 */
using ILNumerics.Accelerator.AST;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;

namespace ILNumerics.Accelerator.Core
{
    class SegmentASTBuilder : CSharpSyntaxWalker
    {
        private SemanticModel m_semanticModel;
        private List<RootNode> m_segments;
        private Stack<BaseNode> m_nodes = new Stack<BaseNode>();

        /// <summary>
        /// Node depth means tokens and trivia are not walked; the segments list is the caller's own
        /// instance, shared rather than copied.
        /// </summary>
        public SegmentASTBuilder(SemanticModel m_semanticModel, List<RootNode> m_segments) : base(SyntaxWalkerDepth.Node) {
            this.m_semanticModel = m_semanticModel;
            this.m_segments = m_segments;
        }

        public override void VisitBinaryExpression(BinaryExpressionSyntax node) {
            if (SegmentSelector.isArrayOperationNode(node, m_semanticModel)) {
                base.VisitBinaryExpression(node);
                return;
            }

            new SegmentSelector(m_semanticModel, m_segments).Visit(node);
        }

        public override void VisitInvocationExpression(InvocationExpressionSyntax node) {
            if (SegmentSelector.isArrayOperationNode(node, m_semanticModel)) {
                base.VisitInvocationExpression(node);
                return;
            }
            new SegmentSelector(m_semanticModel, m_segments).Visit(node);           
        }
    }
}
