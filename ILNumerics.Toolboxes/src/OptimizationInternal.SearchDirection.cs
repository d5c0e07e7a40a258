using ILNumerics.Core.Arrays;
using ILNumerics.Toolboxes;
using System;
using System.Security;
using static ILNumerics.ILMath;
using static ILNumerics.Globals;

namespace ILNumerics.Toolboxes {
    /// <summary>
    /// OptimizationInternal. Contains inside the optimization algorithms functions necessary in order to perform 
    /// the local or global optimization (such as steihaugCGTrustRegion, updateRadius, newtonCGLineSearch, lewisOverton_SBFGSBarrier, and lewisOverton_SR1Barrier)
    /// It is only accessible within the Assembly.
    /// </summary>
    //
    partial class OptimizationInternal
    {
        /// <summary>
        /// newtonCGLineSearch. Perform the line search using the linear Conjugate-Gradient and Secant condition Hessian approximation.
        /// </summary>
        /// <param name="func">ObjectiveFunction iPopf object</param>
        /// <param name="Bk">Hessian approximation. Mandatory.</param>
        /// <param name="xN">Paramater estimates. Mandatory.</param>
        /// <param name="gradk">Gradient. Mandatory.</param>
        /// <param name="tol">Tolerance for stopping the linear CG-method. Optional. Default is 1.0e-6</param>
        /// <param name="alpha">Alpha. Initial value. Optional. Default is 1.0.</param>
        /// <param name="maxIter">Maximum number of iterations. Optional. Default is 100.</param>
        /// <returns>Returns the search direction calculated by newtonCGLineSearch</returns>
        //
        private static RetArray<double> newtonCGLineSearch(Optimization.ObjectiveFunction<double> func, InArray<double> Bk, InArray<double> xN, InArray<double> gradk, double tol = 1.0e-6, double alpha = 1.0, long maxIter = 100) {
            // Bk, xN and gradk are pinned here, so the locals and temporaries made below are
            // released when the method returns.
            using (Scope.Enter(xN, Bk, gradk)) {
                Array<double> xNL = xN;
                //
                if (xNL.IsEmpty) { return empty(xNL.S); };
                if (Bk.IsEmpty) { return empty(Bk.S); };                
                if (ILMath.anyall(ILMath.isnan(Bk)) || ILMath.anyall(ILMath.isinf(Bk))) { throw new ArgumentOutOfRangeException("Bk must not contained NaN or infinity"); }
                if (ILMath.isnull(xNL)) { throw new ArgumentNullException("The argument must not be null"); }
                // z takes xNL's shape, so a row-vector estimate is turned into a column first.
                if (!xNL.IsColumnVector) { xNL = xNL.T; };
                //
                Array<double> z = zeros(xNL.S);
                double tolF = tol;
                // The CG residual starts at the gradient transposed, and d = -r makes the first
                // direction steepest descent.
                Array<double> r = gradk.T;
                Array<double> d = -r;
                // tolF is min(||r||, 0.5) * ||r||, so it tightens as the gradient shrinks. For
                // ||r|| = 0.1 it is 0.01, and for ||r|| = 4 it is 2.
                tolF = (min(norm(r, 2.0), 0.5, true) * norm(r, 2.0));
                double u, v, betaK;
                //
                for (int iter = 0; iter < maxIter; iter++) {
                    // u is the curvature d'Bk d along the current direction, and v is r'r from
                    // before the residual update.
                    u = multiply(d.T, Bk, d);
                    v = multiply(r.T, r);
                    //
                    if (u <= 0) {
                        // With non-positive curvature on the first pass, the steepest-descent
                        // direction is returned. Later, the step built so far is returned, so the
                        // result stays a descent direction.
                        if (iter == 0) {
                            return d;
                        } else {
                            return z;
                        };
                    };
                    //
                    alpha = v / u;
                    z = z + alpha * d;
                    r = r + (alpha * multiply(Bk, d));
                    //
                    if (norm(r, 2.0) <= tolF) {
                        return z;
                    };
                    //
                    betaK = multiply(r.T,r) / v;
                    d = -r + betaK * d;
                };
                return z;
            }
        }
        //
        /// <summary>
        /// steihaugCGTrustRegion. Perform the conjugate gradient step inside the trust region.
        /// </summary>
        /// <param name="func">ObjectiveFunction object</param>
        /// <param name="Bk">Hessian approximation. Mandatory.</param>
        /// <param name="xN">Parameter estimates. Mandatory.</param>
        /// <param name="deltaj">Trust radius. Mandatory.</param>
        /// <param name="gradk">Gradient. Mandatory.</param>
        /// <param name="tol">Tolerance for stopping the trust region CG-method. Optional. Default is 1.0e-6</param>
        /// <param name="alpha">Alpha. Initial value. Optional. Default is 1.0.</param>
        /// <param name="maxIter">Maximum number of iterations. Optional. Default is 5000.</param>
        /// <returns>Returns the search direction calculated by steihaugCGTrustRegion</returns>
        //
        private static RetArray<double> steihaugCGTrustRegion(Optimization.ObjectiveFunction<double> func, InArray <double> Bk, InArray<double> xN, double deltaj, InArray<double> gradk, double tol=1e-6, double alpha=1.0, int maxIter=5000) {
            using (Scope.Enter(xN, Bk, gradk)) {
                //
                Array<double> xNL = xN;
                //
                if (xNL.IsEmpty) { return empty(xNL.S); };
                if (Bk.IsEmpty) { return empty(Bk.S); };
                if (ILMath.anyall(ILMath.isnan(Bk)) || ILMath.anyall(ILMath.isinf(Bk))) { throw new ArgumentOutOfRangeException("Bk must not contained NaN or infinity"); }
                if (ILMath.isnull(xNL)) { throw new ArgumentNullException("The argument must not be null"); }
                if (!xNL.IsColumnVector) { xNL = xNL.T; };
                //
                Array<double> z = zeros(xNL.S);
                //
                // Iterative parameters.
                //
                Array<double> m = gradk;
                Array<double> d = -m;
                double r = tol;
                // The stopping radius is min(sqrt(||m||), 0.5) * ||m||. For ||m|| = 0.04 this
                // gives 0.2 * 0.04 = 0.008.
                r = (min(sqrt(norm(m, 2.0)), 0.5, true) * norm(m, 2.0));
                //
                if (norm(m, 2.0) < r) {
                    return z;
                };
                //
                double u, v, betak;
                //
                for (int iter = 0; iter < maxIter; iter++) {
                    u = multiply(d.T, Bk, d);
                    //
                    if (u <= 0) {
                        // The model is not convex along d, so the step is pushed along d by a line
                        // search bounded by deltaj instead of a CG step.
                        alpha = lineSearchForTrustRegion(func, xNL, d, deltaj);
                        //
                        return z + (alpha * d);
                    };
                    //
                    v = multiply(m.T, m);
                    alpha = v / u;
                    //
                    z = z + (alpha * d);
                    //
                    if (norm(z, 2.0) >= deltaj) {
                        alpha = lineSearchForTrustRegion(func, xNL, d, deltaj);
                        //
                        return z + (alpha * d);
                    };
                    //
                    m = m + (alpha * multiply(Bk, d));
                    //
                    if (norm(m, 2.0) < r) {
                        return z;
                    };
                    //
                    betak = multiply(m.T, m) / v;
                    d = -m + betak * d;
                };
                return z;
            }
        }
        //
        /// <summary>
        /// updateRadius. Updates the trust radius.
        /// </summary>
        /// <returns>Returns the trust region radius</returns>
        /// <param name="rho">A value.</param>
        /// <param name="deltaj">The delaj parameter.</param>
        /// <param name="p1">Low p-value.</param>
        /// <param name="p2">High p-value.</param>
        /// <param name="deltadl">The 2-norm of the deltaj.</param>
        //
        private static double updateRadius(double rho, double deltaj, double p1, double p2, InArray<double> deltadl) {
            using (Scope.Enter(deltadl)) {
                double deltak;
                //
                if (rho < p1) {
                    // Poor agreement (rho < p1) shrinks the radius. With deltaj = 2 and
                    // ||deltadl|| = 1, this gives min(0.5, 0.5) = 0.5.
                    deltak = min(deltaj / 4.0, norm(deltadl, 2.0) / 2.0, true);
                } else if (rho <= p2 && rho >= p1){
                    // The middle band keeps the radius unchanged. This ordering assumes p1 <= p2.
                    deltak = deltaj;
                } else {
                    // Good agreement expands the radius. With deltaj = 1 and ||deltadl|| = 1, this
                    // gives max(4, 2) = 4.
                    deltak = max(4.0 * norm(deltadl, 2.0), 2.0 * deltaj, true);
                }
                return deltak;
            }
        }
        //
        /// <summary>
        /// twoLoopRecursionAlgorithm. Two-Loop Recursion Algorithm of the Quasi-Newton Method
        /// </summary>
        /// <returns>The new search direction.</returns>
        /// <param name="Hk0">Initial Hessian approximation.</param>
        /// <param name="gradk">The estimated gradient.</param>
        /// <param name="sk">sK matrix.</param>
        /// <param name="yk">yK matrix.</param>
        /// <param name="m">Number of iterations.</param>
        /// <param name="k">K is the iteration counter.</param>
        /// <param name="epsk">Episilon K is the scaling factor for the algorithm.</param>
        //
        private static RetArray<double> twoLoopRecursionAlgorithm(InArray<double> Hk0, InArray<double> gradk, InArray<double> sk, InArray<double> yk, int m, int k, double epsk) {
            using (Scope.Enter(Hk0, gradk, sk, yk)) {
                Array<double> Hk0L = Hk0;
                Array<double> gradkL = gradk;
                Array<double> rho = zeros(m, 1);
                Array<double> q;
                Array<double> alpha = zeros(m, 1);
                Array<double> beta;
                // The pairs are held in at most m columns of sk and yk. The index runs from
                // min(k-1, m-1) down to max(k-m, 0); for k = 3 and m = 5 that is 2, 1, 0.
                for (int i = ((k - 1 < m ? k - 1 : m - 1)); i >= (k - m > 0 ? k - m : 0); --i) {
                    // rho is 1/(y's). A zero inner product makes it infinite, and the results that
                    // follow become non-finite.
                    rho[i] = 1.0 / multiply(yk[full, i].T, sk[full, i]);
                    alpha[i] = rho[i] * multiply(sk[full, i].T, gradkL);
                    // The first loop overwrites gradkL in place of the caller's gradient. The
                    // result, scaled by Hk0, seeds q.
                    gradkL = gradkL - (alpha[i] * yk[full, i]);
                };
                //
                q = ILNumerics.ILMath.multiply(Hk0L, gradkL);
                //
                for (int i = (k - m > 0 ? k - m : 0); i <= ((k - 1 < m ? k - 1 : m - 1)); ++i) {
                    beta = (rho[i] * multiply(yk[full, i].T, q));
                    q = q + ((alpha[i] - beta) * sk[full, i]);
                };
                //
                return (-q);
            }
        }
    }
}
