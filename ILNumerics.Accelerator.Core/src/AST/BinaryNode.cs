/*
 * Base for operations with exactly two operand children and no outputs. It supplies the tokens
 * that wrap operands in scalar code, a cost of one, a complexity one above the operands' sum, and
 * an identifier built from both operands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;
using System.Diagnostics;

namespace ILNumerics.Accelerator.AST
{
    [DebuggerDisplay("{Name}")]
    public abstract class BinaryNode : OperationNode
    {
        static HashSet<Type> SaturatingIntegerTypes = new HashSet<Type> { typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong) };

        public BinaryNode(string name, Type type, BaseNode A, BaseNode B) :
            base(name, type, 2, 0)
        {
            Children[0] = A;
            Children[1] = B;
            A.Parent = this;
            B.Parent = this;
        }


        /// <summary>
        /// Tests the input type, not the result type, against the eight integer types in the set;
        /// floating-point and all other types return false.
        /// </summary>
        internal bool IsTypeSaturatable() => SaturatingIntegerTypes.Contains(InputType);


        public abstract T GetBinaryExpression<T>(T varInNameL, T varInNameR, Composer<T> composer, int targetResultIndex = 0) where T : class /*CodeExpression*/;

        protected BinaryNode(BinaryNode other) : base(other)
        {
        }
        public virtual string EndWriteScalar()
        {
            return ")";
        }
        public virtual string BeginWriteScalar()
        {
            return "(";
        }
        public virtual string WriteScalar()
        {
            return ",";
        }

        public override string GetCostExpression(DeviceTypes deviceCategory)
        {
            return "1";
        }
        public override int GetComplexity()
        {
            return base.GetComplexity() + 1;
        }

        public override string getIdentifier()
        {
            // Example: Type double, Name "Add" and operand identifiers "a" and "b" give
            // "<Double>add(a,b)".
            return "<" + Type.Name + ">" + Name.ToLower() + "(" + Children[0].Identifier + "," + Children[1].Identifier + ")";
        }
    }
    }
