/*
 * Minimizes an unconstrained objective by quasi-Newton iteration from the start point x0, keeping
 * the last six step and gradient-change pairs as history. Each pass picks a search direction, runs
 * a golden-section line search along it, and stores the new step pair if it passes a curvature
 * test. It then rebuilds the matrix tcost, which scales the gradient for the next direction.
 * Problems with more than 24 unknowns use a two-loop recursion with tcost as a scaled identity.
 * Smaller ones use a Newton-CG direction with a dense tcost built from the history. The optional
 * outputs gather per-iteration points and gradient norms, and are trimmed to the iterations
 * actually done before returning.
 */
using System;
using ILNumerics;
using static ILNumerics.ILMath;
using static ILNumerics.Globals;
using ILNumerics.Core.Arrays;
using ILNumerics.Core;
using ILNumerics.Core.Factorization;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Toolboxes {
    internal partial class OptimizationInternal{

        /// <summary>
        /// Stops when memCounter reaches maxIter, when fCost falls to epsk or below, when the
        /// inf-norm of the gradient drops under tol*(1+normGradientMax), or when the largest
        /// relative step drops under tolX.
        /// </summary>
        internal static RetArray<double> fminunconst_lbfgs_int(Optimization.ObjectiveFunction<double> objfunc, InArray<double> x0, int maxIter = 500, Optimization.DerivativeFunction<double> gradientFunc = null, OutArray<double> iterations = null, OutArray<double> gradientNorm = null, OutArray<int> iterationCount = null, double tol = 1e-6, double tolX = 1e-6, Optimization.ObjectiveFunction<double> fCost = null, double epsk = 1e-8) {
            using (Scope.Enter(x0)) {
                const double muCG = 0.618;
                if (isnull(x0)) { throw new ArgumentNullException("The function arguments must not be null"); }
                // An empty start point returns an empty result of the same size without evaluating
                // anything.
                if (x0.IsEmpty) { return empty<double>(x0.S); }
                if (anyall(isnan(x0)) || anyall(isinf(x0)) || isinf(tol) || isnan(tol)) {
                    throw new ArgumentOutOfRangeException("The argument must not be NaN or inf");
                }
                const double stepSizeMax = 1;
                Array<double> M = x0;
                Array<long> iterCounter = 0;
                double stepsize = stepSizeMax;
                const double epsCG = 1e-4;
                if (gradientFunc == null) { gradientFunc = Optimization.DefaultDerivativeFunction; }
                // gkOld is kept only for the output gradient norm; gk, which shares the first
                // gradient, is what the loop updates.
                Array<double> gkOld = gradientFunc(objfunc, M).T;
                if (isempty(gkOld) || !gkOld.IsVector) { throw new ArgumentException("Gradient function should return a vector. Found: empty / non-vector value"); }
                Array<double> gk = gkOld;
                // Column orientation lets M, steps and gradient differences be stored directly as
                // columns of the history matrices.
                if (M.S[0] == 1) { M = M.T; }
                if (gkOld.S[0] == 1) { gkOld = gkOld.T; }
                // The start gradient's largest magnitude sets the scale for the relative gradient
                // tolerance in the loop test.
                double normGradientMax = maxall(abs(gk)).GetValue(0/*neighter row nor column vector!*/);
                if (!isnull(iterations)) { iterations.a = M; }
                if (!isnull(gradientNorm)) { gradientNorm.a = norm(gkOld, 2); }
                // The first term is multiplied by zero, so for a finite gradient tcost starts as
                // the n-by-n identity.
                Array<double> tcost = max(1, max(abs(gkOld), -1, true)) * 0 + eye(M.Length, M.Length);
                // History depth of six pairs; delx holds steps s and delg holds gradient changes
                // y, one pair per column.
                int loopCounter = 6;
                Array<double> delx = zeros(x0.Length, loopCounter);
                Array<double> delg = zeros(gk.Length, loopCounter);
                Array<double> R = zeros(2 * loopCounter, 2 * loopCounter);
                Array<double> W = zeros(x0.Length, 2 * loopCounter);
                Array<double> R1 = zeros(loopCounter, loopCounter);
                Array<double> Q1 = zeros(loopCounter, loopCounter);
                Array<double> d = gk;
                Array<double> xk = M.C;
                xk[full, 0] = M;
                int memCounter = 0;
                int ind;
                bool fk;
                if (fCost != null) { fk = (bool)(feval(fCost, x0) > epsk); } else { fk = true; }
                do {
                    // Direction choice by size: with 30 unknowns, 30 > 24 selects the two-loop
                    // recursion, while 10 unknowns select Newton-CG with up to 200 inner steps.
                    if (d.Length > 4 * loopCounter) {
                        // lBFGS direction
                        d = twoLoopRecursionAlgorithm(tcost, gk, delx, delg, loopCounter, memCounter, epsk);
                    } else {
                        // Conjugate gradient direction
                        d = newtonCGLineSearch(objfunc, tcost, M, gk.T, epsCG, stepSizeMax, 200);
                    }
                    // Line search
                    stepsize = (double)lineSearchGoldenSection(objfunc, M, d, gk.T, stepSizeMax, epsCG, muCG, 100);
                    Array<double> xnew = M + stepsize * d;
                    gk = gradientFunc(objfunc, xnew).T;
                    // ind is the next free column while fewer than six pairs are stored.
                    ind = memCounter % loopCounter;
                    xk = xnew - M;
                    Array<double> dg = gk - gradientFunc(objfunc, M).T;
                    // Pairs whose s'y is tiny relative to the norm of y are dropped, so neither
                    // the history nor memCounter changes.
                    if (abs(multiply(xk.T, dg)) > eps * norm(dg, 2)) {
                        if (memCounter < loopCounter) {
                            delx[full, ind] = xk;
                            delg[full, ind] = dg;
                        } else {
                            // With the history full, columns shift left and the oldest pair is
                            // discarded, so the newest pair is always in the last column.
                            delx[full, r(0, end-1)] = delx[full, r(1, end)];
                            delg[full, r(0, end-1)] = delg[full, r(1, end)];                           
                            delx[full, end] = xk;
                            delg[full, end] = dg;
                        }
                        memCounter++;
                        //update sums for R1 and Q1
                        for (int i = 0; i < loopCounter; i++) {
                            for (int j = i + 1; j < loopCounter; j++) {
                                // R1 holds s_i'y_j for i<j and Q1 holds s_i'y_i on its diagonal;
                                // unfilled zero columns give zero entries.
                                R1[i,j] = multiply(delx[full,i].T, delg[full,j]);
                            }
                            Q1[i,i] = multiply(delx[full,i].T, delg[full,i]);
                        }
                    }

                    // Scaling gamma = s'y / y'y; NaN or inf means the step or gradient change
                    // vanished, so the loop stops at the new point.
                    Array<double> gammaInit = (ILMath.multiply(xk.T, dg) / ILMath.multiply(dg.T, dg));
                    if (isnan(gammaInit) || isinf(gammaInit)) { M = xnew.C; break; }
                    if (d.Length > 4 * loopCounter) { // L-BFGS
                        tcost = gammaInit * eye(M.Length, M.Length);
                    } else {
                        // W stacks [Y, gamma*S] to form a 12-column low-rank correction of
                        // gamma*I.
                        W.a = horzcat(delg, gammaInit * delx);
                        R[r(0, loopCounter - 1),r(0, loopCounter - 1)] = -Q1;
                        R[r(0, loopCounter - 1),r(loopCounter, end)] = R1.T;
                        R[r(loopCounter, end),r(0, loopCounter - 1)] = R1;
                        R[r(loopCounter, end),r(loopCounter, end)] = gammaInit * multiply(delx.T, delx);
                        // The pseudo-inverse still gives a result when zero history columns make
                        // the block matrix singular.
                        R = pinv(R);
                        tcost = gammaInit * eye(M.Length, M.Length) - ILMath.multiply(W, R, W.T);
                    }
                    // A non-finite tcost ends the search at once, returning xnew without updating
                    // the optional outputs.
                    if (anyall(isnan(tcost)) || anyall(isinf(tcost))) { return xnew; }
                    M = xnew.C;
                    iterCounter = iterCounter + 1L;
                    if (fCost != null) { fk = (bool)(feval(fCost, xnew) > epsk); }
                    if (!isnull(iterations)) {
                        // Writing past the last column enlarges the array, so capacity roughly
                        // doubles rather than growing by one column each iteration.
                        if (iterations.S[1] <= iterCounter + 1) { iterations[0, iterCounter * 2 + 1] = 0; }
                        iterations[full, iterCounter] = M;
                    }
                    if (!isnull(gradientNorm)) {
                        if (gradientNorm.S[1] <= iterCounter + 1) { gradientNorm[0, iterCounter * 2 + 1] = 0; }
                        gradientNorm[full, iterCounter] = ILMath.norm(gk, 2);
                    }
                } while (memCounter < maxIter && fk && norm(gk, Double.PositiveInfinity) >= tol * (1 + normGradientMax) && max(abs(xk / (1 + abs(M))), -1, true) >= tolX);
                // Column 0 holds the start point, so iterations and gradientNorm keep
                // iterCounter+1 columns.
                if (!isnull(iterationCount)) { iterationCount.a = (int)(long)iterCounter; }
                if (!isnull(iterations)) { iterations.a = iterations[full, r(0,iterCounter)]; }
                if (!isnull(gradientNorm)) { gradientNorm.a = gradientNorm[full, r(0, iterCounter)]; }
                return M;
            }
        }

    }
}
