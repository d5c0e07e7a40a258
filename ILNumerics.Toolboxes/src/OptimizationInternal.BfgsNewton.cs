using System;
using ILNumerics;
namespace ILNumerics.Toolboxes
{
    internal partial class OptimizationInternal
    {
        /// <summary>
        ///     internal MXU entry point. 
        /// </summary>
        /// <param name="objfunc">
        ///     original objective function used to evaluate the descent direction.   
        /// </param>
        /// <param name="x0">
        /// user-specified initial guess for the optimum.
        /// </param>
        /// <param name="maxIter">
        /// maximum number of iterations.
        /// </param>
        /// <param name="gradientFunc">
        /// User specified gradient function.
        /// </param>
        /// <param name="hessianfunc">
        /// user specified hessian function.
        /// </param>
        /// <param name="tol">
        /// evaluation tolerance for the abortion criterion.
        /// </param>
        /// <param name="tolX">
        /// the required precision of the minimizer function.
        /// </param>
        /// <param name="fCost">
        /// optional function to be evaluated at every iteration to get the target norm. 
        /// the iteration is aborted if the norm is smaller than 'epsk'.
        /// </param>
        /// <param name="epsk">
        /// threshold for the value of 'fCost'. The iteration continues only while 'fCost' is larger than this value.
        /// </param>
        /// <param name="gradientNorm">
        /// returns the Euclidean norm of the gradient.
        /// </param>
        /// <param name="iterationCount">
        /// returns the number of iterations performed in the minimization.
        /// </param>
        /// <param name="iterations">
        /// returns all the iteration vectors.
        /// </param>
        /// <returns>
        /// the argument minimizing the function.
        /// </returns >
        internal static RetArray<double> fminunconst_bfgs_newton(Optimization.ObjectiveFunction<double> objfunc, InArray<double> x0, long maxIter = 500, Optimization.DerivativeFunction<double> gradientFunc = null, Optimization.DerivativeFunction<double> hessianfunc = null, OutArray<double> iterations = null, OutArray<double> gradientNorm = null, OutArray<int> iterationCount = null, double tol = 1e-6, double tolX = 1e-6, Optimization.ObjectiveFunction<double> fCost = null, double epsk = 1e-8)
        {
            using (Scope.Enter(x0))
            {
                // Reduction ratio used by the golden section line search.
                double ro = 0.618;
                // check input
                if (ILMath.isnull(x0) || objfunc == null)
                    throw new ArgumentNullException("The objfunc and x0 arguments must not be null");
                // Empty input yields an empty result of the same shape without evaluating
                // anything.
                if (x0.IsEmpty)
                    return ILMath.empty<double>(x0.S);
                // Finite values are required for the start point and tolerance. NaN or inf would
                // propagate through every step.
                if (ILMath.anyall(ILMath.isnan(x0)) || ILMath.anyall(ILMath.isinf(x0)) || ILMath.isinf(tol) || ILMath.isnan(tol))
                    throw new ArgumentOutOfRangeException("The argument must not be NaN or inf");

                double alpha = 1.0;
                Array<double> xk = x0;
                Array<long> iter = 0L;
                double maxrn = alpha;
                double delta0 = 1e-4;
                double sigma = 0.1;
                bool defaultGradient = true;
                if (gradientFunc == null)
                {
                    gradientFunc = Optimization.DefaultDerivativeFunction;
                    defaultGradient = false;
                }
                // The gradient at the start point fixes the dimension checks and the initial
                // stopping scale.
                Array<double> df0 = gradientFunc(objfunc, xk);
                if (ILMath.isempty(df0) || !df0.IsVector)
                    throw new ArgumentException("Gradient function should return a vector. Found: empty / non-vector value");

                Array<double> rnf = df0;

                // xk and df0 are brought to column form. rnf keeps the orientation the gradient
                // function returned.
                if (xk.S[0] == 1)
                    xk = xk.T;
                if (df0.S[0] == 1)
                    df0 = df0.T;
                // The largest initial gradient entry sets the scale of the relative gradient
                // tolerance.
                double maxg = ILMath.maxall(ILMath.abs(rnf)).GetValue(0);
                // Column 0 of the history always holds the start point.
                if (!ILMath.isnull(iterations))
                    iterations.a = xk;
                if (!ILMath.isnull(gradientNorm))
                    gradientNorm.a = ILMath.norm(df0, 2.0);

                /////////////////////////////////////
                /// HESSIAN  ////////////////////////
                /////////////////////////////////////
                Array<double> h0;
                if (hessianfunc != null)
                    try
                    {
                        h0 = hessianfunc(objfunc, xk);
                    }
                    catch (Exception e)
                    {
                        throw new ArgumentException("The hessian's evaluation is not successfull. Please check the hessian", e);
                    }
                else
                {
                    if (defaultGradient)
                    {
                        h0 = Optimization.DefaultDerivativeFunction((InArray<double> X) =>
                        {
                            return gradientFunc(objfunc, X);
                        }, xk);
                        // Finite differences of the gradient are not exactly symmetric, so the
                        // matrix is averaged with its transpose.
                        h0 = (h0.T + h0) / 2.0;
                    }
                    else
                    {
                        // Scaled identity start. sigma² is 0.01, so the factor is max(1,
                        // max|df0|). With max|df0| of 5 this gives 5·I, and never less than 1·I.
                        h0 = 0.01 * ILMath.max(1.0, ILMath.max(ILMath.abs(df0))) / (sigma * sigma) * ILMath.eye(xk.Length, xk.Length);
                    }
                }
                // A square matrix matching the number of unknowns is required by the solves and
                // updates below.
                if (h0.S[0] != xk.Length || h0.S[1] != xk.Length)
                    throw new ArgumentOutOfRangeException("The hessian should give back a matrix of size xkk.Length X xkk.Length");

                Array<double> sk = xk.C;

                bool costCondition;
                // The cost threshold is evaluated once before the loop and again after every step.
                if (fCost != null)
                    costCondition = fCost(x0) > epsk;
                else
                    costCondition = true;

                /// begin the main optimization loop. 
                bool whileExpr0;
                // A do-while loop, so at least one step is taken even if the cost threshold is
                // already met at x0.
                do
                {
                    df0 = newtonCGLineSearch(objfunc, h0, xk, rnf, delta0, alpha, maxIter);

                    // Falls back to a direct Newton solve with the current curvature matrix when
                    // the CG direction is numerically zero or contains NaN.
                    if (ILMath.norm(df0, 2.0) < Globals.eps || ILMath.anyall(ILMath.isnan(df0)))
                    {
                        df0 = ILMath.linsolve(h0, -rnf.T);
                    }

                    // The step length comes from at most 100 golden section iterations along df0.
                    maxrn = (double)lineSearchGoldenSection(objfunc, xk, df0, rnf, alpha, delta0, ro, 100);

                    Array<double> xk1 = xk + maxrn * df0;
                    sk = maxrn * df0;
                    rnf = gradientFunc(objfunc, xk1);
                    // yk and sk form the secant pair (gradient change, step) that the BFGS update
                    // consumes.
                    Array<double> yk = rnf.T - gradientFunc(objfunc, xk).T;

                    // A user Hessian replaces the BFGS update entirely and must keep the square
                    // size.
                    if (hessianfunc != null)
                        try
                        {
                            h0 = hessianfunc(objfunc, xk1);
                            if (h0.S[0] != xk.Length || h0.S[1] != xk.Length)
                                throw new ArgumentOutOfRangeException("ILNumerics.fmin:  The hessian should give back a matrix of size xkk.Length X xkk.Length");
                        }
                        catch (ArgumentException e)
                        {
                            throw new ArgumentException("The hessian's evaluation failed. Please check the hessian", e);
                        }
                    else
                        // eval the hessian. This is the standard scheme
                        h0 = HessianBFGS(h0, yk, sk);


                    // try again  without any information  
                    if (ILMath.anyall(ILMath.isnan(h0)) || ILMath.anyall(ILMath.isinf(h0)))
                        h0 = hessian(objfunc, xk1);

                    if (ILMath.anyall(ILMath.isnan(h0)) || ILMath.anyall(ILMath.isinf(h0)))
                        throw new ArgumentOutOfRangeException("ILNumerics.fmin: The computation of the hessian approximation is not successfull");

                    // update xk with the new argument.  
                    xk = xk1.C;
                    iter = iter + 1;

                    //////////////////////////////////
                    /// UPDATE COST CONDITION  ///////
                    //////////////////////////////////
                    if (fCost != null)
                        costCondition = fCost(xk1) > epsk;
                    else
                        costCondition = true;

                    if (!ILMath.isnull(iterations))
                    {
                        // Writing a zero at column iter*2+1 grows the buffer to 2*iter+2 columns,
                        // so storage roughly doubles instead of growing by one each iteration;
                        // e.g. at iter 3 with 4 columns, column 7 is written and 8 columns exist.
                        // Unused columns are trimmed after the loop.
                        if (iterations.S[1] <= iter + 1)
                            iterations[0, iter * 2 + 1] = 0.0;

                        iterations[Globals.full, iter] = xk;
                    }
                    if (!ILMath.isnull(gradientNorm))
                    {
                        if (gradientNorm.S[1] <= iter + 1)
                            gradientNorm[0, iter * 2 + 1] = 0.0;
                        gradientNorm[Globals.full, iter] = ILMath.norm(rnf, 2.0);
                    }
                    // The gradient test is relative to the largest initial gradient entry. With
                    // tol 1e-6 and maxg 9, the loop continues while the largest gradient entry is
                    // at least 1e-5. The step test scales both step and tolX by 1+|xk|, so large
                    // coordinates are judged relatively and small ones absolutely.
                    whileExpr0 = iter < maxIter && ILMath.norm(rnf, double.PositiveInfinity) >= tol * (1 + maxg) && ILMath.max(ILMath.abs(sk / (1.0 + ILMath.abs(xk)))) >= ILMath.max(ILMath.abs(tolX / (1.0 + ILMath.abs(xk))));

                } while (whileExpr0 && costCondition);

                if (!ILMath.isnull(iterationCount))
                    iterationCount.a = (int)(long)iter;
                // Only columns 0..iter are kept, which are the start point plus one column per
                // iteration.
                if (!ILMath.isnull(iterations))
                    iterations.a = iterations[Globals.full, Globals.r(0L, iter)];
                if (!ILMath.isnull(gradientNorm))
                    gradientNorm.a = gradientNorm[Globals.full, Globals.r(0L, iter)];
                return xk;
            }
        }
    }
}
