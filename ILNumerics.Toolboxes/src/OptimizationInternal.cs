using System;
using System.Security;
using ILNumerics.Core;
using ILNumerics;
using System.Runtime.CompilerServices;
using static ILNumerics.ILMath;
using static ILNumerics.Globals;

namespace ILNumerics.Toolboxes {
    [SecuritySafeCritical]
    internal partial class OptimizationInternal {
        /// <summary>
        /// Rosenbrock function
        /// </summary>
        /// <signature>double[] y = ILNumerics.Toolboxes.OptimizationInternal.Rosenbrock(double[] x)</signature>
        /// <param name="x">Contains size 2 column vectors</param>
        /// <returns>Contains the distances to the value of the function at the minimizer (1, 1)</returns>
        public static RetArray<double> Rosenbrock(InArray<double> x) {
            using (Scope.Enter(x)) {
                // An empty input returns an empty result of the same size before the null check is
                // reached.
                if (x.IsEmpty) return empty<double>(x.S);
                if (isnull(x)) throw new ArgumentNullException("  The argument must not be null");
                Array<double> x_ = x;
                // A column vector is read as one point, so it is turned into a single row; each
                // row is one point and each column one coordinate.
                if (x_.IsColumnVector) x_.a = x_.T;
                long N = x_.S[1];
                // One result per row, starting at zero so the loop can add each term.
                Array<double> y = zeros(x_.S[0], 1);
                Array<double> x1, x2, xx;
                // Sums the terms over neighbouring column pairs (i, i+1), so N columns give N-1
                // terms and a single column gives zero. Example: row (1, 2) gives 100*(2-1)^2 + 0
                // = 100.
                for (int i = 0; i < N - 1; i++) {
                    x1 = x_[full, i];
                    x2 = x_[full, i + 1];
                    xx = (100d * (x2 - x1 * x1) * (x2 - x1 * x1) + (x1 - 1) * (x1 - 1));
                    y += xx;
                }
                return y;
            }
        }         

        /// <summary>
        /// Rosenbrock function
        /// </summary>
        /// <signature>float[] y = ILNumerics.Toolboxes.OptimizationInternal.Rosenbrock(float[] x)</signature>
        /// <param name="x">Contains size 2 column vectors</param>
        /// <returns>Contains the distances to the value of the function at the minimizer (1, 1)</returns>
        public static RetArray<float> Rosenbrock(InArray<float> x) {
            using (Scope.Enter(x)) {
                if (x.IsEmpty) return empty<float>(x.S);
                if (isnull(x)) throw new ArgumentNullException(" The argument must not be null");
                Array<float> x_ = x;
                // As in the double version, a column vector becomes one row, that is, one point.
                if (x_.IsColumnVector) x_.a = x_.T;
                long N = x_.S[1];
                // One float result per row, starting at zero for the summation.
                Array<float> y = zeros<float>(x_.S[0], 1);
                Array<float> x1, x2, xx;
                for (int i = 0; i < N - 1; i++) {
                    x1 = x_[full, i];
                    x2 = x_[full, i + 1];
                    xx = (100f * (x2 - x1 * x1) * (x2 - x1 * x1) + (x1 - 1) * (x1 - 1));
                    y += xx;
                }
                return y;
            }
        }

        /// <summary>
        ///    Beale function
        /// </summary>
        /// <signature>ILNArray res = ILNumerics.Toolboxes.OptimizationInternal.Beale(ILNArray x)</signature>
        /// <param name="x">size 2 vector where x[0] is double and x[1] is double </param>
        /// <returns> Distance of x to the value of the function at the minimizer (3, 0.5)</returns>
        public static RetArray<double> Beale(InArray<double> x) {
            using (Scope.Enter(x)) {
                if (x.IsEmpty)return empty<double>(x.S);
                if (isnull(x))throw new ArgumentNullException(" The argument must not be null");
                Array<double> x_ = x;
                // Only the first two columns are read; any further columns are ignored.
                if (x_.IsColumnVector) x_ = x.T;
                Array<double> y = zeros(x_.S[0]);
                // Sum of three squared terms, zero at (3, 0.5). Example: at (0, 0) the result is
                // 1.5^2 + 2.25^2 + 2.625^2 = 14.203125.
                return (pow(1.5d - x_[full, 0] + x_[full, 0] * x_[full, 1], 2) +
                         pow(2.25d - x_[full, 0] + x_[full, 0] * x_[full, 1] * x_[full, 1], 2) +
                         pow((2.625d - x_[full, 0] + x_[full, 0] * x_[full, 1] * x_[full, 1] * x_[full, 1]), 2));
            }
        }

        /// <summary>
        ///    Second function
        /// </summary>
        /// <signature>ILNArray res1 = ILNumerics.Toolboxes.OptimizationInternal.Second(ILNArray x)</signature>
        /// <param name="x">size 2 vector where x[0] is double and x[1] is double </param>
        /// <returns> Distance of x to the value of the function at the minimizer (0, 0)</returns>
        public static RetArray<double> Second(InArray<double> x) {
            using (Scope.Enter(x)) {
                if (x.IsEmpty)return empty<double>(x.S);
                if (isnull(x))throw new ArgumentNullException(" Arguments of the second function must not be null");
                Array<double> x_ = x;
                if (x_.IsColumnVector) x_ = x.T;
                Array<double> y = zeros(x_.S[0]);
                // Each row's squared coordinates are summed over all columns, so rows may have any
                // length. Example: row (3, 4) gives 25.
                for (int i = 0; i < x_.S[0]; i++) {
                    y[i] = sumall(x_[i, full] * x_[i, full]);
                }
                return y;
            }
        }

        /// <summary>
        ///    Camel 3 function
        /// </summary>
        /// <signature>ILNArray res = ILNumerics.Toolboxes.OptimizationInternal.Camel3(ILNArray x)</signature>
        /// <param name="x">size 2 vector where x[0] is double and x[1] is double </param>
        /// <returns> Distance of x to the value of the function at the minimizer (0, 0)</returns>
        public static RetArray<double> Camel3(InArray<double> x) {
            using (Scope.Enter(x)) {
                if (x.IsEmpty) return empty<double>(x.S);
                if (isnull(x)) throw new ArgumentNullException("The argument must not be null");
                Array<double> x_ = x;
                if (x_.IsColumnVector) x_ = x.T;
                Array<double> y = zeros(x_.S[0]);
                // Holds the squared first coordinate, reused for the x^2, x^4 and x^6 terms.
                Array<double> x1 = x_[full, 0] * x_[full, 0];
                // Here y holds the second coordinate before the formula below replaces it.
                y = x_[full, 1];
                // Computes 2x^2 - 1.05x^4 + x^6/6 + x*y + y^2. Example: (1, 1) gives 2 - 1.05 +
                // 1/6 + 1 + 1 = 3.1167 approx.
                y = (2d - 1.05 * x1 + x1 * x1 / 6d) * x1 + x_[full, 0] * y + y * y;
                return y;
            }
        }
    }
}
