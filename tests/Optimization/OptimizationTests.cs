using System;
using System.Linq;
using ILNumerics.Toolboxes;
using Xunit;
using static ILNumerics.ILMath;

namespace ILNumerics.Tests.Optimization
{
    // The optimization toolbox behind its licence check: OptimizationInternal does the work that the
    // public class Optimization hands on to it.
    public class OptimizationTests
    {
        static RetArray<double> Rosenbrock(InArray<double> x) => OptimizationInternal.Rosenbrock(x);

        static void Near(double[] expected, InArray<double> actual, double tol)
        {
            var a = actual.ToArray();
            Assert.Equal(expected.Length, a.Length);
            for (int i = 0; i < a.Length; i++) Assert.True(Math.Abs(expected[i] - a[i]) < tol, $"element {i}: {a[i]} is not {expected[i]}");
        }

        [Fact]
        public void PublicClassRefusesWithoutLicence()
        {
            var e = Assert.ThrowsAny<Exception>(() => Toolboxes.Optimization.fmin(Rosenbrock, vector(-1.2, 1.0)));
            Assert.IsType<TypeInitializationException>(e);
            // fmin and bfgs take their default derivative from the licensed class, so they are refused too.
            Assert.IsType<TypeInitializationException>(Assert.ThrowsAny<Exception>(() => OptimizationInternal.fmin(Rosenbrock, vector(-1.2, 1.0))));
        }

        [Fact]
        public void NewtonAndLbfgsFindTheRosenbrockMinimum()
        {
            Toolboxes.Optimization.DerivativeFunction<double> gradient = OptimizationInternal.jacobian_prec;
            Near(new[] { 1.0, 1.0 }, OptimizationInternal.fminunconst_bfgs_newton(Rosenbrock, vector(-1.2, 1.0), gradientFunc: gradient, hessianfunc: OptimizationInternal.hessian), 1e-4);
            Near(new[] { 1.0, 1.0 }, OptimizationInternal.fminunconst_lbfgs_int(Rosenbrock, vector(-1.0, -1.0), gradientFunc: gradient), 1e-3);
        }

        [Fact]
        public void LbfgsGoesOnWhileOneCoordinateStillMoves()
        {
            // f = u^2 + 2 v^2 + u^2 v^2 + cosh(w) - 1 with u = x0 - 1, v = x1 + 2, w = x2 - 0.5; x1 starts at its optimum.
            Toolboxes.Optimization.ObjectiveFunction<double> f = x =>
            {
                double u = x.GetValue(0) - 1, v = x.GetValue(1) + 2, w = x.GetValue(2) - 0.5;
                return vector(u * u + 2 * v * v + u * u * v * v + Math.Cosh(w) - 1);
            };
            Toolboxes.Optimization.DerivativeFunction<double> gradient = OptimizationInternal.jacobian_prec;
            Near(new[] { 1.0, -2.0, 0.5 }, OptimizationInternal.fminunconst_lbfgs_int(f, vector(2.5, -2.0, 1.5), gradientFunc: gradient), 1e-4);
        }

        [Fact]
        public void LbfgsUsesItsNewestPair_AndCountsNoStepAtTheMinimum()
        {
            // 30 variables take the L-BFGS direction; after the first pair it holds the exact inverse hessian I/2.
            Toolboxes.Optimization.ObjectiveFunction<double> f = x => sum((x - 1.0) * (x - 1.0));
            Toolboxes.Optimization.DerivativeFunction<double> gradient = OptimizationInternal.jacobian_prec;
            Near(Enumerable.Repeat(1.0, 30).ToArray(), OptimizationInternal.fminunconst_lbfgs_int(f, zeros(30, 1), gradientFunc: gradient), 1e-6);
            // Started at the minimum no step is taken, and the count says so.
            Array<int> count = -1;
            OptimizationInternal.fminunconst_lbfgs_int(x => sum(x * x), vector(0.0, 0.0), gradientFunc: gradient, iterationCount: count);
            Assert.Equal(0, (int)count);
        }

        [Fact]
        public void LeastSquaresFitsAnExponentialModel()
        {
            // y = 2.5 exp(-1.3 t) at t = 0, 0.25, ..., 2
            var t = Enumerable.Range(0, 9).Select(i => i * 0.25).ToArray();
            Toolboxes.Optimization.ObjectiveFunction<double> residuals = p =>
                vector(t.Select(ti => p.GetValue(0) * Math.Exp(p.GetValue(1) * ti) - 2.5 * Math.Exp(-1.3 * ti)).ToArray());
            Near(new[] { 2.5, -1.3 }, OptimizationInternal.leastsq_pdl(residuals, vector(1.0, 0.0), jacobianFunc: OptimizationInternal.jacobian_prec), 1e-5);
            // leastsq_levm runs Levmar, which checks the licence when it is created.
            Assert.ThrowsAny<Exception>(() => OptimizationInternal.leastsq_levm(residuals, vector(1.0, 0.0)));
        }

        [Fact]
        public void LeastSquaresStepsDownhillAndAlongTheDogleg()
        {
            // y = 2 + 3 t from (0, 0): every residual y - model is positive, the first step must lower the squared sum.
            var t = new[] { 0.0, 1, 2, 3 };
            Toolboxes.Optimization.ObjectiveFunction<double> line = p => vector(t.Select(ti => p.GetValue(0) + p.GetValue(1) * ti - (2 + 3 * ti)).ToArray());
            double SquaredSum(InArray<double> p) => (double)sum(line(p) * line(p));
            Assert.True(SquaredSum(OptimizationInternal.leastsq_pdl(line, vector(0.0, 0.0), jacobianFunc: OptimizationInternal.jacobian_prec, maxIter: 1)) < SquaredSum(vector(0.0, 0.0)));
            // Rosenbrock as residuals (10 (x1 - x0^2), 1 - x0): steps between the gradient and the Gauss-Newton step.
            Toolboxes.Optimization.ObjectiveFunction<double> rosen = p => vector(10 * (p.GetValue(1) - p.GetValue(0) * p.GetValue(0)), 1 - p.GetValue(0));
            Near(new[] { 1.0, 1.0 }, OptimizationInternal.leastsq_pdl(rosen, vector(-1.2, 1.0), jacobianFunc: OptimizationInternal.jacobian_prec, maxIter: 20), 1e-6);
        }

        [Fact]
        public void DerivativesOfAKnownFunction()
        {
            // f(x) = x0^2 + 3 x0 x1: gradient (2 x0 + 3 x1, 3 x0), hessian [2 3; 3 0].
            Toolboxes.Optimization.ObjectiveFunction<double> f = x => x[0] * x[0] + 3.0 * x[0] * x[1];
            Near(new[] { 2 * 1.0 + 3 * 2.0, 3 * 1.0 }, OptimizationInternal.jacobian_prec(f, vector(1.0, 2.0)), 1e-6);
            Near(new[] { 2 * 1.0 + 3 * 2.0, 3 * 1.0 }, OptimizationInternal.jacobian_fast(f, vector(1.0, 2.0)), 1e-4);
            Near(new[] { 2.0, 3.0, 3.0, 0.0 }, OptimizationInternal.hessian(f, vector(1.0, 2.0)), 1e-3);
        }
    }
}
