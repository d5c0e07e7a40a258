using System;
using System.Collections.Generic;
using System.Linq;
using ILNumerics.Accelerator.Segmenter.AST;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ILNumerics.Accelerator.Segmenter {
    public partial class CSharpSegmenter : Segmenter {

        /// <summary>
        /// The ILMath and numpy functions that become segment nodes, by the name of their node. Only
        /// operations that the segment writer has a node for are listed.
        /// </summary>
        private static readonly Dictionary<string, string> s_libraryFunctions = new Dictionary<string, string> {
            ["abs"] = "Abs", ["acos"] = "Acos", ["asin"] = "Asin", ["atan"] = "Atan", ["ceil"] = "Ceil", ["cos"] = "Cos",
            ["cosh"] = "Cosh", ["exp"] = "Exp", ["fix"] = "Fix", ["floor"] = "Floor", ["sin"] = "Sin", ["sinh"] = "Sinh",
            ["sqrt"] = "Sqrt", ["sqr"] = "Squared", ["square"] = "Squared", ["negate"] = "Negate", ["negative"] = "Negate",
            ["todouble"] = "ToFloat", ["tosingle"] = "ToFloat", ["toint32"] = "ToInteger", ["toint64"] = "ToInteger",
            ["touint32"] = "ToInteger", ["touint64"] = "ToInteger",
            ["add"] = "Add", ["subtract"] = "Subtract", ["multiplyElem"] = "Multiply", ["divide"] = "Divide", ["mod"] = "Modulo",
            ["pow"] = "Pow", ["power"] = "Pow", ["atan2"] = "Atan2", ["arctan2"] = "Atan2",
            ["bitand"] = "BitAnd", ["bitor"] = "BitOr", ["bitxor"] = "BitXOr",
            ["sum"] = "Sum", ["prod"] = "Prod", ["any"] = "Any", ["max"] = "Max", ["min"] = "Min",
        };

        /// <summary>Placeholder nodes that <see cref="AnalyseMethod"/> takes and gives back while it builds its graphs.</summary>
        private readonly NodePool nodePool = new NodePool();

        /// <summary>Expressions of an analysed method that are not analysed again.</summary>
        private readonly IDictionary<ExpressionSyntax, BaseNode> methodExpressionsDispatched = new Dictionary<ExpressionSyntax, BaseNode>();

        /// <summary>
        /// Reuses placeholder nodes so that AnalyseMethod does not allocate one per lookup.
        /// </summary>
        private sealed class NodePool {
            private readonly Stack<BaseNode> free = new Stack<BaseNode>();

            internal void Push(BaseNode node) => free.Push(node);

            /// <summary>A placeholder from the pool, its children and links cleared, or a new one.</summary>
            internal BaseNode PopOrNew() {
                // An empty pool is not an error. A fresh OpaqueNode is made instead.
                if (free.Count == 0)
                    return new OpaqueNode(null);
                var node = free.Pop();
                // A reused node must not carry children, parent or tag from its last use into a
                // new graph.
                node.Children.Clear();
                node.Parent = null;
                node.Tag = null;
                return node;
            }
        }

        /// <summary>
        /// An operator on arrays (+, -, *, /, %, &amp;, |, ^, &lt;&lt;, &gt;&gt;) as a segment node of
        /// the result's element type; null for anything else.
        /// </summary>
        private BaseNode ConstructOperation(BinaryExpressionSyntax node, SemanticModel model, SegmenterContext context) {
            // Any other operator maps to null. With a null operation binaryNodeFactory returns
            // null, and so does this method.
            string operation = node.Kind() switch {
                SyntaxKind.AddExpression => "Add",
                SyntaxKind.SubtractExpression => "Subtract",
                SyntaxKind.MultiplyExpression => "Multiply",
                SyntaxKind.DivideExpression => "Divide",
                SyntaxKind.ModuloExpression => "Modulo",
                SyntaxKind.BitwiseAndExpression => "BitAnd",
                SyntaxKind.BitwiseOrExpression => "BitOr",
                SyntaxKind.ExclusiveOrExpression => "BitXOr",
                SyntaxKind.LeftShiftExpression => "BitLShift",
                SyntaxKind.RightShiftExpression => "BitRShift",
                _ => null
            };
            // The element type is that of the whole expression, i.e. the result. The operator's
            // method symbol is handed on to the node.
            var factory = binaryNodeFactory(operation, arrayElementType(node, model), model.GetSymbolInfo(node).Symbol as IMethodSymbol);
            if (factory == null || !isOperand(node.Left, model) || !isOperand(node.Right, model))
                return null;
            // The stack depth is recorded first so that popTo can undo whatever the create method
            // pushes, even when it builds nothing.
            int depth = context.SegmentsNodes.Peek().Count;
            var result = createBinaryOperatorNode(node, model, context, factory);
            popTo(context, depth);
            return result;
        }

        /// <summary>-A and ~A on arrays as segment nodes; null for anything else.</summary>
        private BaseNode ConstructOperation(PrefixUnaryExpressionSyntax node, SemanticModel model, SegmenterContext context) {
            string operation = node.Kind() switch {
                SyntaxKind.UnaryMinusExpression => "Negate",
                SyntaxKind.BitwiseNotExpression => "BitNeg",
                _ => null
            };
            // Unary minus also covers the unsigned types in the factory's absence. For those, and
            // for ~ on floating point, the factory is null.
            var factory = unaryNodeFactory(operation, arrayElementType(node, model), new NodeFactory(this, model.GetSymbolInfo(node).Symbol as IMethodSymbol));
            if (factory == null || !isOperand(node.Operand, model))
                return null;
            int depth = context.SegmentsNodes.Peek().Count;
            BaseNode result;
            if (operation == "Negate") {
                result = createUnaryNode(node, model, context, factory);
            } else {
                // parseArgument takes no '~', so the operand is parsed here.
                context.SegmentsNodes.Peek().Push(node);
                result = factory(parse(node.Operand, model, context));
            }
            // Restores the stack on both branches.
            popTo(context, depth);
            return result;
        }

        /// <summary>
        /// A call of an ILMath or numpy function listed in <see cref="s_libraryFunctions"/> as a segment
        /// node; null for any other call, or where the arguments do not fit the node.
        /// </summary>
        private BaseNode ConstructOperation(InvocationExpressionSyntax node, SemanticModel model, SegmenterContext context) {
            // The symbol is null when the call does not bind to a single method. Such calls return
            // null below.
            var method = model.GetSymbolInfo(node).Symbol as IMethodSymbol;
            Type elementType = arrayElementType(node, model);
            // Only static methods of these two types are accepted, and only by exact,
            // case-sensitive name. A null ContainingType fails the pattern.
            if (method == null || elementType == null || !method.IsStatic
                || !(method.ContainingType?.ToString() is "ILNumerics.ILMath" or "ILNumerics.numpy")
                || !s_libraryFunctions.TryGetValue(method.Name, out string operation))
                return null;
            // The array parameters that are read; the index output of Max and Min is not one.
            var inputs = method.Parameters.Where(p => isILNArrayType(p.Type as INamedTypeSymbol, out _) && !p.Type.Name.StartsWith("Out")).ToList();
            var args = node.ArgumentList.Arguments;
            // Named arguments are refused because arguments are matched to parameters by position
            // only.
            if (inputs.Count == 0 || args.Count == 0 || args.Any(a => a.NameColon != null) || !isOperand(args[0].Expression, model))
                return null;
            // The first array parameter decides the input type of conversions and of Any.
            isILNArrayType(inputs[0].Type as INamedTypeSymbol, out Type inputElementType);
            var f = new NodeFactory(this, method);
            int depth = context.SegmentsNodes.Peek().Count;
            BaseNode result = null;
            switch (operation) {
                case "Sum":
                case "Prod":
                case "Any":
                    // Any tests the input elements, its result is logical.
                    var reduction = reductionNodeFactory(operation, operation == "Any" ? inputElementType : elementType, f);
                    // Only the overload with a single array is built. Overloads that take further
                    // arrays give null.
                    if (reduction != null && inputs.Count == 1)
                        result = createReductionNode(node, model, context, reduction);
                    break;
                case "Max":
                case "Min":
                    var indexed = indexedReductionNodeFactory(operation, elementType, f);
                    if (indexed != null && inputs.Count == 1)
                        result = createReductionIndexedNode(node, model, context, indexed);
                    break;
                case "ToFloat":
                case "ToInteger":
                    var conversion = conversionNodeFactory(operation, elementType, inputElementType, f);
                    // A conversion with any extra parameter is left alone.
                    if (conversion != null && method.Parameters.Length == 1)
                        result = createUnaryNode(node, model, context, conversion);
                    break;
                default:
                    // With one parameter, the node is unary. With two array parameters, it is
                    // binary. Every other shape gives null.
                    if (method.Parameters.Length == 1 && inputs.Count == 1) {
                        var unary = unaryNodeFactory(operation, elementType, f);
                        if (unary != null)
                            result = createUnaryNode(node, model, context, unary);
                    } else if (method.Parameters.Length == 2 && inputs.Count == 2 && isOperand(args[1].Expression, model)) {
                        var binary = binaryNodeFactory(operation, elementType, method);
                        if (binary != null)
                            result = createBinaryNode(node, model, context, binary);
                    }
                    break;
            }
            // Runs even when no node was built, so a failed match leaves the stack as it was.
            popTo(context, depth);
            return result;
        }

        /// <summary>
        /// Takes the syntax nodes that the create* methods pushed onto the open segment's stack off
        /// it again, once their operation is built: a non-empty stack tells parse that it is inside
        /// an operation.
        /// </summary>
        private static void popTo(SegmenterContext context, int depth) {
            var nodes = context.SegmentsNodes.Peek();
            while (nodes.Count > depth)
                nodes.Pop();
        }

        /// <summary>The element type of an array expression, or null if the expression is no array.</summary>
        private Type arrayElementType(ExpressionSyntax expression, SemanticModel model) {
            return isILNArrayType(model.GetTypeInfo(expression).Type as INamedTypeSymbol, out Type elementType) ? elementType : null;
        }

        /// <summary>
        /// True if the expression can be an operand of a segment: an array, a value that converts to
        /// one, or a scalar of a supported type (see <see cref="TryTerminateByVariable"/>).
        /// </summary>
        private bool isOperand(ExpressionSyntax expression, SemanticModel model) {
            var info = model.GetTypeInfo(expression);
            // ConvertedType covers a value that is used where an array is expected and converts to
            // one.
            if (isILNArrayType(info.Type as INamedTypeSymbol, out _) || isILNArrayType(info.ConvertedType as INamedTypeSymbol, out _))
                return true;
            try {
                // ConvertToCLRType throws for types it does not support. Here that only means "no
                // operand".
                return info.Type is INamedTypeSymbol && ConvertToCLRType(info.Type) != null;
            } catch (NotSupportedException) {
                return false;
            }
        }

        /// <summary>
        /// The element type that a scalar constant or variable takes in the array expression around
        /// it: the supported scalar type that it converts to, else the element type of the nearest
        /// numeric array expression that holds it, else its own type.
        /// </summary>
        private Type getTargetElementType(SyntaxNode node, SemanticModel model, Type type) {
            var info = model.GetTypeInfo(node);
            // This check only matters when the constant or variable is implicitly converted to
            // another type.
            if (info.ConvertedType != null && !SymbolEqualityComparer.Default.Equals(info.ConvertedType, info.Type)) {
                try {
                    return ConvertToCLRType(info.ConvertedType);
                } catch (NotSupportedException) {
                    // converts to an array or another type: look at the expression around it
                }
            }
            // The walk climbs only through expressions and argument lists, so it stops at the
            // enclosing statement. Logical arrays give no element type.
            for (var parent = node.Parent; parent is ExpressionSyntax || parent is ArgumentSyntax || parent is ArgumentListSyntax; parent = parent.Parent) {
                if (parent is ExpressionSyntax expression && arrayElementType(expression, model) is Type elementType && elementType != typeof(bool))
                    return elementType;
            }
            return type;
        }

        /// <summary>
        /// Negate has no unsigned entries and BitNeg has only integer entries. Unlisted pairs give
        /// null.
        /// </summary>
        private static Func<BaseNode, BaseNode> unaryNodeFactory(string operation, Type elementType, NodeFactory f) {
            if (operation == null || elementType == null)
                return null;
            return (operation, Type.GetTypeCode(elementType)) switch {
                ("Abs", TypeCode.Double) => f.AbsDouble, ("Abs", TypeCode.Single) => f.AbsSingle,
                ("Acos", TypeCode.Double) => f.AcosDouble, ("Acos", TypeCode.Single) => f.AcosSingle,
                ("Asin", TypeCode.Double) => f.AsinDouble, ("Asin", TypeCode.Single) => f.AsinSingle,
                ("Atan", TypeCode.Double) => f.AtanDouble, ("Atan", TypeCode.Single) => f.AtanSingle,
                ("Ceil", TypeCode.Double) => f.CeilDouble, ("Ceil", TypeCode.Single) => f.CeilSingle,
                ("Cos", TypeCode.Double) => f.CosDouble, ("Cos", TypeCode.Single) => f.CosSingle,
                ("Cosh", TypeCode.Double) => f.CoshDouble, ("Cosh", TypeCode.Single) => f.CoshSingle,
                ("Exp", TypeCode.Double) => f.Exp<double>, ("Exp", TypeCode.Single) => f.Exp<float>,
                ("Fix", TypeCode.Double) => f.Fix<double>, ("Fix", TypeCode.Single) => f.Fix<float>,
                ("Floor", TypeCode.Double) => f.FloorDouble, ("Floor", TypeCode.Single) => f.FloorSingle,
                ("Sin", TypeCode.Double) => f.SinDouble, ("Sin", TypeCode.Single) => f.SinSingle,
                ("Sinh", TypeCode.Double) => f.SinhDouble, ("Sinh", TypeCode.Single) => f.SinhSingle,
                ("Sqrt", TypeCode.Double) => f.SqrtDouble, ("Sqrt", TypeCode.Single) => f.SqrtSingle,
                ("Squared", TypeCode.Double) => f.SquaredDouble, ("Squared", TypeCode.Single) => f.SquaredSingle,
                ("Negate", TypeCode.Double) => f.NegateDouble, ("Negate", TypeCode.Single) => f.NegateSingle,
                ("Negate", TypeCode.Int64) => f.NegateLong, ("Negate", TypeCode.Int32) => f.NegateInt,
                ("Negate", TypeCode.Int16) => f.NegateShort, ("Negate", TypeCode.SByte) => f.NegateSByte,
                ("BitNeg", TypeCode.SByte) => f.BitNegSByte, ("BitNeg", TypeCode.Byte) => f.BitNegByte,
                ("BitNeg", TypeCode.Int16) => f.BitNegShort, ("BitNeg", TypeCode.UInt16) => f.BitNegUShort,
                ("BitNeg", TypeCode.Int32) => f.BitNegInt, ("BitNeg", TypeCode.UInt32) => f.BitNegUInt,
                ("BitNeg", TypeCode.Int64) => f.BitNegLong, ("BitNeg", TypeCode.UInt64) => f.BitNegULong,
                _ => null
            };
        }

        private Func<BaseNode, BaseNode, BaseNode> binaryNodeFactory(string operation, Type elementType, IMethodSymbol method) {
            if (operation == null || elementType == null)
                return null;
            var code = Type.GetTypeCode(elementType);
            // Arithmetic nodes get the operator's method symbol. BitXOr on UInt64 comes from this
            // table, and the other integer BitXOr types from the NodeFactory table below.
            Func<BaseNode, BaseNode, IMethodSymbol, BaseNode> arithmetic = (operation, code) switch {
                ("Add", TypeCode.Double) => addMethod15, ("Add", TypeCode.Single) => addMethod16,
                ("Add", TypeCode.Int32) => addMethod17, ("Add", TypeCode.UInt32) => addMethod18,
                ("Add", TypeCode.Int16) => addMethod19, ("Add", TypeCode.UInt16) => addMethod20,
                ("Add", TypeCode.Int64) => addMethod21, ("Add", TypeCode.UInt64) => addMethod22,
                ("Subtract", TypeCode.Double) => subtractMethod25, ("Subtract", TypeCode.Single) => subtractMethod26,
                ("Subtract", TypeCode.Int32) => subtractMethod27, ("Subtract", TypeCode.UInt32) => subtractMethod28,
                ("Subtract", TypeCode.Int16) => subtractMethod29, ("Subtract", TypeCode.UInt16) => subtractMethod30,
                ("Subtract", TypeCode.Int64) => subtractMethod31, ("Subtract", TypeCode.UInt64) => subtractMethod32,
                ("Multiply", TypeCode.Double) => multiplyMethod33, ("Multiply", TypeCode.Single) => multiplyMethod34,
                ("Multiply", TypeCode.Int32) => multiplyMethod35, ("Multiply", TypeCode.UInt32) => multiplyMethod36,
                ("Multiply", TypeCode.Int16) => multiplyMethod37, ("Multiply", TypeCode.UInt16) => multiplyMethod38,
                ("Multiply", TypeCode.Int64) => multiplyMethod39, ("Multiply", TypeCode.UInt64) => multiplyMethod40,
                ("Modulo", TypeCode.Double) => moduloMethod41, ("Modulo", TypeCode.Single) => moduloMethod42,
                ("Modulo", TypeCode.Int32) => moduloMethod43, ("Modulo", TypeCode.UInt32) => moduloMethod44,
                ("Modulo", TypeCode.Int16) => moduloMethod45, ("Modulo", TypeCode.UInt16) => moduloMethod46,
                ("Modulo", TypeCode.Int64) => moduloMethod47, ("Modulo", TypeCode.UInt64) => moduloMethod48,
                ("Divide", TypeCode.Double) => divideMethod51, ("Divide", TypeCode.Single) => divideMethod52,
                ("Divide", TypeCode.Int32) => divideMethod53, ("Divide", TypeCode.UInt32) => divideMethod54,
                ("Divide", TypeCode.Int16) => divideMethod55, ("Divide", TypeCode.UInt16) => divideMethod56,
                ("Divide", TypeCode.Int64) => divideMethod57, ("Divide", TypeCode.UInt64) => divideMethod58,
                ("Atan2", TypeCode.Double) => atan2Method23, ("Atan2", TypeCode.Single) => atan2Method24,
                ("Pow", TypeCode.Double) => powMethod49, ("Pow", TypeCode.Single) => powMethod50,
                ("BitLShift", TypeCode.Int32) => bitshiftlMethod3, ("BitLShift", TypeCode.UInt32) => bitshiftlMethod4,
                ("BitLShift", TypeCode.Int16) => bitshiftlMethod5, ("BitLShift", TypeCode.UInt16) => bitshiftlMethod6,
                ("BitLShift", TypeCode.Int64) => bitshiftlMethod7, ("BitLShift", TypeCode.UInt64) => bitshiftlMethod8,
                ("BitRShift", TypeCode.Int32) => bitshiftrMethod9, ("BitRShift", TypeCode.UInt32) => bitshiftrMethod10,
                ("BitRShift", TypeCode.Int16) => bitshiftrMethod11, ("BitRShift", TypeCode.UInt16) => bitshiftrMethod12,
                ("BitRShift", TypeCode.Int64) => bitshiftrMethod13, ("BitRShift", TypeCode.UInt64) => bitshiftrMethod14,
                ("BitXOr", TypeCode.UInt64) => bitxorMethod2,
                _ => null
            };
            if (arithmetic != null)
                return (a, b) => arithmetic(a, b, method);
            var f = new NodeFactory(this, method);
            return (operation, code) switch {
                ("BitAnd", TypeCode.Int32) => f.AndInt, ("BitAnd", TypeCode.UInt32) => f.AndUInt,
                ("BitAnd", TypeCode.Int16) => f.AndShort, ("BitAnd", TypeCode.UInt16) => f.AndUShort,
                ("BitAnd", TypeCode.Int64) => f.AndLong, ("BitAnd", TypeCode.UInt64) => f.AndULong,
                ("BitOr", TypeCode.Int32) => f.OrInt, ("BitOr", TypeCode.UInt32) => f.OrUInt,
                ("BitOr", TypeCode.Int16) => f.OrShort, ("BitOr", TypeCode.UInt16) => f.OrUShort,
                ("BitOr", TypeCode.Int64) => f.OrLong, ("BitOr", TypeCode.UInt64) => f.OrULong,
                ("BitXOr", TypeCode.Int32) => f.XorInt, ("BitXOr", TypeCode.UInt32) => f.XorUInt,
                ("BitXOr", TypeCode.Int16) => f.XorShort, ("BitXOr", TypeCode.UInt16) => f.XorUShort,
                ("BitXOr", TypeCode.Int64) => f.XorLong,
                _ => null
            };
        }

        private static Func<BaseNode, BaseNode> conversionNodeFactory(string operation, Type elementType, Type inputType, NodeFactory f) {
            // The segment writer converts between integers and floating point numbers of one size.
            if (inputType == null || System.Runtime.InteropServices.Marshal.SizeOf(inputType) != System.Runtime.InteropServices.Marshal.SizeOf(elementType))
                return null;
            // ToFloat needs one of these integer inputs. ToInteger needs an input that is not one
            // of them.
            bool fromInteger = Type.GetTypeCode(inputType) is TypeCode.Int32 or TypeCode.UInt32 or TypeCode.Int64 or TypeCode.UInt64;
            return (operation, Type.GetTypeCode(elementType), fromInteger) switch {
                ("ToFloat", TypeCode.Double, true) => f.ToFloat<double>(inputType),
                ("ToFloat", TypeCode.Single, true) => f.ToFloat<float>(inputType),
                ("ToInteger", TypeCode.Int32, false) => f.ToInteger<int>(inputType),
                ("ToInteger", TypeCode.UInt32, false) => f.ToInteger<uint>(inputType),
                ("ToInteger", TypeCode.Int64, false) => f.ToInteger<long>(inputType),
                ("ToInteger", TypeCode.UInt64, false) => f.ToInteger<ulong>(inputType),
                _ => null
            };
        }

        private static Func<BaseNode, uint, BaseNode> reductionNodeFactory(string operation, Type elementType, NodeFactory f) {
            // Reductions are listed for 32- and 64-bit element types only. Other types give null.
            return (operation, Type.GetTypeCode(elementType)) switch {
                ("Sum", TypeCode.Double) => f.Sum<double>, ("Sum", TypeCode.Single) => f.Sum<float>,
                ("Sum", TypeCode.Int64) => f.Sum<long>, ("Sum", TypeCode.UInt64) => f.Sum<ulong>,
                ("Sum", TypeCode.Int32) => f.Sum<int>, ("Sum", TypeCode.UInt32) => f.Sum<uint>,
                ("Prod", TypeCode.Double) => f.Prod<double>, ("Prod", TypeCode.Single) => f.Prod<float>,
                ("Prod", TypeCode.Int64) => f.Prod<long>, ("Prod", TypeCode.UInt64) => f.Prod<ulong>,
                ("Prod", TypeCode.Int32) => f.Prod<int>, ("Prod", TypeCode.UInt32) => f.Prod<uint>,
                ("Any", TypeCode.Double) => f.Any<double>, ("Any", TypeCode.Single) => f.Any<float>,
                ("Any", TypeCode.Int64) => f.Any<long>, ("Any", TypeCode.UInt64) => f.Any<ulong>,
                ("Any", TypeCode.Int32) => f.Any<int>, ("Any", TypeCode.UInt32) => f.Any<uint>,
                _ => null
            };
        }

        private static Func<BaseNode, uint, OutputArray, BaseNode> indexedReductionNodeFactory(string operation, Type elementType, NodeFactory f) {
            // The OutArray argument receives the indices of the maxima or minima.
            return (operation, Type.GetTypeCode(elementType)) switch {
                ("Max", TypeCode.Double) => f.Max<double>, ("Max", TypeCode.Single) => f.Max<float>,
                ("Max", TypeCode.Int64) => f.Max<long>, ("Max", TypeCode.UInt64) => f.Max<ulong>,
                ("Max", TypeCode.Int32) => f.Max<int>, ("Max", TypeCode.UInt32) => f.Max<uint>,
                ("Min", TypeCode.Double) => f.MinDouble, ("Min", TypeCode.Single) => f.MinSingle,
                ("Min", TypeCode.Int64) => f.MinLong, ("Min", TypeCode.UInt64) => f.MinULong,
                ("Min", TypeCode.Int32) => f.MinInt, ("Min", TypeCode.UInt32) => f.MinUInt,
                _ => null
            };
        }
    }
}
