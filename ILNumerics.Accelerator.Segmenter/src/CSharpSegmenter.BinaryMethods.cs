/*
 * Builds typed binary-operation nodes for the AST from two operand nodes that already exist and a
 * Roslyn IMethodSymbol for the called operation. Every method does the same three steps. It
 * constructs a generic node whose type argument fixes the element type, passing the operands in
 * the order received and null as the third constructor argument. It then sets Origin from
 * methodFromSymbol applied to the symbol and returns the node as AST.BaseNode. The methods share
 * no state, can be called in any order, and each call returns a new node.
 */
using System;

using Microsoft.CodeAnalysis.Operations;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis;

using SA = System.Reflection;

namespace ILNumerics.Accelerator.Segmenter
{
    /// <summary>
    /// Class performs lexical analysis from Syntax Tree input
    /// </summary>
    public partial class CSharpSegmenter :Segmenter
    {

        /// <summary>
        /// The only xor factory here is the UInt64 one. The element type comes from the type
        /// argument and not from the operands, and nothing in this method checks that a and b match
        /// it.
        /// </summary>
        private AST.BaseNode bitxorMethod2(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            // The third constructor argument is null in this factory and in every factory below.
            var res = new AST.BitXOrNode<UInt64>(a, b, null);
            // Origin is set from the value methodFromSymbol derives from the symbol, so the node
            // carries a reference back to the operation that produced it. Every factory below
            // repeats this step right after construction.
            res.Origin = methodFromSymbol(method);
            // Returning the base type gives every factory the same signature (BaseNode, BaseNode,
            // IMethodSymbol) whatever node type it builds.
            return res;
        }
        

        /// <summary>
        /// The left-shift factories come in six integer types, in the order Int32, UInt32, Int16,
        /// UInt16, Int64, UInt64. There are no floating-point variants, unlike add or divide.
        /// </summary>
        private AST.BaseNode bitshiftlMethod3(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            // The operands go through in the order received. A shift is not commutative, so a and
            // b must arrive in the order the node expects for shifted value and shift amount.
            var res = new AST.BitLShiftNode<Int32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode bitshiftlMethod4(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitLShiftNode<UInt32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// The Int16 and UInt16 variants keep the narrow width in the type argument instead of
        /// widening to Int32.
        /// </summary>
        private AST.BaseNode bitshiftlMethod5(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitLShiftNode<Int16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode bitshiftlMethod6(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitLShiftNode<UInt16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode bitshiftlMethod7(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitLShiftNode<Int64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// This is the widest unsigned left shift. Like the other five, it differs from its
        /// neighbours only in the type argument.
        /// </summary>
        private AST.BaseNode bitshiftlMethod8(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitLShiftNode<UInt64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// The right-shift factories mirror the left-shift set, with the same six types in the same
        /// order. In C#, a right shift on a signed value copies the sign bit while an unsigned one
        /// fills with zeros: -8 &gt;&gt; 1 gives -4 for Int32, but 0xFFFFFFF8u &gt;&gt; 1 gives
        /// 0x7FFFFFFC. Keeping signed and unsigned variants apart keeps that difference visible in
        /// the node's type.
        /// </summary>
        private AST.BaseNode bitshiftrMethod9(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            // Apart from the node class, the body matches the left-shift factories line for line.
            var res = new AST.BitRShiftNode<Int32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode bitshiftrMethod10(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitRShiftNode<UInt32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode bitshiftrMethod11(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitRShiftNode<Int16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode bitshiftrMethod12(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitRShiftNode<UInt16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// This is the Int64 right shift. The sign is carried only by the type argument, so picking
        /// this factory instead of the UInt64 one below is the only thing that separates the two.
        /// </summary>
        private AST.BaseNode bitshiftrMethod13(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitRShiftNode<Int64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode bitshiftrMethod14(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.BitRShiftNode<UInt64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// Add, subtract, multiply, modulo and divide each come in eight types: Double, Single,
        /// then the six integer types used by the shifts, in the same order.
        /// </summary>
        private AST.BaseNode addMethod15(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            // Addition is commutative, but the operands are still kept in the order received, the
            // same as every other factory.
            var res = new AST.AddNode<Double>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode addMethod16(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.AddNode<Single>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// The integer add variants start here. Each type argument has a fixed width, and this
        /// method leaves whatever happens on overflow to the node and its consumers.
        /// </summary>
        private AST.BaseNode addMethod17(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.AddNode<Int32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode addMethod18(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.AddNode<UInt32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode addMethod19(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.AddNode<Int16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode addMethod20(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.AddNode<UInt16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode addMethod21(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.AddNode<Int64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode addMethod22(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.AddNode<UInt64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// Atan2 has only Double and Single variants. In the usual atan2(y, x) convention, atan2(1,
        /// 0) is pi/2 while atan2(0, 1) is 0, so swapping a and b would change the result.
        /// </summary>
        private AST.BaseNode atan2Method23(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.Atan2Node<Double>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode atan2Method24(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.Atan2Node<Single>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// Order matters for subtraction. With a = 5 and b = 3, a node that subtracts its second
        /// child from its first gives 2, but swapping the operands gives -2.
        /// </summary>
        private AST.BaseNode subtractMethod25(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.SubtractNode<Double>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode subtractMethod26(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.SubtractNode<Single>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode subtractMethod27(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.SubtractNode<Int32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode subtractMethod28(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            // For UInt32, a smaller than b cannot give a negative result. In unchecked C#, 3u - 5u
            // wraps to 4294967294.
            var res = new AST.SubtractNode<UInt32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode subtractMethod29(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.SubtractNode<Int16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode subtractMethod30(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.SubtractNode<UInt16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode subtractMethod31(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.SubtractNode<Int64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode subtractMethod32(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.SubtractNode<UInt64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// The multiply factories use the same eight types and the same order as add and subtract,
        /// so the method number selects the type by position.
        /// </summary>
        private AST.BaseNode multiplyMethod33(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.MultiplyNode<Double>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode multiplyMethod34(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.MultiplyNode<Single>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode multiplyMethod35(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            // The Int32 multiply passes the operands straight through; nothing here widens them to
            // a larger type before building the node.
            var res = new AST.MultiplyNode<Int32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode multiplyMethod36(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.MultiplyNode<UInt32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode multiplyMethod37(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.MultiplyNode<Int16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode multiplyMethod38(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.MultiplyNode<UInt16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode multiplyMethod39(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.MultiplyNode<Int64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode multiplyMethod40(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.MultiplyNode<UInt64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// Modulo exists for Double and Single as well as the integers. In C#, the result of %
        /// takes the sign of the dividend, so -7 % 3 is -1 while 7 % -3 is 1, and operand order
        /// decides the sign.
        /// </summary>
        private AST.BaseNode moduloMethod41(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.ModuloNode<Double>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode moduloMethod42(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            // In C#, the Single remainder follows the same sign rule: -7f % 3f is -1.
            var res = new AST.ModuloNode<Single>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode moduloMethod43(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.ModuloNode<Int32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode moduloMethod44(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.ModuloNode<UInt32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode moduloMethod45(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.ModuloNode<Int16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode moduloMethod46(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.ModuloNode<UInt16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode moduloMethod47(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.ModuloNode<Int64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode moduloMethod48(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.ModuloNode<UInt64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// Pow has only Double and Single variants. It is not symmetric: with a = 2 and b = 3, 2 to
        /// the 3rd is 8, but 3 to the 2nd is 9.
        /// </summary>
        private AST.BaseNode powMethod49(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.PowNode<Double>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode powMethod50(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.PowNode<Single>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// Divide comes in all eight types, and the type argument decides whether the division is
        /// integral. In C#, 7 / 2 is 3 for integers but 7.0 / 2 is 3.5 for Double.
        /// </summary>
        private AST.BaseNode divideMethod51(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.DivideNode<Double>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode divideMethod52(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.DivideNode<Single>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode divideMethod53(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            // This is the first integer divide. Rounding toward zero, as in -7 / 2 giving -3 in
            // C#, applies only through the node's Int32 type, not through anything this method
            // does.
            var res = new AST.DivideNode<Int32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode divideMethod54(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.DivideNode<UInt32>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode divideMethod55(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.DivideNode<Int16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        private AST.BaseNode divideMethod56(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.DivideNode<UInt16>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// The Int64 and UInt64 divides complete the integer set. The signed variant can represent
        /// negative quotients, while the unsigned one cannot.
        /// </summary>
        private AST.BaseNode divideMethod57(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.DivideNode<Int64>(a, b, null);
            res.Origin = methodFromSymbol(method);
            return res;
        }
        
        /// <summary>
        /// UInt64 divide is the last factory. Like every factory here, it allocates a new node on
        /// each call, so two calls never return the same instance.
        /// </summary>
        private AST.BaseNode divideMethod58(AST.BaseNode a, AST.BaseNode b, IMethodSymbol method)
        {
            var res = new AST.DivideNode<UInt64>(a, b, null);
            // The same Origin step applies here, so this node also records its operation symbol.
            res.Origin = methodFromSymbol(method);
            return res;
        }
    }
}
