/*
 * Helpers for a trust-region method on ILNumerics arrays. One routine scales a matrix and adds a
 * growing diagonal shift until chol returns a factor with as many rows as the matrix. Another
 * gives the value of a quadratic model of the objective around a point. The third runs a
 * golden-section search for a step length along a direction. The routines share no state, and each
 * enters a Scope over its array arguments so that temporaries are released on return.
 */
using System;
using System.Runtime.CompilerServices;
using ILNumerics.Toolboxes;
using ILNumerics;

namespace ILNumerics.Toolboxes {
    internal partial class OptimizationInternal {

        // <summary>
        // preconditioningConjugateGradient
        // </summary>
        // <param name="x">x</param>
        // <param name="Bk">Bk</param>
        // <param name="gradk">gradk</param>
        // <param name="maxIter">maxIter: 5000</param>
        // <returns></returns>
        private static RetArray<double> precondioningCG(InArray<double> x, InArray<double> Bk, InArray<double> gradk, int maxIter = 5000) {
            using(Scope.Enter(gradk, Bk, x)) {
                // D is a diagonal matrix holding the Euclidean norm of each column of Bk (square
                // root of the column sums of Bk.*Bk).
                Array<double> D = ILMath.diag(ILMath.sqrt(ILMath.sum(Bk*Bk, 0)), 0);
                // Scales Bk on the left by diag(norm^-0.5) and on the right by the elementwise
                // square root of D, which is diag(sqrt(norm)).
                Array<double> B = ILMath.multiply(ILMath.diag(ILMath.pow(ILMath.diag(D), -0.5)), Bk, ILMath.sqrt(D));
                double gamma = (double) ILMath.norm(B, 2);
                Array<double> L;
                Array<double> I = ILMath.eye(x.Length, x.Length);
                double mu;
                // With a strictly positive diagonal in Bk the first attempt uses no shift;
                // otherwise it starts at half the 2-norm of the scaled matrix.
                if ((double) ILMath.minall(ILMath.diag(Bk)) > 0)
                    mu = 0;
                else
                    mu = gamma/2;
                // chol is called with false, so a factorization that does not succeed is signalled
                // by the row count checked below rather than by an exception.
                L = ILMath.chol(B + mu*I, false);
                for (int n = 0; n < maxIter; n++) {
                    // A factor as tall as B is taken as a completed factorization and returned at
                    // once.
                    if (B.S[0] == L.S[0])
                        return L;
                    // Grows the shift: starting from 0 with gamma = 4 the shifts go 0, 2, 4, 8,
                    // and so on.
                    mu = (double) ILMath.max(2*mu, gamma/2);
                    L = ILMath.chol(B + mu*I, false);
                }
                // When maxIter attempts pass without a full-size factor, the last factor is
                // returned as is.
                return L;

            }
        }

        // <summary>
        // quadraticApproximation
        // </summary>
        // <param name="x">x</param>
        // <param name="xkk">xkk</param>
        // <param name="Bk">Bk</param>
        // <param name="gradk">gradk</param>
        // <returns></returns>
        private static RetArray<double> quadraApprox(Optimization.ObjectiveFunction<double> objfunc, InArray<double> x, InArray<double> xkk, InArray<double> Bk, InArray<double> gradk) {
            using(Scope.Enter(xkk, gradk, Bk, x)) {
                // Value of f(xkk) + gradk'*x + 0.5*x'*Bk*x, the second-order model at step x from
                // xkk; gradk and x must be column vectors of matching length.
                return (feval(objfunc, xkk) + ILMath.multiply(gradk.T, x) + 0.5*ILMath.multiply(x.T, Bk, x));
            }
        }

        // <summary>
        // lineSearchForTrustRegion
        // </summary>
        // <param name="func">func</param>
        // <param name="xs">xs</param>
        // <param name="dj">dj</param>
        // <param name="deltaj">deltaj</param>
        // <param name="alpha">alpha: 1</param>
        // <param name="beta">beta: 0.00000001</param>
        // <param name="rho">rho: 0.618</param>
        // <param name="nb">nb: 100</param>
        // <param name="nFct">nFct</param>
        // <returns></returns>
        private static RetArray<double> lineSearchForTrustRegion(
            Optimization.ObjectiveFunction<double> func, InArray<double> xs, InArray<double> dj, double deltaj, double alpha = 1, double beta = 0.00000001, double rho = 0.618, int nb = 100, OutArray<int> nFct = null
        ) {
            using (Scope.Enter(xs, dj)) {
                Array<double> x = xs.C;
                Array<double> dx = dj.C;
                // Row vectors are turned into columns so that x + alpha*dx is a column either way.
                if ((long)x.S[0] == 1)
                    x = x.T;
                if ((long)dx.S[0] == 1)
                    dx = dx.T;
                Array<double> xk = x.C;
                double alpha_hat = alpha;
                double norm_sk_dk = (double)ILMath.norm(x + alpha_hat*dx, 2);
                // Accepts alpha when the norm of x + alpha*dx exceeds deltaj by less than beta.
                if (norm_sk_dk - deltaj < beta)
                    return alpha_hat;
                double a = 0.0;
                double c = 1.0;
                // Golden-section points in [0, 1]: with rho = 0.618 these are 0.382 and 0.618.
                double a_c = a + (1.0 - rho)*(c - a);
                double a_d = a + rho*(c - a);
                double f_a_c = (double)feval(func, xk + a_c*dx);
                double f_a_d = (double)feval(func, xk + a_d*dx);
                // Records every tried step and its value; entry 0 holds the starting alpha and its
                // norm, and later entries hold objective values.
                Array<double> alpha_n = ILMath.zeros(nb + 1, 1);
                Array<double> norm_k_hat = ILMath.zeros(nb + 1, 1);
                alpha_n[0] = alpha;
                norm_k_hat[0] = norm_sk_dk;
                alpha_n[1] = a_c;
                alpha_n[2] = a_d;
                norm_k_hat[1] = f_a_c;
                norm_k_hat[2] = f_a_d;

                for (int n = 3; n <= nb; n++) {
                    // Keeps the side holding the lower value: if f(0.382) > f(0.618), the interval
                    // becomes [0.382, 1] and the new inner point is 0.764, so one new evaluation
                    // per pass.
                    if (f_a_c > f_a_d) {
                        a = a_c;
                        a_c = a_d;
                        f_a_c = f_a_d;
                        a_d = a + rho*(c - a);
                        f_a_d = (double)feval(func, xk + a_d*dx);
                        alpha_n[n] = a_d;
                        norm_k_hat[n] = f_a_d;
                    } else {
                        c = a_d;
                        a_d = a_c;
                        f_a_d = f_a_c;
                        a_c = a + (1.0 - rho)*(c - a);
                        f_a_c = (double)feval(func, xk + a_c*dx);
                        alpha_n[n] = a_c;
                        norm_k_hat[n] = f_a_c;
                    }
                    // After each pass the upper inner point is tested against the radius test used
                    // before the loop.
                    alpha_hat = a_d;
                    norm_sk_dk = (double)ILMath.norm(x + alpha_hat*dx, 2);
                    if (norm_sk_dk - deltaj < beta)
                        return alpha_hat;
                }
                Array<long> i = ILMath.counter<long>(0, 1, norm_k_hat.shape);
                // When no step met the radius test, i receives the index of the smallest recorded
                // value, and the step stored there is returned.
                ILMath.min(norm_k_hat, i);
                alpha_hat = (double) alpha_n[i];
                norm_sk_dk = (double)ILMath.norm(x + alpha_hat*dx, 2);
                return alpha_hat;
            }
        }
    }
}
