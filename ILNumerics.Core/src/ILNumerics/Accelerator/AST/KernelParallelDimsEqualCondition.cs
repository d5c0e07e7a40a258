/*
 * Internal condition that is true when the kernel's vector and unroll dimensions have the same
 * index, whatever their factors; it stores nothing beyond its code.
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

namespace ILNumerics.Accelerator.AST { 
    class KernelParallelDimsEqualCondition : ConditionEvaluator {
        public override bool Evaluate(DynamicKernel kernel) {
            return kernel.VectorDim.Index == kernel.UnrollDim.Index;
        }

        public override int GetCode() => 0x3E9;
    }
}
