/*
 * Converts long elements of A to float. A is walked via its iterator in Out's storage order, and
 * Out is written contiguously.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    [SecuritySafeCritical]
    sealed class Int64 : UnaryBaseOutOfPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static Int64 Instance = new Int64();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<long> A, Storage<float> Out) {
            int e = 0;
            float* p_out = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            long* p_in = (long*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // Large magnitudes are rounded to the nearest float, so 16777217 becomes 16777216.
                p_out[e] = p_in[p1];
                ++e;
            }
        }
    }
}
