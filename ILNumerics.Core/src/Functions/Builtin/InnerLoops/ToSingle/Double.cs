/*
 * Converts double elements of A to float, writing them into Out in the order A's iterator yields
 * for Out's storage order. Out is filled contiguously from its base offset.
 */
using System;
using System.Security;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ToSingle {
    [SecuritySafeCritical]
    sealed class Double : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
        internal static Double Instance = new Double();
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<float> Out) {
            int e = 0;
            float* p_out = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* p_in = (double*)A.Handles[0].Pointer;
            foreach (long p1 in A.S.Iterator(Out.S.StorageOrder)) {
                // The cast rounds to the nearest float. Doubles too large for float become
                // infinity, and NaN stays NaN.
                p_out[e] = (float)p_in[p1];
                ++e;
            }
        }
    }
}
