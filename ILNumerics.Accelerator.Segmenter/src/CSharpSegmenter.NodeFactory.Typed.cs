/*
 * Builds typed segmenter AST nodes for elementwise bitwise, unary math, negation and minimum
 * operations, with one factory method per operation and element type. Every method takes the same
 * two steps: it constructs a generic node whose type argument fixes the element type, then sets
 * that node's Origin from bn.methodFromSymbol applied to the factory's method field, and returns
 * it as BaseNode. The shown methods write no field and keep nothing between calls, so they can be
 * called in any order. Each result's Origin reflects whatever the method field holds at the moment
 * of the call.
 */
using System.Linq;
using System.Runtime.CompilerServices;

using ILNumerics.Accelerator.Segmenter.AST;
using ILNumerics.Accelerator.CodePreparation;
using ILNumerics.Accelerator.Defaults;
using ILNumerics.Accelerator.Disposal;
using ILNumerics.Accelerator.Exceptions;
using ILNumerics.Accelerator.ExecutionPlanning;
using ILNumerics.Accelerator.Initialisation;
using ILNumerics.Accelerator.LateBound;
using ILNumerics.Accelerator.Providers;
using ILNumerics.Accelerator.Utils;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Formatting;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Formatting;
using TypeInfo = Microsoft.CodeAnalysis.TypeInfo;

namespace ILNumerics.Accelerator.Segmenter {
    /// <summary>
    /// Provider for the converion from (statically typed) CSharpSyntaxNode objects to Segmenter 
    /// AST nodes.
    /// </summary>
    public partial class CSharpSegmenter : Segmenter {

        private sealed partial class NodeFactory {

            /// <summary>
            /// The bitwise AND factories cover only the 16-, 32- and 64-bit integer types, signed
            /// and unsigned; unlike the complement group below, there is no byte or sbyte variant.
            /// The method the caller picks decides the node's element type, which is not derived
            /// from the operand nodes. For example, AndUShort(a, b) yields a
            /// BitAndNode&lt;ushort&gt; over a and b.
            /// </summary>
            internal BaseNode AndInt(BaseNode left, BaseNode right) {
                // The trailing constructor argument is null in every unary and binary factory in
                // this class. The Min factories, by contrast, put a caller-supplied OutputArray in
                // that same trailing position.
                BitAndNode<int> node = new BitAndNode<int>(left, right, null);
                // Origin is assigned only after construction, so the constructor cannot see this
                // value. It comes from passing the factory's current method field to
                // bn.methodFromSymbol, and every factory here repeats this step identically.
                node.Origin = bn.methodFromSymbol(method);
                // The concrete generic node is returned typed as BaseNode. Callers that need the
                // element type must therefore get it from the node itself, not from this
                // signature.
                return node;
            }
            internal BaseNode AndUInt(BaseNode left, BaseNode right) {
                BitAndNode<uint> node = new BitAndNode<uint>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AndShort(BaseNode left, BaseNode right) {
                BitAndNode<short> node = new BitAndNode<short>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AndUShort(BaseNode left, BaseNode right) {
                BitAndNode<ushort> node = new BitAndNode<ushort>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AndLong(BaseNode left, BaseNode right) {
                BitAndNode<long> node = new BitAndNode<long>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AndULong(BaseNode left, BaseNode right) {
                BitAndNode<ulong> node = new BitAndNode<ulong>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }

            /// <summary>
            /// The bitwise OR factories mirror the AND group type for type: int, uint, short,
            /// ushort, long and ulong. Each one builds a BitOrNode with the matching type argument
            /// and wires left and right in the order received.
            /// </summary>
            internal BaseNode OrInt(BaseNode left, BaseNode right) {
                BitOrNode<int> node = new BitOrNode<int>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode OrUInt(BaseNode left, BaseNode right) {
                BitOrNode<uint> node = new BitOrNode<uint>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode OrShort(BaseNode left, BaseNode right) {
                BitOrNode<short> node = new BitOrNode<short>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode OrUShort(BaseNode left, BaseNode right) {
                BitOrNode<ushort> node = new BitOrNode<ushort>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode OrLong(BaseNode left, BaseNode right) {
                BitOrNode<long> node = new BitOrNode<long>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode OrULong(BaseNode left, BaseNode right) {
                BitOrNode<ulong> node = new BitOrNode<ulong>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }

            /// <summary>
            /// The exclusive-or factories use the same six integer types as AND and OR. The node
            /// class is spelled BitXOrNode, with a capital O, unlike the Xor method names, so a
            /// search for one spelling misses the other.
            /// </summary>
            internal BaseNode XorInt(BaseNode left, BaseNode right) {
                BitXOrNode<int> node = new BitXOrNode<int>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode XorUInt(BaseNode left, BaseNode right) {
                BitXOrNode<uint> node = new BitXOrNode<uint>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode XorShort(BaseNode left, BaseNode right) {
                BitXOrNode<short> node = new BitXOrNode<short>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode XorUShort(BaseNode left, BaseNode right) {
                BitXOrNode<ushort> node = new BitXOrNode<ushort>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode XorLong(BaseNode left, BaseNode right) {
                BitXOrNode<long> node = new BitXOrNode<long>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode XorULong(BaseNode left, BaseNode right) {
                BitXOrNode<ulong> node = new BitXOrNode<ulong>(left, right, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }

            /// <summary>
            /// The unary floating-point factories come in pairs: the Double suffix maps to double
            /// and the Single suffix to float, the C# alias for System.Single. Abs, Acos, Asin and
            /// Atan have no integer variant here. Each takes one operand node and passes null as
            /// the only other constructor argument.
            /// </summary>
            internal BaseNode AbsDouble(BaseNode operand) {
                AbsNode<double> node = new AbsNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            /// <summary>
            /// For example, AbsSingle(x) yields an AbsNode&lt;float&gt; wrapping x, while
            /// AbsDouble(x) would yield AbsNode&lt;double&gt; over the same operand.
            /// </summary>
            internal BaseNode AbsSingle(BaseNode operand) {
                AbsNode<float> node = new AbsNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AcosDouble(BaseNode operand) {
                AcosNode<double> node = new AcosNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AcosSingle(BaseNode operand) {
                AcosNode<float> node = new AcosNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AsinDouble(BaseNode operand) {
                AsinNode<double> node = new AsinNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AsinSingle(BaseNode operand) {
                AsinNode<float> node = new AsinNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AtanDouble(BaseNode operand) {
                AtanNode<double> node = new AtanNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode AtanSingle(BaseNode operand) {
                AtanNode<float> node = new AtanNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }

            /// <summary>
            /// Bitwise complement is the only group here that covers all eight integer types,
            /// including the one-byte sbyte and byte that the AND, OR and XOR groups lack. For
            /// example, BitNegByte(x) yields a BitNegNode&lt;byte&gt; wrapping x.
            /// </summary>
            internal BaseNode BitNegSByte(BaseNode operand) {
                BitNegNode<sbyte> node = new BitNegNode<sbyte>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode BitNegByte(BaseNode operand) {
                BitNegNode<byte> node = new BitNegNode<byte>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode BitNegShort(BaseNode operand) {
                BitNegNode<short> node = new BitNegNode<short>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode BitNegUShort(BaseNode operand) {
                BitNegNode<ushort> node = new BitNegNode<ushort>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode BitNegInt(BaseNode operand) {
                BitNegNode<int> node = new BitNegNode<int>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode BitNegUInt(BaseNode operand) {
                BitNegNode<uint> node = new BitNegNode<uint>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode BitNegLong(BaseNode operand) {
                BitNegNode<long> node = new BitNegNode<long>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode BitNegULong(BaseNode operand) {
                BitNegNode<ulong> node = new BitNegNode<ulong>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }

            /// <summary>
            /// Ceil through Squared continue the Double/Single pairing, and within each pair only
            /// the type argument differs. For example, SqrtSingle builds SqrtNode&lt;float&gt; and
            /// SqrtDouble builds SqrtNode&lt;double&gt; from the same operand.
            /// </summary>
            internal BaseNode CeilDouble(BaseNode operand) {
                CeilNode<double> node = new CeilNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode CeilSingle(BaseNode operand) {
                CeilNode<float> node = new CeilNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode CosDouble(BaseNode operand) {
                CosNode<double> node = new CosNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode CosSingle(BaseNode operand) {
                CosNode<float> node = new CosNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode CoshDouble(BaseNode operand) {
                CoshNode<double> node = new CoshNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode CoshSingle(BaseNode operand) {
                CoshNode<float> node = new CoshNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode FloorDouble(BaseNode operand) {
                FloorNode<double> node = new FloorNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode FloorSingle(BaseNode operand) {
                FloorNode<float> node = new FloorNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode SinDouble(BaseNode operand) {
                SinNode<double> node = new SinNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode SinSingle(BaseNode operand) {
                SinNode<float> node = new SinNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode SinhDouble(BaseNode operand) {
                SinhNode<double> node = new SinhNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode SinhSingle(BaseNode operand) {
                SinhNode<float> node = new SinhNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode SqrtDouble(BaseNode operand) {
                SqrtNode<double> node = new SqrtNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode SqrtSingle(BaseNode operand) {
                SqrtNode<float> node = new SqrtNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            /// <summary>
            /// Squared is built as its own node type rather than as a product of the operand with
            /// itself, so the operand node appears once in the tree.
            /// </summary>
            internal BaseNode SquaredDouble(BaseNode operand) {
                SquaredNode<double> node = new SquaredNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode SquaredSingle(BaseNode operand) {
                SquaredNode<float> node = new SquaredNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }

            /// <summary>
            /// The negation factories cover double, float and the signed integers long, int, short
            /// and sbyte. No unsigned variant is present, so this group can build only signed
            /// element types.
            /// </summary>
            internal BaseNode NegateDouble(BaseNode operand) {
                NegateNode<double> node = new NegateNode<double>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode NegateSingle(BaseNode operand) {
                NegateNode<float> node = new NegateNode<float>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode NegateLong(BaseNode operand) {
                NegateNode<long> node = new NegateNode<long>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode NegateInt(BaseNode operand) {
                NegateNode<int> node = new NegateNode<int>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode NegateShort(BaseNode operand) {
                NegateNode<short> node = new NegateNode<short>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            /// <summary>
            /// sbyte is the narrowest type in the negation group, and there is no byte counterpart.
            /// </summary>
            internal BaseNode NegateSByte(BaseNode operand) {
                NegateNode<sbyte> node = new NegateNode<sbyte>(operand, null);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }

            /// <summary>
            /// The minimum factories differ from the rest: besides the input node A, they take a
            /// dimension index and an OutputArray, and they forward both unchanged to the MinNode
            /// constructor. Because dim is a uint, a negative dimension cannot reach the node. No
            /// range check against A is done here. For example, MinInt(A, 1, I) builds
            /// MinNode&lt;int&gt;(A, 1, I).
            /// </summary>
            internal BaseNode MinDouble(BaseNode A, uint dim, OutputArray I) {
                MinNode<double> node = new MinNode<double>(A, dim, I);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode MinSingle(BaseNode A, uint dim, OutputArray I) {
                MinNode<float> node = new MinNode<float>(A, dim, I);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode MinLong(BaseNode A, uint dim, OutputArray I) {
                MinNode<long> node = new MinNode<long>(A, dim, I);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            /// <summary>
            /// The Min group includes unsigned 32- and 64-bit variants but none for short, ushort,
            /// byte or sbyte. Its overloads are listed in the order double, float, long, ulong,
            /// int, uint.
            /// </summary>
            internal BaseNode MinULong(BaseNode A, uint dim, OutputArray I) {
                MinNode<ulong> node = new MinNode<ulong>(A, dim, I);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode MinInt(BaseNode A, uint dim, OutputArray I) {
                MinNode<int> node = new MinNode<int>(A, dim, I);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
            internal BaseNode MinUInt(BaseNode A, uint dim, OutputArray I) {
                MinNode<uint> node = new MinNode<uint>(A, dim, I);
                node.Origin = bn.methodFromSymbol(method);
                return node;
            }
        }
    }
}
