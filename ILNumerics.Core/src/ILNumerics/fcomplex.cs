/*
 * Single-precision complex value type. The elementary functions convert to System.Numerics.Complex
 * through n, compute there in double, and narrow the result back to float through c. The four
 * ordering operators all route through compare. compare returns 2 when either side has a NaN part,
 * so every one of <, >, <= and >= is false for such values. Equality works part by part on the
 * float values, and Equals relies on that same rule.
 */
using System;
using NComplex = System.Numerics.Complex;

namespace ILNumerics
{
    /// <summary>
    /// Single precision complex number. Unmanaged; the kernels reinterpret it through pointers:
    /// the real part comes first, then the imaginary part.
    /// </summary>
    /// <remarks>
    /// Ordering (&lt;, &gt;, &lt;=, &gt;=) compares the magnitude first, then the angle in (-pi, pi].
    /// Every comparison involving NaN is false.
    /// </remarks>
    [Serializable]
    public partial struct fcomplex
    {
        /// <summary>Real part.</summary>
        public float real;
        /// <summary>Imaginary part.</summary>
        public float imag;

        /// <summary>
        /// Creates an fcomplex number from its real and imaginary parts.
        /// </summary>
        public fcomplex(float real, float imag)
        {
            this.real = real;
            this.imag = imag;
        }

        /// <summary>Both parts NaN.</summary>
        public static readonly fcomplex NaN = new fcomplex(float.NaN, float.NaN);
        /// <summary>1 + 0i.</summary>
        public static readonly fcomplex One = new fcomplex(1.0f, 0.0f);

        /// <summary>True if either part is NaN.</summary>
        public static bool IsNaN(fcomplex x)
        {
            return float.IsNaN(x.real) || float.IsNaN(x.imag);
        }

        /// <summary>Magnitude |x|, computed without intermediate overflow.</summary>
        public static float Abs(fcomplex x)
        {
            return (float)NComplex.Abs(n(x));
        }

        public static fcomplex Conjugate(fcomplex x)
        {
            return new fcomplex(x.real, -x.imag);
        }

        /// <summary>x / |x|; 0 for x = 0.</summary>
        public static fcomplex Sign(fcomplex x)
        {
            // Returning zero here keeps x = 0 from dividing 0 by 0, which would give NaN parts.
            if (x.real == 0.0f && x.imag == 0.0f)
                return new fcomplex();
            // The magnitude is taken in double, and each part is divided in double before
            // narrowing. For example, (3, 4) gives a = 5 and the result (0.6, 0.8).
            double a = NComplex.Abs(n(x));
            return new fcomplex((float)(x.real / a), (float)(x.imag / a));
        }

        #region componentwise rounding
        public static fcomplex Round(fcomplex x)
        {
            // MathF.Round rounds midpoints to the even neighbour, so (2.5, -1.5) becomes (2, -2).
            return new fcomplex(MathF.Round(x.real), MathF.Round(x.imag));
        }
        public static fcomplex Floor(fcomplex x)
        {
            return new fcomplex(MathF.Floor(x.real), MathF.Floor(x.imag));
        }
        public static fcomplex Ceiling(fcomplex x)
        {
            return new fcomplex(MathF.Ceiling(x.real), MathF.Ceiling(x.imag));
        }
        public static fcomplex Truncate(fcomplex x)
        {
            return new fcomplex(MathF.Truncate(x.real), MathF.Truncate(x.imag));
        }
        #endregion

        #region elementary functions (principal branches, computed in double)
        public static fcomplex Sqrt(fcomplex x)
        {
            return c(NComplex.Sqrt(n(x)));
        }
        public static fcomplex Exp(fcomplex x)
        {
            return c(NComplex.Exp(n(x)));
        }
        public static fcomplex Log(fcomplex x)
        {
            // Log(0) follows the library: the real part is negative infinity.
            return c(NComplex.Log(n(x)));
        }
        /// <summary>Log(x) / ln(10).</summary>
        public static fcomplex Log10(fcomplex x)
        {
            return c(NComplex.Log10(n(x)));
        }
        public static fcomplex Sin(fcomplex x)
        {
            return c(NComplex.Sin(n(x)));
        }
        public static fcomplex Cos(fcomplex x)
        {
            return c(NComplex.Cos(n(x)));
        }
        public static fcomplex Asin(fcomplex x)
        {
            return c(NComplex.Asin(n(x)));
        }
        public static fcomplex Acos(fcomplex x)
        {
            return c(NComplex.Acos(n(x)));
        }
        public static fcomplex Atan(fcomplex x)
        {
            return c(NComplex.Atan(n(x)));
        }
        public static fcomplex Sinh(fcomplex x)
        {
            return c(NComplex.Sinh(n(x)));
        }
        public static fcomplex Cosh(fcomplex x)
        {
            return c(NComplex.Cosh(n(x)));
        }

        /// <summary>
        /// Widening float to double is exact, so the double computation starts from the same
        /// values.
        /// </summary>
        static NComplex n(fcomplex x)
        {
            return new NComplex(x.real, x.imag);
        }
        static fcomplex c(NComplex z)
        {
            // Narrowing can lose precision, and a result above float range becomes infinity.
            return new fcomplex((float)z.Real, (float)z.Imaginary);
        }
        #endregion

        #region operators
        public static fcomplex operator +(fcomplex a, fcomplex b)
        {
            return new fcomplex(a.real + b.real, a.imag + b.imag);
        }
        public static fcomplex operator *(fcomplex a, fcomplex b)
        {
            // This is the usual product (ac - bd) + (ad + bc)i. Example: (1 + 2i)(3 + 4i) = (3 -
            // 8) + (4 + 6)i = -5 + 10i.
            return new fcomplex(a.real * b.real - a.imag * b.imag, a.real * b.imag + a.imag * b.real);
        }
        public static bool operator ==(fcomplex a, fcomplex b)
        {
            // This uses float equality, so a value with a NaN part is not equal to itself, and +0
            // equals -0.
            return a.real == b.real && a.imag == b.imag;
        }
        public static bool operator !=(fcomplex a, fcomplex b)
        {
            return !(a == b);
        }
        public static bool operator <(fcomplex a, fcomplex b)
        {
            // A NaN result of 2 never equals -1, so the result is false.
            return compare(a, b) == -1;
        }
        public static bool operator >(fcomplex a, fcomplex b)
        {
            return compare(a, b) == 1;
        }
        public static bool operator <=(fcomplex a, fcomplex b)
        {
            int r = compare(a, b);
            // This tests for -1 or 0 instead of negating >, so that NaN inputs, which give 2,
            // still yield false.
            return r == -1 || r == 0;
        }
        public static bool operator >=(fcomplex a, fcomplex b)
        {
            int r = compare(a, b);
            return r == 1 || r == 0;
        }

        /// <summary>
        /// -1, 0, 1 by magnitude, then angle; 2 if either is NaN (unordered).
        /// </summary>
        static int compare(fcomplex a, fcomplex b)
        {
            if (IsNaN(a) || IsNaN(b))
                return 2;
            // Ties are broken by angle only when the magnitudes are exactly equal. Example: 1 and
            // i both have magnitude 1; their angles are 0 and pi/2, so 1 < i. -1 has angle pi, so
            // i < -1.
            double ma = NComplex.Abs(n(a)), mb = NComplex.Abs(n(b));
            if (ma != mb)
                return ma < mb ? -1 : 1;
            double pa = Math.Atan2(a.imag, a.real), pb = Math.Atan2(b.imag, b.real);
            // Equal magnitude and equal angle give 0, which <= and >= accept.
            return pa < pb ? -1 : pa > pb ? 1 : 0;
        }
        #endregion

        #region conversions
        public static implicit operator fcomplex(float a)
        {
            // A float becomes a real value with a zero imaginary part.
            return new fcomplex(a, 0.0f);
        }
        /// <summary>Real part; the imaginary part is dropped. Also serves casts to the integer types.</summary>
        public static explicit operator double(fcomplex a)
        {
            return a.real;
        }
        public static explicit operator complex(fcomplex a)
        {
            return new complex(a.real, a.imag);
        }
        #endregion

        public override bool Equals(object obj)
        {
            // Equals uses ==, so Equals on a NaN value returns false even when it is compared with
            // itself.
            return obj is fcomplex o && o == this;
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(real, imag);
        }
        /// <summary>Readable form, e.g. "(1.5 + 2i)".</summary>
        public override string ToString()
        {
            // The sign between the parts comes from imag, and the magnitude of imag is printed
            // after it. Example: (1, -2) prints "(1 - 2i)". A NaN imaginary part takes the " + "
            // branch. The numbers are formatted with the current culture.
            return "(" + real + (imag < 0 ? " - " : " + ") + Math.Abs(imag) + "i)";
        }
    }
}
