/*
 * Renders the reduction code for one more nesting level. It raises the kernel's reduction index,
 * emits the unroll reduction child if the reduction dimension is unrolled, then emits the vector
 * reduction child if it is vectorized, and lowers the index again. Each part applies only when its
 * factor is above 1. The vector child renders with a copy of the kernel.
 */
using System;
using System.Linq;
using System.Text;
using ILNumerics.Core.Misc;

namespace ILNumerics.Accelerator.AST
{
    class VariableReductionVectorUnrollExpression : CompoundExpression
    {
        public VariableReductionVectorUnrollExpression(CodeExpression unrollReduction, CodeExpression vectorReduction) : 
            base("", new CodeExpression[] { unrollReduction, vectorReduction }) { }

        protected VariableReductionVectorUnrollExpression() { }

        public override string ToString()
        {
            // Raised before the children render, so a ReductionIndexLiteral inside them sees this
            // level. It is lowered again before returning.
            Kernel.IncreaseReductionIndex();
            int redDim = Kernel.GetReductionIndex();

            bool unroll = (Kernel.UnrollDim.Index == redDim) && (Kernel.UnrollDim.Factor > 1);
            bool vector = (Kernel.VectorDim.Index == redDim) && (Kernel.VectorDim.Factor > 1);

            StringBuilder sb = new StringBuilder();

            foreach (var item in this.Expressions)
            {
                if (item != null)
                    item.Kernel = Kernel;
            }

            {
                if (unroll)
                    sb.Append(Expressions[0].ToString());
            }

            CodeExpression second = (this.Expressions.Count > 1) ? (this.Expressions[1]) : (null);
            if (vector && second != null)
            {
                DynamicKernel child = Kernel.CopyProperties();
                DynamicKernel oldKernel = this.KernelOverride;
                try
                {
                    // Child 0 already emitted the unroll copies, so the vector part runs on a copy
                    // with an unroll factor of 1 and does not repeat them. The original kernel
                    // stays unchanged.
                    if (unroll)
                        child.UnrollDim.Factor = 1;
                    this.KernelOverride = child;
                    second.Kernel = child;
                    sb.Append(second.ToString());

                }
                finally
                {
                    // Restores the previous override even when rendering throws.
                    this.KernelOverride = oldKernel;
                }
            }
            Kernel.DecreaseReductionIndex();

            return sb.ToString();
        }

        public override string Value
        {
            get
            {
                return m_value;
            }
            protected set
            {
                m_value = value;
            }
        }

    }
}
