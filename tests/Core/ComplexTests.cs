using System;
using Xunit;

namespace ILNumerics.Tests.Core
{
    // The value types complex and fcomplex: arithmetic, functions, conversions and the ordering
    // that the sorts and min/max kernels rely on.
    public class ComplexTests
    {
        static void Near(complex expected, complex actual, double tol = 1e-12)
        {
            // Real and imaginary parts are checked separately, each against an absolute tolerance.
            Assert.True(Math.Abs(expected.real - actual.real) <= tol && Math.Abs(expected.imag - actual.imag) <= tol,
                $"expected {expected}, got {actual}");
        }

        static void Near(fcomplex expected, fcomplex actual)
        {
            // 1e-6 matches the roughly 7 digits of float.
            Near((complex)expected, (complex)actual, 1e-6);
        }

        [Fact]
        public void ArithmeticAndAbs_BothTypes()
        {
            Assert.True(new complex(1, 2) + new complex(3, -1) == new complex(4, 1));
            // (1 + 2i)(3 - i) = 3 - i + 6i + 2 = 5 + 5i.
            Assert.True(new complex(1, 2) * new complex(3, -1) == new complex(5, 5));
            Assert.Equal(5.0, complex.Abs(new complex(3, -4)));
            // No overflow in the intermediate squares.
            Assert.Equal(Math.Sqrt(2) * 1e200, complex.Abs(new complex(1e200, 1e200)), 1e188);
            Assert.True(complex.Conjugate(new complex(1, 2)) == new complex(1, -2));

            Assert.True(new fcomplex(1, 2) + new fcomplex(3, -1) == new fcomplex(4, 1));
            Assert.True(new fcomplex(1, 2) * new fcomplex(3, -1) == new fcomplex(5, 5));
            Assert.Equal(5.0f, fcomplex.Abs(new fcomplex(3, -4)));
            // 1e30 squared overflows float, so only a computation without intermediate squares
            // gives sqrt(2) * 1e30.
            Assert.Equal(1.41421356e30f, fcomplex.Abs(new fcomplex(1e30f, 1e30f)), 1e24f);
            Assert.True(fcomplex.Conjugate(new fcomplex(1, 2)) == new fcomplex(1, -2));
        }

        [Fact]
        public void ElementaryFunctionsGivePrincipalValues()
        {
            // A negative real gives the root with a positive imaginary part.
            Near(new complex(0, 2), complex.Sqrt(-4.0));
            // (2 + i)^2 = 4 + 4i - 1 = 3 + 4i.
            Near(new complex(2, 1), complex.Sqrt(new complex(3, 4)));
            Near(new complex(-1, 0), complex.Exp(new complex(0, Math.PI)));
            Near(new complex(0, Math.PI), complex.Log(-1.0));
            // log10(-100) = 2 + i * pi / ln(10).
            Near(new complex(2, Math.PI / Math.Log(10)), complex.Log10(-100.0));
            // asin(2) = pi/2 + i * ln(2 + sqrt(3)).
            Near(new complex(Math.PI / 2, Math.Log(2 + Math.Sqrt(3))), complex.Asin(2.0));
            // Sign is z / |z| = (3 + 4i) / 5.
            Near(new complex(0.6, 0.8), complex.Sign(new complex(3, 4)));
            // The sign of zero is zero, not the NaN of 0 / 0.
            Assert.True(complex.Sign(new complex()) == new complex());
            // Each part is floored on its own: 1.5 gives 1, -1.5 gives -2.
            Near(new complex(1, -2), complex.Floor(new complex(1.5, -1.5)));
            Near(new complex(-1, 1), complex.Truncate(new complex(-1.7, 1.7)));

            Near(new fcomplex(0, 2), fcomplex.Sqrt(-4.0f));
            Near(new fcomplex(0, (float)Math.PI), fcomplex.Log(-1.0f));
            Near(new fcomplex(2, (float)(Math.PI / Math.Log(10))), fcomplex.Log10(-100.0f));
            Near(new fcomplex(0.6f, 0.8f), fcomplex.Sign(new fcomplex(3, 4)));
            Assert.True(fcomplex.Sign(new fcomplex()) == new fcomplex());
            // Ceiling on each part: 1.5 gives 2, -1.5 gives -1.
            Near(new fcomplex(2, -1), fcomplex.Ceiling(new fcomplex(1.5f, -1.5f)));
        }

        [Fact]
        public void ConversionsKeepOrDropTheImaginaryPart()
        {
            complex c = 2.5;
            Assert.True(c == new complex(2.5, 0));
            // Explicit conversions to real types keep only the real part. To long, -3.75 is
            // truncated to -3.
            Assert.Equal(-3.75, (double)new complex(-3.75, 9));
            Assert.Equal(-3L, (long)new complex(-3.75, 9));
            Assert.Equal((sbyte)100, (sbyte)new complex(100.2, 1));
            // Narrowing rounds each part to the nearest float.
            Assert.True((fcomplex)new complex(0.1, -0.2) == new fcomplex(0.1f, -0.2f));

            fcomplex f = 2.5f;
            Assert.True(f == new fcomplex(2.5f, 0));
            Assert.True((fcomplex)0.1 == new fcomplex(0.1f, 0));
            Assert.Equal(-3, (int)new fcomplex(-3.75f, 9));
            Assert.True((complex)new fcomplex(0.5f, -2) == new complex(0.5, -2));
        }

        [Fact]
        public void OrderingIsByMagnitudeThenAngle_NaNIsUnordered()
        {
            // Magnitude first: |3| < |-4i|.
            Assert.True(new complex(3, 0) < new complex(0, -4));
            // Equal magnitude: angle in (-pi, pi] decides, so -1 (angle pi) is the largest.
            Assert.True(new complex(-1, 0) > new complex(0, 1));
            // Angle -pi/2 is below angle 0.
            Assert.True(new complex(0, -1) < new complex(1, 0));
            Assert.True(new complex(1, 1) <= new complex(1, 1) && new complex(1, 1) >= new complex(1, 1));
            Assert.False(new complex(1, 1) < new complex(1, 1));

            var nan = new complex(1, double.NaN);
            Assert.True(complex.IsNaN(nan) && complex.IsNaN(complex.NaN) && !complex.IsNaN(complex.One));
            // A NaN in either part makes every ordered comparison false.
            Assert.False(nan < complex.One || nan > complex.One || nan <= complex.One || complex.One >= nan);
            // As with double, != is true for NaN operands.
            Assert.True(nan != new complex(1, double.NaN));

            Assert.True(new fcomplex(3, 0) < new fcomplex(0, -4));
            Assert.True(new fcomplex(-1, 0) > new fcomplex(0, 1));
            Assert.True(new fcomplex(0, -1) < new fcomplex(1, 0));
            var fnan = new fcomplex(float.NaN, 0);
            Assert.True(fcomplex.IsNaN(fnan) && !fcomplex.IsNaN(fcomplex.One));
            Assert.False(fnan > fcomplex.One || fcomplex.One > fnan || fnan >= fcomplex.One);
            Assert.True(fnan != new fcomplex(float.NaN, 0));
        }
    }
}
