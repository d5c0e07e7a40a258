/*
 * Element-wise inverse trigonometric kernels: arctangent for doubles, arcsine and arccosine for
 * float, double and both complex types, and an arcsine variant that turns real input into complex
 * output. Each sealed class is a stateless kernel reached through its static Instance. Each
 * overrides Strided64, which visits A's elements through A's iterator in Out's storage order and
 * writes the results to consecutive elements of Out, starting at Out's base offset. Classes whose
 * input and output share a type derive from the in-place base; the AsinC classes derive from the
 * out-of-place base because their output type differs.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Atan {
	/// <summary>
	/// Only the double arctangent is provided here; Math.Atan accepts every real value, mapping
	/// ±Infinity to ±π/2 and NaN to NaN.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	sealed class Double : UnaryBaseInPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {
		internal static Double Instance = new Double();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<double> A, Storage<double> Out)  {
			int r = 0;
			// Out's base offset is added in elements, while indices from A's iterator are applied
			// to the input pointer unchanged.
			double* outPtr = (double*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			double* inPtr = (double*)A.Handles[0].Pointer;

			// With an Out base offset of 2 and three visited elements, the results fill elements
			// 2, 3 and 4 of Out's buffer.
			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = Math.Atan(inPtr[arrIdx]);
				r++;
			}
		}
	}
}
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Asin {

	/// <summary>
	/// Complex arcsine in single precision; input and output are both fcomplex, so the in-place
	/// base fits.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	sealed class FComplex : UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
		internal static FComplex Instance = new FComplex();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<fcomplex> A, Storage<fcomplex> Out)  {
			int r = 0;
			fcomplex* outPtr = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			fcomplex* inPtr = (fcomplex*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = fcomplex.Asin(inPtr[arrIdx]);
				r++;
			}
		}
	}
	/// <summary>
	/// Same as FComplex, with complex values in double precision.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	sealed class Complex : UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
		internal static Complex Instance = new Complex();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<complex> A, Storage<complex> Out)  {
			int r = 0;
			complex* outPtr = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			complex* inPtr = (complex*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = complex.Asin(inPtr[arrIdx]);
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
				// Math.Asin works in double, so each float is widened and the result narrowed
				// back; inputs outside [-1, 1], such as 2, yield NaN instead of throwing.
				outPtr[r] = (float)Math.Asin(inPtr[arrIdx]);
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
				// Math.Asin(1) is π/2, Math.Asin(-1) is -π/2, and Math.Asin(1.5) is NaN.
				outPtr[r] = Math.Asin(inPtr[arrIdx]);
				r++;
			}
		}
	}
}
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.AsinC {

	/// <summary>
	/// Real float input with fcomplex output; since A and Out hold different element types, the
	/// out-of-place base is used.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	sealed class SingleC : UnaryBaseOutOfPlace<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>, fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
		internal static SingleC Instance = new SingleC();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<float> A, Storage<fcomplex> Out)  {
			int r = 0;
			// Out is indexed as fcomplex and A as float, so r and arrIdx step over elements of
			// different sizes.
			fcomplex* outPtr = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			float* inPtr = (float*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				// Each float is passed directly to fcomplex.Asin, and the complex result is
				// stored.
				outPtr[r] = fcomplex.Asin(inPtr[arrIdx]);
				r++;
			}
		}
	}
	/// <summary>
	/// Double-precision counterpart of SingleC, reading doubles and writing complex values.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	sealed class DoubleC : UnaryBaseOutOfPlace<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>, complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
		internal static DoubleC Instance = new DoubleC();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<double> A, Storage<complex> Out)  {
			int r = 0;
			complex* outPtr = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			double* inPtr = (double*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = complex.Asin(inPtr[arrIdx]);
				r++;
			}
		}
	}
}
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Acos {

	/// <summary>
	/// Complex arccosine in single precision through fcomplex.Acos; the Complex kernel below does
	/// the same in double precision.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	sealed class FComplex : UnaryBaseInPlace<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>> {
		internal static FComplex Instance = new FComplex();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<fcomplex> A, Storage<fcomplex> Out)  {
			int r = 0;
			fcomplex* outPtr = (fcomplex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			fcomplex* inPtr = (fcomplex*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = fcomplex.Acos(inPtr[arrIdx]);
				r++;
			}
		}
	}
	[System.Security.SecuritySafeCritical]
	sealed class Complex : UnaryBaseInPlace<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>> {
		internal static Complex Instance = new Complex();
		[System.Security.SecuritySafeCritical]
		public unsafe override void Strided64(Storage<complex> A, Storage<complex> Out)  {
			int r = 0;
			complex* outPtr = (complex*)Out.Handles[0].Pointer + Out.S.BaseOffset;
			complex* inPtr = (complex*)A.Handles[0].Pointer;

			foreach (long arrIdx in A.S.Iterator(Out.S.StorageOrder)) {
				outPtr[r] = complex.Acos(inPtr[arrIdx]);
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
				// As with Asin, each float is widened for Math.Acos and the result narrowed back;
				// Math.Acos(-1) is π, Math.Acos(1) is 0, and inputs beyond [-1, 1] give NaN.
				outPtr[r] = (float)Math.Acos(inPtr[arrIdx]);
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
				// Math.Acos(0) is π/2, and NaN input yields NaN.
				outPtr[r] = Math.Acos(inPtr[arrIdx]);
				r++;
			}
		}
	}
}
