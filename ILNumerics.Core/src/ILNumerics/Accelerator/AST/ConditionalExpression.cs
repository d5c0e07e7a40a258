/*
 * Chooses between two child expressions at render time. The stored evaluator is asked about the
 * current kernel, and only the chosen child gets the kernel and is rendered. The evaluator is
 * saved after the base data and restored through ConditionEvaluator.Load.
 */
using ILNumerics.Core.Misc;
using System.IO;

namespace ILNumerics.Accelerator.AST
{
    public class ConditionalExpression : CompoundExpression
    {
        private ConditionEvaluator m_evaluator;

        public ConditionalExpression(CodeExpression trueExpr, CodeExpression falseExpr,
            ConditionEvaluator predicate) : 
            base("", new CodeExpression[] {trueExpr, falseExpr })
        {
            m_evaluator = predicate;
        }

        internal ConditionalExpression() { }

        public override string ToString()
        {
            // Evaluated on every ToString call, so the same tree can render differently under
            // different kernel settings.
            bool conditionTrue = m_evaluator.Evaluate(Kernel);
            string res = "";
            if (conditionTrue)
            {
                Expressions[0].Kernel = Kernel;
                res += Expressions[0].ToString();
            }
            else
            {
                Expressions[1].Kernel = Kernel;
                res += Expressions[1].ToString();
            }
            return res;
        }

        internal override void FromBytes(BinaryReader bytes)
        {
            base.FromBytes(bytes);
            m_evaluator = ConditionEvaluator.Load(bytes);
        }

        internal override void ToBytes(BinaryWriter bytes, ref int pos)
        {
            base.ToBytes(bytes, ref pos);
            m_evaluator.ToBytes(bytes, ref pos);
        }
    }
}
