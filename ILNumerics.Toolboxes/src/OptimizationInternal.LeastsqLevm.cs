using System.Security;
using System.Diagnostics.CodeAnalysis;

using ILNumerics;

using static ILNumerics.ILMath;
using static ILNumerics.Globals;

namespace ILNumerics.Toolboxes {
    /// <summary>
    /// Contains Toolbox internal entry functions
    /// </summary>
    partial class OptimizationInternal {

        /// <summary>
        ///  Optimization functions with minimization of functions in a least–squares sense.
        ///  This algorithm is known as the "Levenberg-Marquardt" algorithm.
        /// </summary>
        /// <param name="objfunc">the cost function to be minimized</param>
        /// <param name="jacobianFunc">(optional) the Jacobian  of the cost function</param>
        /// <param name="x0">initial solution guess</param>
        /// <param name="maxIter">(optional) the maximum number of iterations for the method</param>
        /// <param name="Fx">(out parameter) residuals error vector</param>
        /// <param name="iterations">(out parameter) progress of the cost function for 'all' iterations</param>
        /// <param name="iterationCount">(out parameter) the iterations needed until stopping criterion was fulfilled</param>
        /// <param name="gradientNorm">(out parameter) the gradient norms in array of size  × 3 of all iterations [gradient norm, damping factor lambda, 1/lambda].</param>
        /// <param name="nFct"> (out parameter) number of objective function evaluations</param>
        /// <param name="tol">(optional) relative step convergence tolerance</param>
        /// <param name="tolf">(optional) relative residuals convergence criterion</param>
        /// <returns>the solution vector</returns>
        public static RetArray<double> leastsq_levm(Optimization.ObjectiveFunction<double> objfunc,
                                        InArray<double> x0,
                                        Optimization.DerivativeFunction<double> jacobianFunc = null,
                                        int maxIter = 200,
                                        OutArray<double> Fx = null,
                                        OutArray<double> iterations = null,
                                        OutArray<int> iterationCount = null,
                                        OutArray<double> gradientNorm = null,
                                        OutArray<int> nFct = null, double tol = 1e-8, double tolf = 1e-8) {
            // Scope.Enter(x0) makes the input array usable throughout the scope. Temporaries
            // created inside are released on exit, except for arrays handed back through the out
            // parameters or the return value.
            using (Scope.Enter(x0)) {
                // Diagnostics are only requested when iterations, iterationCount or gradientNorm
                // is asked for. The solver can then skip the per-iteration bookkeeping. nFct and
                // Fx do not enable it, so they are read regardless of this flag.
                using (var levmar = new Levmar(objfunc, x0, jacobianFunc, maxIter, trackIterations: !isnull(iterations) || !isnull(iterationCount) || !isnull(gradientNorm), tol: tol, tolf: tolf)) {
                    // Each out parameter is assigned only when the caller supplied it. A null
                    // OutArray means the result is not wanted and must not be written to.
                    if (!isnull(iterations)) iterations.a = levmar.Iterations;
                    if (!isnull(iterationCount)) iterationCount.a = levmar.IterationCount;
                    if (!isnull(nFct)) nFct.a = levmar.FuncEvalCount;
                    if (!isnull(Fx)) Fx.a = levmar.Residuals;
                    if (!isnull(gradientNorm)) gradientNorm.a = levmar.GradientNorms;
                    // The solution is read while levmar is still alive, inside the using block.
                    // Disposing the solver first would release the arrays it owns before they
                    // reach the caller.
                    return levmar.Solution;
                }
            }
        }


    }
}
