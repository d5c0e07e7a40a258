/*
 * Computes natural logarithms of real double or float storages into complex or fcomplex output
 * storages. The input and output element types differ, so these classes derive from the
 * out-of-place base that takes both sets of type parameters. Each Strided64 reads A at the
 * iterator positions, taken in Out's storage order, and writes each result to the next slot of Out
 * after Out's base offset.
 */
using ILNumerics.Core.StorageLayer;
using System;
using static ILNumerics.ExtensionMethods;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.LogC
{
    [System.Security.SecuritySafeCritical]
    sealed class ComplexC: UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Core.StorageLayer.Storage<double>, complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Core.StorageLayer.Storage<complex>>
    {
        internal static ComplexC Instance = new ComplexC();  

        [System.Security.SecuritySafeCritical]
        public override void Strided64(Core.StorageLayer.Storage<double> A,
                                       Core.StorageLayer.Storage<complex> Out)
        {
            int i = 0;
            unsafe {
                // dt steps over complex elements while a steps over doubles, so i and r count
                // elements of different sizes.
                complex* dt = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
                double* a = (double*)A.Handles[0].Pointer;
                foreach (var r in A.S.Iterator(Out.S.StorageOrder)) {
                    // The real a[r] goes to complex.Log, so every element passes through the
                    // complex logarithm rather than Math.Log.
                    dt[i++] = complex.Log(a[r]);
                }
            }
        }
    }

    [System.Security.SecuritySafeCritical]
    sealed class FComplexC: UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Core.StorageLayer.Storage<float>, fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplexC Instance = new FComplexC();  

        [System.Security.SecuritySafeCritical]
        public override void Strided64(Core.StorageLayer.Storage<float> A,
                                       Core.StorageLayer.Storage<fcomplex> Out)
        {
            int i = 0;
            unsafe {
                fcomplex* dt = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
                float* a = (float*)A.Handles[0].Pointer;
                foreach (var r in A.S.Iterator(Out.S.StorageOrder)) {
                    // This is the single-precision counterpart: the float goes to fcomplex.Log,
                    // and the result is stored as fcomplex.
                    dt[i++] = fcomplex.Log(a[r]);
                }
            }
        }
    }
}
