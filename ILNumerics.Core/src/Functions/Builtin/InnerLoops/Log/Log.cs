/*
 * Computes natural logarithms element by element for complex, fcomplex, float and double storages,
 * writing into an Out of the same element type. Each sealed class supplies a Strided64 loop to its
 * base class and is used through its static Instance. The loop takes A's element positions in
 * Out's storage order and writes each result to the next slot of Out after Out's base offset. Out
 * must therefore hold, from that offset, at least as many slots as the iterator yields.
 */
using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Log
{
    [System.Security.SecuritySafeCritical]
    sealed class Complex: UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Core.StorageLayer.Storage<complex>>
    {
        /// <summary>
        /// The class holds no fields, so this one shared instance serves every call.
        /// </summary>
        internal static Complex Instance = new Complex();  

        [System.Security.SecuritySafeCritical]
        public override void Strided64(Core.StorageLayer.Storage<complex> A,
                                       Core.StorageLayer.Storage<complex> Out)
        {
            // Counts the results written so far. It is the packed position in Out, kept apart from
            // r, which is A's position.
            int i = 0;
            unsafe {
                // The base offset is added to the output pointer but not to the input pointer
                // below, because r addresses A's buffer from its start.
                complex* dt = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
                complex* a = (complex*)A.Handles[0].Pointer;
                // Visiting A in Out's storage order lets a strided or differently ordered A be
                // written into Out packed in Out's own order.
                foreach (var r in A.S.Iterator(Out.S.StorageOrder)) {
                    dt[i++] = complex.Log(a[r]);
                }
            }
        }
    }

    [System.Security.SecuritySafeCritical]
    sealed class FComplex: UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplex Instance = new FComplex();  

        [System.Security.SecuritySafeCritical]
        public override void Strided64(Core.StorageLayer.Storage<fcomplex> A,
                                       Core.StorageLayer.Storage<fcomplex> Out)
        {
            int i = 0;
            unsafe {
                fcomplex* dt = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
                fcomplex* a = (fcomplex*)A.Handles[0].Pointer;
                foreach (var r in A.S.Iterator(Out.S.StorageOrder)) {
                    dt[i++] = fcomplex.Log(a[r]);
                }
            }
        }
    }

    [System.Security.SecuritySafeCritical]
    sealed class Single: UnaryBaseInPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Core.StorageLayer.Storage<float>>
    {
        internal static Single Instance = new Single();  

        [System.Security.SecuritySafeCritical]
        public override void Strided64(Core.StorageLayer.Storage<float> A,
                                       Core.StorageLayer.Storage<float> Out)
        {
            int i = 0;
            unsafe {
                float* dt = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
                float* a = (float*)A.Handles[0].Pointer;
                foreach (var r in A.S.Iterator(Out.S.StorageOrder)) {
                    // The float is widened to double for Math.Log and the result narrowed back. As
                    // with double, 0 gives negative infinity and a negative value gives NaN.
                    dt[i++] = (float)Math.Log((double)a[r]);
                }
            }
        }
    }

    [System.Security.SecuritySafeCritical]
    sealed class Double: UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Core.StorageLayer.Storage<double>>
    {
        internal static Double Instance = new Double();  

        [System.Security.SecuritySafeCritical]
        public override void Strided64(Core.StorageLayer.Storage<double> A,
                                       Core.StorageLayer.Storage<double> Out)
        {
            int i = 0;
            unsafe {
                double* dt = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
                double* a = (double*)A.Handles[0].Pointer;
                foreach (var r in A.S.Iterator(Out.S.StorageOrder)) {
                    dt[i++] = Math.Log(a[r]);
                }
            }
        }
    }
}
