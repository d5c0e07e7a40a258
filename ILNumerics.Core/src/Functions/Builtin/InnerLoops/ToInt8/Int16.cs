/*
 * Copies short elements of A into sbyte storage Out. A's iterator is walked in Out's storage
 * order, so the output counter e matches each converted value to its place in Out.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class Int16 : UnaryBaseOutOfPlace<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static Int16 Instance = new Int16();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<short> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            short* p_in = (short*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // In an unchecked context the cast keeps only the low 8 bits, so 200 (0xC8)
                // becomes -56.
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
