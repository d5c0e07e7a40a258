using ILNumerics.Core;
using ILNumerics.Core.Functions.Types;
using ILNumerics.Core.StorageLayer;

using System;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Atan {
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
    sealed class FComplex : UnaryBaseInPlace<ILNumerics.fcomplex, Array<ILNumerics.fcomplex>, InArray<ILNumerics.fcomplex>, OutArray<ILNumerics.fcomplex>, RetArray<ILNumerics.fcomplex>,
        Storage<ILNumerics.fcomplex>> {
        /// <summary>
        /// Complex arctangent of each fcomplex element via fcomplex.Atan, stored densely in Out's
        /// storage order.
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ILNumerics.fcomplex> A, Storage<ILNumerics.fcomplex> Out) {
            // Dense output position, relative to Out's base offset.
            int cnt = 0;
            // Writes start at Out's base offset. A's indices are absolute within its buffer.
            fcomplex* ref_Out = ((fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset);
            fcomplex* ref_A = ((fcomplex*)A.Handles[0].Pointer);
			// Reads follow Out's storage order.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
                *(ref_Out + cnt) = fcomplex.Atan(*(ref_A + i));
                ++cnt;
            }
        }

        /// <summary>
        /// Shared, stateless instance.
        /// </summary>
        internal static FComplex Instance = new FComplex();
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
    sealed class Complex : UnaryBaseInPlace<ILNumerics.complex, Array<ILNumerics.complex>, InArray<ILNumerics.complex>, OutArray<ILNumerics.complex>, RetArray<ILNumerics.complex>,
        Storage<ILNumerics.complex>> {
        /// <summary>
        /// Complex arctangent of each complex element via complex.Atan.
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<ILNumerics.complex> A, Storage<ILNumerics.complex> Out) {
            // Dense output position.
            int cnt = 0;
            // Writes start at Out's base offset.
            complex* ref_Out = ((complex*)Out.Handles[0].Pointer + Out.S.BaseOffset);
            // A is addressed from its buffer start by i.
            complex* ref_A = ((complex*)A.Handles[0].Pointer);
            // Reads follow Out's storage order.
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                *(ref_Out + cnt) = complex.Atan(*(ref_A + i));
                ++cnt;
            }
        }

        /// <summary>
        /// Shared, stateless instance.
        /// </summary>
        internal static Complex Instance = new Complex();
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
    sealed class Single : UnaryBaseInPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>,
		Storage<float>> {
		/// <summary>
		/// The arctangent is computed in double and rounded to float on store. Results lie within
		/// plus or minus pi/2, so 1.0f gives about 0.7853982f.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<float> A, Storage<float> Out) {
			// Dense output position.
			int cnt = 0;
			// Writes start at Out's base offset.
			float *ref_Out = ((float*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is addressed from its buffer start.
			float* ref_A = ((float*)A.Handles[0].Pointer);
			// Reads follow Out's storage order.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{
                *(ref_Out + cnt) = (float)Math.Atan(*(ref_A + i));
                ++cnt;
            }
		}

		/// <summary>
		/// Shared, stateless instance.
		/// </summary>
		internal static Single Instance = new Single();
	}

	#endregion
}
