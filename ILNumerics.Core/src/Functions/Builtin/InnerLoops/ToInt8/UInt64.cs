/*
 * Converts ulong elements of A to sbyte. A is read through its iterator in Out's storage order,
 * and Out is filled densely from its base offset.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class UInt64 : UnaryBaseOutOfPlace<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static UInt64 Instance = new UInt64();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ulong> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            ulong* p_in = (ulong*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // In an unchecked context the low 8 bits decide the result, so 129 becomes -127
                // and 256 becomes 0.
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
