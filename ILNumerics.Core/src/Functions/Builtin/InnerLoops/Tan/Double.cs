/*
 * Element-wise tangent kernel for double arrays. Strided64 reads A in Out's storage order and
 * writes Math.Tan of each value consecutively into Out from its base offset.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Tan {
    /// <summary>
    /// double : InArray Unary, InPlace
    /// </summary>
    [SecuritySafeCritical]
    sealed class Double : UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {

        #region strided loop
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<double> Out) {
            int i = 0;
            double* pOut = (double *)Out.Handles[0].Pointer + Out.S.BaseOffset;
            double* pA   = (double *)A.Handles[0].Pointer;

            foreach (long n in A.S.Iterator(Out.S.StorageOrder)) {
                // Math.Tan takes radians: 0.0 gives 0.0, and NaN or infinity gives NaN.
                pOut[i] = Math.Tan(pA[n]);
                i++;
            }
        }
        #endregion

        internal static Double Instance = new Double();
    }
}
