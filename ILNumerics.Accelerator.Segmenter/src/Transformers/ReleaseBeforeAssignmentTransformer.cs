using System;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ILNumerics.Accelerator.Segmenter.Transformers {
    /// <summary>
    /// Replaces an assignment statement on an array variable with a statement built by
    /// createAssignNode from the left identifier and the right expression.
    /// </summary>
    internal class ReleaseBeforeAssignmentTransformer 
        : AssignmentTransformerBase<AssignmentExpressionSyntax> {

        public ReleaseBeforeAssignmentTransformer(AssignmentExpressionSyntax node, ITransformer context, 
            TypeInfo leftArrayType, ITypeSymbol leftElementType, bool nonArrayRS)
        : base(node, context) {
            this.LeftArrayType = leftArrayType;
            this.LeftElementType = leftElementType;
            // The flag is stored wrapped in a one-element array.
            this.IsNonArrayRightSide = new bool[]{nonArrayRS};
        }

        /// <summary>
        /// try appliance. Get instance for the assignment
        /// </summary>
        /// <param name="node">the expression</param>
        /// <param name="Context">the transformer context</param>
        /// <returns>instance of ReleaseBeforeAssignmentTransformer</returns>
        /// <remarks>null when the left side is no array variable. Otherwise the instance records
        /// the type of the left side and whether the right side is not an array.
        /// </remarks>
        public static ReleaseBeforeAssignmentTransformer TryApplies(AssignmentExpressionSyntax node, ITransformer Context) {
            //  left expression is an Array var or env param            
            bool isArrayL = isArrayVariableOrType(node.Left, Context, out ITypeSymbol itemTypeLeft, out TypeInfo leftArrType, 
                typeof(Core.Arrays.Mutable<,,,,,>).FullName);
            //  or is right expression is not an Array
            bool isArrayR = !isArrayVariableOrType(node.Right, Context, out ITypeSymbol itemTypeRight, out TypeInfo rightArrType, 
                typeof(BaseArray).FullName);
            // Process needs the element type of the left array, so only array variables qualify.
            if (!isArrayL) return null;
            return new ReleaseBeforeAssignmentTransformer(node, Context, leftArrType, itemTypeLeft, isArrayR);
        }

        /// <summary>
        /// Process the transformation for the assignment expression
        /// </summary>
        /// <param name="root">the root node</param>
        /// <returns>transformed root node</returns>
        public override SyntaxNode Process(SyntaxNode root) {
            if (root == null) throw new ArgumentNullException("root");
            AssignmentExpressionSyntax newNode = root.GetCurrentNode<AssignmentExpressionSyntax>(Node);
            if (newNode == null) {
                // this should not happen!
                throw new ArgumentException("Error modifying syntax tree: '{}' was not found.");
            }
            // get the parent, which is the statement to replace with our code
            ExpressionStatementSyntax statement =
                    newNode.Parent as ExpressionStatementSyntax;
            // build the statement
            StatementSyntax newStat = createAssignNode(newNode.Left as IdentifierNameSyntax, newNode.Right);
            // copy leading and trailing trivia
            newStat = newStat
                .WithLeadingTrivia(statement.GetLeadingTrivia())
                .WithTrailingTrivia(statement.GetTrailingTrivia());
            // replace the statement with the new node
            root = root.ReplaceNode(statement, newStat);
            return root;
        }

    }
}
