/*
 * Base for two-operand comparisons; it reports itself as not type preserving, so its result type
 * does not follow its operands.
 */
using System;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;

namespace ILNumerics.Accelerator.AST
{
    public abstract class ComparisonNode : BinaryNode
    {
        protected ComparisonNode(string name, Type type, BaseNode A, BaseNode B) :
            base(name, type, A, B)
        {

        }
        protected ComparisonNode(ComparisonNode source) : base(source)
        {
        }

        public override bool IsTypePreserving => false;
    }
}
