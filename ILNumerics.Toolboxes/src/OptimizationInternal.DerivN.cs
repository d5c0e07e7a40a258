using System;
using ILNumerics;
using ILNumerics.Toolboxes;
using C = ILNumerics.Globals;
using Optimization = ILNumerics.Toolboxes.Optimization;
using System.Security;

namespace ILNumerics.Toolboxes {
    internal partial class OptimizationInternal {

        public static RetArray<double> InequalityConstrained(InArray<double> xp) {
            using (Scope.Enter(xp)) {
                Array<double> Xp = xp ; 
                // A column vector is turned into a row so that column 0 and column 1 hold the two
                // coordinates.
                if (Xp.IsColumnVector) {
                    Xp = Xp.T;
                }
                return ILMath.vector<double>(
                     (double)(-3 * Xp[C.full, 0] - 2*Xp[C.full, 1] + 6),
                     (double)(-Xp[C.full, 0] - Xp[C.full, 1] - 3),
                     (double)(Xp[C.full,0] + Xp[C.full,1] - 7),
                     (double)(0 * Xp[C.full, 0] - Xp[C.full, 1] - 1));
            }
        }


        /* finite difference approximation for Dfunc */
        /* INPUT: 
         * 
         * @param func: function of n variables
         * @param x: coordinate of the points where the derivative is to be estimated
         * @param step: initial step size 
         * @param i: index of the function result component to differentiate
         * @param j: the derivative is taken with respect to x_j 
         * @param internal_Err: approximate error of the returned estimate
         */
        private static double DerivN(Optimization.ObjectiveFunction<Double> func, InArray<double> x, double step, int i, int j, ref double internal_Err) {
            using (Scope.Enter(x)) {
                double stepsize = 2 ;                  // reduction in stepsize at each iteration
                int ntab = 5 ;
                // With 100 or more variables the table shrinks to a single entry, so both loops
                // are skipped and the plain central difference is returned.
                if (x.Length >= 100) {
                    ntab = 1;
                }
                double err ; 
                Array<double> a = ILMath.zeros(ntab, ntab);
                Array<double> h = ILMath.zeros<double>(x.S);
                double stepN = step ;
                h[j] = stepN;
                // This is a central difference, (f(x+h) - f(x-h))[i] / (2h), with an error of
                // order h squared.
                a[0,0] = (feval(func,x+h) - feval(func,x-h)) [i] / (2 * stepN);
                double result = (double)a[0,0];
                double diff = stepsize * stepsize;
                // The caller's error acts as the starting threshold, so an extrapolated value
                // replaces result only if its error is no larger.
                double ErrorN = internal_Err;   // store the minimum error estimate
                for (int k = 1; k < ntab; k++) {
                    // The step halves each round, for example 0.1, then 0.05, then 0.025.
                    stepN /= stepsize;
                    h[j] = stepN; 
                    a[ 0, k] = ((feval(func, x + h) - feval(func, x - h))) [i] / (2 * stepN);
                    double fac = diff; 
                    for (int l = 1; l < ntab; l++) {
                        // Richardson step with fac = 4^l. For l = 1, (4*fine - coarse)/3 cancels
                        // the h squared error term.
                        a[l, k] = (a[l - 1, k] * fac - a[l - 1, k-1]) / (fac - 1);
                        fac *= diff;
                        err = (double)ILMath.max(ILMath.abs(a[l, k] - a[l - 1, k]), 
                            ILMath.abs(a[l, k] - a[l - 1, k-1]), true);
                        // Using <= lets a later, finer estimate win a tie.
                        if( err <= ErrorN) {
                              ErrorN = err;
                              result = (double)a[l,k];
                        }
                    }
                    // Stop once the diagonal changes by at least twice the best error, because
                    // further steps are dominated by roundoff.
                    if ((bool)(ILMath.abs(a[k,k] - a[k-1,k-1]) >= (2 * ErrorN))) {
                        internal_Err = ErrorN; // return best available 
                        break;
                    }
                }
                return result; 
            }
        }
    }
}
