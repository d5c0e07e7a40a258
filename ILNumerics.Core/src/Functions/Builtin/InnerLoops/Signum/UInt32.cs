using System;
using System.Security;

using ILNumerics.Core.Exceptions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum {

    /// <summary>
    /// Unary function implementation. Element-wise signum (sign) of <see cref="Array{T}"/> elements.
    /// </summary>
    /// <remarks>
    /// This is the unsigned 32 bit integer (uint) <see cref="Array{T}"/> specialization.
    /// </remarks> 
    [SecuritySafeCriticalAttribute()]
    sealed internal class UInt32 :
        UnaryBaseOutOfPlace<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>,
                            int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
        /// <summary>
        /// Input is uint but the result is int, because Math.Sign returns int; with unsigned input
        /// the result is only 0 or 1.
        /// </summary>
        [SecuritySafeCriticalAttribute()]
        public override unsafe void Strided64(Storage<uint> A, Storage<int> Out) {
            uint* pA = (uint*)(void*)A.Handles[0].Pointer;
            int* pOut = (int*)(void*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int o = 0; // index in Out
            foreach (var i in A.S.Iterator(Out.S.StorageOrder)) {
                // pA[i] is widened implicitly to a signed overload of Math.Sign, so even
                // uint.MaxValue yields 1, never -1.
                pOut[o++] = System.Math.Sign(pA[i]);
            }
        }

        internal static UInt32 Instance = new UInt32();
    }
}
