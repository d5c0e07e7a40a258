/*
 * Adds lane-by-lane Atan2, Modulo and Pow extension methods to System.Numerics.Vector<T>, for
 * operations its operators do not supply. Every method follows one pattern: it stack-allocates a
 * span of Vector<T>.Count elements, fills each slot by applying a scalar System.Math call or the %
 * operator to the matching lanes of A and B, and wraps the span in a new vector. Lanes are handled
 * one at a time in a plain loop, so the work is scalar.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Security;

namespace ILNumerics.Core.Segments
{
    /// <summary>
    /// Provides functionality like <see cref="Math"/> but works on (<see cref="System.Numerics.Vector{T}"/> fields.  
    /// </summary>
    /// <remarks>
    /// <para><b>Design decision:</b> Extension methods vs. infrastructure.</para>
    /// <para>These methods could as well be provided in a derived class of <see cref="Vector{T}"/>. That would be a valid
    /// design and runtime should perform similarly for those functions (we will evaluate performance of both. As they seem to be
    /// slow already, this is no concern here)
    /// But then, it would exist an alternative API method exist, wich should be
    /// static AND non standard AND redundant. As arithmetic methods of Vector are overloaded for operators already we
    /// don't want to add more of those extended methods. Alternatively, we could selectively resort to the 
    /// derived type (instead of <see cref="Vector{T}"/>) in <see cref="ILNumerics.Engine.Operators"/>, which seems even worse.
    /// </para>  
    /// </remarks>
    [SecuritySafeCritical]
    public static class VectorExtensionMethods {
      static double pihalf = System.Math.PI / 2;
      static float pihalff = (float)System.Math.PI / 2;


      /// <summary>
      /// A is passed as the y and B as the x argument of Math.Atan2, so each result lane is the
      /// angle of point (B[i], A[i]) in radians, within [-π, π]; for example A[i]=1 and B[i]=-1
      /// give 3π/4.
      /// </summary>
      public static Vector<double> Atan2(this Vector<double> A, Vector<double> B) {
        // The span size follows the hardware SIMD width through Vector<double>.Count, for example
        // 4 lanes with 256-bit registers, so the buffer always has as many elements as the vector
        // built from it needs.
        Span<double> ret = stackalloc double[Vector<double>.Count];
        for (int i = 0; i < Vector<double>.Count; ++i) {
          ret[i] = System.Math.Atan2(A[i], B[i]);
        }
        return new Vector<double>(ret);
      }

      /// <summary>
      /// Each float lane is widened to double for Math.Atan2 and the result is narrowed back, so
      /// precision is that of the double result rounded to float.
      /// </summary>
      public static Vector<float> Atan2(this Vector<float> A, Vector<float> B) {
        Span<float> ret = stackalloc float[Vector<float>.Count];
        for (int i = 0; i < Vector<float>.Count; ++i) {
          ret[i] = (float)System.Math.Atan2(A[i], B[i]);
        }
        return new Vector<float>(ret);
      }

      /// <summary>
      /// Uses the C# % operator per lane: the result takes the sign of the dividend, so A[i]=-7 and
      /// B[i]=3 give -1, and any zero lane in B throws DivideByZeroException.
      /// </summary>
      public static Vector<sbyte> Modulo(this Vector<sbyte> A, Vector<sbyte> B) {
        Span<sbyte> ret = stackalloc sbyte[Vector<sbyte>.Count];
        for (int i = 0; i < Vector<sbyte>.Count; ++i) {
          // The sbyte operands are promoted to int before %, so the cast is needed to store the
          // result; since the remainder is smaller in magnitude than B[i] and keeps A[i]'s sign,
          // it always fits the sbyte range.
          ret[i] = (sbyte)(A[i] % B[i]);
        }
        return new Vector<sbyte>(ret);
      }

      public static Vector<byte> Modulo(this Vector<byte> A, Vector<byte> B) {
        Span<byte> ret = stackalloc byte[Vector<byte>.Count];
        for (int i = 0; i < Vector<byte>.Count; ++i) {
          ret[i] = (byte)(A[i] % B[i]);
        }
        return new Vector<byte>(ret);
      }

      public static Vector<short> Modulo(this Vector<short> A, Vector<short> B) {
        Span<short> ret = stackalloc short[Vector<short>.Count];
        for (int i = 0; i < Vector<short>.Count; ++i) {
          ret[i] = (short)(A[i] % B[i]);
        }
        return new Vector<short>(ret);
      }

      public static Vector<ushort> Modulo(this Vector<ushort> A, Vector<ushort> B) {
        Span<ushort> ret = stackalloc ushort[Vector<ushort>.Count];
        for (int i = 0; i < Vector<ushort>.Count; ++i) {
          ret[i] = (ushort)(A[i] % B[i]);
        }
        return new Vector<ushort>(ret);
      }

      /// <summary>
      /// Int lanes are not promoted, so the cast here changes nothing; a zero lane in B still
      /// throws.
      /// </summary>
      public static Vector<int> Modulo(this Vector<int> A, Vector<int> B) {
        Span<int> ret = stackalloc int[Vector<int>.Count];
        for (int i = 0; i < Vector<int>.Count; ++i) {
          ret[i] = (int)(A[i] % B[i]);
        }
        return new Vector<int>(ret);
      }

      public static Vector<uint> Modulo(this Vector<uint> A, Vector<uint> B) {
        Span<uint> ret = stackalloc uint[Vector<uint>.Count];
        for (int i = 0; i < Vector<uint>.Count; ++i) {
          ret[i] = (uint)(A[i] % B[i]);
        }
        return new Vector<uint>(ret);
      }

      public static Vector<long> Modulo(this Vector<long> A, Vector<long> B) {
        Span<long> ret = stackalloc long[Vector<long>.Count];
        for (int i = 0; i < Vector<long>.Count; ++i) {
          ret[i] = (long)(A[i] % B[i]);
        }
        return new Vector<long>(ret);
      }

      public static Vector<ulong> Modulo(this Vector<ulong> A, Vector<ulong> B) {
        Span<ulong> ret = stackalloc ulong[Vector<ulong>.Count];
        for (int i = 0; i < Vector<ulong>.Count; ++i) {
          ret[i] = (ulong)(A[i] % B[i]);
        }
        return new Vector<ulong>(ret);
      }

      /// <summary>
      /// Each lane follows Math.Pow's IEEE rules: a negative base with a non-integer exponent
      /// yields NaN, and a base of 0 with exponent -1 yields positive infinity.
      /// </summary>
      public static Vector<double> Pow(this Vector<double> A, Vector<double> B) {
        Span<double> ret = stackalloc double[Vector<double>.Count];
        for (int i = 0; i < Vector<double>.Count; ++i) {
          ret[i] = System.Math.Pow(A[i], B[i]);
        }
        return new Vector<double>(ret);
      }

      /// <summary>
      /// Computed in double and narrowed to float, so results beyond the float range become
      /// infinity.
      /// </summary>
      public static Vector<float> Pow(this Vector<float> A, Vector<float> B) {
        Span<float> ret = stackalloc float[Vector<float>.Count];
        for (int i = 0; i < Vector<float>.Count; ++i) {
          ret[i] = (float)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<float>(ret);
      }

      /// <summary>
      /// The integer overloads compute in double and cast back, truncating toward zero: A[i]=2 and
      /// B[i]=-1 give 0.5, stored as 0. A result outside the target range, such as 2 raised to 8
      /// for sbyte, gets an unspecified value under the C# rules for unchecked double-to-integer
      /// conversion.
      /// </summary>
      public static Vector<sbyte> Pow(this Vector<sbyte> A, Vector<sbyte> B) {
        Span<sbyte> ret = stackalloc sbyte[Vector<sbyte>.Count];
        for (int i = 0; i < Vector<sbyte>.Count; ++i) {
          ret[i] = (sbyte)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<sbyte>(ret);
      }

      /// <summary>
      /// Math.Pow(0, 0) is 1, so a zero lane in both inputs yields 1 rather than 0.
      /// </summary>
      public static Vector<byte> Pow(this Vector<byte> A, Vector<byte> B) {
        Span<byte> ret = stackalloc byte[Vector<byte>.Count];
        for (int i = 0; i < Vector<byte>.Count; ++i) {
          ret[i] = (byte)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<byte>(ret);
      }

      public static Vector<short> Pow(this Vector<short> A, Vector<short> B) {
        Span<short> ret = stackalloc short[Vector<short>.Count];
        for (int i = 0; i < Vector<short>.Count; ++i) {
          ret[i] = (short)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<short>(ret);
      }

      public static Vector<ushort> Pow(this Vector<ushort> A, Vector<ushort> B) {
        Span<ushort> ret = stackalloc ushort[Vector<ushort>.Count];
        for (int i = 0; i < Vector<ushort>.Count; ++i) {
          ret[i] = (ushort)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<ushort>(ret);
      }

      /// <summary>
      /// Every int is exactly representable in double, so small results come back exact, for
      /// example 3 raised to 4 gives 81.
      /// </summary>
      public static Vector<int> Pow(this Vector<int> A, Vector<int> B) {
        Span<int> ret = stackalloc int[Vector<int>.Count];
        for (int i = 0; i < Vector<int>.Count; ++i) {
          ret[i] = (int)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<int>(ret);
      }

      public static Vector<uint> Pow(this Vector<uint> A, Vector<uint> B) {
        Span<uint> ret = stackalloc uint[Vector<uint>.Count];
        for (int i = 0; i < Vector<uint>.Count; ++i) {
          ret[i] = (uint)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<uint>(ret);
      }

      /// <summary>
      /// Integers above 2^53 cannot all be held exactly in a double, so large long results can
      /// differ from the true power in their low digits; 3 raised to 39 is already past that limit.
      /// </summary>
      public static Vector<long> Pow(this Vector<long> A, Vector<long> B) {
        Span<long> ret = stackalloc long[Vector<long>.Count];
        for (int i = 0; i < Vector<long>.Count; ++i) {
          ret[i] = (long)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<long>(ret);
      }

      /// <summary>
      /// The ulong lanes are converted to double before the call, so bases above 2^53 are rounded
      /// before Math.Pow sees them.
      /// </summary>
      public static Vector<ulong> Pow(this Vector<ulong> A, Vector<ulong> B) {
        Span<ulong> ret = stackalloc ulong[Vector<ulong>.Count];
        for (int i = 0; i < Vector<ulong>.Count; ++i) {
          ret[i] = (ulong)System.Math.Pow(A[i], B[i]);
        }
        return new Vector<ulong>(ret);
      }

    }
}
