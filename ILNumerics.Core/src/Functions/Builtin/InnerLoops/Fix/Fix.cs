/*
 * Rounds each element toward zero for single and double complex arrays and for float and double
 * arrays. The complex classes delegate to the complex types' Truncate, and the real classes to
 * Math.Truncate. Each Strided64 enumerates A in Out's storage order and reads the element at each
 * yielded offset in A's first buffer. It writes the result into the next consecutive slot of Out,
 * starting at Out's base offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Fix
{
    [SecuritySafeCritical]
    internal sealed class FComplex : Builtin.UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<fcomplex> A, ILNumerics.Core.StorageLayer.Storage<fcomplex> Out)
        {
            // k advances once per element, so after the loop it equals the number of elements of A
            // that were visited.
            int k = 0;
            fcomplex* ptrOut = (fcomplex*)Out.Handles[0].Pointer + (long)Out.S.BaseOffset;
            fcomplex* ptrA = (fcomplex*)A.Handles[0].Pointer;

            // The iterator gives one offset per element of A, ordered as Out is stored. With no
            // elements, nothing is written. The using block disposes the enumerator on every exit
            // path.
            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    // The rounding of the real and imaginary parts is left to fcomplex.Truncate;
                    // this loop only supplies the element and stores its result.
                    ptrOut[k++] = fcomplex.Truncate(ptrA[(long)i]);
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
                    ptrOut[k++] = complex.Truncate(ptrA[(long)i]);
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
                    // Math.Truncate drops the fraction toward zero: 2.7 becomes 2 and -2.7 becomes
                    // -2, where Floor would give -3. Widening to double and casting back to float
                    // loses nothing, because a truncated float value is still representable as a
                    // float.
                    ptrOut[k++] = (float)Math.Truncate(ptrA[(long)i]);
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
                    // Values that are already integral, infinities and NaN pass through unchanged.
                    // For example, 5.0 stays 5.0 and 0.999 becomes 0.
                    ptrOut[k++] = Math.Truncate(ptrA[(long)i]);
                }
            }
        }

        public Double()
        {
        }

        /// <summary>
        /// Shared object created once at type initialization. The class holds no instance fields,
        /// so all callers can use it.
        /// </summary>
        internal static Double Instance = new Double();
    }
}
