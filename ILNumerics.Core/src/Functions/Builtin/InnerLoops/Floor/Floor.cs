/*
 * Rounds each element down toward negative infinity for single and double complex arrays and for
 * float and double arrays. The complex classes call the complex types' Floor, and the real classes
 * call Math.Floor. Every Strided64 reads A through its iterator in Out's storage order, using each
 * yielded offset as an index into A's first buffer. Results are written one after another into Out
 * from its base offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Floor
{
    [SecuritySafeCritical]
    internal sealed class FComplex : Builtin.UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<fcomplex> A, ILNumerics.Core.StorageLayer.Storage<fcomplex> Out)
        {
            int k = 0;
            // Out's base offset is added once, and k then indexes densely from there. Out must
            // provide as many consecutive slots as A yields elements.
            fcomplex* ptrOut = (fcomplex*)Out.Handles[0].Pointer + (long)Out.S.BaseOffset;
            fcomplex* ptrA = (fcomplex*)A.Handles[0].Pointer;

            // A's iterator is ordered by Out's storage order, so the k-th value read corresponds
            // to Out's k-th slot. An empty A leaves Out unchanged.
            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    // How the real and imaginary parts are rounded is defined by fcomplex.Floor.
                    // This loop only routes each element through it.
                    ptrOut[k++] = fcomplex.Floor(ptrA[(long)i]);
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
                    ptrOut[k++] = complex.Floor(ptrA[(long)i]);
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
                    // Math.Floor rounds toward negative infinity: 2.7 becomes 2 and -2.7 becomes
                    // -3. Computing in double and casting back to float is exact, because the
                    // floor of a float value is itself representable as a float.
                    ptrOut[k++] = (float)Math.Floor(ptrA[(long)i]);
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
                    // Integral values, infinities and NaN are returned unchanged, while -0.5
                    // becomes -1 and 0.5 becomes 0.
                    ptrOut[k++] = Math.Floor(ptrA[(long)i]);
                }
            }
        }

        public Double()
        {
        }

        /// <summary>
        /// Created at type initialization and shared. The class declares no instance fields, so one
        /// object serves every call.
        /// </summary>
        internal static Double Instance = new Double();
    }
}
