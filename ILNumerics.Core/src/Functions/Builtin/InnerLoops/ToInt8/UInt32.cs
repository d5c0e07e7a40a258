/*
 * Narrows uint elements of A to sbyte, writing one output per iterated input position into Out,
 * starting at Out's base offset.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class UInt32 : UnaryBaseOutOfPlace<uint, Array<uint>, InArray<uint>, OutArray<uint>, RetArray<uint>, Storage<uint>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static UInt32 Instance = new UInt32();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<uint> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            uint* p_in = (uint*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // Only the low byte is kept when unchecked, so 130 (0x82) becomes -126.
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
