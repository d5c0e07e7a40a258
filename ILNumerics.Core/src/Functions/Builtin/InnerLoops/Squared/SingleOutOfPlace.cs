using System;
using System.Security;

using ILNumerics.Core.Exceptions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Squared {

    /// <summary>
    /// Unary function implementation. Element-wise square (x^2) of inner array elements.
    /// </summary>
    /// <remarks>
    /// This is a single precision <see cref="Array{T}"/> specialization.
    /// </remarks> 
    [SecuritySafeCriticalAttribute()]
    sealed internal class Single :
        UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>,
                            float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        /// <summary>
        /// Walks A in the storage order of Out, so the n-th element visited lands in the n-th slot
        /// of Out and the result keeps Out's layout whatever A's strides are.
        /// </summary>
        [SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<float> A, Storage<float> Out) {
            float* pA = (float*)(void*)A.Handles[0].Pointer;
            // Out is offset by its BaseOffset but A is not, so the indices from A's iterator are
            // taken to already include A's own offset.
            float* pOut = (float*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int idx = 0;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) {
                // idx counts elements written, so Out must hold at least as many contiguous slots
                // as A has elements; on an empty A nothing is written.
                pOut[idx++] = PrivateHelper.squared(pA[i]);
            }
        }

        internal static Single Instance = new Single();
    }

    /// <summary>
    /// Unary function implementation. Element-wise square (x^2) of inner array elements.
    /// </summary>
    /// <remarks>
    /// This is a double precision <see cref="Array{T}"/> specialization.
    /// </remarks> 
    [SecuritySafeCriticalAttribute()]
    sealed internal class Double :
        UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>,
                            double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {
        [SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<double> A, Storage<double> Out) {
            // Same layout rules as the single precision kernel: A is addressed through its
            // iterator indices, Out contiguously from its BaseOffset.
            double* pA = (double*)(void*)A.Handles[0].Pointer;
            double* pOut = (double*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int idx = 0;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) {
                pOut[idx++] = PrivateHelper.squared(pA[i]);
            }
        }

        internal static Double Instance = new Double();
    }
}
