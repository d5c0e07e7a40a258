/*
 * Rounds each element to an integral value for fcomplex, complex, float and double arrays, with
 * one sealed class per type derived from UnaryBaseInPlace. Each class overrides only Strided64.
 * That override reads A through A.S.Iterator in Out's storage order, and it writes the rounded
 * values contiguously into Out from its BaseOffset, with perf_counter as the output position. Each
 * type has one shared Instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ILNumerics.Core.StorageLayer;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Round {
    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class FComplex : UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<fcomplex> Out) {
            int perf_counter = 0;
            fcomplex* a = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            fcomplex* da = (fcomplex*)A.Handles[0].Pointer;
            // The rounding rule for the complex types lives in fcomplex.Round and complex.Round,
            // not here.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = fcomplex.Round(*(da + adr));
        }

        internal static FComplex Instance = new FComplex();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Complex : UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<complex> A, Storage<complex> Out) {
            int perf_counter = 0;
            complex* a = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            complex* da = (complex*)A.Handles[0].Pointer;
            // Iterator addresses are added to the start of A's first buffer without
            // A.S.BaseOffset, while Out is offset by its own BaseOffset.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = complex.Round(*(da + adr));
        }

        internal static Complex Instance = new Complex();
    }

    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Single : UnaryBaseInPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> { 
        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<float> Out) {
            int perf_counter = 0;
            float* a = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            float* da = (float*)A.Handles[0].Pointer;
            // System.Math.Round takes a double, so the float is widened, rounded and narrowed
            // back. The rounded value is an integer no larger in magnitude than the input, so
            // narrowing returns it exactly; 2.5f gives 2.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder)) 
                *(a + perf_counter++) = (float)Math.Round(*(da + adr));
        }

        internal static Single Instance = new Single();
    }
    [System.Security.SecuritySafeCritical]
    sealed internal unsafe class Double : UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {
        /// <summary>Strided to continuous C</summary>
        [System.Security.SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<double> Out) {
            int perf_counter = 0;
            double* a = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* da = (double*)A.Handles[0].Pointer;
            // Math.Round(double) sends midpoints to the even neighbour: 2.5 gives 2, 3.5 gives 4
            // and -2.5 gives -2.
            foreach (long adr in A.S.Iterator(Out.S.StorageOrder))
                *(a + perf_counter++) = Math.Round(*(da + adr));
        }

        internal static Double Instance = new Double();
    }
}
