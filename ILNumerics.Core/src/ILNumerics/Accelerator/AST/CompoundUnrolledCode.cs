/*
 * Renders a format string once per unroll index and joins the copies, so one line of source
 * becomes one line per unrolled iteration. Child expressions get the same kernel and are rendered
 * first. Each child's text is then formatted with the current index and fills the slots after {0}
 * in Value. The start index is saved after the base data, so a restored tree renders the same
 * range.
 */
using System;
using System.Linq;
using System.Text;
using ILNumerics.Core.Misc;
using System.IO;


namespace ILNumerics.Accelerator.AST
{
    public class CompoundUnrolledCode : CompoundExpression
    {
        /// <summary>
        /// First unroll index rendered; lower indices are skipped. With a start of 1 and no
        /// unrolling the factor is 1, so nothing is emitted.
        /// </summary>
        private int m_startIndex = 0;

        /// <summary>
        /// Marker that is replaced by the current unroll index in each copy, after formatting.
        /// </summary>
        public const string Unroll = "–¡";

        public CompoundUnrolledCode(string value, CodeExpression expression,
            CodeExpression expression2 = null, 
            int startIndex = 0) : base(value, new CodeExpression[] { expression, expression2 })
        {
            m_startIndex = startIndex;
        }

        public CompoundUnrolledCode(string value, params CodeExpression[] expressions) :
            base(value, expressions)
        {
        }


        public CompoundUnrolledCode(string value, int startIndex, params CodeExpression[] expressions) : 
            base(value, expressions)
        {
            m_startIndex = startIndex; 
        }

        protected internal CompoundUnrolledCode() { }

        public override string ToString()
        {
            foreach (CodeExpression ce in Expressions)
            {
                if (ce != null)
                    ce.Kernel = Kernel;
            }

            string[] exprValues = Expressions.Select(
                (exp) => { if (exp != null) exp.Kernel = Kernel; return exp?.ToString() ?? ""; }).ToArray();

            // An empty Value falls back to "{0}", which emits only the index.
            string valueFormat = string.IsNullOrEmpty(Value) ? "{0}" : Value;

            StringBuilder code = new StringBuilder();

            uint factor = (uint)((Kernel.Unrolling) ? Kernel.UnrollDim.Factor : 1);
            for (int i = m_startIndex; i < factor; i++)
            {
                string unrollExprValue = i.ToString(); 
                // Slot {0} holds the index and slot k+1 holds child k. Example: Value "a{0}+={1};"
                // with child "b{0}" and factor 2 gives "a0+=b0;a1+=b1;".
                code.Append(string.Format(
                    valueFormat, 
                    new [] { unrollExprValue }.Concat(
                        exprValues.Select((exp) => string.Format(exp, unrollExprValue))).ToArray()
                    ).Replace(Unroll, unrollExprValue));
            }

            return code.ToString();
        }

        internal override void FromBytes(BinaryReader bytes)
        {
            base.FromBytes(bytes);
            m_startIndex = bytes.ReadInt32();
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            bytes.Write(m_startIndex);
            pos += 4;
        }
    }
}
