/*
 * Rewrites a comparison between ILNumerics arrays, such as a == b or a < b, into a call of
 * ILNumerics.Core.Segments.Awaiter.CompletedAwaiter.Run_*. The call receives both operands, the
 * matching ILMath function and an invocation id. TryApplies runs during collection: it checks that
 * the expression and at least one operand are BaseArray-derived, and maps the operator to a
 * two-parameter ILMath function. It returns a transformer only when StaticFuncTransformer reports
 * a supported signature. Process runs later on the tracked root, rebuilds the Run method name from
 * the function's parameter types and replaces the node.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

#pragma warning disable RS1035 // Do not use APIs banned for analyzers

namespace ILNumerics.Accelerator.Segmenter.Transformers {
    class BinaryArrayFuncTransformer : CSharpTransformer<BinaryExpressionSyntax> {


        /// <summary>
        /// Compilation, semantic model and segmenter context come from the collecting transformer,
        /// so this instance shares its invocation counter and file id.
        /// </summary>
        public BinaryArrayFuncTransformer(BinaryExpressionSyntax node, ITransformer context, IMethodSymbol method) 
            : base(node, context) {
            Method = method; 
        }

        /// <summary>
        /// The ILMath comparison function picked by TryApplies; Process reads its parameter info
        /// again and names it in the generated call.
        /// </summary>
        private IMethodSymbol Method { get; set; }
        
        /// <summary>
        /// Entry point. 
        /// Try applying a transformation of a BaseArray binary operator to a variant IL func
        /// </summary>
        /// <param name="binExpr"></param>
        /// <param name="Context"></param>
        /// <returns></returns>
        public static BinaryArrayFuncTransformer TryApplies(BinaryExpressionSyntax binExpr, ITransformer Context) {
            /// checks if left and right types are compatible with operator
            ITypeSymbol arrayGenericType; TypeInfo typeInfo; ITypeSymbol elementType;
            // The expression's own result type must derive from BaseArray with a numeric or
            // logical element, so comparisons yielding a plain bool are left alone.
            if (!isArrayVariableOrType(binExpr, Context, out arrayGenericType, out typeInfo, "ILNumerics.BaseArray")) return null;
            var left = binExpr.Left; var right = binExpr.Right;
            // The non-short-circuit & evaluates both checks, so lType and rType are always
            // assigned. The node is rejected only when neither operand is an array, and a scalar
            // side leaves its type null.
            if (!isArrayVariableOrType(left, Context, out ITypeSymbol lType, out typeInfo, "ILNumerics.BaseArray") &
                !isArrayVariableOrType(right, Context, out ITypeSymbol rType, out typeInfo, "ILNumerics.BaseArray")) return null;
            /// look for matching functions in ILMath.  If found, query attributes, and see if a matching Segment exit.
            IMethodSymbol method = null;
            // Only the six comparison operators map to ILMath functions; any other binary operator
            // returns null here.
            switch(binExpr.Kind()) {
                case SyntaxKind.EqualsExpression: method = getMethod("eq", lType, rType); break;
                case SyntaxKind.NotEqualsExpression: method = getMethod("neq", lType, rType); break;
                case SyntaxKind.LessThanOrEqualExpression: method = getMethod("le", lType, rType); break;
                case SyntaxKind.LessThanExpression: method = getMethod("lt", lType, rType); break;
                case SyntaxKind.GreaterThanOrEqualExpression: method = getMethod("ge", lType, rType); break;
                case SyntaxKind.GreaterThanExpression: method = getMethod("gt", lType, rType); break;
                default:
                /// binary operator not supported
                    return null;
            }
            // No ILMath overload matched the operand types.
            if (method == null) return null;
            var name = method.ToString();
            var funcsource = new List<string>();
            try {
                // A failed lookup, a function without outputs, or one with neither inputs nor a
                // value/logical difference count is rejected. An InvalidOperationException from
                // the lookup is also treated as no match.
                var (err, inParameterCount, outParameterCount, valLogDifferences) = StaticFuncTransformer.getMethodInfo(Context.Compilation, method, funcsource);
                if (err) return null;
                if (outParameterCount == 0) return null;
                if (inParameterCount + valLogDifferences == 0) return null;
                if (StaticFuncTransformer.IsSupportedFunctionSignature(inParameterCount, outParameterCount, valLogDifferences, funcsource))
                    return new BinaryArrayFuncTransformer(binExpr, Context, method);
            } catch (InvalidOperationException) { }
            return null;

            // Builds BaseArray<T> from the array operand's element type. Returns the first ILMath
            // member with this name and exactly two parameters whose array-side parameters equal
            // that type; a scalar side's parameter type is not checked.
            IMethodSymbol getMethod(string funcName, ITypeSymbol leftType, ITypeSymbol rightType) {
                var ilmath = Context.Compilation.GetTypeByMetadataName("ILNumerics.ILMath");
                if (ilmath == null) return null;
                INamedTypeSymbol argType = null;
                if (leftType != null) {
                    argType = Context.Compilation.GetTypeByMetadataName("ILNumerics.BaseArray`1").Construct(leftType);
                }
                if (rightType != null) {
                    if (argType != null) {
                        // When both sides are arrays their element types must be identical, e.g.
                        // double against float yields no method.
                        if (!rightType.Equals(leftType, SymbolEqualityComparer.Default)) return null;
                    } else {
                        argType = Context.Compilation.GetTypeByMetadataName("ILNumerics.BaseArray`1").Construct(rightType);
                    }
                }
                if (argType == null) return null;
                foreach (var member in ilmath.GetMembers(funcName)) {
                    var candidate = member as IMethodSymbol;
                    if (candidate == null || candidate.Parameters.Length != 2) continue;
                    if (leftType != null && !candidate.Parameters[0].Type.Equals(argType, SymbolEqualityComparer.Default)) continue;
                    if (rightType != null && !candidate.Parameters[1].Type.Equals(argType, SymbolEqualityComparer.Default)) continue;
                    return candidate;
                }
                return null;
            }
        }

 

        public override SyntaxNode Process(SyntaxNode root) {
            if (root == null) throw new ArgumentNullException("root");
            // Node is the original syntax node, so root must have been passed through TrackNodes;
            // if the node is no longer found, root is returned unchanged.
            var current = root.GetCurrentNode(Node);
            if (current == null) return root;
            /// order of the parameters is not the call order
            /// but rather: [in]* [out]* [val log difference]
            var funcsource = new List<string>();
            var (err, inParameterCount, outParameterCount, logicalAtPos) = StaticFuncTransformer.getMethodInfo(Compilation, Method, funcsource);
            // funcsource[inParameterCount] is the first output type; a bool output gives the
            // postfix "L", otherwise the output count is used.
            string ipostfix = StaticFuncTransformer.isBool(funcsource[inParameterCount]) ? "L" : outParameterCount.ToString();
            string opostfix;
            // The input postfix marks each bool input with "L" and others by count, e.g. two
            // inputs (bool, double) give "L1", two non-bool inputs give "2".
            switch (inParameterCount) {
                case 1: opostfix = StaticFuncTransformer.isBool(funcsource[0]) ? "L" : "1"; break;
                case 2:
                    if (StaticFuncTransformer.isBool(funcsource[0])) {
                        if (StaticFuncTransformer.isBool(funcsource[1])) {
                            opostfix = "LL";
                        } else {
                            opostfix = "L1";
                        }
                    } else {
                        if (StaticFuncTransformer.isBool(funcsource[1])) {
                            opostfix = "1L";
                        } else {
                            opostfix = "2";
                        }
                    }
                    break;
                default:
                    opostfix = inParameterCount.ToString();
                    break;
            }
            // An unsupported signature leaves the tree untouched and only writes a trace message.
            if (!StaticFuncTransformer.IsSupportedFunctionSignature(inParameterCount, outParameterCount, logicalAtPos, funcsource)) {
                Trace.WriteLine($"Error selecting method for AIP acceleration: '{Method}' skipped, since no matching Run() function was found. Searched for signature: '{inParameterCount}_{outParameterCount}_{logicalAtPos} (hand.logical:{ipostfix=="L"}'.");
                return root;
            }
            /// prepare argument list
            var args = new[] { SyntaxFactory.Argument((current.ChildNodes().ElementAt(0) as ExpressionSyntax)),
                                    SyntaxFactory.Argument((current.ChildNodes().ElementAt(1) as ExpressionSyntax))};
            // Bool types are dropped from the generic argument list, since the L postfixes already
            // encode them. Index 1 is removed before index 0 so the earlier index stays valid.
            // Trace: two double inputs with a bool output give ipostfix "L" and opostfix "2";
            // removing the output entry leaves the two double types as generic arguments of
            // Run_2_L_{logicalAtPos}.
            if (ipostfix == "L") { funcsource.RemoveAt(inParameterCount); }
            if (inParameterCount > 1 && StaticFuncTransformer.isBool(funcsource[1])) { funcsource.RemoveRange(1, 1); }
            if (inParameterCount > 0 && StaticFuncTransformer.isBool(funcsource[0])) { funcsource.RemoveRange(0, 1); }
            string computeExpression = $"ILNumerics.Core.Segments.Awaiter.CompletedAwaiter" + $".Run_{opostfix}_{ipostfix}_{logicalAtPos}";
            if (funcsource.Count > 0) {
                computeExpression += $"<{string.Join(",", funcsource)}>";
            }
            // Only the last segment of the containing namespace is used, followed by type name,
            // method name and any type arguments; this method group is passed as the function
            // argument.
            var methodIdent = SyntaxFactory.ParseExpression($"{Method.ContainingNamespace.Name}.{Method.ContainingType.Name}.{Method.Name}" +
                            (Method.IsGenericMethod ? $"<{string.Join(",", Method.TypeArguments)}>" : ""));
            var compExpr = SyntaxFactory.ParseExpression(computeExpression);
            var argList = SyntaxFactory.SeparatedList<ArgumentSyntax>();
            argList = argList.AddRange(args);
            argList = argList.Add(SyntaxFactory.Argument(methodIdent));
            // The invocCount argument combines the file id with a counter incremented on each
            // rewrite, so every generated call site gets its own value.
            var invoc = SyntaxFactory.InvocationExpression(compExpr,
                                    SyntaxFactory.ArgumentList(argList.Add(
                                        SyntaxFactory.Argument(SyntaxFactory.ParseExpression($"invocCount: {Context.AssemblyFileIdIdentifier} | {Context.RunInvocationCounter++}"))
                                        )));
            /// preserve trivia
            invoc = invoc.WithLeadingTrivia(current.GetLeadingTrivia()).WithTrailingTrivia(current.Parent.GetTrailingTrivia());
            /// finally insert the transformation
            return root.ReplaceNode(current, invoc);
        }
    }
}
