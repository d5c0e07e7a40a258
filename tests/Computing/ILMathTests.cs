using System;
using System.Linq;
using Xunit;
using static ILNumerics.ILMath;
using static ILNumerics.Globals;

namespace ILNumerics.Tests.Computing
{
    public class ILMathTests
    {
        [Fact]
        public void OperatorsBroadcastAndCompare()
        {
            // Filled column-major from 1 in steps of 1 to size 2 x 3.
            Array<double> A = counter<double>(1.0, 1.0, vector(2L, 3L).T);   // [1 3 5; 2 4 6]
            Array<double> row = vector(10.0, 20.0, 30.0).T;
            // The 1 x 3 row is added to both rows; the result is read column-major: 1 + 10, 2 +
            // 10, 3 + 20, ...
            Assert.Equal(new double[] { 11, 12, 23, 24, 35, 36 }, A + row);
            Assert.Equal(new double[] { -1, -2, -3, -4, -5, -6 }, -A);
            Assert.Equal(new double[] { 2, 4, 6, 8, 10, 12 }, 2.0 * A);
            Assert.Equal(new[] { false, false, false, true, true, true }, A > 3.0);
            // NaN compares unequal even to NaN.
            Assert.Equal(new[] { false, false, false, false }, vector(double.NaN, 1.0, 2.0, 3.0) == double.NaN);
            // A 3 x 1 column against a 2 x 3 array does not broadcast.
            Assert.Throws<ArgumentException>(() => A + vector(1.0, 2.0, 3.0));
            Assert.Equal(new[] { Math.Exp(-1), Math.Exp(-2) }, exp(-vector(1.0, 2.0)));   // a returned array stays an array
        }

        [Fact]
        public void ReductionsAlongTheFirstLongerDimension_WithIndices()
        {
            Array<double> A = vector(3.0, 9.0, 1.0, 4.0).Reshape(2, 2);          // [3 1; 9 4]
            // Sums down the columns: 3 + 9 and 1 + 4.
            Assert.Equal(new double[] { 12, 5 }, sum(A));
            Assert.Equal(new double[] { 4, 13 }, sum(A, 1));
            Array<long> I = empty<long>();
            Assert.Equal(new double[] { 9, 4 }, max(A, I));
            // The zero-based row of the maximum in each column.
            Assert.Equal(new long[] { 1, 1 }, I);
            Assert.Equal(1.0, (double)minall(A));
            Assert.Equal(17.0, (double)sumall(A));
            Assert.Equal(9.0, (double)max(vector(3.0, 9.0, 1.0)));            // a row or column vector reduces to a scalar
            // Row 0 holds 3 and 1, neither above 3; row 1 holds 9.
            Assert.Equal(new[] { false, true }, any(A > 3.0, 1));                // logical arrays reach their own kernels
        }

        [Fact]
        public void LinearAlgebraAndNorms()
        {
            Array<double> A = vector(4.0, 1.0, 1.0, 3.0).Reshape(2, 2);
            Array<double> b = vector(1.0, 2.0);
            Array<double> x = linsolve(A, b);
            // Rounding to 12 digits absorbs the floating point error of the solve.
            Assert.Equal(b.ToArray(), multiply(A, x).Select(v => Math.Round(v, 12)));
            Array<double> R = chol(A);
            Assert.Equal(0.0, R.GetValue(1, 0));                                  // upper triangular
            Assert.Equal(A.ToArray(), multiply(R.T, R).Select(v => Math.Round(v, 12)));
            Assert.Equal(new double[] { 4, 3 }, diag(A));
            Assert.Equal(5.0, (double)norm(vector(3.0, -4.0)));
            Assert.Equal(7.0, (double)norm(vector(3.0, -4.0), 1));
            // The infinity norm is the largest absolute value.
            Assert.Equal(4.0, (double)norm(vector(3.0, -4.0), double.PositiveInfinity));
            Assert.Equal(new double[] { 1, 0, 0, 1 }, multiply(A, pinv(A)).Select(v => Math.Round(v, 12)));
        }
    }
}
