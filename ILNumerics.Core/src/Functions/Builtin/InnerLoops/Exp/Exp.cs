/*
 * Raises e to the power of each element for single and double complex arrays and for float and
 * double arrays, writing the results into a separate output storage. Every class overrides
 * Strided64 the same way. A's iterator, ordered like Out, supplies element offsets into A's first
 * buffer. Each result goes to the next consecutive slot of Out after its base offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Exp
{
    [SecuritySafeCritical]
    internal sealed class FComplex : Builtin.UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<fcomplex> A, ILNumerics.Core.StorageLayer.Storage<fcomplex> Out)
        {
            int k = 0;
            // Only Out's base offset is applied here. Out is treated as contiguous from that
            // point, so it needs at least as many slots as A has elements.
            fcomplex* ptrOut = (fcomplex*)Out.Handles[0].Pointer + (long)Out.S.BaseOffset;
            // A's pointer stays at the start of its buffer because the offsets from A.S.Iterator
            // are used directly as indices into it.
            fcomplex* ptrA = (fcomplex*)A.Handles[0].Pointer;

            // One long offset is produced per element of A. If A has no elements, the loop body
            // never runs and Out is left untouched.
            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    ptrOut[k++] = fcomplex.Exp(ptrA[(long)i]);
                }
            }
        }

        public FComplex()
        {
        }

        internal static FComplex Instance = new FComplex();
    }

    [SecuritySafeCritical]
    internal sealed class Complex : Builtin.UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, ILNumerics.Core.StorageLayer.Storage<complex>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<complex> A, ILNumerics.Core.StorageLayer.Storage<complex> Out)
        {
            int k = 0;
            complex* ptrOut = (complex*)Out.Handles[0].Pointer + (long)Out.S.BaseOffset;
            complex* ptrA = (complex*)A.Handles[0].Pointer;

            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    ptrOut[k++] = complex.Exp(ptrA[(long)i]);
                }
            }
        }

        public Complex()
        {
        }

        internal static Complex Instance = new Complex();
    }

    [SecuritySafeCritical]
    internal sealed class Single : Builtin.UnaryBaseInPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, ILNumerics.Core.StorageLayer.Storage<float>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<float> A, ILNumerics.Core.StorageLayer.Storage<float> Out)
        {
            int k = 0;
            float* ptrOut = (float*)Out.Handles[0].Pointer + (long)Out.S.BaseOffset;
            float* ptrA = (float*)A.Handles[0].Pointer;

            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    // Math.Exp runs in double and the result is cast to float. Math.Exp(89) is
                    // about 4.49e38, above the float maximum of about 3.4e38, so it becomes
                    // positive infinity. Very negative inputs such as -110 give about 1.7e-48,
                    // which rounds to 0 as a float.
                    ptrOut[k++] = (float)Math.Exp(ptrA[(long)i]);
                }
            }
        }

        public Single()
        {
        }

        internal static Single Instance = new Single();
    }

    [SecuritySafeCritical]
    internal sealed class Double : Builtin.UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<double> A, ILNumerics.Core.StorageLayer.Storage<double> Out)
        {
            int k = 0;
            double* ptrOut = (double*)Out.Handles[0].Pointer + (long)Out.S.BaseOffset;
            double* ptrA = (double*)A.Handles[0].Pointer;

            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    // Math.Exp(0) gives 1 and Math.Exp(1) gives about 2.71828. Negative infinity
                    // yields 0, and NaN yields NaN.
                    ptrOut[k++] = Math.Exp(ptrA[(long)i]);
                }
            }
        }

        public Double()
        {
        }

        /// <summary>
        /// Static object created at type initialization. The class declares no instance fields, so
        /// repeated calls can share it.
        /// </summary>
        internal static Double Instance = new Double();
    }
}
