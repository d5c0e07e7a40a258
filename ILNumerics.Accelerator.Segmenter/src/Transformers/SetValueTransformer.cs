using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ILNumerics.Accelerator.Segmenter.Transformers
{
    /// <summary>
    /// Rewrites A.SetValue(value, i0, i1, ...) on an array variable into a call of the built-in SR1
    /// segment, as <see cref="SetIndexerTransformer"/> does for A[i0, i1, ...] = value; the scalar
    /// integer indices go packed in _params&lt;long&gt;.
    /// </summary>
    internal class SetValueTransformer : CSharpTransformer<InvocationExpressionSyntax>
    {
        public ITypeSymbol ElementType { get; private set; }

        public bool NonArrayValue { get; private set; }

        public bool TargetsLongIndices { get; private set; }

        public SetValueTransformer(InvocationExpressionSyntax node, ITransformer context)
            : base(node, context)
        {
        }

        /// <summary>
        /// Factory: A.SetValue(value, i0, ...) with 1 to 7 scalar integer indices, or null.
        /// </summary>
        public static ITransformer TryApplies(InvocationExpressionSyntax invocation, ITransformer Context)
        {
            var args = invocation.ArgumentList.Arguments;
            if (args.Count > 8 || !args.Skip(1).All(a => isScalarIntegerExpression(a, Context)))
            {
                return null;
            }
            return create(invocation, Context, true);
        }

        /// <summary>
        /// An instance for A.Member(value, indices...) with positional arguments on a plain identifier A of
        /// a mutable array type; null for any other call.
        /// </summary>
        internal static SetValueTransformer create(InvocationExpressionSyntax invocation, ITransformer Context, bool longIndices)
        {
            var array = (invocation.Expression as MemberAccessExpressionSyntax)?.Expression as IdentifierNameSyntax;
            var args = invocation.ArgumentList.Arguments;
            if (array == null || args.Count < 2 || args.Any(a => a.NameColon != null))
            {
                return null;
            }
            if (!isArrayVariableOrType(array, Context, out ITypeSymbol elementType, out TypeInfo arrayType, "ILNumerics.Core.Arrays.Mutable`6", ""))
            {
                return null;
            }
            return new SetValueTransformer(invocation, Context)
            {
                ElementType = elementType,
                NonArrayValue = !isArrayVariableOrType(args[0].Expression, Context, out ITypeSymbol valueType, out TypeInfo valueArrayType, "ILNumerics.BaseArray", ""),
                TargetsLongIndices = longIndices
            };
        }

        public override SyntaxNode Process(SyntaxNode root)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }
            var current = root.GetCurrentNode(Node);
            if (current == null)
            {
                throw new ArgumentException(string.Format("Error modifying syntax tree: '{0}' was not found in the current tree.", Node));
            }
            var array = ((MemberAccessExpressionSyntax)current.Expression).Expression.WithoutTrivia();
            var args = current.ArgumentList.Arguments;
            var value = args[0].Expression;
            // as for A[i] = value: a scalar value is cast to the element type and to its return array type
            if (NonArrayValue)
            {
                var arrayTypeName = ElementType.ToString() == "bool" ? "ILNumerics.RetLogical" : $"ILNumerics.RetArray<{ElementType}>";
                value = SyntaxFactory.CastExpression(SyntaxFactory.ParseTypeName(arrayTypeName), SyntaxFactory.ParenthesizedExpression(
                            SyntaxFactory.CastExpression(SyntaxFactory.ParseTypeName(ElementType.ToString()), SyntaxFactory.ParenthesizedExpression(value))));
            }
            var invocCount = SyntaxFactory.Argument(SyntaxFactory.NameColon("invocCount"), default,
                SyntaxFactory.ParseExpression($"{Context.AssemblyFileIdIdentifier} | {Context.RunInvocationCounter++}"));
            var nullArg = SyntaxFactory.Argument(SyntaxFactory.LiteralExpression(SyntaxKind.NullLiteralExpression));
            var routineArgs = SyntaxFactory.SeparatedList(new[] { SyntaxFactory.Argument(value), SyntaxFactory.Argument(array) });
            if (TargetsLongIndices)
            {
                // value, array, indices wrapped in _params<long>, reuse, counter
                var indices = SyntaxFactory.InvocationExpression(SyntaxFactory.ParseExpression("_params<long>.Get"),
                    SyntaxFactory.ArgumentList(SyntaxFactory.SeparatedList(args.Skip(1))));
                routineArgs = routineArgs.AddRange(new[] { SyntaxFactory.Argument(indices), nullArg, invocCount });
            }
            else
            {
                // value, array, reuse, counter, then the indices as they were written
                routineArgs = routineArgs.AddRange(new[] { nullArg, invocCount }).AddRange(args.Skip(1));
            }
            SyntaxNode newRoutine = SyntaxFactory.InvocationExpression(
                SyntaxFactory.ParseExpression("ILNumerics.Core.Segments.BuiltIn.SR1.Instance.Run"),
                SyntaxFactory.ArgumentList(routineArgs));
            newRoutine = newRoutine.WithLeadingTrivia(current.GetLeadingTrivia())
                                   .WithTrailingTrivia(current.GetTrailingTrivia());
            return root.ReplaceNode(current, newRoutine);
        }
    }

    /// <summary>
    /// Rewrites A.SetRange(value, i0, i1, ...) on an array variable into the general form of the SR1 call,
    /// which takes indices of any kind.
    /// </summary>
    internal static class SetRangeTransformer
    {
        public static ITransformer TryApplies(InvocationExpressionSyntax invocation, ITransformer Context)
        {
            return SetValueTransformer.create(invocation, Context, false);
        }
    }
}
