/*
 * Finds a step for a bound-constrained quadratic model by walking the projected steepest-descent
 * path from xk through the points where coordinates reach a bound. Segments are taken in order of
 * breakpoint. The first and second directional derivatives are updated as each coordinate becomes
 * fixed. The walk stops when the minimiser of the current segment falls before the next
 * breakpoint.
 */
using ILNumerics;
using System;
using static ILNumerics.ILMath;
using static ILNumerics.Globals;

namespace ILNumerics.Toolboxes {
    partial class OptimizationInternal {

        //##############################################################################################################################

        static RetArray<double> NewtonCPAlgorithm(InArray<double> xk, InArray<double> Wk, InArray<double> Mk, InArray<double> thetak, InArray<double> lowerBound, InArray<double> upperBound, InArray<double> gradk, double epsk) {
            // The ILNumerics scopes manage the lifetime of the input arrays for the duration of
            // this block.
            using (var scope = Scope.Enter(Wk, lowerBound, upperBound, thetak, Mk)) {
                using (Scope.Enter(gradk)) {
                    /* Solve problem
                    
                    min     grad_k^T d + 0.5 d^T theta*I - Wk M_k'*Wk' d 
                    s.t.    l <= xk + d <= u 
                    */

                    Array<double> vk = ILMath.array<double>(Double.PositiveInfinity, gradk.Length);
                    // Breakpoint: the step length along -gradk at which coordinate i reaches a
                    // bound, e.g. xk=1, u=3, g=-2 gives (1-3)/-2 = 1.
                    vk[gradk < 0] = ((xk - upperBound) / gradk)[gradk < 0];
                    vk[gradk > 0] = ((xk - lowerBound) / gradk)[gradk > 0];
                    Array<double> m = -gradk;
                    // Coordinates whose breakpoint is zero are already at a bound, so their
                    // direction component is zeroed.
                    m[vk == ILMath.zeros(vk.Length)] = ILMath.zeros(vk.Length)[vk == ILMath.zeros(vk.Length)];
                    // Coordinates with zero gradient keep an infinite breakpoint and stay in F.
                    Array<int> F = ILMath.find32(vk > 0);
                    Array<double> d = ILMath.multiply(Wk.T, m);
                    Array<double> xc = 0.0;
                    Array<double> fp = -ILMath.multiply(gradk.T, m);
                    Array<double> fpp = thetak * fp - ILMath.multiply(d.T, Mk, d);
                    // Step that minimises the quadratic on the current segment.
                    double dt = (double)(-fp / fpp);
                    double dt_old = (double)0;
                    Array<long> idx = 0;
                    // Finds the smallest remaining breakpoint and writes its location into idx.
                    double t = (double)ILMath.min(vk[F], idx, -1, true);
                    double deltaT = t - 0;
                    // Removing the entry lets the next min call find the following breakpoint.
                    F[idx] = null;
                    Array<double> xc_old = xk;
                    Array<double> d_old = m;
                    // Continues while the segment minimiser lies at or beyond the next breakpoint.
                    while (dt >= deltaT) {
                        if (m[idx] < 0) {
                            xc_old[idx] = lowerBound[idx];
                        } else if (m[idx] > 0) {
                            xc_old[idx] = upperBound[idx];
                        }
                        xc_old[m < 0] = lowerBound[m < 0];
                        d_old[idx] = xc_old[idx] - xk[idx];
                        xc = xc + deltaT * d;
                        fp = fp + deltaT * fpp + gradk[idx] * gradk[idx] + thetak * gradk[idx] * d_old[idx]
                            - (gradk[idx] * ILMath.multiply(Wk[idx, full], Mk, xc));
                        fpp = fpp - (thetak * gradk[idx] * gradk[idx]) - (2.0 * gradk[idx] * ILMath.multiply(Wk[idx, full], Mk, d)) - (gradk[idx] * gradk[idx] * ILMath.multiply(Wk[idx, full], Mk, Wk[idx, full].T));
                        d = d + gradk[idx] * Wk[idx, full].T;
                        // The coordinate that reached its bound no longer moves.
                        m[idx] = 0.0;
                        dt = (double)(-fp / fpp);
                        dt_old = t;
                        t = (double)ILMath.min(vk[F], idx, -1, true);
                        // Length of the next segment between consecutive breakpoints.
                        deltaT = t - dt_old;
                    }
                    // A negative step is clamped so the path never moves backwards.
                    dt = Math.Max(dt, (double)0);
                    dt_old += dt;
                    // Coordinates not yet bounded advance along m by the total step.
                    xc_old[vk > t] = xk[vk > t] + dt_old * m[vk > t];
                    F[vk[F] == t] = null;
                    xc = xc + dt * d;
                    return m;
                }
            }
        }

        //##############################################################################################################################

    }
}
