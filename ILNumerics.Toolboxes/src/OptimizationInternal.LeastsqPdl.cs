using ILNumerics.Misc;
using System;
using ILN = ILNumerics.Toolboxes.Optimization;
using ILNumerics.Exceptions;
using static ILNumerics.ILMath;
using static ILNumerics.Globals;

namespace ILNumerics.Toolboxes {
    /// <summary>
    /// methods for the optimization of a function of one or more variables. 
    /// </summary>
    internal partial class OptimizationInternal {
        /// <summary>
        /// Dogleg Trust Region non-linear least squares minimizer. 
        /// </summary>
        /// <param name="objfunc">Objective function(vector function) which accept x as entry parameter</param>
        /// <param name="x0">Initial guess of the unknown parameters, must be real</param>
        /// <param name="ydata">Data points to be fitted.  Currently the data should be real</param>
        /// <param name="jacobianFunc">(Optional) Function which gives the Jacobian (Optional)</param>
        /// <param name="maxIter">(Optional) Maximum number of iterations (default 200)</param>
        /// <param name="iterations">
        /// A matrix containing the iteration points for each iteration (output).
        /// </param>
        /// <param name="gradientNorm">
        /// A matrix containing the norm of the gradients (and approx Hessian) at each iteration (output).
        /// </param>
        /// <param name="iterationCount">
        /// The number of iterations that were performed.
        /// </param>
        /// <param name="nFct">
        /// The number of function evaluations that were used.
        /// (Not used currently)
        /// </param>
        /// <param name="tol">(Optional) Convergence tolerance on the gradient and on the step update (default: 1.0E-8)</param>
        /// <param name="tolf">(Optional) Convergence tolerance on the residual (default 1.e-8)</param>
        public static RetArray<double> leastsq_pdl (
            ILN.ObjectiveFunction<double> objfunc,
            InArray<double> x0,
            InArray<double> ydata = null,
            ILN.DerivativeFunction<double> jacobianFunc = null,
            int maxIter = 200,
            OutArray<double> iterations = null,
            OutArray<double> gradientNorm = null,
            OutArray<int> iterationCount = null,
            OutArray<int> nFct = null,
            double tol = 1.0E-08,
            double tolf = 1.0e-8)
        {
            // The scope keeps x0 and ydata alive for the whole call, including the finally block
            // that writes the outputs.
            using var scope = Scope.Enter(x0, ydata);
            if (isnull(x0) || isnull(maxIter) || isnull(tol) || isnull(tolf)) {
                throw new ArgumentNullException("The function arguments must not be null");
            }

            // An empty start point returns an empty result of the same size without ever calling
            // objfunc.
            if (x0.IsEmpty)
                return empty<double>(x0.S);

            if (anyall(isnan(x0)) || anyall(isinf(x0)) || isinf(tol) || isnan(tol)) {
                throw new ArgumentOutOfRangeException("The argument must not be NaN or inf");
            }

            Array<double> x = x0;                            // initial guess
            double Delta = 1.0;                       // initial trust-region radius
            double convTol = 1E-15;                     // tolerance to decide convergence
            long iter = 0;

            // If we aren't given a Jacobian function,
            // make a simple forward-difference derivative calculator
            if (jacobianFunc == null) {
                jacobianFunc = ILN.DefaultDerivativeFunction;
            }

            // Evaluate the function value and Jacobian
            Array<double> fval = feval(objfunc, x).T;
            // Make sure we have a vector for the objective function
            if (!fval.IsVector) {
                throw new ArgumentException("objfunc should give back a vector");
            }

            Array<double> Jk = jacobianFunc(objfunc, x, fval);   // Jk is the Jacobian matrix
            double predredux = 1.0e-8;
            Array<double> xap = 0.0;
            Array<double> ydataloc = ydata;

            // If we weren't given the data, initialize it to zeros
            if (isnull(ydataloc) || isempty(ydataloc)) {
                // Without data the fit drives the residual toward zero, so objfunc is minimised in
                // the least-squares sense.
                ydataloc = zeros<double>(fval.S);
            }

            // Check if the current vector is a row-vector. If so, transpose it
            if (ydataloc.IsRowVector) {
                ydataloc = ydataloc.T;
            }
            // Residuals are formed element-wise as ydata - f(x), so both must have the same
            // length.
            if (ydataloc.Length != fval.Length) {
                throw new ArgumentOutOfRangeException("The number of data point should not be less than the number of parameter");
            }

            // Adding tolf to the norm of x keeps the radius test from needing a radius of exactly
            // zero when x is the zero vector.
            double epsilon = tolf;      // epsilon is added to the norm of x when deciding
                                        // whether the trust region radius became too small

            // Initial evaluation of the resudual (ydata - fval)
            Array<double> ftemp = fval.C;
            Array<double> epsp = ydataloc - fval;

            // Calculate ax = Jk'*epsp
            Array<double> ax = multiply(Jk.T, epsp);
            // This can stop the method before the first step if the start point already has a tiny
            // gradient or residual.
            bool converged = maxall(abs(ax)) <= tol || max(abs(epsp)) < tolf;

            // Initialize the step (xcurrent - xprevious) and the CG step to ax temporarily
            Array<double> dx_temp2 = ax.C;
            Array<double> dx = ax.C;

            // Calculate the updated Hessian 

            // Estimate the Hessian by using the Jacobian multiplied by its transpose.  
            // This can be course approximation of the Hessian which would benefit 
            // if several updates are performed.
            Array<double> Hk = multiply(Jk.T, Jk);

            Array<double> xprev = x;

            // Record the iterations and gradients
            if (!isnull(iterations)) {
                iterations.a = (RetArray<double>)x;
            }

            if (!isnull(gradientNorm)) {
                gradientNorm.a = norm(ax);
            }

            // The finally block writes iterationCount and trims the history outputs even when
            // objfunc or jacobianFunc throws.
            try {
                while (!converged && iter < maxIter) {
                    Array<double> epsp_x_ax = multiply(Jk, ax);
                    // Lambda is ||g||² / ||J g||² for g = J'·epsp. It is the steepest-descent step
                    // length that minimises the local linear model along g.
                    double lambda = (double)
                        (sum(ax * ax, dimension: 0) / sum(epsp_x_ax * epsp_x_ax, dimension: 0));

                    // Calc the trust-region step direction 
                    Array<double> delu;
                    // The gradient step points along J'·epsp, the descent direction of the squared residual.
                    if (min(epsp) >= 0) {
                        delu = lambda * ax;
                    }
                    else {
                        delu = lambda * ax;
                    }

                    bool computedCGStep = false;

                    var funcLocal = new ILN.ObjectiveFunction<double>((InArray<double> x) => {
                        using var scope = Scope.Enter(x, Hk, Jk, epsp);

                        // Quadratic model of the squared residual for a step x: e'e - 2(J'e)'x +
                        // x'Hx with H = J'J. At x = 0 it equals e'e.
                        return multiply(epsp.T, epsp) - 2 * multiply(multiply(Jk.T, epsp).T, x) + multiply(x.T, Hk, x);

                    });

                    do {
                        // Use a "dog leg" approach to find the place to step to
                        if (norm(delu, 2) >= Delta) {
                            // The gradient step leaves the trust region, so it is scaled back onto
                            // the boundary. For example, |delu| = 4 and Delta = 1 gives a step of
                            // length 1.
                            dx_temp2 = (Delta / norm(delu, 2)) * delu;
                        }
                        else {
                            // If we haven't computed the CG step since the last run, do it now.
                            if (!computedCGStep) {
                                // The Gauss-Newton step is solved only once per outer iteration.
                                // Inner passes with a smaller Delta reuse it.
                                dx = linsolve(Hk, ax);
                                computedCGStep = true;
                                if (anyall(isnan(dx)) || anyall(isinf(dx))) {
                                    // A singular or ill-conditioned J'J yields NaN or Inf. In that
                                    // case the Steihaug CG solver, limited to Delta, gives the
                                    // step instead.
                                    dx = steihaugCGTrustRegion(funcLocal, Hk, x, Delta, -ax);
                                }

                                // Any NaN or Inf entries still present are zeroed so that the norm
                                // comparisons below stay finite.
                                dx[isnan(dx)] = 0;
                                dx[isinf(dx)] = 0;
                            }
                            // If we're already in the trust region we want
                            // the CG step - otherwise the dogleg distance
                            if (norm(dx, 2) <= Delta) {
                                dx_temp2 = dx;
                            }
                            else {
                                // calc how much we want to go towards the CG step,
                                // while not going outside the trust region
                                Array<double> u = delu;
                                Array<double> cg = dx;
                                Array<double> ut_d = multiply(u.T, cg - u);
                                double t;
                                if (ut_d <= 0) {
                                    // t solves |u + t(cg - u)| = Delta. The two branches are equal
                                    // forms of the positive root. Each is picked by the sign of
                                    // ut_d so that no two nearly equal terms are subtracted.
                                    t = (double)((-ut_d + sqrt(ut_d * ut_d + sum((cg - u) * (cg - u), dimension: 0) * ((Delta * Delta) - sum(u * u, dimension: 0))))
                                        / sum((cg - u) * (cg - u), dimension: 0));
                                }
                                else {
                                    t = (double)(((Delta * Delta) - sum(u * u, dimension: 0))
                                        / (ut_d + sqrt(ut_d * ut_d + sum((cg - u) * (cg - u), dimension: 0) * ((Delta * Delta) - sum(u * u, dimension: 0)))));
                                }
                                dx_temp2 = delu + t * (dx - delu);

                                // A NaN t, for instance from cg = u, falls back to the Steihaug CG
                                // step.
                                if (isnan(t)) {
                                    dx_temp2 = steihaugCGTrustRegion(funcLocal, Hk, x, Delta, ax);
                                }
                            }
                        }
                        // The threshold is relative to the largest |x|, but never below convTol
                        // itself, because of the floor of 1.0.
                        if (norm(dx_temp2) < convTol * max(max(abs(x)), 1.0)) {
                            converged = true;    // Can't reduce the step-size any more
                            break;
                        }

                        // We want a better approximation, so evaluate the function and then update
                        xap = x + dx_temp2;

                        // Overwrite with new iteration
                        ftemp = feval(objfunc, xap).T;

                        // Compute actual reduction (aredux) / predicted reduction (predredux)
                        predredux = (double)(sum( epsp * epsp, dimension: 0) - sum((ydataloc - ftemp) * (ydataloc - ftemp), dimension: 0));
                        // Rho is the actual drop in the squared residual divided by the drop the
                        // quadratic model predicts, m(0) - m(step). A value of 1 means the model
                        // matched exactly.
                        predredux /= (double)(feval(funcLocal, zeros<double>(x.S)) - feval(funcLocal, dx_temp2));

                        // The test is relative to x, plus convTol, so that it still works when x
                        // is all zero.
                        converged = max(abs(xap - x)) <= convTol * (max(abs(x)) + convTol);
                        if (converged) {
                            break;
                        }

                        // Update based on rho

                        if (predredux > 0) {
                            // The step is accepted only when rho > 0. The residual, Jacobian, J'J
                            // and gradient are then rebuilt at the new point.
                            xprev = x;
                            x = xap;
                            ftemp = feval(objfunc, x).T;
                            epsp = ydataloc - ftemp;
                            Jk = jacobianFunc(objfunc, x, ftemp.T);             // Calculate the Jacobian
                            Hk = multiply(Jk.T, Jk);        // Update the Hessian
                            ax = multiply(Jk.T, epsp);
                            converged = maxall(abs(ax)) <= tol;
                        }

                        // Update the trust region Delta
                        Delta = updateRadius(predredux, Delta, 0.25, 0.75, dx_temp2);
                        // This overwrites any convergence flag set at line 232, so the loop ends
                        // on a radius that is too small relative to |x| + epsilon.
                        converged = Delta < convTol * (norm(x, 2) + epsilon);
                    } while (predredux <= 0 && !converged);

                    if (!isnull(iterations)) {
                        // When the history is full, writing column 2·iter+1 grows the array,
                        // roughly doubling its capacity. The unused columns are cut off in the
                        // finally block.
                        if (iterations.S[1] <= iter + 1) {
                            iterations[0, iter * 2 + 1] = 0;
                        }
                        iterations[full, iter] = x;
                    }
                    if (!isnull(gradientNorm)) {
                        if (gradientNorm.S[1] <= iter + 1) {
                            gradientNorm[0, iter * 2 + 1] = 0;
                        }
                        gradientNorm[full, iter] = norm(ax);
                    }
                    iter++;

                    if (!converged) {
                        // Even when no other test fires, the method stops once the last accepted
                        // step moved no component by tol or more.
                        converged = max(abs(xprev - x)) < tol;
                    }
                    // The residual values at the current point carry over to the next outer
                    // iteration.
                    fval = ftemp;
                }
            }
            finally {
                if (!isnull(iterationCount)) {
                    iterationCount.a = (int) iter;
                }
                if (!isnull(iterations)) {
                    if (iter > 0) {
                        // Only columns 0 to iter-1 are kept. With no iterations the history
                        // becomes an empty n-by-0 matrix.
                        iterations.a = iterations[full, r(0, iter - 1)];
                    }
                    else {
                        iterations.a = empty<double>(x0.Length, 0);
                    }
                }
                if (!isnull(gradientNorm)) {
                    gradientNorm.a = gradientNorm[full, r(0, iter - 1)];
                }
            }
            return x;       // return the final estimate
        }
    }
}
