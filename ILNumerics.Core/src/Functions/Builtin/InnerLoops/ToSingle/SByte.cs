/*
 * Widens sbyte elements of A to float and writes them into Out, one per position the iterator
 * yields in Out's storage order.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    [SecuritySafeCritical]
    sealed class SByte : UnaryBaseOutOfPlace<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static SByte Instance = new SByte();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<sbyte> A, Storage<float> Out) {
            int e = 0;
            float* p_out = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            sbyte* p_in = (sbyte*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // This conversion is exact, because every value in -128..127 is representable as a
                // float.
                p_out[e] = p_in[p1];
                ++e;
            }
        }
    }
}
