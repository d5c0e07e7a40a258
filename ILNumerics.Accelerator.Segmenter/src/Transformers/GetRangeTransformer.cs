/*
 * Rewrites an element-access invocation on an ILNumerics array variable, such as a.GetRange(0, 5),
 * into a call of the built-in GR1 segment. TryApplies checks the syntax shape and the array type
 * and records whether every argument is a scalar integer; Process later finds the tracked node in
 * the current tree and replaces it. That integer flag picks which of two argument layouts the
 * generated Run call gets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ILNumerics.Accelerator.Segmenter.Transformers {

    internal class GetRangeTransformer
         : CSharpTransformer<InvocationExpressionSyntax> {
        public GetRangeTransformer(InvocationExpressionSyntax node, ITransformer context)
             : base(node, context) {
        }

        /// <summary>
        /// Subset of ILNumerics machinery types: ElementType
        /// </summary>
        public ITypeSymbol ElementType { get; private set; }

        /// <summary>
        /// Subset of ILNumerics machinery types: Indexingtype
        /// </summary>
        public bool TargetsLongIndices { get; private set; }

        /// <summary>
        /// Returns null unless the call has the form identifier.Member(args) with at least one
        /// argument and the identifier is an array variable or type derived from BaseArray. The
        /// member name itself is not checked.
        /// </summary>
        public static GetRangeTransformer TryApplies (InvocationExpressionSyntax invocSntx, ITransformer Context) {

            // get the (left) expression
            MemberAccessExpressionSyntax mae = invocSntx.Expression as MemberAccessExpressionSyntax;
            if (mae == null) return null;
            // Only a plain identifier qualifies on the left, so chained calls such as
            // a.b.GetRange(...) or f().GetRange(...) are rejected.
            IdentifierNameSyntax left = mae.Expression as IdentifierNameSyntax;
            if (left == null)
                return null;
            // get the left (array) type
            ITypeSymbol itemType;
            TypeInfo varinfo;
            if (!isArrayVariableOrType(left, Context, out itemType, out varinfo, typeof(BaseArray).FullName))
                return null;
            var args = invocSntx.ArgumentList;
            if (args == null || args.Arguments.Count < 1)
                return null;
            GetRangeTransformer g = new GetRangeTransformer(invocSntx, Context);
            g.ElementType = itemType;
            // True only when every argument is a scalar integer expression; one range or array
            // argument switches Process to the non-long layout.
            g.TargetsLongIndices = args.Arguments.All(e => isScalarIntegerExpression(e, Context));
            // this is it
            return g;
        }

        public override SyntaxNode Process(SyntaxNode root) {
            if (root==null) throw new ArgumentNullException("root");
            // GetCurrentNode only finds nodes tracked in root, so Node must have been tracked
            // before earlier rewrites changed the tree.
            InvocationExpressionSyntax node = root.GetCurrentNode(Node);
            if (node == null) 
                throw new ArgumentException(String.Format("Error modifying syntax tree: '{0}' was not found in the current tree.", Node));
            // get the left expression of the method eg. a.GetRange(...) => a
            IdentifierNameSyntax exprLeft = (node.Expression as MemberAccessExpressionSyntax)?.Expression as IdentifierNameSyntax;
            // get the call arguments (a.GetRange(0, 5) => 0, 5)
            ArgumentListSyntax args = node.ArgumentList;
            // JIT expression
            string machinery = "ILNumerics.Core.Segments.BuiltIn.GR1";
            SyntaxNode replace = null;
            // Mixed or non-integer indices: a.GetRange(r, 2) becomes GR1.Instance.Run(a, null, r,
            // 2), with the original arguments appended after the null placeholder.
            if (!TargetsLongIndices) {
                // create the call    
                ExpressionSyntax expr = SyntaxFactory.ParseExpression(machinery + ".Instance.Run" , throwOnFailure: true);
                var arg = SyntaxFactory.SeparatedList<ArgumentSyntax>();
                arg = arg.Add(SyntaxFactory.Argument(exprLeft));
                arg = arg.Add(SyntaxFactory.Argument(SyntaxFactory.ParseExpression("null", throwOnFailure: true)));
                replace = SyntaxFactory.InvocationExpression(
                        expr,
                        SyntaxFactory.ArgumentList(
                            arg.AddRange(args.Arguments)));
            } else {
                // All-integer indices: a.GetRange(0, 5) becomes GR1.Instance.Run(a,
                // _params<long>.Get(0, 5), null), bundling the indices into one argument before
                // the trailing null.
                replace = SyntaxFactory.InvocationExpression(
                    SyntaxFactory.ParseExpression(machinery + ".Instance.Run", throwOnFailure: true),
                    SyntaxFactory.ArgumentList(SyntaxFactory.SeparatedList<ArgumentSyntax>(new ArgumentSyntax[] {
                        SyntaxFactory.Argument(exprLeft),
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
            // Because ReplaceNode yields a new tree, callers must continue with this returned root
            // rather than the one passed in.
            return root;
        }
    }
}
