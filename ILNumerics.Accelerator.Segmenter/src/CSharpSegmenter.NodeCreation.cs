/*
 * Builds segmenter AST nodes from Roslyn syntax for method calls and operators. parseArgument
 * finds one argument of an invocation, either by position or by name, and passes its expression to
 * a constructor delegate supplied by the caller. The create*Node helpers use it to fetch operands
 * and then hand them to a creator delegate that builds the node. The reduction helpers return null
 * when dim is missing or negative or when keepdim is not true, and they push the syntax node onto
 * the top stack of context.SegmentsNodes only after those checks pass.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using ILNumerics.Accelerator.Segmenter.AST;
using static ILNumerics.Accelerator.Segmenter.AST.ExtensionMethods;

namespace ILNumerics.Accelerator.Segmenter {
    public partial class CSharpSegmenter : Segmenter {

        /// <summary>
        /// Returns the argument at 0-based index pos, or the one written as name:, converted by
        /// constructor. The constructor receives the name, the whole node and the argument
        /// expression. A missing optional argument yields optValue, and a missing required one
        /// throws ParseException.
        /// </summary>
        internal T parseArgument<T>(int pos, string name, bool optional, SyntaxNode node, SemanticModel model,
            SegmenterContext context, Func<string, SyntaxNode /*0*/, SyntaxNode /*1*/, SemanticModel, SegmenterContext, T> constructor,
            T optValue = default(T)) {

            // Scans the arguments for one whose name-colon prefix matches p exactly after
            // trimming, and takes its second child as the value expression. Returns default(T)
            // when nothing matches, which is null for reference or nullable T.
            T findNamedArgument(string p, ArgumentListSyntax argListSyntx) {
                for (int i = 0; i < argListSyntx.ChildNodes().Count(); i++) {
                    var ch = argListSyntx.ChildNodes().ElementAt(i);
                    if (ch.ChildNodes().First() is NameColonSyntax && (((NameColonSyntax)ch.ChildNodes().First())).Name.ToString().Trim() == p) {
                        var argNode = ch.ChildNodes().ElementAt(1);
                        var res = constructor(p, node, argNode, model, context);
                        // Records the name the argument was given by, but only for Parameter
                        // results.
                        if (res is AST.Parameter param) param.ArgumentName = p;
                        return res;
                    }
                }
                return default(T);
            }

            ArgumentListSyntax argListSyntax = null;
            if (node is InvocationExpressionSyntax) {
                argListSyntax = (node as InvocationExpressionSyntax).ArgumentList;
            } else if (node is PrefixUnaryExpressionSyntax pue) {
                switch (pue.Kind()) {
                    case SyntaxKind.UnaryPlusExpression:{
                        // A leading plus is dropped and the operand is parsed as if it were
                        // written alone, so +f(x,1) is handled like f(x,1).
                        return parseArgument(pos, name, optional, pue?.Operand,
                            model, context, constructor, optValue);
                    }
                    case SyntaxKind.UnaryMinusExpression:{
                        // For unary minus, the operand itself goes to constructor as the argument,
                        // and no argument list is looked up.
                        return constructor(name, node, pue?.Operand, model, context);
                    }
                    default: throw new ParseException (node, $"Unknown prefix unary expression or not " +
                        $"supported: '{node.ToString()}'.");
                }
            } else {
                // For any other node shape, the second descendant in document order is taken as
                // the argument list. If it is not an ArgumentListSyntax, the null check below
                // throws.
                argListSyntax = node.DescendantNodes().ElementAt(1) as ArgumentListSyntax;
            }
            if (argListSyntax == null)
                throw new ParseException(node, $"Expected argument list near: '{node.ToString()}'.");
            // The list has too few entries for index pos, for example pos 3 with three arguments,
            // so the argument can only be present by name.
            if (argListSyntax.ChildNodes().Count() <= pos) {
                // find named argument
                var named = findNamedArgument(name, argListSyntax);
                if (named != null)
                    return named;
                if (optional) {
                    return optValue;
                }
                throw new ParseException(node, $"Expected '{name}' argument at position " + 
                    $"(/0-based index) #{pos}, near: '{node.ToString()}'.");
            }
            var argNode = argListSyntax.ChildNodes().ElementAt(pos);
            // Literals, identifiers and all other expressions reach constructor the same way. Only
            // a name-colon argument at this index is sent to the name search, because named
            // arguments can appear in any order.
            switch (argNode.ChildNodes().First()) {
                case LiteralExpressionSyntax c: return constructor(name, node, c, model, context);
                case IdentifierNameSyntax idn: return constructor(name, node, idn, model, context);
                case NameColonSyntax nms:{
                    var named = findNamedArgument(name, argListSyntax);
                    if (named != null)
                        return named;
                    if (optional) return optValue;
                    throw new ParseException(node, $"Missing '{name}' argument in parameter " +
                        $"list at position #{pos} in: '{node.ToString()}'.");
                }
                default: return constructor(name, node, argNode.ChildNodes().First(), model, context);
            }
        }

        private BaseNode createReductionIndexedNode(SyntaxNode node, SemanticModel model,
            SegmenterContext context, Func<BaseNode, uint, OutputArray, BaseNode> creator) {
            // dim is optional at index 1. If it is missing or negative, this helper returns null
            // without touching the context.
            long? dim = parseArgument(1, "dim", true, node, model, context, ConstructIntegerConstOrVariable);
            if (dim == null || dim < 0) return null;
            BaseNode keepdim = parseArgument(3, "keepdim", true, node, model, context, passThroughConstructor);
            if (keepdim != null) {
                // keepdim at index 3 is accepted only as a ScalarConstant whose value text parses
                // as true. Any other form rejects the node, including a non-constant or a false
                // value.
                if (!(keepdim is ScalarConstant) ||
                      !Boolean.TryParse("" + (keepdim as ScalarConstant).Value, out bool keep) || !keep) {
                    return null;
                }
            }
            // The node is registered in the current segment only after all checks have passed.
            context.SegmentsNodes.Peek().Push(node);
            BaseNode A = parseArgument(0, "A", false, node, model, context, passThroughConstructor);
            OutputArray I = parseArgument(2, "I", true, node, model, context, ConstructOutputArray);
            BaseNode res = creator(A, (UInt32)dim, I);
            return res;
        }

        private BaseNode createReductionNode(SyntaxNode node, SemanticModel model,
            SegmenterContext context, Func<BaseNode, UInt32, BaseNode> creator) {

            long? dim = parseArgument(1, "dim", true, node, model, context, ConstructIntegerConstOrVariable);
            if (dim == null || dim < 0) return null;

            // get argument position for "keepdim"
            var methodSymbol = model.GetSymbolInfo(node).Symbol as IMethodSymbol;
            // keepdim's index comes from the called method's parameters. When no parameter is
            // named keepdim, index 999 forces the argument to be found by name only.
            int argPos = getArgumentPosition("keepdim", methodSymbol);
            // keepdim defaults to true when absent. Only an explicit false rejects the node; a
            // null result does not.
            bool? keepdim = parseArgument(argPos >= 0 ? argPos : 999, 
                                          "keepdim", true, node, model, context, 
                                          ConstructBooleanConstOrVariable, true);
            if (keepdim == false) return null; 
            context.SegmentsNodes.Peek().Push(node);
            BaseNode A = parseArgument(0, "A", false, node, model, context, passThroughConstructor);
            BaseNode res = creator(A, (UInt32)dim); 
            return res;
        }

        /// <summary>
        /// Compares parameter names case-insensitively and returns the first matching index, or -1
        /// if none matches.
        /// </summary>
        private int getArgumentPosition(string name, IMethodSymbol method) {
            for (int i = 0; i < method.Parameters.Length; i++) {
                if (String.Equals(name, method.Parameters[i].Name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        private BaseNode createBinaryOperatorNode(SyntaxNode node, SemanticModel model, SegmenterContext context, Func<BaseNode, BaseNode, BaseNode> creator) {
            // Unlike the reduction helpers, this pushes the node before its operands are parsed.
            context.SegmentsNodes.Peek().Push(node);
            var A = parse(node.ChildNodes().ElementAt(0), model, context);
            var B = parse(node.ChildNodes().ElementAt(1), model, context);
            if(A.Find<ReductionNode>() != null && B.Find<ReductionNode>() != null) {
                // if A AND B contain a reduction operation (A = f(x), B = g(x)) we
                // need to terminate here and make B the new single target.
                var reduc = node.ChildNodes().ElementAt(1);
                // The right operand is replaced by the result of TryTerminateByVariable. The
                // context's SpanEnd is moved to where the right operand starts, and only then does
                // parseNew parse that operand again with the same context.
                B = TryTerminateByVariable((SyntaxNode)reduc, model);
                context.SpanEnd = reduc.SpanStart;
                parseNew ((SyntaxNode)reduc, model, context);
            }
            var res = creator(A, B);
            return res;
        }

        private BaseNode createBinaryNode(SyntaxNode node, SemanticModel model,
            SegmenterContext context, Func<BaseNode, BaseNode, BaseNode> creator) {

            context.SegmentsNodes.Peek().Push(node);
            BaseNode A = parseArgument(0, "A", false, node, model, context, passThroughConstructor);
            BaseNode B = parseArgument(1, "B", false, node, model, context, passThroughConstructor);
            if (A.Find<ReductionNode>() != null && B.Find<ReductionNode>() != null) {
                // if A AND B contain a reduction operation (A = f(x), B = g(x)) we
                // need to terminate here and make B the new single target.
                B = parseArgument(1, "B", false, node, model, context, (n,nde, cur, mdl, ctx)=> {
                    return TryTerminateByVariable(cur, model);
                });
            }
            BaseNode res = creator(A, B);
            return res;
        }

        private BaseNode createUnaryNode(SyntaxNode node, SemanticModel model, SegmenterContext context, Func<BaseNode, BaseNode> creator) {
            // Pushes the node, then parses the single required operand A at index 0.
            context.SegmentsNodes.Peek().Push(node);
            BaseNode A = parseArgument(0, "A", false, node, model, context, passThroughConstructor);
            BaseNode res = creator(A);
            return res;
        }

        private MethodInfo methodFromSymbol(IMethodSymbol symbol) {
            return null;
        }
    }
}
