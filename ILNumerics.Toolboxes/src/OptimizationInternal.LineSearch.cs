using System;
using ILNumerics;
using ILNumerics.Core;
using System.Security;
using static ILNumerics.Globals;


namespace ILNumerics.Toolboxes {
    /// <summary>
    /// Manages all internal computations that should be transparent to the user (his optimization strategies)
    /// </summary>
    partial class OptimizationInternal {

        #region Linesearch
        /// <summary>
        /// Computes a step size that satisfies the Armijo condition by using a golden section search
        /// </summary>
        /// <param name="func">objective function</param>
        /// <param name="xsearchline">current point</param>
        /// <param name="pK">search direction</param>
        /// <param name="gradk">gradient at the current point</param>
        /// <param name="alpha">start value for step size</param>
        /// <returns>step size that satisfies the Armijo condition, or the best step size found</returns>
        static RetArray<double> lineSearchGoldenSection(Optimization.ObjectiveFunction<double> func, InArray<double> xsearchline, InArray<double> pK, InArray<double> gradk, double alpha = 1, double beta = 0.0001, double rho = 0.618, int nb = 100, OutArray<int> nFct = null)
        {
            using var _ = Scope.Enter(xsearchline, pK, gradk);
            // Step 0: Initialization
            Array<double> xk = xsearchline.C, search = pK.C;
            if (xk.S[0] == 1) {
				xk = xk.T;
			}
			if (search.S[0] == 1) {
				search = search.T;
			}
            Array<double> x0 = xk.C;
            
			double stepSize = alpha;
            Array<double> gradV = gradk.C;
			// slope_start_LS is the directional derivative scaled by beta; multiply requires gradV
			// to be a row vector matching the column vector search.
			double slope_start_LS = beta * ILMath.multiply(gradV, search);

            Array<double> x1 = xk + stepSize * search;
			double y0 = feval(func, xk);
        	double Atermination = stepSize * slope_start_LS + y0;
			double y1 = feval(func, x1);
			// Accepting the full start step avoids the golden-section search whenever it already
			// gives sufficient decrease below the linear model y0 + alpha*beta*slope.
			if (Atermination > y1){
				return alpha;
			}
            // Step 1: Initial Parameters
			double a0 = 0, b0 = 1;  // a = lower bound, b = upper bound
			// The search bracket is [0,1] in units of the search direction regardless of alpha;
			// with rho = 0.618, t = 0.382 and s = 0.618.
			double t = a0 + (1 - rho) * (b0 - a0);
			double s = a0 + (rho) * (b0 - a0);
			double et = feval(func, x0 + t * search);
			double es = feval(func, x0 + s * search);

			// Changes in Golden Section
			Array<double> mt = ILMath.zeros(nb + 1, 1);
			Array<double> mf = ILMath.zeros(nb + 1, 1);
			// Slots 0 to 2 hold the start step and the two first interior points, so the loop
			// fills slots 3 through nb.
			mt[0] = alpha;
			mf[0] = y1;
			mt[1] = t;
			mt[2] = s;
            mf[1] = et;
			mf[2] = es;

            // Step 2: Iteration with Golden Section Procedure
            for (int i = 3; i <=nb;i++){
                // Only one new function value is needed per iteration because the surviving
                // interior point is reused; this relies on rho being the golden ratio.
                if (et > es){
                    a0 = t;
                    t = s;
                    et = es;
                    s = a0 + rho * (b0 - a0);
                    es = feval(func, x0 + s * search);
					mt[i] = s;
                    mf[i] = es;
                }else{
					b0 = s;
                    s = t;
                    es = et;
                    t = a0 + (1 - rho) * (b0 - a0);
                    et  = feval(func, x0 + t * search);
					mt[i] = t;
					mf[i] = et;
            }
            stepSize = s;
			// Nur die handelsübliche Armijo-Bedingung

					Atermination = stepSize * slope_start_LS + y0;
					y1 = es;
					// Wolfes-Backtracking-Terminierungsbedingung
					if (Atermination > y1){
						return stepSize;
					}
            }
			Array<long> index = 1;
			// The golden-section loop ended without meeting the Armijo condition, so the step with
			// the lowest recorded function value is returned instead.
			ILMath.min(mf, index);
			return (double)mt[index];

        }
		#endregion
		#region BFGS
        // Compute new Hessian Matrix (BFGS)
		static RetArray<double> HessianBFGS(InArray<double> Bk, InArray<double> yk, InArray<double> sk)
        {
            using var _ = Scope.Enter(Bk, yk, sk);
            // Assign target variable
			return Bk + ILMath.multiply(yk, yk.T)/(ILMath.multiply(yk.T, sk)) - (ILMath.multiply(ILMath.multiply(Bk, sk, sk.T), Bk) / ILMath.multiply(sk.T, Bk, sk));
		}
        #endregion


        #region AugmentedLagrangian

		/// <summary>
		/// compute the Lagrangian for constraint optimization problems
		/// </summary>
		/// <param name="function"> the objective function</param>
		/// <param name="x">parameter vector</param>
		/// <param name="rhok">Penalty parameter</param>
		/// <param name="lambdak">parameter for equality constraint</param>
		/// <param name="muk">parameter for inequality constraint</param>
		/// <param name="EquConst">equality constraints</param>
		/// <param name="IneqConst">inequality constraints</param>
		/// <returns> Lagrangian at x </returns>
		static RetArray<double> Lagrangian(Optimization.ObjectiveFunction<double> function, InArray<double> x, InArray<double> rhok, InArray<double> lambdak = null, InArray<double> muk = null, Optimization.ObjectiveFunction<double> EquConst = null, Optimization.ObjectiveFunction<double> IneqConst = null)
		{
			using var _ = Scope.Enter(x, rhok, lambdak, muk);
			// for non linear programming 
			Array<double> auxVec = 0;
			Array<double> Lfunc = feval(function, x);

			if (IneqConst != null && !(ILMath.isnull(muk))) {
				// Inequality constraints only contribute where g(x) + mu/rho is positive.
				auxVec = ILMath.max((feval(IneqConst, x) + (muk / rhok)), 0);
				Lfunc = Lfunc + (rhok * 0.5) * ILMath.sumall(auxVec * auxVec);
			}

			if (EquConst != null && !(ILMath.isnull(lambdak))) {
				auxVec = feval(EquConst, x) + (lambdak / rhok);
				Lfunc = Lfunc + (rhok * 0.5) * ILMath.sumall(auxVec * auxVec);
			}

			return Lfunc;
		}


        // Finite Differences Verfahren: Vorw. Differenzenquot.
        static double StepsizeComputation(Optimization.ObjectiveFunction<double> objfunc, InArray<double> fx, int ej, InArray<double> x)
        {
            using var _ = Scope.Enter(fx, x);
			double sqrt, factor;
			sqrt = (ILMath.sqrt(eps));
			// The exponent is rounded so the trial step is a power of two, e.g. eps^(1/3) with
			// norm(x,1) = 0 gives about 2^-17.
			factor = (ILMath.log(ILMath.pow(eps, 0.333333) * ILMath.pow(1 + ILMath.norm(x, 1), 0.333333)) / ILMath.log(2));
            factor = ILMath.pow(2, ILMath.round(factor));

			double h = ILMath.min(factor, sqrt);
			h = h * (1 + ILMath.norm(x, 1));

			// h2 is scaled by the size of the function value instead of x, giving a second
			// candidate when h is too small to change f.
			double h2 = ILMath.min(factor, sqrt) * (1 + ILMath.norm(fx, 1));

			// Tragen Sie den Wert x(j) + h in den j-ten Eintrag von e ein.
			Array<double> xx = x.C;
			xx.SetValue(xx.GetValue(ej)+h, ej);

			double F = ILMath.norm(feval(objfunc, xx));

			// The second increment is added on top of the first, so xx differs from x by h + h2 in
			// entry ej.
			xx.SetValue(xx.GetValue(ej)+h2, ej);

			double F2 = ILMath.norm(feval(objfunc, xx));
            // Number type compromise
            // If h compromises the number format, then the second increment is used
			if (ILMath.norm(fx)==F && ILMath.norm(fx) != F2) {
				return h2;
			}
			return h;
        }

        /// <summary>
        /// Project x to feasible set w.r.t. the bounds
        /// </summary>
        /// <param name="x">current unfeasible point</param>
        /// <param name="l">lower bound</param>
        /// <param name="u">upper bound</param>
        /// <returns>Projection of x w.r.t. the bounds</returns>
        static RetArray<double> Projection(InArray<double> x, InArray<double> l, InArray<double> u)
        {
            using var _ = Scope.Enter(x, l, u);
			if (!x.S.IsSameSize(l.S) || !x.S.IsSameSize(u.S))
			{
				throw new ArgumentOutOfRangeException("ILNumerics.fmin: The lower and uper bound arguments  should have the same size as x");
			}

			// check bound consistency
			Array<double> tmp = ILMath.min(l, u);

        	// Each entry of x is clamped into [min(l,u), max(l,u)].
        	return ILMath.min(ILMath.max(l, u), ILMath.max(tmp, x));
        }

		#endregion
    }
}
