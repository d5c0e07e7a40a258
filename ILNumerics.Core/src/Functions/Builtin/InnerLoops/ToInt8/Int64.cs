/*
 * Narrows long elements of A to sbyte and writes them densely into Out. A's positions come from
 * its iterator, ordered by Out's storage order.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class Int64 : UnaryBaseOutOfPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static Int64 Instance = new Int64();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<long> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            long* p_in = (long*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // In an unchecked context only the low byte survives, so 256 becomes 0 and 383
                // becomes 127.
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
