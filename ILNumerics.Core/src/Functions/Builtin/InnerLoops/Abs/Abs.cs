/*
 * Computes the element-wise absolute value for signed integers, floats, doubles and both complex
 * types, with one stateless sealed kernel class per type, each reached through its static
 * Instance. Every kernel overrides Strided64, which visits A's elements through A's iterator in
 * Out's storage order and writes the results to consecutive elements of Out. The complex kernels
 * use the out-of-place base because their results are real (float or double), not complex.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Abs {
	[System.Security.SecuritySafeCritical]
	sealed class Int64 : UnaryBaseInPlace<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>> {
		internal static Int64 Instance = new Int64();
		/// <summary>
		/// r counts the results written so far, so Out must have room, counted from its base
		/// offset, for as many elements as A's iterator yields.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<long> A, Storage<long> Out)  {
			int r = 0;
			// Typed pointer arithmetic counts elements, not bytes: with a BaseOffset of 4, the
			// first result goes to element 4 of Out's buffer and the next to element 5.
			long* outPtr = (long*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			// No offset is added to the input pointer; the iterator's indices are applied to it as
			// they come.
			long* inPtr = (long*)A.Handles[0].Pointer;

			// Using Out's storage order makes the r-th visited element of A become the r-th dense
			// element of Out.
			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				// Math.Abs throws OverflowException for long.MinValue, which has no positive long
				// counterpart; results written before it stay in Out.
				outPtr[r] = Math.Abs(inPtr[arrIdx]);
				r++;
			}
		}
	}
	[System.Security.SecuritySafeCritical]
	sealed class Int32 : UnaryBaseInPlace<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>> {
		internal static Int32 Instance = new Int32();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<int> A, Storage<int> Out)  {
			int r = 0;
			int* outPtr = (int*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			int* inPtr = (int*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = Math.Abs(inPtr[arrIdx]);
				r++;
			}
		}
	}
	[System.Security.SecuritySafeCritical]
	sealed class Int16 : UnaryBaseInPlace<short, Array<short>, InArray<short>, OutArray<short>, RetArray<short>, Storage<short>> {
		internal static Int16 Instance = new Int16();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<short> A, Storage<short> Out)  {
			int r = 0;
			short* outPtr = (short*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			short* inPtr = (short*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				// The same applies to short.MinValue (-32768) and, in the Sbyte kernel, to
				// sbyte.MinValue (-128); other values, such as -5, yield 5.
				outPtr[r] = Math.Abs(inPtr[arrIdx]);
				r++;
			}
		}
	}
	[System.Security.SecuritySafeCritical]
	sealed class Sbyte : UnaryBaseInPlace<sbyte, Array<sbyte>, InArray<sbyte>, OutArray<sbyte>, RetArray<sbyte>, Storage<sbyte>> {
		internal static Sbyte Instance = new Sbyte();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<sbyte> A, Storage<sbyte> Out)  {
			int r = 0;
			sbyte* outPtr = (sbyte*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			sbyte* inPtr = (sbyte*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = Math.Abs(inPtr[arrIdx]);
				r++;
			}
		}
	}

	/// <summary>
	/// Input is fcomplex but output is float, so this kernel uses the out-of-place base, which
	/// takes separate input and output element types.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	sealed class FComplex : UnaryBaseOutOfPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>, float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
		internal static FComplex Instance = new FComplex();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<fcomplex> A, Storage<float> Out)  {
			int r = 0;
			// The float output pointer and the fcomplex input pointer each advance by their own
			// element size.
			float* outPtr = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			fcomplex* inPtr = (fcomplex*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = fcomplex.Abs(inPtr[arrIdx]);
				r++;
			}
		}
	}
	/// <summary>
	/// Double-precision counterpart of FComplex: complex input, double output.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	sealed class Complex : UnaryBaseOutOfPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>, double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {
		internal static Complex Instance = new Complex();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<complex> A, Storage<double> Out)  {
			int r = 0;
			double* outPtr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			complex* inPtr = (complex*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = complex.Abs(inPtr[arrIdx]);
				r++;
			}
		}
	}
	[System.Security.SecuritySafeCritical]
	sealed class Single : UnaryBaseInPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>> {
		internal static Single Instance = new Single();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<float> A, Storage<float> Out)  {
			int r = 0;
			float* outPtr = (float*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			float* inPtr = (float*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				// Math.Abs on floating-point values never overflows: -0 becomes +0 and NaN stays
				// NaN. The Double kernel behaves the same way.
				outPtr[r] = Math.Abs(inPtr[arrIdx]);
				r++;
			}
		}
	}
	[System.Security.SecuritySafeCritical]
	sealed class Double : UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {
		internal static Double Instance = new Double();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<double> A, Storage<double> Out)  {
			int r = 0;
			double* outPtr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			double* inPtr = (double*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = Math.Abs(inPtr[arrIdx]);
				r++;
			}
		}
	}
}
