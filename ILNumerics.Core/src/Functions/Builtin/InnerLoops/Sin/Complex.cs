using System;
using System.Security;

using ILNumerics.Core.Exceptions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sin {
    /// <summary>
    /// Unary function implementation. Element-wise sine for complex numbers embedded in array elements. 
    /// </summary>
    /// <remarks>
    /// This is a double precision <see cref="Complex{T}"/> specialization.
    /// </remarks> 
    [SecuritySafeCriticalAttribute()]
    sealed internal class Complex :
        UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        /// <summary>
        /// Each element of A, visited in Out's storage order, is replaced by its sine and written
        /// to the next contiguous slot of Out.
        /// </summary>
        [SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<complex> A, Storage<complex> Out) {
            complex* pA = (complex*)(void*)A.Handles[0].Pointer;
            // Only Out is shifted by BaseOffset; A's position comes entirely from the iterator
            // indices.
            complex* pOut = (complex*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int idx = 0;
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) {
                pOut[idx++] = complex.Sin(pA[i]);
            }
        }

        internal static Complex Instance = new Complex();
    }
}
