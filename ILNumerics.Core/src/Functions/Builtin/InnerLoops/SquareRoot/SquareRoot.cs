/*
 * Element-wise square root kernels for complex, float and double arrays, each class exposing one
 * shared Instance. Each Strided64 takes element offsets into A from A.S.Iterator, visited in Out's
 * storage order. It writes each result to the next consecutive slot of Out, starting at Out's base
 * offset. Out is therefore filled densely in its own order while A may be read with any stride.
 * Both buffers are accessed through raw pointers taken from their first handle.
 */
using ILNumerics.Core.DataTypes;
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.SquareRoot {
    /// <summary>
    /// complex : InArray Unary, InPlace
    /// </summary>
    [SecuritySafeCritical]
    sealed class Complex : UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {

        #region strided loop
        [SecuritySafeCritical]
        public unsafe override void Strided64(Storage<complex> A, Storage<complex> Out) {
            // i counts the results written so far and is also the index into Out, while n from the
            // iterator is used unchanged as the element index into A's buffer.
            int i = 0;
            // Adding BaseOffset to a typed pointer moves by whole elements, not bytes, so the
            // offset counts elements.
            complex* pOut = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            complex* pA   = (complex*)A.Handles[0].Pointer;

            foreach (long n in A.S.Iterator(Out.S.StorageOrder)) {
                // The complex root is taken per element; the value of A is only read here.
                pOut[i] =  complex.Sqrt(pA[n]);
                i++;
            }
        }
        #endregion

        /// <summary>
        /// None of these classes has fields other than Instance, so the one shared instance carries
        /// no per-call state.
        /// </summary>
        internal static Complex Instance = new Complex();
    }

    /// <summary>
    /// float : InArray Unary, InPlace
    /// </summary>
    [SecuritySafeCritical]
    sealed class Single : UnaryBaseInPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {

        #region strided loop
        [SecuritySafeCritical]
        public unsafe override void Strided64(Storage<float> A, Storage<float> Out) {
            int i = 0;
            float* pOut = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            float* pA = (float*)A.Handles[0].Pointer;

            foreach (long n in A.S.Iterator(Out.S.StorageOrder)) {
                // Math.Sqrt works in double, so the float is widened and the result narrowed back;
                // for example, 2f gives 1.4142135623730951, stored as 1.4142135f.
                pOut[i] = (float)Math.Sqrt(pA[n]);
                i++;
            }
        }
        #endregion

        internal static Single Instance = new Single();
    }

    /// <summary>
    /// double : InArray Unary, InPlace
    /// </summary>
    [SecuritySafeCritical]
    sealed class Double : UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {

        #region strided loop
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<double> Out) {
            int i = 0;
            double* pOut = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* pA = (double*)A.Handles[0].Pointer;

            foreach (long n in A.S.Iterator(Out.S.StorageOrder)) {
                // Negative inputs give NaN from Math.Sqrt, and 9.0 gives exactly 3.0.
                pOut[i] = Math.Sqrt(pA[n]);
                i++;
            }
        }
        #endregion

        internal static Double Instance = new Double();
    }

}
