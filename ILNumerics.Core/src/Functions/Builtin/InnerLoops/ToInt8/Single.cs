/*
 * Converts float elements of A to sbyte in Out. A is visited in the order given by Out's storage
 * order, and Out is filled contiguously from its base offset.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class Single : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static Single Instance = new Single();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            float* p_in = (float*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // The cast truncates toward zero, so 127.9 gives 127 and -5.5 gives -5. Unchecked,
                // values outside -128..127 give an unspecified result.
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
