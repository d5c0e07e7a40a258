using System;
using System.Runtime;
using System.Security;
using ILNumerics.Core;
using ILNumerics.Core.Diagnostics;
using ILNumerics.NumericExtensions;
using RenbeRix;
using System.ComponentModel;

namespace ILNumerics.Toolboxes {

    /// <summary>
    /// Optimization help functions for iterative optimization methods
    /// </summary>
    [LicenseProvider(typeof(RuntimeLicenseProvider))]
    [SecuritySafeCritical]
    public class Optimization
    {
        /// <summary>
        /// Backing field for DefaultTolerance, hidden from debugger variable views so the property
        /// is what shows there. The public methods read it each time they resolve an omitted tol or
        /// tolX, so a change affects every later call that leaves those arguments null.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        static double m_defaultTolerance = 1e-8;

        /// <summary>
        /// Default derivative function, computes the Jacobian with jacobian_prec
        /// </summary>
        public static DerivativeFunction<double> DefaultDerivativeFunction;

        /// <summary>
        /// Runs once, before any static member of this class is first used. If anything here
        /// throws, every later access to Optimization raises a TypeInitializationException, so a
        /// failed start leaves the whole class unusable in that process.
        /// </summary>
        static Optimization()
        {
            // Set before the license check. This is a public, non-readonly static field, so any
            // caller can replace it for the whole process. It wraps the public jacobian_prec
            // below, not the internal routine directly.
            DefaultDerivativeFunction = new DerivativeFunction<double>(jacobian_prec);
            // LicenseManager.Validate throws a LicenseException when no valid license is granted.
            // That exception escapes the static constructor and takes effect as described above.
            LicenseManager.Validate(typeof(Optimization));
        }

        /// <summary>
        /// Default tolerance value used for iteration stopping conditions. Default: 1e-8. Must be positive.
        /// </summary>
        /// 
        public static double DefaultTolerance {
            get { return m_defaultTolerance; }
            set {
                // Only negative values are rejected. The throw happens before the field is
                // written, so a failed set keeps the previous tolerance.
                if (value < 0) 
                    throw new System.ArgumentException("Tolerance values must be positive scalars!");
                else 
                    m_defaultTolerance = value;
            }
        }
        /// <summary>
        /// Calculates the Jacobian Matrix at position x with desired precision of function values by executing the given function handle func
        /// </summary>
        /// <param name="func">Objective function F(x) for which the Jacobian matrix is to be optained numerically</param>
        /// <param name="x">Point at which Jacobian matrix is to be calculated</param>
        /// <param name="Fx">Desired precision of F(x) at x. Calls func possibly very often!</param>
        /// <returns></returns>
        /// <remarks>
        /// All function values and data types at the current position for func should be of same type as x
        /// </remarks>
        public static RetArray<double> jacobian_prec(
            ObjectiveFunction<double> func,
            InArray<double> x, 
            InArray<double> Fx = null)
        {
            // Fx is forwarded as given, null included; this wrapper adds no checks of its own.
            return OptimizationInternal.jacobian_prec(func, x, Fx);
        }
        /// <summary>
        /// Calculates the Jacobian Matrix at position x by executing the given function handle func
        /// </summary>
        /// <param name="func">Objective function F(x) for which the Jacobian matrix is to be optained numerically</param>
        /// <param name="x">Point at which Jacobian matrix is to be calculated</param>
        /// <param name="Fx">Fx at position x</param>
        /// <returns></returns>
        public static RetArray<double> jacobian_fast(
            ObjectiveFunction<double> func,
            InArray<double> x, 
            InArray<double> Fx = null)
        {
            // Same pass-through contract as jacobian_prec. The two differ only in which internal
            // routine they call.
            return OptimizationInternal.jacobian_fast(func, x, Fx);
        }
        /// <summary>
        /// Calculate the Hessian Matrix at position x by executing the given function handle func
        /// </summary>
        /// <param name="func">Objective function F(x) for which the Hessian matrix is to be obtained numerically</param>
        /// <param name="x">Point at which Hessian matrix is to be calculated</param>
        /// <param name="fx">F(x) at position x</param>
        /// <returns></returns>
        /// <remarks>The Hessian matrix is the Symetric Jacobian of the function Jac(Jac(f(x)))</remarks>
        public static RetArray<double> hessian(
            ObjectiveFunction<double> func,
            InArray<double> x, 
            InArray<double> fx = null)
        {
            // fx is forwarded as given, null included. fminunconst_newton substitutes this same
            // internal routine when no Hessian function is supplied.
            return OptimizationInternal.hessian(func, x, fx);
        }


        /// <summary>
        /// Unconstraint nonlinear minimization with the BFGS quasi-Newton method
        /// </summary>
        /// <param name="objfunc">Objective function, allows computation of the function value at each iteration of newton method</param>
        /// <param name="x0">Initial guess (n-by-1)</param>
        /// <param name="maxIter">Maximum number of iterations</param>
        /// <param name="gradientFunc">gradient function, fx'(x) of NxN dimension, default value is jacobian_prec</param>
        /// <param name="iterations">If input not specified or empty, <see cref="iterations"/> is set to a 1-x-n array containing the current objective function value at the end of the iteration.
        /// If input specified and empty, <see cref="iterations"/> is set to a n-x-[x0 fval] array containing the iteration history of all objective function values. If input is specified and has data, <see cref="iterations"/> is set as iterations = [iterations; fval].</param>
        /// <param name="gradientNorm">Returns the Jacobian.Norm(1)</param>
        /// <param name="iterationCount">nder contains the number of derivative evaluations</param>
        /// <param name="tol">Optional the default value tolerance (m_defaultTolerance)</param>
        /// <param name="tolX">Optional the default value tolerance (m_defaultTolerance)</param>
        /// <returns>Returns the final solution</returns>
        /// <remarks>
        /// <para>If the supplied objfunc returns an array of more than one element or no 
        /// arguments at all, the default objective function (the 'Rosenbrock' test function) is used.</para>
        /// <para>fminunconst makes use of derivative matrix (the jacobia) at each newton
        /// iteration. This default method is used by setting the gradientFunc to null.
        /// With an assigned function like this: <code>fminunconst(objfunc, x0, maxIter, gradientFunc)</code> the user may decide to
        /// provide a function handle, that has following signature: 
        /// <code>RetArray&lt;T&gt; prototype_diffFunc (ObjectiveFunction&lt;T&gt; func, InArray&lt;T&gt; x, InArray&lt;T&gt; Fx)</code> 
        /// For the input, see the DerivativeFunction delegate definition.</para>
        /// </remarks>
        /// <seealso cref="fminunconst_newton"/>
        /// <seealso cref="fminunconst_lbfgs"/>
        /// <seealso cref="HessianUpdateMethod"/>
        public static RetArray<double> fminunconst_bfgs(
            ObjectiveFunction<double> objfunc, 
            InArray<double> x0, 
            int maxIter = 500, 
            DerivativeFunction<double> gradientFunc = null, OutArray<double> iterations = null, 
            OutArray<double> gradientNorm = null, OutArray<int> iterationCount = null, 
            double? tol = null, double? tolX = null)
        {
            // Passing null as the Hessian function is the only thing that separates this path from
            // fminunconst_newton, which calls the same internal routine. Omitted tolerances are
            // resolved against DefaultTolerance at call time, not when the default was set.
            return OptimizationInternal.fminunconst_bfgs_newton(
                objfunc, x0, maxIter, gradientFunc, null, iterations, gradientNorm, iterationCount, (tol ?? DefaultTolerance), (tolX ?? DefaultTolerance));
        }
        /// <summary>
        /// Unconstraint nonlinear minimization with the Newton method with Hessian
        /// </summary>
        /// <param name="objfunc">Objective function, allows computation of the function value at each iteration of newton method</param>
        /// <param name="x0">Initial guess (n-by-1)</param>
        /// <param name="hessianfunc">Hessian update method, NxN dimensions; if this is null, the Hessian will be calculated with a function library. Default null. Ignored if hessUpdates is set to BFGS or LBFGS</param>
        /// <param name="maxIter">Maximum number of iteration</param>
        /// <param name="gradientFunc">gradient function, fx`(x) of NxN dimension, default null, means it is calculated internally</param>
        /// <param name="iterations">If input not specified or empty, <see cref="iterations"/> is set to a 1-x-n array containing the current objective function value at the end of the iteration.
        /// If input specified and empty, <see cref="iterations"/> is set to a n-x-[x0 fval] array containing the iteration history of all objective function values. If input is specified and has data, <see cref="iterations"/> is set as iterations = [iterations; fval].</param>
        /// <param name="gradientNorm">Returns the Jacobian.Norm(1)</param>
        /// <param name="iterationCount">nder contains the number of derivative evaluations</param>
        /// <param name="tol">Optional the default value tolerance (m_defaultTolerance)</param>
        /// <param name="tolX">Optional the default value tolerance (m_defaultTolerance)</param>
        /// <returns>Returns the final solution</returns>
        /// <remarks>Uses too much momory on large systems (n > 1000)</remarks>
        /// <seealso cref="fminunconst_bfgs"/>
        /// <seealso cref="fminunconst_lbfgs"/>
        /// <seealso cref="HessianUpdateMethod"/>
        public static RetArray<double> fminunconst_newton(
            ObjectiveFunction<double> objfunc, 
            InArray<double> x0, 
            DerivativeFunction<double> hessianfunc = null, 
            int maxIter = 500, 
            DerivativeFunction<double> gradientFunc = null, OutArray<double> iterations = null, 
            OutArray<double> gradientNorm = null, OutArray<int> iterationCount = null, 
            double? tol = null, double? tolX = null)
        {
            // A null Hessian function is replaced here, so the shared routine never gets null from
            // this entry point. A null there is what fminunconst_bfgs passes.
            if(hessianfunc == null)
                hessianfunc = OptimizationInternal.hessian;
            // Identical to the call in fminunconst_bfgs apart from the non-null hessianfunc.
            return OptimizationInternal.fminunconst_bfgs_newton(
                objfunc, x0, maxIter, gradientFunc, hessianfunc, iterations, gradientNorm, iterationCount, (tol ?? DefaultTolerance), (tolX ?? DefaultTolerance));
        }
        /// <summary>
        /// Unconstraint nonlinear minimization with the L-BFGS quasi-Newton method
        /// </summary>
        /// <param name="objfunc">Objective function, allows computation of the function value at each iteration of newton method</param>
        /// <param name="x0">Initial guess (n-by-1)</param>
        /// <param name="maxIter">Maximum number of iterations</param>
        /// <param name="gradientFunc">gradient function fx`(x) of nx1 dimension, default null, means it is calculated interanally</param>
        /// <param name="iterations">If input not specified or empty, <see cref="iterations"/> is set to a 1-x-n array containing the current objective function value at the end of the iteration.
        /// If input specified and empty, <see cref="iterations"/> is set to a n-x-[x0 fval] array containing the iteration history of all objective function values. If input is specified and has data, <see cref="iterations"/> is set as iterations = [iterations; fval].</param>
        /// <param name="gradientNorm">Returns the Jacobian.Norm(1)</param>
        /// <param name="iterationCount">nder contains the number of derivative evaluations</param>
        /// <param name="tol">Optional the default value tolerance (m_defaultTolerance)</param>
        /// <param name="tolX">Optional the default value tolerance (m_defaultTolerance)</param>
        /// <returns>Returns the final solution</returns>
        /// <remarks>The L-BFGS method is different from the other methods for unconstraint minimization,
        /// because it minimizes the number of evaluations of the derivative (gradientFunc) at the expense
        /// of increased evaluations of the objective fuction (objfunc) for the line search.
        /// The L-BFGS method is chosen by calling it directly (the same to the Newton method [fminunconst_newton])</remarks>
        /// <seealso cref="fminunconst_bfgs"/>
        /// <seealso cref="fminunconst_newton"/>
        /// <seealso cref="HessianUpdateMethod"/>
        public static RetArray<double> fminunconst_lbfgs(
            ObjectiveFunction<double> objfunc, 
            InArray<double> x0, 
            int maxIter = 500, 
            DerivativeFunction<double> gradientFunc = null, OutArray<double> iterations = null, 
            OutArray<double> gradientNorm = null, OutArray<int> iterationCount = null, 
            double? tol = null, double? tolX = null)
        {
            // L-BFGS goes to its own internal routine, which takes no Hessian argument at all.
            return OptimizationInternal.fminunconst_lbfgs_int(
                objfunc, x0, maxIter, gradientFunc, iterations, gradientNorm, iterationCount, (tol ?? DefaultTolerance), (tolX ?? DefaultTolerance));
        }
        /// <summary>
        /// Linear and nonlinear minimization with bounds
        /// </summary>
        /// <param name="objfunc">Objective function</param>
        /// <param name="x0">Initial guess</param>
        /// <param name="lowerBound">Lower variables boundaries in a Colummn Vector [optional]</param>
        /// <param name="upperBound">Upper variables boundaries in a Colummn Vector [optional]</param>
        /// <param name="InequalityConstraint">InequalityConstraint function. The function must accept 1 argument and return a column vector [optional]</param>
        /// <param name="EqualityConstraint">EqualityConstraint function. The function must accept 1 argument and return a column vector [optional]</param>
        /// <param name="hessUpdates">The HessianUpdateMethod used for matrix updates [optional]</param>
        /// <param name="maxIter">Maximum Number of Iterations [optional]</param>
        /// <param name="tol">Tolerance [optional]</param>
        /// <param name="tolX">Tolerance of the variable length [optional]</param>
        /// <param name="gradientNorm">gradientNorm</param>
        /// <param name="iterations">Iterations</param>
        /// <param name="callback">callback</param>
        /// <returns></returns>
        /// <remarks>DESCRIPTION
        /// FMIN attempts to minimize a scalar function with equalityonstraint;
        /// inequality constraint ,lower and upper bound constraints;
        /// The function should return a scalar.
        /// The inequality constraint function must accept one argument and return a column vector.
        /// The equality constraint function must accept one argument and return a column vector.
        /// The parameter hessUpdates can be any one of the following
        /// BFGS, --> BFGS formula (default);
        /// LBFGS, --> Large scale BFGS.
        /// FiniteDiff, --> Update Hessian using its definition;
        /// METHOD
        /// fmin uses a sequential quadratic or linear programming method to minimize a scalar function.
        /// </remarks>
        public static RetArray<double> fmin(
            ObjectiveFunction<double> objfunc,
            InArray<double> x0,
            InArray<double> lowerBound = null, InArray<double> upperBound = null,

            ObjectiveFunction<double> InequalityConstraint = null, ObjectiveFunction<double> EqualityConstraint = null,
            HessianUpdateMethod hessUpdates = HessianUpdateMethod.BFGS,
            int maxIter = 500, double? tol = null, double? tolX = null,
            OutArray<double> gradientNorm = null, OutArray<double> iterations = null, FminIterationCallback<double> callback = null)
        {
            // Bounds and constraint functions are forwarded as given, null included. hessUpdates
            // defaults to BFGS, and omitted tolerances are resolved against DefaultTolerance as in
            // the fminunconst methods.
            return OptimizationInternal.fmin(
                objfunc, x0, lowerBound, upperBound, InequalityConstraint, EqualityConstraint, 
                hessUpdates, maxIter, (tol ?? DefaultTolerance), (tolX ?? DefaultTolerance), gradientNorm, iterations, callback);
        }
        /// <summary>
        /// Solve nonlinear least squares (nonlinear data fitting) with the Levenberg-Marquardt method (see Wikipedia)
        /// </summary>
        /// <param name="objfunc">Objective function</param>
        /// <param name="x0">Initial guess</param>
        /// <param name="jacobianFunc">Function handle for partial derivatives of function you want to optimize</param>
        /// <param name="maxIter">Maximum number of iterations</param>
        /// <param name="ydata"> The dependent variables</param>
        /// <param name="iterations">If input not specified or empty, <see cref="iterations"/> is set to a 1-x-n array containing the current objective function value at the end of the iteration.
        /// If input specified and empty, <see cref="iterations"/> is set to a n-x-[x0 fval] array containing the iteration history of all objective function values. If input is specified and has data, <see cref="iterations"/> is set as iterations = [iterations; fval].</param>
        /// <param name="iterationCount">njev contains the number of derivative evaluations, nfev the number of function evaluations. TR is the trust region, default 1</param>
        /// <param name="gradientNorm">Returns the Jacobian.Norm(1)</param>
        /// <param name="nFct">nFct is the number of function evaluations</param>
        /// <param name="tol">If the Jacobian.Norm(double.PositiveInfinity) &lt; tol then the algorithm is stopped</param>
        /// <param name="tolf">If the 2-norm(Function Values) is smaller than tolf then the algorithm terminates</param>
        /// <returns>Returns the final solution</returns>
        public static RetArray<double> leastsq_pdl(
            ObjectiveFunction<double> objfunc,
            InArray<double> x0,
            DerivativeFunction<double> jacobianFunc = null,
            int maxIter = 200, InArray<double> ydata = null,
            OutArray<double> iterations = null,
            OutArray<int> iterationCount = null, OutArray<double> gradientNorm = null, OutArray<int> nFct = null,
            double tol = 1e-8, double tolf = 1e-8)
        {
            // The internal argument order differs from this method's own: ydata comes before
            // jacobianFunc, and gradientNorm comes before iterationCount. tol and tolf are plain
            // doubles with a fixed default of 1e-8, so DefaultTolerance has no effect here.
            return OptimizationInternal.leastsq_pdl(
                objfunc, x0, ydata, jacobianFunc, maxIter, iterations, gradientNorm, iterationCount, nFct, tol, tolf);
        }
        /// <summary>
        /// Solve nonlinear least squares (nonlinear data fitting) with a Levenberg-Marquardt method
        /// </summary>
        /// <param name="objfunc">Objective function</param>
        /// <param name="x0">Initial guess</param>
        /// <param name="jacobianFunc">Function handle for partial derivatives of function you want to optimize. Default is jacobian function</param>
        /// <param name="maxIter">Maximum number of iterations</param>
        /// <param name="Fx"> The dependent variable, fx = objfunc(x), if not inserted they will be calculated</param>
        /// <param name="iterations">If input not specified or empty, <see cref="iterations"/> is set to a 1-x-n array containing the current objective function value at the end of the iteration.
        /// If input specified and empty, <see cref="iterations"/> is set to a n-x-[x0 fval] array containing the iteration history of all objective function values. If input is specified and has data, <see cref="iterations"/> is set as iterations = [iterations; fval].</param>
        /// <param name="iterationCount">njev contains the number of derivative evaluations, nfev the number of function evaluations. TR is the trust region, default 1</param>
        /// <param name="gradientNorm">Returns the Jacobian.Norm(1)</param>
        /// <param name="nFct">nFct is the number of function evaluations</param>
        /// <param name="tol">If the Jacobian.Norm(double.PositiveInfinity) &lt; tol then the algorithm is stopped</param>
        /// <param name="tolf">If the 2-norm(Function Values) is smaller than tolf then the algorithm terminates</param>
        /// <returns>Returns the final solution</returns>
        public static RetArray<double> leastsq_levm(
            ObjectiveFunction<double> objfunc,
            InArray<double> x0,
            DerivativeFunction<double> jacobianFunc = null,
            int maxIter = 200, OutArray<double> Fx = null,
            OutArray<double> iterations = null,
            OutArray<int> iterationCount = null, OutArray<double> gradientNorm = null, OutArray<int> nFct = null,
            double tol = 1e-8, double tolf = 1e-8)
        {
            // Here the internal order matches the public one, with iterationCount before
            // gradientNorm, unlike the call in leastsq_pdl. Keep the two calls apart when editing.
            // Fx is an output here, while leastsq_pdl takes ydata as an input, and
            // DefaultTolerance does not apply.
            return OptimizationInternal.leastsq_levm(
                objfunc, x0, jacobianFunc, maxIter, Fx, iterations, iterationCount, gradientNorm, nFct, tol, tolf);
        }


        
#region TestFunctions

        /// <summary>
        /// Test function: De Pascual 1 - Beale Function, both Optimum are in the depression...
        /// http://www.alglib.net/optimization/testfunctions.php
        /// </summary>
        /// <param name="x">Input x as 1x2</param>
        /// <returns></returns>
        public static RetArray<double> Beale(InArray<double> x)
        {
            return OptimizationInternal.Beale(x);
        }
        /// <summary>
        /// Test function De Pascual 1 - Rosenbrock Parabolic Valley 2D with only 1 optimum 
        /// </summary>
        /// <param name="x">Input x as 1x2 in range of [-10, 10]</param>
        /// <returns></returns>
        /// <example>
        /// <code>fmin(Rosenbrock, new double[] { 0.5, 0.5 });</code>
        /// <code>fminunconst_bfgs(Rosenbrock, new double[] { 0.5, 0.5 });</code>
        /// <code>fminunconst_lbfgs(Rosenbrock, new double[] { 0.5, 0.5 });</code>
        /// <code>fminunconst_newton(Rosenbrock, new double[] { 0.5, 0.5 });</code>
        /// </example>
        public static RetArray<float> Rosenbrock(InArray<float> x)
        {
            // Float overload. When Rosenbrock is passed as a method group where
            // ObjectiveFunction<double> is expected, as in the examples above, the compiler binds
            // the double overload below, not this one.
            return OptimizationInternal.Rosenbrock(x);
        }
        /// <summary>
        /// Test function De Pascual 1 - Rosenbrock Parabolic Valley 2D with only 1 optimum 
        /// </summary>
        /// <param name="x">Input x</param>
        public static RetArray<double> Rosenbrock(InArray<double> x)
        {
            return OptimizationInternal.Rosenbrock(x);
        }
        /// <summary>
        /// Test function De Pascual 2 - Second
        /// http://benchmarkfunctions.net/index.php
        /// </summary>
        /// <param name="x">Input x as 1x2</param>
        /// <returns></returns>
        public static RetArray<double> Second(InArray<double> x)
        {
            return OptimizationInternal.Second(x);
        }
        /// <summary>
        /// Test function De Pascual 4 - Three-hump camel function
        /// http://www.it.lut.fi/ip/evo/functions/functions.html
        /// </summary>
        /// <param name="x">Input x  as 2x1</param>
        /// <returns>y = 2*x(0)*x(0) - 1.05*x(0)^4 + x(0)^6/6 + x(0)*x(1) + x(1)*x(1);</returns>
        public static RetArray<double> Camel3(InArray<double> x)
        {
            return OptimizationInternal.Camel3(x);
        }
        /// <summary>
        /// Test function De Pascual 5
        /// Griewank 1. This is not reliable and requires a large number of iterations.
        /// </summary>
        /// <param name="x">Input x  as nx1</param>
        /// <returns></returns>
        public static RetArray<double> Griewank(InArray<double> x)
        {
            return OptimizationInternal.Griewank(x);
        }
        /// <summary>
        /// Test function De Pascual 5
        /// Griewank 1. This is not reliable and requires a large number of iterations.
        /// </summary>
        /// <param name="x">Input x as 2x1, x in range of [-5, 5]</param>
        /// <returns></returns>
        public static RetArray<float> Griewank(InArray<float> x)
        {
            // Same overload choice as for Rosenbrock: a method group passed as
            // ObjectiveFunction<double> binds to the double overload above.
            return OptimizationInternal.Griewank(x);
        }

#endregion


        /// <summary>
        /// Objective function delegate for optimization algorithms, 
        /// this delegate is for building the calculation for Linear and Nonlinear minimization
        /// </summary>
        /// <typeparam name="T">Generic data type</typeparam>
        /// <param name="x">Input x</param>
        /// <returns></returns>
        public delegate RetArray<T> ObjectiveFunction<T>(InArray<T> x);

        /// <summary>
        /// Derivative function
        /// </summary>
        /// <typeparam name="T">Generic data type</typeparam>
        /// <param name="func">Objective function</param>
        /// <param name="x">Input x</param>
        /// <param name="fx">Obtain fx</param>
        /// <returns></returns>
        public delegate RetArray<T> DerivativeFunction<T>(ObjectiveFunction<T> func, InArray<T> x, InArray<T> fx = null);

        /// <summary>
        /// Callback function for returning iteration info
        /// </summary>
        /// <typeparam name="T">Generic data type</typeparam>
        public delegate void FminIterationCallback<T>(FminCallbackInfo<T> info);
    }
}
