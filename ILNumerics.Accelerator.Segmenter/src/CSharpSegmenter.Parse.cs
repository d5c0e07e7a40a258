/*
 * Turns Roslyn syntax nodes into the segmenter's AST nodes for ILNumerics array expressions. parse
 * is the recursive entry point. It skips nodes in disabled regions and sends invocations, binary
 * and prefix-unary expressions to ConstructOperation. It unwraps parentheses. While a segment is
 * open on the context's SegmentsNodes stack, it turns any other node into a leaf through
 * TryTerminateByVariable. The leaf classifiers (isILNArrayType, isScalarNumericConstant,
 * isScalarNumericVariable) read the semantic model's type info and map Roslyn type display strings
 * to CLR types; they catch ConvertToCLRType's NotSupportedException and treat it as "no match".
 * The remaining helpers read out-array, integer and boolean arguments from literal or constant
 * syntax.
 */
using System;
using System.Linq;
using ILNumerics.Accelerator.Messages;
using ILNumerics.Accelerator.Segmenter.AST;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;


namespace ILNumerics.Accelerator.Segmenter
{
    using static ACClientCommonStrings;

    public partial class CSharpSegmenter : Segmenter
    {
        /// <summary>
        /// parse takes an <see cref="SyntaxNode"/> instance and collects information from it,
        /// which can run on the ILNumerics.Accelerator specific platforms.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="model">Semantic information about <paramref name="node"/>.</param>
        /// <returns>AST information constructed for CLRDotNet</returns>
        private BaseNode parse(SyntaxNode node, SemanticModel model, SegmenterContext context)
        {
            // A node that starts inside a region whose setting is disabled yields no AST at all.
            // Neither the transformer check nor the segment bookkeeping below runs for it.
            if (context.FindSettingAt(node.Span.Start).Enabled == false)
                return null;
            BaseNode operation = null;
            // The transformer decides whether this node is collected. When ignore is set, the
            // switch is skipped, and the node can still become a leaf through the block below.
            context.Transformer.CheckCollectNode(node, out bool ignore);
            if (!ignore) {
                switch (node) {
                    case InvocationExpressionSyntax n3:
                        operation = ConstructOperation(n3, model, context);
                        break;
                    case BinaryExpressionSyntax n2s:
                        operation = ConstructOperation(n2s, model, context);
                        break;
                    // Parentheses add no AST node: the inner expression is parsed directly, so `(a
                    // + b)` gives the same result as `a + b`.
                    case ParenthesizedExpressionSyntax nn:
                        operation = parse(nn.Expression, model, context);
                        break;
                    case PrefixUnaryExpressionSyntax pre:
                            operation = ConstructOperation(pre, model, context);
                        break;
                    default:
                        break;
                }
            }
            // A node that produced no operation is turned into a leaf only while the segment on
            // top of the SegmentsNodes stack already holds entries; otherwise null is returned. In
            // that case the node is also handed to parseNew, and SpanEnd is only ever moved
            // forward, to at least this node's start.
            if (context.SegmentsNodes.Peek().Count > 0 && operation == null) {
                operation = TryTerminateByVariable(node, model);
                parseNew(node, model, context);
                context.SpanEnd = Math.Max(node.SpanStart, context.SpanEnd);
            }
            return operation;
        }

        /// <summary>
        /// Classifies a leaf in a fixed order: ILNumerics array first, then scalar constant, then
        /// scalar variable. Because of this order, an identifier bound to a const value becomes a
        /// ScalarConstant rather than a ScalarVariable. Returns null when the node has no type or
        /// matches none of the three.
        /// </summary>
        private BaseNode TryTerminateByVariable(SyntaxNode node, SemanticModel model) {
            BaseNode operation = null;
            var tpinfo = model.GetTypeInfo(node);
            if (tpinfo.Type != null) {
                // The converted type is tried as well, so an expression implicitly converted to an
                // ILNumerics array at this position still counts as an input array. The shared out
                // variable receives the element type from whichever check succeeds.
                if (isILNArrayType(tpinfo.Type as INamedTypeSymbol, out Type elementType4Type)
                    || isILNArrayType(tpinfo.ConvertedType as INamedTypeSymbol, out elementType4Type)) {
                    operation = new InputArray(node.ToString(), elementType4Type, node);
                }
                else if (isScalarNumericConstant(node, model, tpinfo.Type as INamedTypeSymbol, out Type exprType, out object Value)) {
                    // getTargetElementType receives the constant's own CLR type; ScalarConstant
                    // keeps both the target type and the expression type together with the value.
                    Type tType = getTargetElementType(node, model, exprType);
                    operation = new ScalarConstant(tType, exprType, Value) { Tag = node };
                }
                else if (isScalarNumericVariable(node, model, tpinfo.Type as INamedTypeSymbol, out Type varType, out string name)) {
                    Type tType = getTargetElementType(node, model, varType);
                    // As with input arrays, the variable is named by the node's source text; the
                    // last constructor argument is passed as null.
                    operation = new ScalarVariable(node.ToString(), tType, varType, null) { Tag = node };
                }
            }
            return operation;
        }

        /// <summary>
        /// Mapping is by the symbol's display string. Only the listed keywords, their nullable
        /// forms, the two ILNumerics complex types and the StorageOrders enum are known. Any other
        /// type, including bool, decimal and other enums, throws NotSupportedException, which the
        /// classifiers below catch and treat as "not a scalar".
        /// </summary>
        private Type ConvertToCLRType(ITypeSymbol type) {
            switch (type.ToString()) {
                case "double": return typeof(double);
                case "float": return typeof(float);
                case "long": return typeof(long);
                case "ulong": return typeof(ulong);
                case "uint": return typeof(uint);
                case "int": return typeof(int);
                case "ushort": return typeof(ushort);
                case "short": return typeof(short);
                case "byte": return typeof(byte);
                case "sbyte": return typeof(sbyte);
                case "ILNumerics.complex": return typeof(ILNumerics.complex);
                case "ILNumerics.fcomplex": return typeof(ILNumerics.fcomplex);
                case "double?": return typeof(double?);
                case "float?": return typeof(float?);
                case "long?": return typeof(long?);
                case "ulong?": return typeof(ulong?);
                case "uint?": return typeof(uint?);
                case "int?": return typeof(int?);
                case "ushort?": return typeof(ushort?);
                case "short?": return typeof(short?);
                case "byte?": return typeof(byte?);
                case "sbyte?": return typeof(sbyte?);
                case "ILNumerics.complex?": return typeof(ILNumerics.complex?);
                case "ILNumerics.fcomplex?": return typeof(ILNumerics.fcomplex?);
                case "ILNumerics.StorageOrders": return typeof(ILNumerics.StorageOrders);
                default:
                    throw new NotSupportedException("Type: " + type.ToString() + " is not (yet) supported.");
            }
        }

        /// <summary>
        /// Computes the element type of a prefix expression from its operand's type.
        /// </summary>
        private Type ConvertToRaisedCLRType(Type type, PrefixUnaryExpressionSyntax expr)
        {
            if (expr.Kind() == SyntaxKind.BitwiseNotExpression)
                return type;  // ~x preserves type
            // Unary minus widens unsigned types to a signed type that can hold the negated value:
            // uint becomes long, ushort becomes int and byte becomes short. ulong has no such type
            // and is rejected. sbyte, short, int, long, float, double and the complex types keep
            // their type.
            if (expr.Kind() == SyntaxKind.UnaryMinusExpression) {
                if (type == typeof(ulong))
                    throw new NotSupportedException("Invalid negation: type 'ulong' cannot be prefixed with '-'.");
                else if (type == typeof(uint))
                    return typeof(long);
                else if (type == typeof(ushort))
                    return typeof(int);
                else if (type == typeof(byte))
                    return typeof(short);
                return type;
            }
            // Any other prefix operator, such as unary plus, ends here with
            // NotImplementedException.
            throw new NotImplementedException($"{expr.Kind()} is not implemented yet.", null);
        }

        /// <summary>
        /// Recognizes a bare `X.Dispose()` call on an ILNumerics array. The callee must be a member
        /// access named Dispose and the argument list must be empty. On success, node is replaced
        /// through the ref parameter by the receiver X, so the caller continues with the array
        /// expression. On every other path, node is left unchanged and false is returned.
        /// </summary>
        private bool isReturnValueUnused(ref SyntaxNode node, SemanticModel model)
        {
            if (node is InvocationExpressionSyntax invoc && invoc.ChildNodes().Count() == 2) {
                if ((invoc.ChildNodes().ElementAt(0) as MemberAccessExpressionSyntax)?.Name.ToString() != "Dispose"
                    || (invoc.ChildNodes().ElementAt(1) as ArgumentListSyntax)?.Arguments.Count > 0)
                    return false;
                var iloc = (invoc.ChildNodes().First() as MemberAccessExpressionSyntax)?.Expression;
                if (iloc != null) {
                    var tinfo = model.GetTypeInfo(iloc);
                    if (tinfo.Type != null && isILNArrayType(tinfo.Type as INamedTypeSymbol, out Type tpType)) {
                        node = iloc;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the given syntax node is a scalar numeric variable
        /// </summary>
        /// <param name="node">The current syntax tree node</param>
        /// <param name="model">Semantic model - (type information)</param>
        /// <param name="name">out parameter containing the name of the variable</param>
        /// <returns>True, if node is a scalar numeric variable; False, if not.</returns>
        private bool isScalarNumericVariable(SyntaxNode node, SemanticModel model, INamedTypeSymbol namedTypeSymbol, out Type elementType, out string name)
        {
            // A prefix expression is a scalar variable when its operand is. The operand is checked
            // against the type symbol of the whole expression, and its type is then raised for the
            // operator. Example: for `-u` with u of type uint, the operand maps to uint and the
            // result becomes long. An operator other than - or ~ on a supported scalar throws from
            // ConvertToRaisedCLRType instead of returning false.
            if (node is PrefixUnaryExpressionSyntax pre) {
                bool res = isScalarNumericVariable(pre.Operand, model, namedTypeSymbol, out elementType, out name);
                if (res) {
                    elementType = ConvertToRaisedCLRType(elementType, pre);
                    return true;
                }
                else return false;
            }
            // Any non-generic value-type expression qualifies, not only identifiers, as long as
            // the node's own type maps in ConvertToCLRType. The returned name is the node's source
            // text.
            if (namedTypeSymbol != null && namedTypeSymbol.Arity == 0 && namedTypeSymbol.IsValueType) {
                var tinfo = model.GetTypeInfo(node);
                try {
                    elementType = ConvertToCLRType(tinfo.Type);
                    name = node.ToString();
                    return true;
                }
                catch (NotSupportedException) {
                    // just ignore
                }
            }
            // Nullable<T> is recognized by arity and name; ConvertToCLRType then matches display
            // strings such as `double?`.
            if (namedTypeSymbol != null && namedTypeSymbol.Arity == 1 && namedTypeSymbol.Name == "Nullable") {
                // handle nullables
                var tinfo = model.GetTypeInfo(node);
                try {
                    elementType = ConvertToCLRType(tinfo.Type);
                    name = node.ToString();
                    return true;
                }
                catch (NotSupportedException) {
                    // just ignore
                }
            }
            // Both out values are null whenever false is returned.
            elementType = null;
            name = null;
            return false;
        }

        /// <summary>
        /// Determines whether the given syntax node is a scalar numeric constant
        /// </summary>
        /// <param name="node">The current syntax tree node</param>
        /// <param name="model">Semantic model - (type information)</param>
        /// <param name="Value">out parameter containing the value that should be set to the scalar</param>
        /// <returns>True, if node is a scalar numeric constant; False, if not.</returns>
        private bool isScalarNumericConstant(SyntaxNode node, SemanticModel model, INamedTypeSymbol namedTypeSymbol, out Type elementType, out object Value)
        {
            // elementType is non-null only when true is returned. Value, however, can keep a
            // literal's token value on a path that returns false.
            elementType = null;
            Value = null;
            switch (node) {
                case MemberAccessExpressionSyntax memberAccess:
                    // Only a plain `E.Member` access on an enum type counts, and its value comes
                    // from the compiler's constant evaluation. StorageOrders is the only enum
                    // ConvertToCLRType knows, so members of any other enum end in false.
                    if (namedTypeSymbol != null && namedTypeSymbol.TypeKind == TypeKind.Enum           // case Enum.case
                        && memberAccess.IsKind(SyntaxKind.SimpleMemberAccessExpression)) {
                        var cVal1 = model.GetConstantValue(node);
                        if (cVal1.HasValue) {
                            Value = cVal1.Value;
                            var tpinfo = model.GetTypeInfo(node);
                            try {
                                elementType = ConvertToCLRType(tpinfo.Type);
                                return elementType != null;
                            }
                            catch (NotSupportedException) {
                                // just ignore
                            }
                        }
                    }
                    return false;
                // An identifier counts when it is a value type with a compile-time constant value.
                // For example, `const int n = 4` gives Value 4 and elementType int. An ordinary
                // variable has no constant value and falls through to false.
                case IdentifierNameSyntax ide:
                    if (namedTypeSymbol != null && namedTypeSymbol.IsValueType) {
                        var cVal2 = model.GetConstantValue(ide);
                        if (cVal2.HasValue) {
                            Value = cVal2.Value;
                            var tpinfo = model.GetTypeInfo(node);
                            try {
                                elementType = ConvertToCLRType(tpinfo.Type);
                                return true;
                            }
                            catch (NotSupportedException) {
                                // just ignore
                            }
                        }
                    }
                    return false;
                // Literals do not consult the type symbol; Value is the token's parsed value. For
                // example, `2.5` gives double 2.5 and `1f` gives float 1. Literals of types
                // ConvertToCLRType rejects, such as strings or `true`, fall through to false.
                case LiteralExpressionSyntax lit:
                    Value = lit.Token.Value;
                    var tinfo = model.GetTypeInfo(node);
                    try {
                        elementType = ConvertToCLRType(tinfo.Type);
                        return true;
                    }
                    catch (NotSupportedException) {
                        // just ignore
                    }
                    break;
                // A prefix expression is a constant when its operand is; for example, `-2` gives
                // Value -2 with elementType int. elementType stays the operand's type and is not
                // raised the way ConvertToRaisedCLRType raises it.
                case PrefixUnaryExpressionSyntax prefix:
                    if (isScalarNumericConstant(prefix.Operand, model, namedTypeSymbol, out elementType, out Value)) {
                        if (prefix.OperatorToken.Text == "-") {
                            // Negation follows C# promotion, so Value's boxed type can differ from
                            // elementType. uint is cast to long before negating, and short,
                            // ushort, sbyte and byte negate to int; for example, a const byte 3
                            // gives int -3 while elementType stays byte. ulong and unlisted types
                            // throw ParseException rather than returning false.
                            if (Value is double valD)
                                Value = -valD;
                            else if (Value is float valF)
                                Value = -valF;
                            else if (Value is int valI)
                                Value = -valI;
                            else if (Value is long valL)
                                Value = -valL;
                            else if (Value is ILNumerics.complex valZ)
                                Value = -valZ;
                            else if (Value is ILNumerics.fcomplex valC)
                                Value = -valC;
                            else if (Value is uint valN)
                                Value = -(long)valN;
                            else if (Value is short valH)
                                Value = -valH;
                            else if (Value is ushort valU)
                                Value = -valU;
                            else if (Value is sbyte valk)
                                Value = -valk;
                            else if (Value is byte vali)
                                Value = -vali;
                            else
                                throw new ParseException(node, "Unrecognized prefixed value type: '-" + node.ToString() + "'.");
                        }
                        else if (prefix.OperatorToken.Text == "~") {
                            // The complement keeps int, uint, long and ulong, while short, ushort,
                            // sbyte and byte are promoted to int. Floating-point and complex
                            // values throw ParseException.
                            if (Value is int valI)
                                Value = ~valI;
                            else if (Value is uint valI_2)
                                Value = ~valI_2;
                            else if (Value is long valI_3)
                                Value = ~valI_3;
                            else if (Value is ulong valI_4)
                                Value = ~valI_4;
                            else if (Value is short valI_5)
                                Value = ~valI_5;
                            else if (Value is ushort valI_6)
                                Value = ~valI_6;
                            else if (Value is sbyte valk)
                                Value = ~valk;
                            else if (Value is byte valI_7)
                                Value = ~valI_7;
                            else
                                throw new ParseException(node, "Unrecognized prefixed value type: '~" + node.ToString() + "'.");
                        }
                        else
                            throw new ParseException(node, "Unrecognized prefix. '" + prefix.OperatorToken.Text + "' at: '" + node.ToString() + "'.");
                    }
                    else return false;
                    // Reached only after one of the operator branches has replaced Value.
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Determines whether a class is derived from a given class.
        /// </summary>
        /// <param name="rslnType">The class to check for a relation.</param>
        /// <param name="baseType">The common base class to check.</param>
        /// <returns>
        /// True if the given class is derived from the base class. Otherwise false.
        /// </returns>
        public static bool isDerivedFrom (INamedTypeSymbol rslnType, INamedTypeSymbol baseType)
        {
            // Walks the base-type chain starting at rslnType itself, so a type counts as derived
            // from itself. Comparing ConstructedFrom lets a constructed generic such as
            // `C<double>` match its definition `C<T>` when that definition is passed as baseType.
            // A null rslnType returns false at once.
            for (INamedTypeSymbol current = rslnType; current != null; current = current.BaseType)
            {
                if (current.Equals(baseType, SymbolEqualityComparer.Default) || current.ConstructedFrom?.Equals(baseType, SymbolEqualityComparer.Default) == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the given named type is considered an input or output array in a Statement.
        /// </summary>
        /// <param name="rslnType">The assumed array type</param>
        /// <param name="elementType">If that type is an array type, this out parameter contains the element type of the array</param>
        /// <returns>True, if name is an input or output array type name; False in all other cases.</returns>
        private bool isILNArrayType(INamedTypeSymbol rslnType, out Type elementType) {
            if (rslnType != null) {
                // The type must derive from ILNumerics.BaseArray, which is looked up by metadata
                // name in the current compilation.
                var baseRslnArr = Compilation.GetTypeByMetadataName("ILNumerics.BaseArray");
                if (isDerivedFrom(rslnType, baseRslnArr)) {
                    elementType = null;
                    // For generic types, the element type is the first type argument, mapped by
                    // its display string. bool and any unlisted argument leave elementType null,
                    // so the method returns false.
                    if (rslnType.IsGenericType) {
                        var elemType = rslnType.TypeArguments[0];
                        if (elemType.IsValueType) {
                            switch (elemType.ToString()) {
                                case "double": elementType = typeof(double); break;
                                case "float": elementType = typeof(float); break;
                                case "int": elementType = typeof(int); break;
                                case "long": elementType = typeof(long); break;
                                case "uint": elementType = typeof(uint); break;
                                case "ulong": elementType = typeof(ulong); break;
                                case "short": elementType = typeof(short); break;
                                case "ushort": elementType = typeof(ushort); break;
                                case "ILNumerics.complex": elementType = typeof(ILNumerics.complex); break;
                                case "ILNumerics.fcomplex": elementType = typeof(ILNumerics.fcomplex); break;
                                case "sbyte": elementType = typeof(sbyte); break;
                                case "byte": elementType = typeof(byte); break;
                                default: break;
                            }
                        }
                    }
                    else {
                        // A non-generic type is an array only when it derives from
                        // BaseArray<bool>, which is built here from the generic definition and
                        // System.Boolean; its element type is bool. Any other non-generic
                        // BaseArray descendant gives false.
                        var logArr = Compilation.GetTypeByMetadataName("ILNumerics.BaseArray`1").Construct(Compilation.GetTypeByMetadataName("System.Boolean"));
                        if (isDerivedFrom(rslnType, logArr)) {
                            elementType = typeof(bool);
                        }
                    }
                    if (elementType != null)
                        return true;
                }
            }
            elementType = null;
            return false;
        }

        /// <summary>
        /// Has the same parameter shape as the other argument handlers in this file, but only runs
        /// parse on current and returns its result, which may be null.
        /// </summary>
        private BaseNode passThroughConstructor(string arg1, SyntaxNode node, SyntaxNode current, SemanticModel model, SegmenterContext context)
        {
            var op = parse(current, model, context);
            return op;
        }

        /// <summary>
        /// Constructs an OutputArray instance or returns null, if constant null expression has been passed
        /// </summary>
        /// <param name="argumentNameErrorDisplay">The name of the argument</param>
        /// <param name="syntaxNode">The expression evaluating to the argument's value</param>
        /// <param name="model"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private OutputArray ConstructOutputArray(string argumentNameErrorDisplay, SyntaxNode node4type, SyntaxNode syntaxNode, SemanticModel model, SegmenterContext context)
        {
            // A `null` literal for an out argument means none was requested, so null is returned
            // instead of an OutputArray.
            if (syntaxNode is LiteralExpressionSyntax && 
                ((LiteralExpressionSyntax)syntaxNode).Kind()== SyntaxKind.NullLiteralExpression)
                return null;   // => no out parameter defined
            var tinfo = model.GetTypeInfo(syntaxNode);
            if (tinfo.Type != null) {
                // The converted type is matched, so an expression implicitly converted to
                // OutArray<T> at this position is accepted. The element type comes from T and the
                // source text becomes the name.
                switch (tinfo.ConvertedType.ToString()) {
                    case "ILNumerics.OutArray<double>":return new OutputArray(syntaxNode.ToString(), typeof(double), syntaxNode);
                    case "ILNumerics.OutArray<float>": return new OutputArray(syntaxNode.ToString(), typeof(float), syntaxNode);
                    case "ILNumerics.OutArray<long>": return new OutputArray(syntaxNode.ToString(), typeof(long), syntaxNode);
                    case "ILNumerics.OutArray<ulong>": return new OutputArray(syntaxNode.ToString(), typeof(ulong), syntaxNode);
                    case "ILNumerics.OutArray<int>": return new OutputArray(syntaxNode.ToString(), typeof(int), syntaxNode);
                    case "ILNumerics.OutArray<uint>": return new OutputArray(syntaxNode.ToString(), typeof(uint), syntaxNode);
                    case "ILNumerics.OutArray<short>": return new OutputArray(syntaxNode.ToString(), typeof(short), syntaxNode);
                    case "ILNumerics.OutArray<ushort>": return new OutputArray(syntaxNode.ToString(), typeof(ushort), syntaxNode);
                    case "ILNumerics.OutArray<sbyte>": return new OutputArray(syntaxNode.ToString(), typeof(sbyte), syntaxNode);
                    case "ILNumerics.OutArray<byte>": return new OutputArray(syntaxNode.ToString(), typeof(byte), syntaxNode);
                    case "ILNumerics.OutArray<ILNumerics.complex>": return new OutputArray(syntaxNode.ToString(), typeof(ILNumerics.complex), syntaxNode);
                    case "ILNumerics.OutArray<ILNumerics.fcomplex>": return new OutputArray(syntaxNode.ToString(), typeof(ILNumerics.fcomplex), syntaxNode);
                    default: break;
                }
            }
            // Any other expression, including one the model cannot type, raises a ParseException
            // that is located at node4type and names the argument.
            throw new ParseException(node4type, $"Unknown identifier '{syntaxNode.ToString()}' provided for '{argumentNameErrorDisplay}'. Expected: null or Array<T> type.");
        }

        private static long? ConstructIntegerConstOrVariable(string argumentNameErrorDisplay, SyntaxNode node, SyntaxNode literalOrConstExpression, SemanticModel model, SegmenterContext context)
        {
            // The converter parses the text with long.TryParse and yields null on failure. For
            // example, the literal `5` gives 5, `-3` gives -3, and an identifier bound to `const
            // int n = 4` gives 4.
            return ConstructLiteralOrConstVariable<long>(literalOrConstExpression, model, (s) => { 
                if (long.TryParse(s, out long lVal))
                    return lVal;
                return null; });
        }

        private static bool? ConstructBooleanConstOrVariable(string argumentNameErrorDisplay, SyntaxNode node, SyntaxNode literalOrConstExpression, SemanticModel model, SegmenterContext context)
        {
            // bool.TryParse ignores case, so both the literal text `true` and a constant's value
            // rendered as "True" parse; anything else yields null.
            return ConstructLiteralOrConstVariable<bool>(literalOrConstExpression, model, (s) => {
                if (bool.TryParse(s, out bool bVal))
                    return bVal;
                return null; });
        }

        /// <summary>
        /// Literals and prefix expressions are converted from their source text, so `-3` arrives as
        /// "-3". Identifiers are converted only when the semantic model reports a compile-time
        /// constant, whose value is passed through ToString. Any other node, or an identifier
        /// without a constant value, returns null.
        /// </summary>
        private static T? ConstructLiteralOrConstVariable<T>(SyntaxNode literalOrConstExpression, SemanticModel model, Func<string, T?> converter) where T : struct
        {
            switch (literalOrConstExpression) {
                case LiteralExpressionSyntax _:
                case PrefixUnaryExpressionSyntax _:
                    return converter(literalOrConstExpression.ToString());
                case IdentifierNameSyntax idName:
                    var cval = model.GetConstantValue(idName);
                    if (cval.HasValue) {
                        return converter(cval.Value.ToString());
                    }
                    return null;
            }
            return null;
        }
    }
}
