/*
 * Square root kernels that map real float or double inputs to fcomplex or complex outputs, so that
 * the result type can carry an imaginary part. The input and output element types differ, so these
 * classes derive from the out-of-place base, which takes two type families. Each Strided64 reads A
 * at the offsets yielded in Out's storage order and writes consecutively from Out's base offset.
 */
using ILNumerics.Core.DataTypes;
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.SquareRootC {
    /// <summary>
    /// fcomplex = sqrtc(float) : InArray Unary, OutOfPlace
    /// </summary>
    [SecuritySafeCritical]
    sealed class FComplexC : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>,
                                                 fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {

        #region strided loop
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<fcomplex> Out) {
            int i = 0;
            // The pointer is typed as fcomplex, so BaseOffset advances by whole complex elements,
            // each twice the size of a float.
            fcomplex* pOut = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            float* pA = (float*)A.Handles[0].Pointer;

            foreach (long n in A.S.Iterator(Out.S.StorageOrder)) {
                // The real float is passed straight to fcomplex.Sqrt; no complex value is built
                // from it here.
                pOut[i] = fcomplex.Sqrt(pA[n]);
                i++;
            }
        }
        #endregion

        /// <summary>
        /// This shared instance holds no per-call state, since the class declares no other fields.
        /// </summary>
        internal static FComplexC Instance = new FComplexC();
    }

    /// <summary>
    /// complex = sqrtc(double) : InArray Unary, OutOfPlace
    /// </summary>
    [SecuritySafeCritical]
    sealed class ComplexC : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>,
                                                complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {

        #region strided loop
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<complex> Out) {
            int i = 0;
            complex* pOut = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* pA = (double*)A.Handles[0].Pointer;

            foreach (long n in A.S.Iterator(Out.S.StorageOrder)) {
                // Each double input yields one complex output at Out's next slot, so i and n
                // advance in step: one element read, one written.
                pOut[i] = complex.Sqrt(pA[n]);
                i++;
            }
        }
        #endregion

        internal static ComplexC Instance = new ComplexC();
    }


}
