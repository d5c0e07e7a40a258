/*
 * Estimates derivatives of an objective function by central differences refined with Richardson
 * extrapolation. DerivAllN perturbs coordinate j of x with a halving step and refines each output
 * element of func separately. Hessian does the same for the mixed second difference in coordinates
 * i and j over up to ten step sizes. Both keep the extrapolated value whose error is smallest and
 * stop early once the table's diagonal diverges.
 */
using System;
using ILNumerics;
using ILNumerics.Toolboxes;
namespace ILNumerics.Toolboxes
{
    using static ILMath;
    using static Globals;
    using static Optimization;

    partial class OptimizationInternal
    {
        // Derivative Approximation of an order ERROR_ORDER for all
        // Independed variables
        // Richardson-Extrapolation with central differences

        static RetArray<double> DerivAllN(ObjectiveFunction<double> func, InArray<double> x,
            double step, int j, ref double internal_Err)
        {
            using var _scope = Scope.Enter(x);

            int ERROR_ORDER = 3;
            // With 100 or more elements the order drops to 1, so both refinement loops are skipped
            // and the plain central difference is returned.
            if (x.Length >= 100L)
                ERROR_ORDER = 1;
            Array<double> Res, Step;
            Array<double> trail = zeros(ERROR_ORDER, ERROR_ORDER);
            Step = zeros<double>(x.S);
            double hstep = step;
            Step[j] = hstep;
            Res = (feval(func, x + Step) - feval(func, x - Step)) / (2 * hstep);

            Array<double> est = zeros<double>(Res.Length, ERROR_ORDER - 1);
            double eps = 4;
            double ks_err = internal_Err;
            // Column k holds the quotient at step/2^k; column 0 of est is never filled. For step
            // 0.1 and order 3, columns 1 and 2 use 0.05 and 0.025.
            for (int k = 1; k < ERROR_ORDER; k++)
            {
                hstep /= 2;
                Step[j] = hstep;
                est[full, k] = (feval(func, x + Step) - feval(func, x - Step)) / (2 * hstep);
            }
            for (int i = 0; i < Res.Length; i++)
            {
                trail[0, 0] = Res.GetValue(i);
                for (int k = 1; k < ERROR_ORDER; k++)
                {
                    double ff = eps;
                    trail[0, k] = est[i, k];
                    for (int j1 = 1; j1 < ERROR_ORDER; j1++)
                    {
                        // With ff = 4, (4*fine - coarse)/3 cancels the h^2 error term; multiplying
                        // ff by 4 cancels the next even power at each level.
                        trail[j1, k] = (trail[j1 - 1, k] * ff - trail[j1 - 1, k - 1]) / (ff - 1);
                        ff *= eps;
                        double new_err = (double)max(abs(trail[j1, k] - trail[j1 - 1, k]), abs(trail[j1, k] - trail[j1 - 1, k - 1]), true);
                        // ks_err starts at the caller's internal_Err and is not reset between
                        // elements, so a later element must beat earlier ones.
                        if (new_err <= ks_err)
                        {
                            ks_err = new_err;
                            Res[i] = trail[j1, k];
                        }
                    }
                    // internal_Err is written back only when this divergence test fires.
                    if (abs(trail[k, k] - trail[k - 1, k - 1]) >= 2 * ks_err)
                    {
                        internal_Err = ks_err;
                        break;
                    }
                }
            }
            return Res;
        }

        static double Hessian(ObjectiveFunction<double> func, InArray<double> x,
            double step, int i, int j, ref double internal_Err, ref double Step)
        {
            using var _scope = Scope.Enter(x, step);

            Array<double> trail = zeros<double>(10, 10);
            Array<double> X1 = zeros<double>(x.S);
            Array<double> X2 = zeros<double>(x.S);
            X1[j] = step;
            X2[i] = step;
            // When i equals j, both offsets hit one coordinate, giving (f(x+2h) - 2f(x) + f(x-2h))
            // / (4h^2).
            double Hessian = (double)((feval(func, x + X1 + X2) - feval(func, x + X1 - X2) - feval(func, x - X1 + X2) + feval(func, x - X1 - X2)) / (4 * step * step));
            trail[0, 0] = Hessian;
            for (int mm = 1; mm < 10; mm++)
            {
                // For step 0.1 and mm = 3 this is 0.0125.
                var hstep = step / Math.Pow(2, mm);
                X1[j] = hstep;
                X2[i] = hstep;
                trail[0, mm] = (feval(func, x + X1 + X2) - feval(func, x + X1 - X2) - feval(func, x - X1 + X2) + feval(func, x - X1 - X2)) / (4 * hstep * hstep);
                double ff = 4;
                for (int jj = 1; jj < 10; jj++)
                {
                    trail[jj, mm] = (trail[jj - 1, mm] * ff - trail[jj - 1, mm - 1]) / (ff - 1);
                    ff *= 4;
                    double new_err = (double)max(abs(trail[jj, mm] - trail[jj - 1, mm]), abs(trail[jj, mm] - trail[jj - 1, mm - 1]), true);
                    if (new_err <= internal_Err)
                    {
                        internal_Err = new_err;
                        Hessian = (double)trail[jj, mm];
                    }
                }
                // Set before the exit test, so the caller sees the last step tried.
                Step = hstep;
                if (abs(trail[mm, mm] - trail[mm - 1, mm - 1]) >= 2 * internal_Err)
                {
                    return Hessian;
                }
            }
            return Hessian;
        }
    }
}
