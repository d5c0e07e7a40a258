/*
 * Condition that compares the text two code expressions produce for a given kernel, ignoring
 * leading and trailing white space. The two expressions are stored one after the other through
 * CodeExpression.Save and read back in the same order.
 */
using System; 
using ILNumerics; 
using ILNumerics.Core; 
using ILNumerics.Core.Engine; 
using ILNumerics.Core.Exceptions; 
using ILNumerics.Core.Memory; 
using ILNumerics.Accelerator.Memory; 
using ILNumerics.Accelerator.VirtualProcessor; 
using ILNumerics.Accelerator.VirtualCL;
using System.IO;

namespace ILNumerics.Accelerator.AST { 
    /// <summary>
    /// Condition evaluating to true, when the string values of an expression and a comparator are equal.
    /// </summary>
    public class ValueEqualsCondition : ConditionEvaluator {

        #region Public interface 
        protected CodeExpression Comparator { get; set; }

        protected CodeExpression Expression { get; set; }

        /// <summary>
        /// The kernel is assigned to both expressions before they are rendered, so their text is
        /// produced for this kernel; they keep that kernel afterwards. The comparison is ordinal
        /// and case-sensitive, so ' 4 ' equals '4' but '4' does not equal '4.0'.
        /// </summary>
        public override bool Evaluate(DynamicKernel kernel) { 
            Expression.Kernel = kernel; 
            Comparator.Kernel = kernel; 
            string expr = Expression.ToString(); // independent instances of the same code expr. should eval to ==
            return Comparator.ToString().Trim().Equals(expr.Trim()); 
        }

        /// <summary>
        /// Wraps a plain string in a CodeLiteral so that both sides are rendered the same way.
        /// </summary>
        public ValueEqualsCondition(CodeExpression expression, string comparator)
            :this(expression, new CodeLiteral(comparator)) { 
        }
        public ValueEqualsCondition(CodeExpression expression, CodeExpression comparator) { 
            Comparator = comparator; 
            Expression = expression; 
        }
        /// <summary>
        /// Used by Load; both expressions stay null until FromBytes reads them.
        /// </summary>
        public ValueEqualsCondition() { }
        #endregion

        public override int GetCode() => 0x3F0;

        protected override void FromBytes(BinaryReader reader) {
            base.FromBytes(reader);
            // Comparator is read first, matching the order in which ToBytes writes them.
            Comparator = CodeExpression.Load(reader); 
            Expression = CodeExpression.Load(reader); 
        }

        protected internal override void ToBytes(BinaryWriter bytes, ref int pos) {
            base.ToBytes(bytes, ref pos);
            CodeExpression.Save(bytes, Comparator);
            CodeExpression.Save(bytes, Expression);
        } 
    }
}
