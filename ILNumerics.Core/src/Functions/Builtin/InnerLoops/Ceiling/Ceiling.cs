using ILNumerics.Core;
using ILNumerics.Core.Functions.Types;
using ILNumerics.Core.Functions.Builtin.Conversion;
using ILNumerics.Core.StorageLayer;

using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Ceiling {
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
    sealed class FComplex : UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>,
        Storage<fcomplex>> {
        /// <summary>
        /// Applies fcomplex.Ceiling to each element of A. Results are written densely into Out in
        /// Out's storage order.
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<fcomplex> A, Storage<fcomplex> Out) {
            // Dense output position, relative to Out's base offset.
            int cnt = 0;
            // Only the output pointer includes the base offset. A's indices i are absolute within
            // its buffer.
            fcomplex* ref_Out = ((fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset);
            fcomplex* ref_A = ((fcomplex*)A.Handles[0].Pointer);
            // Iterating A in Out's storage order keeps read n paired with output slot n.
            foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                *(ref_Out + cnt) = fcomplex.Ceiling(*(ref_A + i));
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
    sealed class Complex : UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>,
		Storage<complex>> {
		/// <summary>
		/// Applies complex.Ceiling to each element of A, stored densely in Out's storage order.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<complex> A, Storage<complex> Out) {
			// Dense output position.
			int cnt = 0;
			// Writes start at Out's base offset.
			complex* ref_Out = ((complex*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is addressed from its buffer start by i.
			complex* ref_A = ((complex*)A.Handles[0].Pointer);
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                *(ref_Out + cnt) = complex.Ceiling(*(ref_A + i));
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
        /// Rounds floats up. The value is widened to double for Math.Ceiling. Since the ceiling of
        /// a float is itself representable as a float, the cast back loses nothing: 1.2f gives 2
        /// and -1.5f gives -1.
        /// </summary>
        [SecuritySafeCritical]
        public override unsafe void Strided64(Storage<float> A, Storage<float> Out) {
            // Dense output position.
            int cnt = 0;
            // Writes start at Out's base offset.
            float* ref_Out = ((float*)Out.Handles[0].Pointer + Out.S.BaseOffset);
            // A is addressed from its buffer start.
            float* ref_A = ((float*)A.Handles[0].Pointer);
			// Reads follow Out's storage order.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
			{

                *(ref_Out + cnt) = (float)Math.Ceiling(*(ref_A + i));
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
		/// Rounds doubles up with Math.Ceiling, for example 2.0001 gives 3 and -0.5 gives -0
		/// (negative zero).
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
			foreach (long i in A.S.Iterator(Out.S.StorageOrder)) {
				*(ref_Out + cnt) = Math.Ceiling(*(ref_A + i));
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
