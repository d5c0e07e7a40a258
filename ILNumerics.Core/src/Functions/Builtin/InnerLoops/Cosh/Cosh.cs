/*
 * Computes the hyperbolic cosine of every element for four element types: single and double
 * complex through the complex types' Cosh, and float and double through Math.Cosh. All four
 * Strided64 overrides follow one pattern. A's iterator is enumerated in Out's storage order, and
 * each yielded long is an element offset into A's first buffer. The results are stored
 * contiguously in Out from its base offset onward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cosh
{
    [SecuritySafeCritical]
    internal sealed class FComplex : Builtin.UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<fcomplex> A, ILNumerics.Core.StorageLayer.Storage<fcomplex> Out)
        {
            // k counts the results written so far and is the only index into Out. A result's
            // position therefore depends only on the order of the visit, not on A's strides.
            int k = 0;
            fcomplex* ptrOut = (fcomplex*)Out.Handles[0].Pointer + (long)Out.S.BaseOffset;
            fcomplex* ptrA = (fcomplex*)A.Handles[0].Pointer;

            // Passing Out's storage order makes A's elements arrive in the sequence Out is laid
            // out, so the k-th result matches Out's k-th element. The using block disposes the
            // enumerator even if an exception occurs.
            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    ptrOut[k++] = fcomplex.Cosh(ptrA[(long)i]);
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
                    ptrOut[k++] = complex.Cosh(ptrA[(long)i]);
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
                    // The float is widened to double for Math.Cosh and narrowed back, so overflow
                    // can appear only at the cast. Math.Cosh(100) is about 1.34e43: finite as a
                    // double, but above the float maximum of about 3.4e38, so the stored value is
                    // positive infinity.
                    ptrOut[k++] = (float)Math.Cosh(ptrA[(long)i]);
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
                    // Math.Cosh is even, so -2 and 2 both give about 3.762. A NaN input yields
                    // NaN.
                    ptrOut[k++] = Math.Cosh(ptrA[(long)i]);
                }
            }
        }

        public Double()
        {
        }

        internal static Double Instance = new Double();
    }
}
