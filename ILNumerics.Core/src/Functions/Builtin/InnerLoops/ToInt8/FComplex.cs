/*
 * Narrows fcomplex elements of A to sbyte using fcomplex's explicit conversion. Results are
 * written densely into Out in the element order Out's storage order asks of A's iterator.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class FComplex : UnaryBaseOutOfPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        /// <summary>
        /// A single instance is shared. The class holds no per-call state, because the cursors e,
        /// p_out and p_in are locals of Strided64.
        /// </summary>
        internal static FComplex Instance = new FComplex();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            fcomplex* p_in = (fcomplex*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
