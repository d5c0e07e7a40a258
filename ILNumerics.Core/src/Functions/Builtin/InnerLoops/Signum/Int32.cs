using System;
using System.Security;

using ILNumerics.Core.Exceptions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum {

    /// <summary>
    /// Unary function implementation. Element-wise signum (sign) of <see cref="Array{T}"/> elements.
    /// </summary>
    /// <remarks>
    /// This is the signed 32 bit integer (int) <see cref="Array{T}"/> specialization.
    /// </remarks> 
    [SecuritySafeCriticalAttribute()]
    sealed internal class Int32 :
        UnaryBaseInPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        /// <summary>
        /// Each element of A, visited in Out's storage order, becomes its sign (-1, 0 or 1),
        /// written to the next contiguous slot of Out.
        /// </summary>
        [SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<int> A, Storage<int> Out) {
            int* pA = (int*)(void*)A.Handles[0].Pointer;
            int* pOut = (int*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int o = 0; // index in Out
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) {
                // int.MinValue gives -1 here, so no overflow can occur.
                pOut[o++] = System.Math.Sign(pA[i]);
            }
        }

        internal static Int32 Instance = new Int32();
    }
}
