using ILNumerics.Core;
using ILNumerics.Core.Arrays;
using System;
using System.Diagnostics;

namespace ILNumerics.Toolboxes
{
    /// <summary>
    /// Implements the internal functions of ILNumerics.Toolboxes.Optimization.
    /// </summary>
    /// <remarks>
    /// This class is an internal part of the general Optimization class. It implements all required functions, 
    /// which are then called by the respective class members. 
    /// All functions are provided as <b>static members</b> in the ILNumerics.Toolboxes namespace. 
    /// </remarks>
    internal partial class OptimizationInternal
    {


        /// <summary>
        /// Calculates the distance between the feasible set and the real set
        /// of the equality. Output is a non-negative value.
        /// </summary>
        /// <remarks>
        /// PhiFunction (or for some of the algorithms Dual Function) is minimized. The Dual Function represent the distance between the feasibile set and the
        /// real set (which does not eventually have to be feasible). 
        /// Some algorithms use this function to converge more rapidly. 
        /// It is a non-negative distance from feasible solutions.
        /// </remarks>
        private static RetArray<double> PhiFunction(
            ILNumerics.Toolboxes.Optimization.ObjectiveFunction<double> InequalityConstraint, 
            ILNumerics.Toolboxes.Optimization.ObjectiveFunction<double> EqualityConstraint, 
            InArray<double> x)
        {
            using (Scope.Enter(x))
            {
                // Squared 2-norm of the first constraint's values plus the squared 2-norm of the
                // positive part of the second's; max(0, .) drops entries that are already
                // non-positive. For values [3, 4] and [-1, 2] this gives 25 + 4 = 29, returned as
                // 14.5.
                Array<double> Phi = ILMath.pow(ILMath.norm(feval(EqualityConstraint, x), 2), 2.0)
                + ILMath.pow(ILMath.norm(ILMath.max(0, feval(InequalityConstraint, x)), 2), 2.0);

                // The factor one half makes the gradient of Phi the plain sum of constraint value
                // times constraint gradient. The result is never negative.
                return (0.5 * Phi);
            }
        }

        #region feval

        /// <summary>
        /// Evaluate ILNumerics.Objective function and return the result
        /// </summary>
        /// <param name="func">Objective function of ILNumerics.Objective to be evaluated.
        ///                     Must not be null.</param>
        /// <param name="x">entry values for the objective function. The last dimension must hold the independent
        /// variables.
        /// Must not be null.</param>
        /// <returns>the result of the ILNumerics.Objective function evaluated at x</returns>
        internal static RetArray<double> feval(
            ILNumerics.Toolboxes.Optimization.ObjectiveFunction<double> func,
            InArray<double> x)
        {

            using (Scope.Enter(x))
            {
                // Argument check
                if (ILMath.isnull(x)) throw new ArgumentNullException("The argument must not be null");
                if (x.IsEmpty)
                    return ILMath.empty<double>(x.S, StorageOrders.ColumnMajor);
                if (ILMath.anyall(ILMath.isnan(x)) || ILMath.anyall(ILMath.isinf(x)))
                    throw new ArgumentOutOfRangeException("The argument must not contain any NaN or infinity values");

                Array<double> xarr = x;
                Array<double> ii;
                // simple case
                if (xarr.IsVector)
                {
                    // Functions receive vector input as a column, so a row vector is transposed
                    // first.
                    if (xarr.IsRowVector) // we need ie feed in a column vector 
                        xarr = xarr.T;
                    try
                    {
                        ii = func(xarr);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(String.Format("ILNumerics.fmin: The evaluation function caused an error during execution. Details: {0}", e));
                        // The error is traced for diagnostics and then rethrown with its original
                        // stack.
                        throw;
                    }
                    if (ii.IsEmpty)
                        return ILMath.empty<double>(ii.S, StorageOrders.ColumnMajor);
                    // Results are always handed back as rows; a row result is returned unchanged.
                    if (ii.IsRowVector) // collapse to row vector in case result is single vector only
                        return ii;
                    if (ii.IsColumnVector) // simply return row version in this case 
                        return ii.T;
                    // Matrix output from a single vector evaluation is passed through unchanged.
                    return ii; // return matrix output 
                }
                // complex, i.e. general case (tensor etc)
                else
                { // we need iter over the first dim...
                    Array<double> rr = null;
                    // Each row of x is one evaluation point; row i of the result holds the output
                    // for row i.
                    for (int i = 0; i < xarr.S[0]; i++)
                    {
                        // current row
                        Array<double> xrow = xarr[i, Globals.full];
                        try
                        {
                            ii = func(xrow);
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine(String.Format("ILNumerics.fmin: The evaluation function caused an error during execution. Details: {0}", e));
                            throw;
                        }
                        // Null output is rejected here, before it is stored into the result.
                        if (ILMath.isnull(ii))
                            throw new ArgumentNullException("ILNumerics.fmin: The function's output must not be null");
                        if (ii.IsRowVector)
                        {
                            // The result matrix is sized on the first output, so all later outputs
                            // are expected to have the same length.
                            if (ILMath.isnull(rr))
                                rr = ILMath.zeros(xarr.S[0], ii.Length);
                            rr[i, Globals.full] = ii;
                        }
                        else if (ii.IsColumnVector)
                        {
                            if (ILMath.isnull(rr))
                                rr = ILMath.zeros(xarr.S[0], ii.Length);
                            rr[i, Globals.full] = ii.T;
                        }
                        else
                        {
                            // This branch assigns into rr without allocating it, so it relies on
                            // an earlier row having returned a vector.
                            rr[i, Globals.full] = ii;
                        }
                    }
                    return rr;
                }
            }

        }

        #endregion

        /// <summary>
        /// Calculate the Jacobian ILNumerics.Objective function using a precise numerical method
        /// </summary>
        /// <param name="func"> 
        /// Objective function of ILNumerics.Objective to be evaluated.
        /// </param>
        /// <param name="x">
        /// Position for which the objective function's gradient must be approximated
        /// </param>
        /// <param name="Fx">
        /// Optional value of function output at 'x'. Supply this value to speed
        /// up calculation. Supply null if the function output at x is not available.
        /// </param>
        /// <returns>
        /// Jacobian matrix of objective function evaluated at entry values and 
        /// first derivative of the objective function with respect to x. (Jacobean Matrix)
        /// </returns>
        public static RetArray<double> jacobian_prec(
            ILNumerics.Toolboxes.Optimization.ObjectiveFunction<double> func,
            InArray<double> x,
            InArray<double> Fx = null)
        {
            using (Scope.Enter(x, Fx))
            {
                Array<double> J;

                // Argument check
                if (ILMath.isnull(x)) throw new ArgumentNullException("ILNumerics.fmin: The argument must not be null");
                if (x.IsEmpty)
                    return ILMath.empty<double>(x.S, StorageOrders.ColumnMajor);
                if (ILMath.anyall(ILMath.isnan(x)) || ILMath.anyall(ILMath.isinf(x)))
                    throw new ArgumentOutOfRangeException("ILNumerics.fmin: The argument must not be NaN or inf");

                Array<double> Fx_;
                // Reuses a supplied function value to save one evaluation; Fx.C is taken so that
                // the local copy is detached from the caller's array.
                if (ILMath.isnull(Fx))
                    Fx_ = feval(func, x);
                else
                    Fx_ = Fx.C;
                if (ILMath.isnull(Fx_)) throw new ArgumentNullException("ILNumerics.fmin: The function's output must not be null");
                if (Fx_.IsEmpty)
                    return ILMath.empty<double>(Fx_.S, StorageOrders.ColumnMajor);
                // A non-finite value at x would spread through every difference quotient, so it is
                // rejected up front.
                if (ILMath.anyall(ILMath.isnan(Fx_)) || ILMath.anyall(ILMath.isinf(Fx_)))
                    throw new ArgumentOutOfRangeException("ILNumerics.fmin: The function produced undefined result at: " + x.ToString());

                // One row per output component and one column per variable.
                J = ILMath.zeros(Fx_.Length, x.Length);

                
                double stepsize = Globals.eps;
                // rgndelta is passed by reference and carried from one column to the next.
                double rgndelta = Globals.eps; 


                // compute gradient 1 dimension at a time for now
                for (int i = 0; i < x.Length; i++)
                {
                    //stepsize computation
                    stepsize = StepsizeComputation(func, Fx_, i, x);
                    //Derivative computation with DERIV_ALLN
                    J[Globals.full, i] = DerivAllN(func, x, stepsize, i, ref rgndelta);
                } // derivatives

                return J;

            }
        }

        /// <summary>
        /// Calculate the Jacobian ILNumerics.Objective function using Numerical Method
        /// </summary>
        /// <param name="func"> 
        /// Objective function of ILNumerics.Objective to be evaluated.
        /// </param>
        /// <param name="x">
        /// Position for which the objective function's gradient must be approximated
        /// </param>
        /// <param name="Fx">
        /// Optional value of function output at 'x'. Supply this value to speed
        /// up calculation. Supply null if the function output at x is not available.
        /// </param>
        /// <returns>
        /// Jacobian matrix of objective function evaluated at entry values and 
        /// first derivative of the objective function with respect to x. (Jacobean Matrix)
        /// </returns>
        public static RetArray<double> jacobian_fast(
            ILNumerics.Toolboxes.Optimization.ObjectiveFunction<double> func,
            InArray<double> x,
            InArray<double> Fx = null)
        {
            // ILNumericsV4 array style is used in this scope, which affects how the indexing in
            // this method behaves.
            using (Scope.Enter(x, ArrayStyles.ILNumericsV4))
            {
                // Argument check
                if (ILMath.isnull(x)) throw new ArgumentNullException("ILNumerics.fmin: The argument must not be null");
                if (x.IsEmpty)
                    return ILMath.empty<double>(x.S, StorageOrders.ColumnMajor);
                if (ILMath.anyall(ILMath.isnan(x)) || ILMath.anyall(ILMath.isinf(x)))
                    throw new ArgumentOutOfRangeException("ILNumerics.fmin: The argument must not be NaN or inf");

                // Initial objective function value Fx can be NaN, Inf
                Array<double> Fx_ = ILMath.checknull(Fx, () => func(x))[Globals.full];

                // compute gradient 1 dimension at a time for now
                Array<double> J = ILMath.zeros(Fx_.Length, x.Length);
                // Works on a copy so the caller's x is never modified by the in-place
                // perturbation.
                Array<double> xx = x.C;// storing x
                for (int i = 0; i < x.Length; i += 1)
                {
                    double t = xx.GetValue(i);
                    // A zero entry yields h = 0 from the first branch, so a relative step of
                    // sqrt(eps)*|t| is used only for nonzero entries; for t = 4 that is about
                    // 1.49e-8 * 4 = 5.96e-8.
                    double h = t == 0 ? Math.Abs(t) : Math.Sqrt(Globals.eps) * Math.Abs(t); // step size
                    // A forward difference divided by h = 0 would give infinity or NaN, so zero
                    // entries fall back to a computed step size.
                    if (h == 0) h = StepsizeComputation(func, Fx_, i, x); // zero entry => compute a suitable step size
                    xx.SetValue(t + h, i);
                    // Forward difference (F(x + h e_i) - F(x)) / h; the transpose lines the
                    // evaluated output up with Fx_ before subtracting.
                    J[Globals.full, i] = (feval(func, xx).T - Fx_) / h;
                    // Restores the perturbed entry so that every column differs from x in exactly
                    // one coordinate.
                    xx.SetValue(t, i);
                }

                return J;
            }
        }

        /// <summary>
        /// Calculate the Hessian of the function numerically
        /// </summary>
        /// <param name="func">The eval function see: @see ObjectiveFunction</param>
        /// <param name="x">The initial value</param>
        /// <param name="fx">Optional function value at x</param>
        public static RetArray<double> hessian(
            ILNumerics.Toolboxes.Optimization.ObjectiveFunction<double> func,
            InArray<double> x,
            InArray<double> fx = null)
        {
            using (Scope.Enter(x))
            {
                // argument check
                if (ILMath.isnull(x)) throw new ArgumentNullException("The argument must not be null");
                if (x.IsEmpty)
                    return ILMath.empty<double>(x.S, StorageOrders.ColumnMajor);
                if (ILMath.anyall(ILMath.isnan(x)) || ILMath.anyall(ILMath.isinf(x)))
                    throw new ArgumentOutOfRangeException("The argument must not be NaN or inf");

                double stepsize = 1;
                Array<double> fx_;

                if (ILMath.isnull(fx))
                    fx_ = feval(func, x);
                else
                    fx_ = fx;
                // Only a scalar objective has a Hessian matrix, so vector output is rejected.
                if (!(fx_.IsScalar))
                    throw new ArgumentOutOfRangeException("The function's output must not be infinity for the Hessian");
                // A non-finite function value would make every second difference undefined.
                if (ILMath.isnan(fx_) || ILMath.isinf(fx_))
                    throw new ArgumentOutOfRangeException("The function's output must not be NaN of infinity at x");

                // return value: hessian matrix numeric
                Array<double> G = ILMath.zeros(x.Length, x.Length);

                // Fills all n*n entries, including both (i, j) and (j, i), which costs two
                // estimations per off-diagonal pair.
                for (int i = 0; i < x.Length; i++)
                {
                    for (int j = 0; j < x.Length; j++)
                    {
                        double h = stepsize;
                        // Reset for every pair so that no state from another entry carries over.
                        double hessianErr = 1e-4;
                        // The step is chosen per column variable j from the function value at x.
                        h = StepsizeComputation(func, fx_, j, x); // stepsize depends
                        G[i, j] = Hessian(func, x, h, i, j, ref hessianErr, ref h);
                    } // all mixed partial for pair (j, i)
                } // all columns
                // prepare output by symmetrizing G:
                return (G + G.T) * 0.5;
            }
        }


    }

}
