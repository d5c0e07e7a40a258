using ILNumerics.Core;
using ILNumerics.Core.Functions.Types;
using ILNumerics.Core.Functions.Builtin.Conversion;
using ILNumerics.Core.StorageLayer;

using System;
using System.Security;
using System.Security.Permissions;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.ConjInplace {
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
	class Complex : UnaryBaseInPlaceOnly<ILNumerics.complex, Array<ILNumerics.complex>, InArray<ILNumerics.complex>, OutArray<ILNumerics.complex>, RetArray<ILNumerics.complex>,
		StorageLayer.Storage<ILNumerics.complex>> {
		/// <summary>
		/// Conjugates into the buffer behind Out. Here A is read through A.Ptr, moving by one
		/// element per step rather than by the iterator index.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(StorageLayer.Storage<ILNumerics.complex> A, RetArray<ILNumerics.complex> Out)
		{

			// Writing begins at Out.Ptr and moves forward one element per step.
			complex *ref_Out = Out.Ptr;
			// Reading begins at A.Ptr.
			complex *ref_A = A.Ptr;	
			// The loop runs once for each index the iterator yields. The index value itself is not
			// used in the body.
			foreach (long i in ILNumerics.ExtensionMethods.Iterator(A.S, Out.StorageOrder))
			{

				*ref_Out = complex.Conjugate(*ref_A);
				// Both pointers step together, so element n of A goes to element n of Out.
				++ref_Out;
				++ref_A; 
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
	class FComplex : UnaryBaseInPlaceOnly<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>,
		StorageLayer.Storage<fcomplex>> {
		/// <summary>
		/// The fcomplex counterpart of the complex in-place conjugate, reading from A.Ptr one
		/// element per step.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(StorageLayer.Storage<fcomplex> A, RetArray<fcomplex> Out)
		{

			// Writing starts at Out.Ptr.
			fcomplex *ref_Out = Out.Ptr;
			// Reading starts at A.Ptr.
			fcomplex *ref_A = A.Ptr;
			// Only the number of indices matters here. i is not read.
			foreach (long i in ILNumerics.ExtensionMethods.Iterator(A.S, Out.StorageOrder))
			{

				*ref_Out = fcomplex.Conjugate(*ref_A);
				// Both pointers advance in lockstep.
				++ref_Out;
				++ref_A;
			}
		}

		/// <summary>
		/// Shared, stateless instance.
		/// </summary>
		internal static FComplex Instance = new FComplex();
	}

	#endregion
}

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Conj {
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
		/// Conjugate of each fcomplex element, written densely into Out in Out's storage order.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<ILNumerics.fcomplex> A, Storage<ILNumerics.fcomplex> Out) {
			// Dense output position, relative to Out's base offset.
			int cnt = 0;
			// Only the output pointer includes the base offset. The indices i are absolute within
			// A's buffer.
			fcomplex *ref_Out = ((fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			fcomplex *ref_A = ((fcomplex*)A.Handles[0].Pointer);
			// Iterating in Out's storage order pairs read n with output slot n.
			foreach (long i in A.S.Iterator(Out.S.StorageOrder)){
              *(ref_Out + cnt) = fcomplex.Conjugate(*(ref_A + i));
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
		/// Conjugate of each complex element, written densely into Out in Out's storage order.
		/// </summary>
		[SecuritySafeCritical]
		public override unsafe void Strided64(Storage<ILNumerics.complex> A, Storage<ILNumerics.complex> Out) {
			// Dense output position.
			int cnt = 0;
			// Writes start at Out's base offset.
			complex *ref_Out = ((complex*)Out.Handles[0].Pointer + Out.S.BaseOffset);
			// A is addressed from its buffer start by i.
			complex *ref_A = ((complex*)A.Handles[0].Pointer);
			foreach (long i in A.S.Iterator(Out.S.StorageOrder))
            {
                *(ref_Out + cnt) = complex.Conjugate(*(ref_A + i));
                ++cnt;
            }
        }

        /// <summary>
        /// Shared, stateless instance.
        /// </summary>
        internal static Complex Instance = new Complex();
    }
    #endregion
}
