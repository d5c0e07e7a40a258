/*
 * Converts uint elements of A to float, writing them densely into Out in the element order set by
 * Out's storage order.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    [SecuritySafeCritical]
    sealed class UInt32 : UnaryBaseOutOfPlace<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static UInt32 Instance = new UInt32();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<uint> A, Storage<float> Out) {
            int e = 0;
            float* p_out = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            uint* p_in = (uint*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // Values above 2^24 are rounded, so 4294967295 becomes 4294967296 and 16777217
                // becomes 16777216.
                p_out[e] = p_in[p1];
                ++e;
            }
        }
    }
}
