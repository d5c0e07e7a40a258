using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ILNumerics.Accelerator.Segmenter {
    internal static class SyntaxFactoryExtensions {
        extension(SyntaxFactory) {
            /// <summary>
            /// Roslyn's <see cref="SyntaxFactory.ParseExpression(string, int, ParseOptions, bool)"/>; with
            /// <paramref name="throwOnFailure"/> set, text that does not parse as an expression throws
            /// instead of giving a tree with errors.
            /// </summary>
            public static ExpressionSyntax ParseExpression(string text, bool throwOnFailure) {
                var expression = SyntaxFactory.ParseExpression(text);
                if (throwOnFailure && expression.ContainsDiagnostics)
                    throw new ArgumentException($"'{text}' is not a C# expression: " + expression.GetDiagnostics().First().GetMessage());
                return expression;
            }
        }
    }
}
