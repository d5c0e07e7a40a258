/*
 * Provides a double-precision complex value type with arithmetic, equality, an ordering by
 * magnitude and then angle, per-part rounding, and elementary functions. Abs and the
 * transcendental functions go through the private helpers n and c: they copy into
 * System.Numerics.Complex, call the library routine and copy back. The library's branch cuts and
 * special-value handling therefore carry over unchanged. All four ordering operators rely on
 * compare, whose result 2 for NaN makes each of them return false. Conversions link the type to
 * double and fcomplex.
 */
using System;
using NComplex = System.Numerics.Complex;

namespace ILNumerics
{
    /// <summary>
    /// Double precision complex number. Unmanaged; the kernels reinterpret it through pointers:
    /// the real part comes first, then the imaginary part.
    /// </summary>
    /// <remarks>
    /// Ordering (&lt;, &gt;, &lt;=, &gt;=) compares the magnitude first, then the angle in (-pi, pi].
    /// Every comparison involving NaN is false.
    /// </remarks>
    [Serializable]
    public partial struct complex
    {
        /// <summary>Real part.</summary>
        public double real;
        /// <summary>Imaginary part.</summary>
        public double imag;

        /// <summary>
        /// Creates a complex number from its real and imaginary parts.
        /// </summary>
        public complex(double real, double imag)
        {
            this.real = real;
            this.imag = imag;
        }

        /// <summary>Both parts NaN.</summary>
        public static readonly complex NaN = new complex(double.NaN, double.NaN);
        /// <summary>1 + 0i.</summary>
        public static readonly complex One = new complex(1.0, 0.0);

        /// <summary>True if either part is NaN.</summary>
        public static bool IsNaN(complex x)
        {
            return double.IsNaN(x.real) || double.IsNaN(x.imag);
        }

        /// <summary>Magnitude |x|, computed without intermediate overflow.</summary>
        public static double Abs(complex x)
        {
            return NComplex.Abs(n(x));
        }

        public static complex Conjugate(complex x)
        {
            return new complex(x.real, -x.imag);
        }

        /// <summary>x / |x|; 0 for x = 0.</summary>
        public static complex Sign(complex x)
        {
            // Without this check, zero would give 0/0 and a NaN result. Example: 3+4i has Abs 5,
            // so the result is 0.6+0.8i.
            if (x.real == 0.0 && x.imag == 0.0)
                return new complex();
            double a = Abs(x);
            return new complex(x.real / a, x.imag / a);
        }

        #region componentwise rounding
        /// <summary>
        /// Math.Round's default rounds midpoints to even, so Round(2.5+3.5i) gives 2+4i.
        /// </summary>
        public static complex Round(complex x)
        {
            return new complex(Math.Round(x.real), Math.Round(x.imag));
        }
        public static complex Floor(complex x)
        {
            return new complex(Math.Floor(x.real), Math.Floor(x.imag));
        }
        public static complex Ceiling(complex x)
        {
            return new complex(Math.Ceiling(x.real), Math.Ceiling(x.imag));
        }
        /// <summary>
        /// Rounds each part toward zero: -1.7+1.7i becomes -1+1i, while Floor gives -2+1i.
        /// </summary>
        public static complex Truncate(complex x)
        {
            return new complex(Math.Truncate(x.real), Math.Truncate(x.imag));
        }
        #endregion

        #region elementary functions (principal branches)
        public static complex Sqrt(complex x)
        {
            return c(NComplex.Sqrt(n(x)));
        }
        public static complex Exp(complex x)
        {
            return c(NComplex.Exp(n(x)));
        }
        public static complex Log(complex x)
        {
            return c(NComplex.Log(n(x)));
        }
        /// <summary>Log(x) / ln(10).</summary>
        public static complex Log10(complex x)
        {
            return c(NComplex.Log10(n(x)));
        }
        public static complex Sin(complex x)
        {
            return c(NComplex.Sin(n(x)));
        }
        public static complex Cos(complex x)
        {
            return c(NComplex.Cos(n(x)));
        }
        public static complex Tan(complex x)
        {
            return c(NComplex.Tan(n(x)));
        }
        public static complex Asin(complex x)
        {
            return c(NComplex.Asin(n(x)));
        }
        public static complex Acos(complex x)
        {
            return c(NComplex.Acos(n(x)));
        }
        public static complex Atan(complex x)
        {
            return c(NComplex.Atan(n(x)));
        }
        public static complex Sinh(complex x)
        {
            return c(NComplex.Sinh(n(x)));
        }
        public static complex Cosh(complex x)
        {
            return c(NComplex.Cosh(n(x)));
        }
        public static complex Tanh(complex x)
        {
            return c(NComplex.Tanh(n(x)));
        }

        /// <summary>
        /// n and c copy both parts in the same real-then-imaginary order, so a round trip leaves
        /// the value unchanged.
        /// </summary>
        static NComplex n(complex x)
        {
            return new NComplex(x.real, x.imag);
        }
        static complex c(NComplex z)
        {
            return new complex(z.Real, z.Imaginary);
        }
        #endregion

        #region operators
        public static complex operator +(complex a, complex b)
        {
            return new complex(a.real + b.real, a.imag + b.imag);
        }
        /// <summary>
        /// Expands (a+bi)(c+di) = (ac-bd) + (ad+bc)i. Example: (1+2i)(3+4i) gives 3-8 = -5 and 4+6
        /// = 10, so -5+10i.
        /// </summary>
        public static complex operator *(complex a, complex b)
        {
            return new complex(a.real * b.real - a.imag * b.imag, a.real * b.imag + a.imag * b.real);
        }
        /// <summary>
        /// Uses double equality on each part, so a NaN part makes values unequal and 0.0 equals
        /// -0.0.
        /// </summary>
        public static bool operator ==(complex a, complex b)
        {
            return a.real == b.real && a.imag == b.imag;
        }
        public static bool operator !=(complex a, complex b)
        {
            return !(a == b);
        }
        /// <summary>
        /// compare returns 2 when either operand is NaN, so this is false in that case.
        /// </summary>
        public static bool operator <(complex a, complex b)
        {
            return compare(a, b) == -1;
        }
        public static bool operator >(complex a, complex b)
        {
            return compare(a, b) == 1;
        }
        /// <summary>
        /// Tests for -1 or 0 instead of negating &gt;, so that the NaN result 2 also yields false
        /// here.
        /// </summary>
        public static bool operator <=(complex a, complex b)
        {
            int r = compare(a, b);
            return r == -1 || r == 0;
        }
        public static bool operator >=(complex a, complex b)
        {
            int r = compare(a, b);
            return r == 1 || r == 0;
        }

        /// <summary>
        /// -1, 0, 1 by magnitude, then angle; 2 if either is NaN (unordered).
        /// </summary>
        static int compare(complex a, complex b)
        {
            if (IsNaN(a) || IsNaN(b))
                return 2;
            // Magnitude decides first. Example: 1+1i (|x|≈1.414) is greater than 0.5+0i.
            double ma = Abs(a), mb = Abs(b);
            if (ma != mb)
                return ma < mb ? -1 : 1;
            // Angles break ties between equal magnitudes. Example: 3+4i and 5 both have magnitude
            // 5, but 3+4i has angle about 0.927 and 5 has angle 0, so 3+4i > 5.
            double pa = Math.Atan2(a.imag, a.real), pb = Math.Atan2(b.imag, b.real);
            return pa < pb ? -1 : pa > pb ? 1 : 0;
        }
        #endregion

        #region conversions
        /// <summary>
        /// Lets double operands take part in complex operators, so 2.0 * z converts 2.0 to 2+0i and
        /// then multiplies.
        /// </summary>
        public static implicit operator complex(double a)
        {
            return new complex(a, 0.0);
        }
        /// <summary>Real part; the imaginary part is dropped. Also serves casts to the integer types.</summary>
        public static explicit operator double(complex a)
        {
            // Example: (double)(3+4i) yields 3.
            return a.real;
        }
        /// <summary>
        /// Each part is narrowed to float on its own, which can lose precision or become infinity
        /// beyond float's range.
        /// </summary>
        public static explicit operator fcomplex(complex a)
        {
            return new fcomplex((float)a.real, (float)a.imag);
        }
        #endregion

        public override bool Equals(object obj)
        {
            return obj is complex o && o == this;
        }
        public override int GetHashCode()
        {
            // Combines the hashes of both parts, so values that are equal under == and have the
            // same part bits hash alike.
            return HashCode.Combine(real, imag);
        }
        /// <summary>Readable form, e.g. "(1.5 + 2i)".</summary>
        public override string ToString()
        {
            // The sign comes from imag and the absolute value is printed, so 1.5-2i reads "(1.5 -
            // 2i)". A NaN imag fails the < 0 test and prints with " + ".
            return "(" + real + (imag < 0 ? " - " : " + ") + Math.Abs(imag) + "i)";
        }
    }
}
