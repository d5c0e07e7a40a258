/*
 * Builds the statement that assigns a segment result through
 * ILNumerics.Core.Internal.SegmentTypeExtensions.Assign, passing the left identifier by ref.
 * Derived transformers must set LeftElementType and IsNonArrayRightSide before calling
 * createAssignNode, since it reads both to choose the casts applied to the right side.
 */
using ILNumerics.Accelerator.Segmenter.AST;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;


using static ILNumerics.Accelerator.Segmenter.Transformers.CSharpTransformer<Microsoft.CodeAnalysis.SyntaxNode>;

namespace ILNumerics.Accelerator.Segmenter.Transformers
{
    internal abstract class AssignmentTransformerBase<TNode> : CSharpTransformer<TNode> where TNode : SyntaxNode
    {
        public AssignmentTransformerBase(TNode node, ITransformer context) : base(node, context)
        {
        }

        /// <summary>
        /// Builds "SegmentTypeExtensions.Assign(ref ident, rightSide)". Scalar right sides are cast
        /// to the left element type and then to its return array type first (a cast of an int
        /// straight to RetArray&lt;double&gt; is ambiguous, since BaseArray&lt;double&gt; converts from double, too).
        /// </summary>
        protected StatementSyntax createAssignNode(IdentifierNameSyntax ident, ExpressionSyntax rightSide, int index = 0)
        {
            // index selects which right side this is. IsNonArrayRightSide must cover it, or the
            // lookup throws.
            if (IsNonArrayRightSide[index])
                if (LeftElementType.ToString() == "bool")
                    rightSide = SyntaxFactory.CastExpression(SyntaxFactory.ParseTypeName("ILNumerics.RetLogical"), SyntaxFactory.ParenthesizedExpression(rightSide));
                else
                    rightSide = SyntaxFactory.CastExpression(SyntaxFactory.ParseTypeName($"ILNumerics.RetArray<{LeftElementType}>"), SyntaxFactory.ParenthesizedExpression(SyntaxFactory.CastExpression(SyntaxFactory.ParseTypeName(LeftElementType.ToString()), SyntaxFactory.ParenthesizedExpression(rightSide))));
            else
                if (rightSide.ToString() == "default")
                if (LeftElementType.ToString() == "bool")
                    rightSide = SyntaxFactory.ParseExpression("(ILNumerics.RetLogical)null");
                else
                    rightSide = SyntaxFactory.ParseExpression($"(ILNumerics.RetArray<{LeftElementType}>)null");


            // An array right side other than the text "default" is passed unchanged. A "default"
            // becomes a typed null, for example "(ILNumerics.RetArray<double>)null" when the left
            // element type is double.
            var arg = SyntaxFactory.Argument(rightSide);

            // For ident A, element type double and scalar right side 1, this yields
            // "ILNumerics.Core.Internal.SegmentTypeExtensions.Assign(ref A,
            // (ILNumerics.RetArray<double>)((double)(1)));".
            var statementAssign = SyntaxFactory.ExpressionStatement(
                                                SyntaxFactory.InvocationExpression(
                                                  SyntaxFactory.ParseExpression("ILNumerics.Core.Internal.SegmentTypeExtensions.Assign"),
                                                  SyntaxFactory.ArgumentList(
                                                      SyntaxFactory.SeparatedList(
                                                          new[] { SyntaxFactory.Argument(SyntaxFactory.ParseExpression($"ref {ident}")),
                                                              arg
                                                          }
                                                      )
                                                  )
                                                )
                                               );

            return statementAssign;
        }
        /// <summary>
        /// Not read by createAssignNode; kept for derived transformers.
        /// </summary>
        public TypeInfo LeftArrayType { get; set; }
        /// <summary>
        /// Compared by its ToString text. Only "bool" selects RetLogical; every other type goes
        /// into RetArray&lt;T&gt;.
        /// </summary>
        public ITypeSymbol LeftElementType { get; set; }

        /// <summary>
        /// One entry per right side, addressed by the index argument of createAssignNode; true
        /// marks a scalar that needs the two casts.
        /// </summary>
        public bool[] IsNonArrayRightSide { get; set; }
    }
}
