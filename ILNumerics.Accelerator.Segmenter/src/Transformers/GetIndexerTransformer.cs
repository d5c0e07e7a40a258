using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ILNumerics.Accelerator.Segmenter.Transformers {

    /// <summary>
    /// <para>Transformer class transforming element access expressions on arrays</para>
    /// <para>into calls of the built-in GR1 segment.</para>
    /// </summary>
    internal class GetIndexerTransformer : CSharpTransformer<ElementAccessExpressionSyntax> {

        /// <summary>
        /// Construct a new instance
        /// </summary>
        /// <param name="node">the expression</param>
        /// <param name="context">Root context</param>
        public GetIndexerTransformer(ElementAccessExpressionSyntax node, ITransformer context)
            : base(node, context) {
        }

        /// <summary>
        /// Subset of ILNumerics machinery types: ElementType
        /// </summary>
        public ITypeSymbol ElementType { get;  private set; }

        /// <summary>
        /// Subset of ILNumerics machinery types: Indexingtype
        /// </summary>
        public bool TargetsLongIndices { get; private set; }

        /// <summary>
        /// try appliance. Get instance, when conditions matche
        /// </summary>
        /// <param name="elementAccess">the element access expression</param>
        /// <param name="Context">the transformer context</param>
        /// <returns>instance of GetIndexerTransformer or null</returns>
        /// <remarks>conditions are:
        /// - the element access has between 1 and 32 arguments
        /// - the accessed expression is an array (BaseArray)
        /// </remarks>
        public static GetIndexerTransformer TryApplies(ElementAccessExpressionSyntax elementAccess, ITransformer Context) {
            // Accesses with no index or more than 32 indices are left untouched, so this
            // transformer only ever sees 1 to 32 index arguments.
            if (elementAccess.ArgumentList.Arguments.Count < 1 ||
                elementAccess.ArgumentList.Arguments.Count > 32)
                return null;
            // are the conditions given
            ITypeSymbol itemType;
            TypeInfo vartinfo;
            // Only element access on a BaseArray-derived variable or type is rewritten; indexers
            // on any other type keep their original form.
            if (!isArrayVariableOrType(elementAccess.Expression, Context, out itemType, out vartinfo, typeof(BaseArray).FullName))
                return null;
            // create an getindexer transformer instance
            GetIndexerTransformer i = new GetIndexerTransformer(elementAccess, Context);
            i.ElementType = itemType;
            // Long indexing is chosen only when every index is a scalar integer; a single range or
            // array index switches the whole access to the generic form.
            i.TargetsLongIndices = elementAccess.ArgumentList.Arguments.All(e => isScalarIntegerExpression(e, Context));
            return i;
        }


        /// <summary>
        /// Process the transformation. Called from within loop.
        /// </summary>
        /// <param name="root">the root node</param>
        /// <returns>transformed root node</returns>
        public override SyntaxNode Process(SyntaxNode root) {
            if (root==null) throw new ArgumentNullException("root");
            // Earlier transformations may have rebuilt the tree, so the tracked node must be
            // looked up again in the current root before it can be replaced.
            ElementAccessExpressionSyntax node =
                root.GetCurrentNode(this.Node);
            if (node == null)
                throw new ArgumentException(String.Format("Error modifying syntax tree: '{0}' was not found in the current tree. File: {1}", this.Node, this.Node.SyntaxTree.FilePath));
            SyntaxNode replace = null;
            // Generic form: Run(array, null, idx1, idx2, ...), with the indices passed through
            // unchanged after the null placeholder.
            if (!TargetsLongIndices) {
                // create the call    
                ExpressionSyntax expr = SyntaxFactory.ParseExpression("ILNumerics.Core.Segments.BuiltIn.GR1.Instance.Run", throwOnFailure: true);
                var arg = SyntaxFactory.SeparatedList<ArgumentSyntax>();
                arg = arg.Add(SyntaxFactory.Argument(node.Expression));
                arg = arg.Add(SyntaxFactory.Argument(SyntaxFactory.ParseExpression("null", throwOnFailure: true)));
                replace = SyntaxFactory.InvocationExpression(
                        expr,
                        SyntaxFactory.ArgumentList(
                            arg.AddRange(node.ArgumentList.Arguments)));
            } else {
                // Long form: Run(array, _params<long>.Get(idx1, ...), null), so the scalar indices
                // travel packed in the second argument and the trailing argument is null.
                replace = SyntaxFactory.InvocationExpression(
                    SyntaxFactory.ParseExpression("ILNumerics.Core.Segments.BuiltIn.GR1.Instance.Run", throwOnFailure: true),
                    SyntaxFactory.ArgumentList(SyntaxFactory.SeparatedList<ArgumentSyntax>(new ArgumentSyntax[] {
                        SyntaxFactory.Argument(node.Expression),
                        SyntaxFactory.Argument(
                            SyntaxFactory.InvocationExpression(
                                SyntaxFactory.ParseExpression("_params<long>.Get", throwOnFailure: true),
                                SyntaxFactory.ArgumentList(
                                    SyntaxFactory.SeparatedList<ArgumentSyntax>(node.ArgumentList.Arguments)))),
                        SyntaxFactory.Argument(SyntaxFactory.ParseExpression("null",throwOnFailure: true))})));
            }            
            // re-add the leading and trailing trivias
            replace = replace
                .WithLeadingTrivia(node.GetLeadingTrivia())
                .WithTrailingTrivia(node.GetTrailingTrivia());
            // assemble all those pieces into the transformed node
            root = root.ReplaceNode(node, replace);
            return root;
        }
    }    

}
