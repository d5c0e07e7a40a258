/*
 * Computes base-10 logarithms element by element for complex, fcomplex, float and double storages,
 * writing into an Out of the same element type. Each sealed class supplies a Strided64 loop to its
 * base class and is used through its static Instance, which holds no state. A's elements are read
 * at the positions its iterator yields, taken in Out's storage order. Each result goes to the next
 * slot of Out after Out's base offset, so Out is filled densely.
 */
using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Log10
{
    [System.Security.SecuritySafeCritical]
    sealed class Complex: UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Core.StorageLayer.Storage<complex>>
    {
        internal static Complex Instance = new Complex();  
        
        [System.Security.SecuritySafeCritical]
        public override void Strided64(Core.StorageLayer.Storage<complex> A,
                                       Core.StorageLayer.Storage<complex> Out)
        {
            int i = 0;
            unsafe {
                // Only the first handle's memory is read, and no offset is added, so the iterator
                // values r must locate A's elements on their own.
                complex* dt = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
                complex* a = (complex*)A.Handles[0].Pointer;
                // If the iterator yields four positions for a 2x2 A, the results land in Out at
                // base offset plus 0, 1, 2 and 3.
                foreach (var r in A.S.Iterator(Out.S.StorageOrder))
                {
                    dt[i++] = complex.Log10(a[r]);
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
                foreach (var r in A.S.Iterator(Out.S.StorageOrder))
                {
                    dt[i++] = fcomplex.Log10(a[r]);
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
                foreach (var r in A.S.Iterator(Out.S.StorageOrder))
                {
                    // The float is widened to double for Math.Log10 and the result is narrowed. So
                    // 1000 gives 3, 0 gives negative infinity, and a negative input gives NaN.
                    dt[i++] = (float)Math.Log10(a[r]);
                }
            }
        }

    }

    [System.Security.SecuritySafeCritical]
    sealed class Double: UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Core.StorageLayer.Storage<double>>
    {
        internal static Double Instance = new Double();// singleton
        
        [System.Security.SecuritySafeCritical]
        public override void Strided64(Core.StorageLayer.Storage<double> A,
                                       Core.StorageLayer.Storage<double> Out)
        {
            int i = 0;
            unsafe {
                double* dt = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
                double* a = (double*)A.Handles[0].Pointer;
                foreach (var r in A.S.Iterator(Out.S.StorageOrder))
                {
                    // A negative input gives NaN here. Log10C takes the same real input to a
                    // complex output instead.
                    dt[i++] = Math.Log10(a[r]);
                }
            }
        }

    }

}
