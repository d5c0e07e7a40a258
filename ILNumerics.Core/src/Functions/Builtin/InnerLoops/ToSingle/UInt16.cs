/*
 * Widens ushort elements of A to float. The values are stored contiguously in Out from its base
 * offset, following A's iterator in Out's storage order.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    [SecuritySafeCritical]
    sealed class UInt16 : UnaryBaseOutOfPlace<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static UInt16 Instance = new UInt16();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ushort> A, Storage<float> Out) {
            int e = 0;
            float* p_out = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ushort* p_in = (ushort*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // This conversion is exact, because 65535 is far below float's exact-integer limit
                // of 2^24.
                p_out[e] = p_in[p1];
                ++e;
            }
        }
    }
}
