/*
 * Widens short elements of A to float and stores them densely in Out. A is read in the order
 * matching Out's storage order.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    [SecuritySafeCritical]
    sealed class Int16 : UnaryBaseOutOfPlace<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static Int16 Instance = new Int16();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<short> A, Storage<float> Out) {
            int e = 0;
            float* p_out = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            short* p_in = (short*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // This conversion is implicit and exact, because every short fits within float's
                // 24-bit significand.
                p_out[e] = p_in[p1];
                ++e;
            }
        }
    }
}
