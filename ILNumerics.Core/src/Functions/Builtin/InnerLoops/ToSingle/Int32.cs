/*
 * Converts int elements of A to float, placing each result at the next position of Out after its
 * base offset.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    [SecuritySafeCritical]
    sealed class Int32 : UnaryBaseOutOfPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static Int32 Instance = new Int32();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<int> A, Storage<float> Out) {
            int e = 0;
            float* p_out = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int* p_in = (int*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // The implicit conversion rounds magnitudes above 2^24, so 16777217 is stored as
                // 16777216.
                p_out[e] = p_in[p1];
                ++e;
            }
        }
    }
}
