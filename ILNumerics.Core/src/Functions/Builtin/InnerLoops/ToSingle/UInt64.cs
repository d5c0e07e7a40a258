using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    /// <summary>
    /// Strided copy of ulong elements into float storage. Magnitudes above 2^24 are rounded to the
    /// nearest representable float.
    /// </summary>
    [SecuritySafeCritical]
    sealed class UInt64 : UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static UInt64 Instance = new UInt64();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ulong> A, Storage<float> Out) {
            int e = 0;
            float* p_out = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ulong* p_in = (ulong*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[e] = p_in[p1];
                ++e;
            }
        }
    }
}
