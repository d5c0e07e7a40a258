using System;
using System.Security;

using ILNumerics.Core.Exceptions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum {
    /// <summary>
    /// Unary function implementation. Element-wise signum (sign) of complex <see cref="Array{T}"/> elements.
    /// </summary>
    /// <remarks>
    /// This is the complex double <see cref="Array{T}"/> specialization.
    /// </remarks> 
    [SecuritySafeCriticalAttribute()]
    sealed internal class Complex :
        UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        /// <summary>
        /// Each element of A, visited in Out's storage order, is replaced by complex.Sign and
        /// written to the next contiguous slot of Out.
        /// </summary>
        [SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<complex> A, Storage<complex> Out) {
            complex* pA = (complex*)(void*)A.Handles[0].Pointer;
            // Only Out is shifted by BaseOffset; A's position comes entirely from the iterator
            // indices.
            complex* pOut = (complex*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int idx = 0;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) {
                pOut[idx++] = complex.Sign(pA[i]);
            }
        }

        internal static Complex Instance = new Complex();
    }
}
