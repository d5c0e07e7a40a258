using System;
using System.Security;

using ILNumerics.Core.Exceptions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum {

    /// <summary>
    /// Unary function implementation. Element-wise signum (sign) of <see cref="Array{T}"/> elements.
    /// </summary>
    /// <remarks>
    /// This is the unsigned 64 bit integer (ulong) <see cref="Array{T}"/> specialization.
    /// </remarks> 
    [SecuritySafeCriticalAttribute()]
    sealed internal class UInt64 :
        UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>,
                            int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {

        internal static UInt64 Instance = new UInt64();

        /// <summary>Strided to continuous; an unsigned element is 0 or positive.</summary>
        [SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<ulong> A, Storage<int> Out) {
            int perf_counter = 0;
            int* pOut = (int*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ulong* da = (ulong*)A.Handles[0].Pointer;
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(pOut + perf_counter++) = *(da + adr) == 0 ? 0 : 1;
        }
    }
}
