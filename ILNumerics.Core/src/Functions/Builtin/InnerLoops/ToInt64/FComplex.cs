/*
 * Converts each fcomplex element of A to long using fcomplex's own explicit conversion, and writes
 * the results one after another into Out. A is read in the element order that matches Out's
 * storage order.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt64 {
    [SecuritySafeCritical]
    sealed class FComplex : UnaryBaseOutOfPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {
        internal static FComplex Instance = new FComplex();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<long> Out) {
            int e = 0;
            // Writing starts at Out's base offset and moves one element per input. Out must
            // therefore have room for as many elements as the iterator yields.
            long* p_out = (long*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            fcomplex* p_in = (fcomplex*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                p_out[e] = (long)p_in[p1];
                ++e;
            }
        }
    }
}
