/*
 * Maps each element of long, float and double arrays to its sign as an int of -1, 0 or 1. The
 * result goes into separate int storage, which is why the classes derive from UnaryBaseOutOfPlace
 * with different input and output type parameters. Each Strided64 reads A through A.S.Iterator in
 * Out's storage order. It writes the signs contiguously into Out from its BaseOffset, counting the
 * position in perf_counter. Each type has one shared Instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ILNumerics.Core.StorageLayer;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Signum {
    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Int64 :
        UnaryBaseOutOfPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>, int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<long> A, Storage<int> Out)
        {
            int perf_counter = 0;
            // The output pointer is always int*, whatever the input element type, because Out is
            // Storage<int>.
            int* pOut = (int*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            long* da = (long*)A.Handles[0].Pointer; 
            // Math.Sign(long) gives -1, 0 or 1, so -7 gives -1 and long.MinValue still gives -1
            // without overflow.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                * (pOut + perf_counter++) = Math.Sign(*(da + adr));
        }

        internal static Int64 Instance = new Int64();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Single :
        UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<int> Out)
        {
            int perf_counter = 0;
            int* pOut = (int*)Out.Handles[0].Pointer + Out.S.BaseOffset; 
            float* da = (float*)A.Handles[0].Pointer;
            // Math.Sign on a float throws ArithmeticException for NaN, and it returns 0 for both
            // 0.0f and -0.0f.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                * (pOut + perf_counter++) = Math.Sign(*(da + adr));
        }

        internal static Single Instance = new Single();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Double :
        UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<int> Out)
        {
            int perf_counter = 0;
            int* pOut = (int*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* da = (double*)A.Handles[0].Pointer;
            // The same holds for double: NaN throws ArithmeticException, -0.0 gives 0 and
            // infinities give -1 or 1.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                * (pOut + perf_counter++) = Math.Sign(*(da + adr));
        }

        internal static Double Instance = new Double();
    }



}
