/*
 * Computes the complex cosine of each element for single- and double-precision complex arrays,
 * with one class per element type. Each Strided64 walks input A with its iterator, in Out's
 * storage order. It writes each result into the next slot of Out, starting at Out's base offset.
 * Each class keeps one shared static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cos
{
    [SecuritySafeCritical]
    internal sealed class FComplex : Builtin.UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<fcomplex> A, ILNumerics.Core.StorageLayer.Storage<fcomplex> Out)
        {
            int k = 0;
            // Out is filled densely: the k-th result lands k slots past Out's base offset, so Out
            // must have room for as many elements as A's iterator yields.
            fcomplex* ptrOut = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            fcomplex* ptrA = (fcomplex*)A.Handles[0].Pointer;

            // ptrA gets no base offset because each offset from A's iterator is used directly as
            // an index into A's first buffer. The using block disposes the enumerator even when an
            // exception occurs, and an empty iterator writes nothing.
            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    ptrOut[k++] = fcomplex.Cos(ptrA[(long)i]);
                }
            }
        }

        public FComplex()
        {
        }

        /// <summary>
        /// Created at type initialization. The class declares no instance fields, so callers can
        /// reuse this one object.
        /// </summary>
        internal static FComplex Instance = new FComplex();
    }

    [SecuritySafeCritical]
    internal sealed class Complex : Builtin.UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, ILNumerics.Core.StorageLayer.Storage<complex>>
    {
        [SecuritySafeCritical]
        public override unsafe void Strided64(ILNumerics.Core.StorageLayer.Storage<complex> A, ILNumerics.Core.StorageLayer.Storage<complex> Out)
        {
            int k = 0;
            complex* ptrOut = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            complex* ptrA = (complex*)A.Handles[0].Pointer;

            using (IEnumerator<long> itA = A.S.Iterator(Out.S.StorageOrder).GetEnumerator())
            {
                while (itA.MoveNext())
                {
                    long i = itA.Current;
                    ptrOut[k++] = complex.Cos(ptrA[(long)i]);
                }
            }
        }

        public Complex()
        {
        }

        internal static Complex Instance = new Complex();
    }
}
