/*
 * Rewrites calls to public static functions of the ILNumerics ILMath or numpy classes, declared in
 * an assembly named ILNumerics.Computing*, into calls of a CompletedAwaiter.Run_* template. The
 * new call receives the original arguments, the function as a delegate and an invocation count.
 * TryApplies resolves the call's symbol and sorts the parameters through getMethodInfo into input
 * arrays, output arrays (an array return value counts as one) and scalars. It returns a
 * transformer only when that shape is accepted by IsSupportedFunctionSignature. Process later
 * repeats the classification, builds the template name, orders the arguments with defaults filled
 * in and replaces the node; each rewrite uses one value of the context's RunInvocationCounter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using System.Diagnostics;

namespace ILNumerics.Accelerator.Segmenter.Transformers
{
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.CSharp.Syntax;

    /// <summary>
    /// Wraps one invocation node together with the method symbol it resolved to; instances come
    /// from TryApplies, which has already checked that the method's signature is supported.
    /// </summary>
    class StaticFuncTransformer : CSharpTransformer<InvocationExpressionSyntax>
    {
        public StaticFuncTransformer(InvocationExpressionSyntax node, ITransformer context, IMethodSymbol method)
            : base(node, context)
        {
            Method = method;
        }

        /// <summary>
        /// Resolved target of the invocation; Process uses it to recompute the signature, to order
        /// the arguments and to build the delegate expression.
        /// </summary>
        IMethodSymbol Method { get; set; }

        /// <summary>
        /// Decides whether a Run template exists for nIn input arrays, nOut output arrays and nScal
        /// scalars. arrayElementTypes must list the array element types first, inputs and then
        /// outputs, as getMethodInfo produces them. Example: 1_2_3 passes and 1_2_4 fails.
        /// </summary>
        internal static bool IsSupportedFunctionSignature(int nIn, int nOut, int nScal, List<string> arrayElementTypes)
        {
            if (nIn < 0 || nOut < 0 || nScal < 0)
                return false;

            // in case any array is of bool type
            // -> only limited number of input / output arguments are supported
            for (int i = 0; i < nIn + nOut; i++)
            {
                // Exact case-insensitive match on "bool", unlike the substring test in isBool.
                // Only the first nIn+nOut entries, the arrays, are checked, so a bool scalar does
                // not trigger the restricted list.
                if (arrayElementTypes[i].ToLower() == "bool")
                {
                    // With any logical array only 2_1_0, 1_1_0 and 1_1_2 are accepted, and the
                    // general table below is not consulted.
                    if (nIn == 2 && nOut == 1 && nScal == 0)
                        return true;
                    if (nIn == 1 && nOut == 1 && nScal == 0)
                        return true;
                    if (nIn == 1 && nOut == 1 && nScal == 2)
                        return true;

                    return false;
                }
            }

            // general signatures
            switch (nIn)
            {
                // No input arrays: exactly one output array and up to ten scalars.
                case 0:
                    return nOut == 1 && nScal <= 10;
                case 1:
                    // One input: an unlisted output count (0, or more than 3) breaks out of the
                    // switch and ends in false.
                    switch (nOut)
                    {
                        case 1: // 1_1_x
                            return nScal <= 8;
                        case 2:  // 1_2_x
                            return nScal <= 3;
                        case 3:  // 1_3_x
                            return nScal <= 2;
                    }
                    break;
                // Two inputs allow one or two outputs with at most two scalars.
                case 2:
                    // 2_1_x or 2_2_x
                    return (nOut == 1 || nOut == 2) && nScal <= 2;
                // nOut 0 passes here, but TryApplies rejects it separately.
                case 3:
                    return nScal == 0 && nOut <= 3;
                // Four inputs allow only 4_1_0; five or more inputs fall through to the final
                // false.
                case 4:
                    // 4_1
                    return nScal == 0 && nOut == 1;
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive substring test, so any type name containing "bool" counts as logical;
        /// Process uses it to place the L markers.
        /// </summary>
        internal static bool isBool(string v)
        {
            return v.ToLower().Contains("bool");
        }

        /// <summary>
        /// Returns a transformer for the invocation, or null when it cannot be accelerated. Only
        /// calls whose expression is a simple name (an identifier or a generic name) are
        /// considered, so a qualified call such as ILMath.sin(a) does not match here.
        /// </summary>
        public static StaticFuncTransformer TryApplies(InvocationExpressionSyntax invocSntx, ITransformer Context)
        {
            var identifier = invocSntx.Expression as SimpleNameSyntax;
            if (identifier == null)
                return null;
            // what does this thing refer to?
            SymbolInfo info = Context.Model.GetSymbolInfo(identifier);
            if (info.Symbol == null)
                return null;                        // no can do
            // is this a method?
            IMethodSymbol method = info.Symbol as IMethodSymbol;
            if (method == null)
                return null;

            // Is it an ILNumerics Static Method?
            if (method.ContainingAssembly.Name.StartsWith("ILNumerics.Computing") &&
                method.MethodKind == MethodKind.Ordinary &&
                method.DeclaredAccessibility == Accessibility.Public &&
                method.IsStatic &&
                method.ContainingNamespace.Name.Equals("ILNumerics")
                )
            {
                // Only the ILMath and numpy classes are accepted.
                if (method.ContainingSymbol.Name.Equals("ILMath") ||
                    method.ContainingSymbol.Name.Equals("numpy") 
                    )
                {
                    // Params parameters, array-typed parameters, methods whose type arguments are
                    // still open, and any ref, out or in parameter each exclude the method.
                    if (method.Parameters.Any((p) => p.IsParams || p.Type is IArrayTypeSymbol) ||
                        isOpenGenericMethod(method) ||
                        hasRefParameter(method))
                        return null;
                    // ok, generate target signature
                    List<string> genTypes = new List<string>();
                    // getMethodInfo throws InvalidOperationException when an array element type is
                    // not a value type or when parameters break the input, output, scalar order;
                    // the catch below turns that into a null result.
                    try
                    {
                        var info2 = getMethodInfo(Context.Compilation, method, genTypes);
                        // skip is set when a scalar parameter has a reference type.
                        if (info2.skip)
                            return null;
                        if (info2.nOut == 0)
                            return null;     // can this exist at all...? this function should still do _something_
                        // A function with neither input arrays nor scalars has nothing to pass to
                        // the template.
                        if (info2.nIn + info2.nScal == 0)
                            return null;
                        if (IsSupportedFunctionSignature(info2.nIn, info2.nOut, info2.nScal, genTypes))
                            return new StaticFuncTransformer(invocSntx, Context, method);
                    }
                    catch (InvalidOperationException)
                    {
                        // the signature of the method is of an unexpected kind.
                        // - skip this function
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// True for any parameter passed as ref, out or in.
        /// </summary>
        private static bool hasRefParameter(IMethodSymbol method)
        {
            return method.Parameters.Any((p) => p.RefKind != RefKind.None);
        }

        /// <summary>
        /// A non-generic method is never open; a generic one is open while any of its type
        /// arguments is still a type parameter.
        /// </summary>
        private static bool isOpenGenericMethod(IMethodSymbol method)
        {
            if (method.Arity == 0)
                return false;
            return method.TypeArguments.Any((t) => t.TypeKind == TypeKind.TypeParameter);
        }

        /// <summary>
        /// The root passed in may already differ from the tree that Node came from. GetCurrentNode
        /// looks up the node's current version there, and when it is not found the root is returned
        /// unchanged.
        /// </summary>
        public override SyntaxNode Process(SyntaxNode root)
        {
            if (root == null)
                throw new ArgumentNullException("root");
            InvocationExpressionSyntax cur = root.GetCurrentNode(Node);
            if (cur == null)
                return root;


            List<string> genTypes = new List<string>();
            // Recomputed here rather than stored; TryApplies already ran the same classification
            // for this method and accepted it.
            var info2 = getMethodInfo(Compilation, Method, genTypes);

            // genTypes[nIn] is the element type of the first output array, because getMethodInfo
            // inserts the return array at that index. A logical output replaces the output-count
            // part of the template name with "L".
            var hasLogicalParam = isBool(genTypes[info2.nIn]);
            var logicalParam = hasLogicalParam ? "L" : info2.nOut.ToString(); // [ output count | logical ]

            string singleArgType;
            int nArrayParams = info2.nIn;
            // Builds the input part of the name. With one or two inputs each logical input becomes
            // "L", e.g. a double and a bool input give "1L". Zero, three or four inputs give just
            // the count.
            switch (nArrayParams)
            {
                case 1:
                    if (isBool(genTypes[0]))
                        singleArgType = "L";
                    else
                        singleArgType = "1";
                    break;
                case 2:
                    if (isBool(genTypes[0]))
                    {
                        if (isBool(genTypes[1]))
                            singleArgType = "LL";
                        else
                            singleArgType = "L1";
                    }
                    else
                    {
                        if (isBool(genTypes[1]))
                            singleArgType = "1L";
                        else
                            singleArgType = "2";
                    }
                    break;
                default:
                    singleArgType = info2.nIn.ToString();
                    break;
            }


            // The error goes to Trace and the tree is left untouched.
            if (!IsSupportedFunctionSignature(info2.nIn, info2.nOut, info2.nScal, genTypes))
            {
                Trace.WriteLine($"Error selecting method for AIP acceleration: '{Method}' skipped, since no matching Run() function was found. " +
                           $"Searched for signature: '{info2.nIn}_{info2.nOut}_{info2.nScal} (hand.logical:{logicalParam == "L"}'.");
                return root;
            }

            // One argument per method parameter, in declaration order, with omitted optional
            // parameters filled with their defaults.
            var args = getInvocationArguments(cur);



            // the function parameters have to be put first, since the method template to be inferred
            // does not have params
            if (logicalParam == "L")
                genTypes.RemoveAt(info2.nIn);
            // Logical arrays are encoded by "L" in the name and get no type argument. Removal runs
            // from the highest index down (the output at nIn, then input 1, then input 0), so each
            // index still points at the intended entry.
            if (info2.nIn > 1 && isBool(genTypes[1]))
                genTypes.RemoveRange(1, 1);
            if (info2.nIn > 0 && isBool(genTypes[0]))
                genTypes.RemoveRange(0, 1);

            // Example: two double inputs returning a logical array give genTypes [double, double,
            // bool]. The bool at index 2 is removed, and the path becomes
            // ...CompletedAwaiter.Run_2_L_0<double,double>.
            var path = "ILNumerics.Core.Segments.Awaiter.CompletedAwaiter" +
                $".Run_{singleArgType}_{logicalParam}_{info2.nScal}";
            // When every array is logical and there are no scalars, nothing remains and the
            // template is named without type arguments, e.g. Run_L_L_0.
            if (genTypes.Count > 0)
                path += "<" + string.Join(",", genTypes) + ">";
            
            // Replace the expression with lambda expression
            ExpressionSyntax expr;
            // For generic methods the delegate expression is written out as namespace, type, name
            // and the resolved type arguments, so it does not depend on the call's own expression
            // carrying them.
            if (Method.IsGenericMethod)
            {
                expr = SyntaxFactory.ParseExpression(Method.ContainingNamespace.Name + "."
                    + Method.ContainingType.Name + '.' + Method.Name +
                    "<" + string.Join(",", Method.TypeArguments) + ">");
            }
            else
            {
                // Trivia is dropped because the expression is moved inside a new argument list.
                expr = cur.Expression.WithoutTrivia();
            }
            
            ExpressionSyntax path_ = SyntaxFactory.ParseExpression(path);
            var sep = SyntaxFactory.SeparatedList<ArgumentSyntax>();
            sep = sep.AddRange(args);
            // Argument order of the new call: the parameter values, then the function as a
            // delegate, then the invocCount named argument.
            sep = sep.Add(SyntaxFactory.Argument(expr)); // add the delegate last
            // invocCount combines the assembly file id and the running counter with a bitwise or;
            // the post-increment gives each rewritten call its own count.
            var newStmt = SyntaxFactory.InvocationExpression(path_,
                            SyntaxFactory.ArgumentList(sep.Add(SyntaxFactory.Argument(SyntaxFactory.ParseExpression(
                                $"invocCount: {Context.AssemblyFileIdIdentifier} | {Context.RunInvocationCounter++}")))));
            // Trailing trivia is taken from the invocation's parent, not from the invocation
            // itself.
            newStmt = newStmt.WithLeadingTrivia(cur.GetLeadingTrivia())
                             .WithTrailingTrivia(cur.Parent.GetTrailingTrivia());
            // put the new statement into place of the old invocation
            root = root.ReplaceNode(cur, newStmt);
            return root;
        }

        /// <summary>
        /// Returns one argument per method parameter, indexed by parameter position. Example: for
        /// f(a, b = 2, c = 3) called as f(x, c: y), the result is x, 2, y.
        /// </summary>
        private IEnumerable<ArgumentSyntax> getInvocationArguments(InvocationExpressionSyntax cur)
        {
            ArgumentSyntax[] args = new ArgumentSyntax[Method.Parameters.Length];

            // step 1: get arguments in the correct 'order' the function expects them:
            ArgumentSyntax[] inv_args = cur.ArgumentList.Arguments.ToArray();

            for (int i = 0; i < inv_args.Length; i++)
            {
                var invArg = inv_args[i];
                var argName = invArg.NameColon;
                // A named argument goes to its parameter's position with the name stripped; a
                // positional argument keeps its index i.
                if (argName != null && !string.IsNullOrEmpty(argName.ToString()))       // explicit named argument at this position
                {
                    // place this argument at its correct position: find that
                    int npos = getNamedArgPosition(Method, argName.Name.ToString());
                    args[npos] = SyntaxFactory.Argument(invArg.Expression);
                }
                else
                {
                    args[i] = invArg;        // pos argument
                }
            }

            // step 2: default for all unassigned
            var method_args = Method.Parameters.ToArray();
            for (int i = 0; i < method_args.Length; i++)
            {
                // The remaining gaps are optional parameters, and their default value is rendered
                // as source text.
                if (args[i] == null)
                {
                    var arg = method_args[i];
                    string exprValue = "";
                    object dV = arg.ExplicitDefaultValue;
                    // A cast to the parameter type is prefixed when the runtime type name of the
                    // default differs from the parameter type's name, or when the default is null.
                    // Example: an enum parameter of type E whose default is stored as the int 1
                    // yields "(E)1". A double parameter with default 2.0 yields "2" with no cast.
                    if (arg.Type.Name != dV?.GetType().Name)
                        exprValue = ("(" + arg.Type.ToString() + ")");

                    // A bool becomes the lowercase literal true or false, and a string is wrapped
                    // in double quotes. Anything else uses ToString, or "null" when there is no
                    // value, which gives "(T)null" for a null reference default.
                    if (dV is bool) exprValue += ((bool)dV).ToString().ToLower();
                    else if (dV is string v)
                    {
                        if (object.Equals(v, null))
                            exprValue += "null";
                        else exprValue += ("\"" + v + "\"");
                    }
                    else exprValue += (arg.ExplicitDefaultValue?.ToString()) ?? "null";
                    args[i] = SyntaxFactory.Argument(SyntaxFactory.ParseExpression(exprValue));
                }
            }
            return args;
        }

        /// <summary>
        /// Index of the first parameter with the given name, or -1 when no parameter has that name.
        /// </summary>
        private int getNamedArgPosition(IMethodSymbol method, string v)
        {
            var par = method.Parameters.FirstOrDefault((m) => (m.Name == v));
            var index = method.Parameters.IndexOf(par);
            return index;
        }

        /// <summary>
        /// Builds a table of signature info for the ordinary, public, static methods of the
        /// method's containing type that come from an ILNumerics.Computing assembly. The key
        /// combines the name, the three counts and the type list, e.g. "sin_1_1_0_double_double".
        /// </summary>
        private IDictionary<string, (bool skip, int nIn, int nOut, int nScal)> GetAllMethodsInfo(IMethodSymbol method)
        {
            IEnumerable<IMethodSymbol> matches = new List<IMethodSymbol>(method.ContainingType.GetMembers().Select(m => m as IMethodSymbol)).Where(m => m != null);
            matches = matches.Where((m) => m.ContainingAssembly.Name.StartsWith("ILNumerics.Computing") &&
                                               m.MethodKind == MethodKind.Ordinary &&
                                               m.DeclaredAccessibility == Accessibility.Public &&
                                               m.IsStatic &&
                                               m.ContainingNamespace.Name.Equals("ILNumerics") &&
                                               (m.ContainingSymbol.Name.Equals("numpy") || method.ContainingSymbol.Name.Equals("ILMath"))
                                     );
            Dictionary<string, (bool skip, int nIn, int nOut, int nScal)> ret = new Dictionary<string, (bool skip, int nIn, int nOut, int nScal)>();
            foreach (var m in matches)
            {
                List<string> genTypes = new List<string>();
                try
                {
                    var info2 = getMethodInfo(Compilation, m, genTypes);
                    string key = m.Name + $"_{info2.nIn}_{info2.nOut}_{info2.nScal}_" + string.Join("_", genTypes);
                    // Among overloads producing the same key, the first one found keeps its entry.
                    if (ret.ContainsKey(key))
                    {
                        // overloads with an identical signature key are ignored
                        continue;
                    }
                    ret.Add(key, info2);
                }
                catch (InvalidOperationException)
                {
                    // the signature of the method is of an unexpected kind.
                    // - skip this function
                }
            }
            return ret;
        }

        /// <summary>
        /// Walks the parameters in order, counting input arrays, output arrays and scalars, and
        /// appends each element or scalar type to genTypes. Input arrays must come first, then
        /// output arrays, then scalars. A parameter out of that order, or an array whose element
        /// type is not a value type, throws InvalidOperationException. Untyped BaseArray parameters
        /// are neither counted nor listed.
        /// </summary>
        internal static (bool skip, int nIn, int nOut, int nScal) getMethodInfo(Compilation compilation, IMethodSymbol method, List<string> genTypes)
        {
            // iterate the methods signature to select the corresponding ILNumerics Run template function:
            bool skip = false;
            int nIn = 0;            // number of input arrays
            int nOut = 0;           // number of output arrays
            int nScal = 0;          // number of scalar parameters
            ITypeSymbol elementType;
            foreach (IParameterSymbol param in method.Parameters)
            {
                if (isInputArrayParameter(compilation, param, out elementType))
                {
                    if (!elementType.IsValueType)
                        throw new InvalidOperationException("Non-value type found as element type of input array. Skipping this function for acceleration. Method: " + method.ToString() + " Argument: " + param.ToString() + ".");
                    if (nOut > 0)
                        throw new InvalidOperationException("Invalid / unexpected order of parameters found! Input array parameter '" + param.ToString() + "' may not follow after any ouput array parameter!");
                    if (nScal > 0)
                        throw new InvalidOperationException("Invalid / unexpected order of parameters found! Input array parameter '" + param.ToString() + "' may not follow after any scalar parameter!");
                    nIn++;
                    genTypes.Add(elementType.ToString());
                }
                else
                {
                    if (isOutputArrayParameter(compilation, param.Type, out elementType, method))
                    {
                        if (!elementType.IsValueType)
                            throw new InvalidOperationException("Non-value type found as element type of input array. Skipping this function for acceleration. Method: " + method.ToString() + " Argument: " + param.ToString() + ".");
                        if (nScal > 0)
                            throw new InvalidOperationException("Invalid / unexpected order of parameters found! Output array parameter '" + param.ToString() + "' may not follow after any scalar parameter!");
                        nOut++;                                // output arrays may follow input arrays
                        genTypes.Add(elementType.ToString());
                    }
                    else
                    {
                        if (isUntypedBaseArrayParameter(compilation, param))
                        {
                            // ignored
                            continue;
                        }
                        else
                        {
                            // A reference-type scalar is still counted and listed, but it sets
                            // skip so that TryApplies rejects the method.
                            if (!param.Type.IsValueType)
                                skip = true;            // skip this method, since accelerator Run templates only support value types
                            nScal++;
                            genTypes.Add(param.Type.ToString());
                        }
                    }
                }
            }
            // check if this method is returning any new arrays
            if (method.ReturnType != null)
            {
                // An array return value counts as one more output. Its element type is inserted at
                // index nIn, ahead of the output parameters' types. Example: f(InArray<double> a,
                // OutArray<double> b, int n) returning RetArray<float> yields [double, float,
                // double, int] with counts 1, 2, 1.
                if (isOutputArrayParameter(compilation, method.ReturnType, out elementType, method))
                {
                    if (!elementType.IsValueType)
                        throw new InvalidOperationException($"Non-value type found as element type of the return array. Skipping this function for acceleration. Method: {method.ToString()} Returns: {method.ReturnType}.");
                    genTypes.Insert(nIn, elementType.ToString());   // inject the return value as output parameter after inarray occurences
                    nOut++;
                }
            }
            return (skip, nIn, nOut, nScal);
        }

        /// <summary>
        /// True only for the non-generic ILNumerics.BaseArray; the parameter type is compared by
        /// its original definition.
        /// </summary>
        private static bool isUntypedBaseArrayParameter(Compilation compilation, IParameterSymbol param)
        {
            var untypedArr = compilation.GetTypeByMetadataName("ILNumerics.BaseArray");
            var arrType = param.Type as INamedTypeSymbol;
            var origDef = arrType?.OriginalDefinition;
            if (origDef != null && origDef.Equals(untypedArr, SymbolEqualityComparer.Default))
                return true;
            return false;
        }

        /// <summary>
        /// Input arrays are InArray&lt;T&gt;, BaseArray&lt;T&gt; or the six-parameter
        /// ConcreteArray. In each case the element type is the first type argument; elementType is
        /// null when the result is false.
        /// </summary>
        private static bool isInputArrayParameter(Compilation compilation, IParameterSymbol param, out ITypeSymbol elementType)
        {
            var inType = compilation.GetTypeByMetadataName("ILNumerics.InArray`1");
            var inType1 = compilation.GetTypeByMetadataName("ILNumerics.Core.Arrays.ConcreteArray`6");
            var inType2 = compilation.GetTypeByMetadataName("ILNumerics.BaseArray`1");
            var paramType = param.Type as INamedTypeSymbol;
            var paramOrigDef = paramType?.OriginalDefinition;
            if (paramOrigDef != null)
            {
                if (paramOrigDef.Equals(inType, SymbolEqualityComparer.Default) ||
                    paramOrigDef.Equals(inType1, SymbolEqualityComparer.Default) ||
                    paramOrigDef.Equals(inType2, SymbolEqualityComparer.Default))
                {
                    elementType = paramType.TypeArguments[0];
                    return true;
                }
            }
            elementType = null;

            return false;
        }

        /// <summary>
        /// Takes a type rather than a parameter, so it also serves for return types.
        /// OutArray&lt;T&gt; and RetArray&lt;T&gt; yield T, RetLogical yields System.Boolean, and a
        /// type parameter named RetT yields that type parameter itself.
        /// </summary>
        private static bool isOutputArrayParameter(Compilation compilation, ITypeSymbol param,
                                                   out ITypeSymbol elementType, IMethodSymbol method)
        {
            var outType = compilation.GetTypeByMetadataName("ILNumerics.OutArray`1");
            var retType = compilation.GetTypeByMetadataName("ILNumerics.RetArray`1");
            var retArr = compilation.GetTypeByMetadataName("ILNumerics.RetLogical");
            var paramType = param as INamedTypeSymbol;
            var retParamType = param as ITypeParameterSymbol;
            if (paramType != null)
            {
                var paramOrigDef = paramType?.OriginalDefinition;
                if (paramOrigDef != null)
                {
                    if (paramOrigDef.Equals(outType, SymbolEqualityComparer.Default) ||
                        paramOrigDef.Equals(retType, SymbolEqualityComparer.Default))
                    {
                        elementType = paramType.TypeArguments[0];
                        return true;
                    }
                    else if (paramOrigDef.Equals(retArr, SymbolEqualityComparer.Default))    // class RetLogical. special case !
                    {
                        // return value of type logical. mandates a type change of result
                        // compared to any input arrays (bool) into something else (double)!
                        elementType = compilation.GetTypeByMetadataName("System.Boolean");   // it is a plain class in this instance (bool data type)
                        return true;
                    }
                }
            }
            else if (retParamType != null)              // RetT<X> typed return array
            {
                // if this is the *second* pass of iteration after redef of the wrapper function to handle: 
                // then the return type has been changed from generic RetT<S> to a closed type, e.g. RetT<double>.
                // the adjusted wrapper function then uses the underlying type to coerce the arrays out type in code:
                // `ConcreteArray<double> arr = (out_array as IFunctionReturnArg<double>).Value;
                if (retParamType?.MetadataName == "RetT")
                {
                    elementType = retParamType;
                    return true;
                }
            }
            // Any other type, such as a plain scalar, is not an output array.
            elementType = null;
            return false;
        }

    }
}
