using ILNumerics.Core;
using ILNumerics.Core.Functions.Types;
using ILNumerics.Core.Functions.Builtin.Conversion;
using ILNumerics.Core.StorageLayer;

using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Cos {
    #region InnerLoops

    // all following functions are unsafe and compiled with unsafe behavior
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Defines a template for an unary operation in inner loop code
    /// </summary>
    /// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
    /// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
    /// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
    /// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
    /// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
    /// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
    [SecuritySafeCritical]
	sealed class Single : UnaryBaseInPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>,
		Storage<float>> {
        /// <summary>
        /// The cosine is computed in double precision and then rounded to float on store, so the
        /// result is within float rounding of the double value.
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<float> Out) {
            // Dense output position.
            int cnt = 0;
            // Writes start at Out's base offset. A is indexed from its buffer start.
            float* ref_Out = ((float*)Out.Handles[0].Pointer + Out.S.BaseOffset);
            float* ref_A = ((float*)A.Handles[0].Pointer);
            // Reads follow Out's storage order, so output slot n receives the n-th element
            // visited.
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                *(ref_Out + cnt) = (float)Math.Cos(*(ref_A + i));
                ++cnt;
            }
        }

        /// <summary>
        /// Shared, stateless instance.
        /// </summary>
        internal static Single Instance = new Single();
    }

    // all following functions are unsafe and compiled with unsafe behavior
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Defines a template for an unary operation in inner loop code
    /// </summary>
    /// <typeparam name="T">Specifies the type of the array which is worked on</typeparam>
    /// <typeparam name="T_ARRAY">Speficies a ILNumerics Array type for the result Array</typeparam>
    /// <typeparam name="T_IN_ARRAY">Specifies the input type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
    /// <typeparam name="T_OUT_ARRAY">Specifies the return type for the function: it should be an ILNumerics Array of appropriate type, too.</typeparam>
    /// <typeparam name="T_RET_ARRAY">Specifies the type of the functions return type</typeparam>
    /// <typeparam name="T_STORAGE">Specifies the type of the Array's storage object</typeparam>
    [SecuritySafeCritical]
    sealed class Double : UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>,
        Storage<double>> {
        /// <summary>
        /// Cosine of each double element. NaN or infinite inputs give NaN.
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<double> A, Storage<double> Out) {
            // Dense output position.
            int cnt = 0;
            // Writes start at Out's base offset.
            double* ref_Out = ((double*)Out.Handles[0].Pointer + Out.S.BaseOffset);
            // A is addressed from its buffer start.
            double* ref_A = ((double*)A.Handles[0].Pointer);
            // Reads follow Out's storage order.
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
				*(ref_Out + cnt) = Math.Cos(*(ref_A + i));
				++cnt;
            }
        }

        /// <summary>
        /// Shared, stateless instance.
        /// </summary>
        internal static Double Instance = new Double();
    }

    #endregion
}
