/*
 * Condition that is true whenever the kernel's vector factor differs from 1, without checking
 * Vectorizing; it has no fields, so only its code is stored.
 */
using ILNumerics; 
using ILNumerics.Core; 
using ILNumerics.Core.Engine; 
using ILNumerics.Core.Exceptions; 
using ILNumerics.Core.Memory; 
using ILNumerics.Accelerator.Memory; 
using ILNumerics.Accelerator.VirtualProcessor; 
using ILNumerics.Accelerator.VirtualCL;

namespace ILNumerics.Accelerator.AST { 
    public class IsVectorizingCondition : ConditionEvaluator {
        public override bool Evaluate(DynamicKernel kernel) {
            bool eval() => kernel.VectorDim.Factor != 1; 
            return eval();
        }

        public override int GetCode() => 0x3EE; 
    }
}
