/*
 * Converts double elements of A to sbyte values in Out. A is read in the order matching Out's
 * storage order, and Out is filled contiguously from its base offset.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToInt8 {
    [SecuritySafeCritical]
    sealed class Double : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
        internal static Double Instance = new Double();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<sbyte> Out) {
            int e = 0;
            sbyte* p_out = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* p_in = (double*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // The cast truncates toward zero, so 3.9 becomes 3 and -2.7 becomes -2. In an
                // unchecked context, values outside -128..127 give an unspecified result.
                p_out[e] = (sbyte)p_in[p1];
                ++e;
            }
        }
    }
}
