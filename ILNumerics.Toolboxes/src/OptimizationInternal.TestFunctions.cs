using System;
using ILNumerics;
using static ILNumerics.Globals;

namespace ILNumerics.Toolboxes {

     /// <summary>
     /// This class contains a list of functions that are suitated to be passed to the 
     /// optimization solvers of ILNumerics.
     /// </summary>
    partial class OptimizationInternal {
        /// <summary>
        /// The Griewank function is a benchmark function.
        /// It is included as a lib function and can be passed to the methods like
        /// the AugmentedLagrangian method. It must satisfy the signature:
        ///      RetArray delegate InArray signature (InArray x)
        /// Column vectors are treated as row vectors, Matrices are not allowed and will result
        /// in wrong values being returned in the resulting array. NaN values are allowed, though and will be
        /// propagated to the returned values. In that they don't affect the function value.
        /// </summary>
        /// <param name="x">The 1xN input vector of arbitrary length, including NaN values.</param>
        /// <returns></returns>
        public static RetArray<double> Griewank(InArray<double> x) {
            using (Scope.Enter(x)) {
                // An empty input returns an empty array of the same size before the null check
                // runs.
                if (x.IsEmpty) return ILMath.empty(x.S);
                if (ILMath.isnull(x))
                    throw new ArgumentNullException($"  The argument must not be null");
                Array<double> temp = x; // local copy of x. To avoid unintented changes
                // A column vector is transposed so its elements become the dimensions of a single
                // point rather than separate one-dimensional points.
                if (temp.IsColumnVector)
                    temp = x.T;
                // One accumulator per point: sum starts at 0 and prod at 1 as the neutral values
                // for addition and multiplication.
                Array<double> sum = ILMath.zeros(temp.S[0]);
                Array<double> prod = ILMath.ones(temp.S[0]);
                // Each column i is one dimension of every row point, so all points are evaluated
                // at once; the divisor uses the 1-based index, e.g. the third column is divided by
                // sqrt(3).
                for (int i = 0; i < temp.S[1]; i++) {
                    sum += (temp[full, i] * temp[full, i]) / 4000;
                    prod *= ILMath.cos(temp[full, i] / (ILMath.sqrt((double)(i + 1))));
                }
                // Result holds one value per row of temp. At the origin sum is 0 and prod is 1, so
                // the function value is 0.
                return sum - prod + 1;
            }
        }

        /// <summary>
        /// The Griewank function is a benchmark function.
        /// It is included as a lib function and can be passed to the methods like
        /// the AugmentedLagrangian method. It must satisfy the signature:
        ///      RetArray delegate InArray signature (InArray x)
        /// Column vectors are treated as row vectors, Matrices are not allowed and will result
        /// in wrong values being returned in the resulting array. NaN values are allowed, though and will be
        /// propagated to the returned values. In that they don't affect the function value.
        /// </summary>
        /// <param name="x">The 1xN input vector of arbitrary length, including NaN values.</param>
        /// <returns></returns>
        public static RetArray<float> Griewank(InArray<float> x) {
            using (Scope.Enter(x)) {
                if (x.IsEmpty) return ILMath.empty<float>(x.S);
                if (ILMath.isnull(x))
                    throw new ArgumentNullException($" The argument must not be null");
                Array<float> temp = x; // local copy of x. To avoid unintented changes
                if (temp.IsColumnVector)
                    temp = x.T;
                Array<float> sum = ILMath.zeros<float>(temp.S[0]);
                Array<float> prod = ILMath.ones<float>(temp.S[0]);
                for (int i = 0; i < temp.S[1]; i++) {
                    sum += (temp[full, i] * temp[full, i]) / 4000;
                    // The square root is taken in double precision and then cast to float to match
                    // the element type.
                    prod *= ILMath.cos(temp[full, i] / (float)ILMath.sqrt((double)(i + 1)));
                }
                return sum - prod + 1;
            }
        }

        /// <summary>
        /// This is a simple "toy" function to test for correct behaviour of the solvers.
        /// 
        ///      f(x) = 2x0^2 + x0*x1 + 2x1^2 - 6x0 - 6x1 + 15
        /// </summary>
        /// <param name="xp">the values of x0 and x1 as a row vector</param>
        /// <returns></returns>
        public static RetArray<double> ToyFunction(InArray<double> xp) {
            using (Scope.Enter(xp)) {
                Array<double> x = xp;
                if (x.IsColumnVector) // row vector or matrix expexted
                    x = x.T;
                // Only columns 0 and 1 are read, so each row must hold at least two values; extra
                // columns are ignored. At x = (1, 1) the value is 2 + 1 + 2 - 6 - 6 + 15 = 8.
                return 2 * x[full, 0] * x[full, 0] + x[full, 0] * x[full, 1] + 2 * x[full, 1] * x[full, 1] - 6 * x[full, 0] - 6 * x[full, 1] + 15;
            }

        }

        public static RetArray<double> InequalityConstrainedToyFunction(InArray<double> x) {
            using (Scope.Enter(x)) {
                // Only the first two elements of x are used, taken as scalars, so this works with
                // a single point only.
                double x11 = x[0] + 2 * x[1];
                double x21 = 4 * x[0];
                double x31 = x[1];
                double x41 = -2 * x[0] + 2 * x[1];
                // The four constraint values are returned as a 4x1 column, one row per constraint.
                return (ILMath.vector(x11, x21, x31, x41)).Reshape(4, 1);
            }

        }

        public static RetArray<double> EqualityConstrainedToyFunction(InArray<double> x) {
            using (Scope.Enter(x)) {
                // For x = (1, 1) this gives -2 + 2 + 1 = 1.
                return -2 * x[0] + 2 * x[1] + 1;
            }

        }

        public static RetArray<double> polynomialFunction(InArray<double> xp) {
            using (Scope.Enter(xp)) {
                Array<double> x = xp;
                if (x.IsColumnVector) // row vector or matrix expexted
                    x = x.T;

                // The minimum value, 0, is reached at x0 = 6, x1 = 7; each row is evaluated as a
                // separate point.
                return (x[full, 0] - 6) * (x[full, 0] - 6) + (x[full, 1] - 7) * (x[full, 1] - 7);

            }

        }
    }
}
