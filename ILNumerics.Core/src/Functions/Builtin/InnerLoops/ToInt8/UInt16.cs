/*
 * Narrows ushort elements of A to sbyte. The values are written contiguously into Out in the order
 * A's iterator produces for Out's storage order.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class UInt16 : UnaryBaseOutOfPlace<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static UInt16 Instance = new UInt16();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ushort> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ushort* p_in = (ushort*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // Unchecked, values above 127 wrap through the low 8 bits, so 255 becomes -1 and
                // 128 becomes -128.
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
