/*
 * Narrows int elements of A to sbyte, reading A through its iterator in Out's storage order. Out
 * is written as a dense run starting at its base offset.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class Int32 : UnaryBaseOutOfPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static Int32 Instance = new Int32();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<int> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            int* p_in = (int*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // When unchecked, only the low byte is kept: 300 is 0x12C, so the result is 0x2C,
                // which is 44.
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
