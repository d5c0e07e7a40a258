/*
 * Narrows each complex element of A to sbyte through the complex type's explicit conversion.
 * Results are stored contiguously in Out, in the order the iterator yields for Out's storage
 * order.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class Complex : UnaryBaseOutOfPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static Complex Instance = new Complex();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<complex> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            // No base offset is added to this pointer, unlike the output pointer. Each p1 is used
            // directly as an element index from the start of A's first buffer.
            complex* p_in = (complex*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
