using System;

namespace ILNumerics.Toolboxes {
	/// <summary> Collection of static internal methods to search for a minimum of a scalar function of one or more variables. </summary>
	internal partial class OptimizationInternal {

		#region FMIN function (does not use Optimization Control Classes)

		/// <summary>
		///  This function searches for the minimum of the objective function.
		///  The input problem is assumed to be of the form:
		///      
		///       min.      F(X)
		///        x  
		///       s.t     lowerBound &lt;= X &lt;= upperBound
		///       s.t     h(X) = 0 
		///       s.t     g(X) &lt;= 0 
		///  |-------------------------------------------------------------------
		///  1.  Method:       An outer loop minimizes the Lagrangian function for the current
		///                    penalty parameter rho and the Lagrange multipliers lambda (equality
		///                    constraints) and mu (inequality constraints). Afterwards the multipliers
		///                    and the penalty parameter are updated.
		///                    
		///  |-------------------------------------------------------------------
		///  2.  Arguments:    
		///          objfunc --&gt; Objective function to minimize a.t. <see cref="Optimization.ObjectiveFunction{T}"/>. 
		///                    This should be a function handle for a function which accepts an input array
		///                    of size NVAR (the number of unknown variables), and returns the 
		///                    computed value of the objective function.
		///                    
		///          x0 --&gt; Array of initial values of length NVAR, where NVAR is the number of
		///                    variables to be solved for.
		///                    
		///          lowerBound and upperBound --&gt;  Optional but recommended. Upper and lower bounds
		///                    arrays of length NVAR. The bounds apply independently to each 
		///                    component of the solution vector.
		///                    If not specified, the corresponding elements of the bound array remain
		///                    unbounded.
		///                    
		///          InequalityConstraint, EqualityConstraint --&gt; Optional function handles defining the 
		///                        inequality and equality constraint functions.
		///                        
		///          hessUpdates --&gt; Method used by the unconstrained subproblem solver to obtain the Hessian.
		///          maxIter (optional) --&gt; Maximum number of outer iterations.
		///          tol (optional) --&gt; convergence tolerance parameter for the gradients and the constraints.
		///          tolX (optional) --&gt; tolerance for the distance between subsequent iterates.
		///          gradientNorm (optional) --&gt; output: gradients of the Lagrangian along the solution path.
		///          iterations (optional) --&gt; output: iterates along the solution path.
		///          callback (optional) --&gt; function called after each outer iteration. May cancel the search.
		/// 
		///    |-------------------------------------------------------------------
		///  3.  Return values:    
		///          X      - array which is the approximated local minimum of the input function F
		///                  satisfying the constraints
		/// </summary>
		public static RetArray<double> fmin(
			Optimization.ObjectiveFunction<double> objfunc,
			InArray<double> x0,
			InArray<double> lowerBound = null,
			InArray<double> upperBound = null,
			Optimization.ObjectiveFunction<double> InequalityConstraint = null,
			Optimization.ObjectiveFunction<double> EqualityConstraint = null,
			HessianUpdateMethod hessUpdates = HessianUpdateMethod.BFGS, 
			int maxIter = 500,
			double tol = 1e-8,
			double tolX = 1e-8,
			OutArray<double> gradientNorm = null,
			OutArray<double> iterations = null,
			Optimization.FminIterationCallback<double> callback = null) {
			using (Scope.Enter(x0, lowerBound, upperBound)) {
				#region Intialization
				if (ILMath.isnull(x0)) {
					throw new ArgumentNullException("ILNumerics.fmin: " +
						"The initial guess should not be null. " +
						"Please provide a valid starting vector!");
				}
				if (x0.IsEmpty) {
					// An empty start vector yields an empty result of the same shape without
					// calling the objective.
					return ILMath.empty<double>(x0.S);
				}
				if (ILMath.anyall(ILMath.isnan(x0)) || ILMath.anyall(ILMath.isinf(x0))) {
					throw new ArgumentOutOfRangeException("ILNumerics.fmin: " +
						"The input parameters must not contain any NaN or infinite elements");
				}
				Array<double> l, u;
				if (ILMath.isnull(lowerBound) || lowerBound.IsEmpty) {
					// A missing bound becomes ±double.MaxValue, so projecting onto it leaves a
					// finite x unchanged.
					l = ILMath.array(double.MinValue, x0.S);
				} else {
					if (ILMath.anyall(ILMath.isnan(lowerBound))) {
						throw new ArgumentOutOfRangeException("ILNumerics.fmin: " +
							"The input parameters must not contain any NaN elements");
					}
					l = lowerBound;
				}
				if (ILMath.isnull(upperBound) || upperBound.IsEmpty) {
					u = ILMath.array(double.MaxValue, x0.S);
				} else {
					if (ILMath.anyall(ILMath.isnan(upperBound))) {
						throw new ArgumentOutOfRangeException("ILNumerics.fmin: " +
							"The input parameters must not contain any NaN elements");
					}
					u = upperBound;
				}
				Optimization.ObjectiveFunction<double> IneqConst, EqConst;
				// With no constraint given, a zero vector of x0's size is used, so Phi and the
				// multiplier updates contribute nothing.
				if (InequalityConstraint == null)
					IneqConst = pos => ILMath.zeros<double>(x0.S);
				else
					IneqConst = InequalityConstraint;
				if (EqualityConstraint == null)
					EqConst = pos => ILMath.zeros<double>(x0.S);
				else
					EqConst = EqualityConstraint;

				// SQP Parameters controllable through the function interface
				if(!ILMath.isnull(iterations))
					iterations.a = x0;
				if (!ILMath.isnull(gradientNorm))
					gradientNorm.a = ILMath.empty(2, 0);
				double XTol = tol;									// Threshold for the equality constraint violation
				double TolRho = tol;								// Tolerance of the current subproblem
				double TolLambda = tol;								// Tolerance of the next subproblem
				double lambda_lower_bound = -1e20;					// Lower bound on lambda
				double lambda_upper_bound = 1e20;					// Upper bound on lambda
				double mu_upper_bound = 1e20;						// Upper bound on mu
				double rho_threshold = 10;							// Growth factor of the penalty parameter
				double theta = 0.5;           						// Required decrease of the constraint violation
				double min_penalty_parameter = 1e-8;				// Minimum allowable penalty parameter
				double max_penalty_parameter = 1e8;					// Maximum allowable penalty parameter

				long k = 0;									// Iteration step counter
				// Objective values are computed once here and after each subproblem. They are used
				// only to scale the penalty.
				Array<double> fval = feval(objfunc, x0);
				Array<double> fvalNew = fval.C;
				// This function evaluates the constraints measure used to scale the penalty parameter
				Optimization.ObjectiveFunction<double> PhiEval = pos => PhiFunction(IneqConst, EqConst, pos);
				Array<double> Phival = feval(PhiEval, x0);

				// The initial penalty balances the objective against the constraint measure, using
				// floors of 1. For example, with fval = 100 and Phival = 2 this gives 10 * 100 / 2
				// = 500, which is then clamped to the range [1e-8, 1e8].
				double rhoCandidate = (double)ILMath.max(min_penalty_parameter, 10 * (ILMath.max(1.0, ILMath.abs(fval), true) / ILMath.max(1.0, ILMath.abs(Phival), true)), true);
				double rho0 = Math.Min(rhoCandidate, max_penalty_parameter);
				double rho = rho0;
				Array<double> 
					CEOld	= feval(EqConst, x0),
					CIOld	= feval(IneqConst, x0),
					CI		= CIOld.C,
					CE		= CEOld.C,
					PhivalNew = Phival.C;

				// We need a vector of length the number of equality constraints
				Array<double> lambda0 = ILMath.zeros<double>(CEOld.S);
				Array<double> LMval  = lambda0.C;
				// We need a vector of length the number of inequality constraints
				Array<double> mu0		= ILMath.zeros<double>(CIOld.S);
				Array<double> muval	= mu0.C;

				// Initial argument to the subproblem is the starting estimate for the solution
				Array<double> argSubProblem = x0.C;
				Array<double> xSub = ILMath.zeros<double>(x0.S);

				double optimalityOld = 0;
				double eta = 0;							// Counter of penalty parameter increases
				double etaNew = eta;

				// Projection onto the bounds
				Optimization.ObjectiveFunction<double> projected = pos => Projection(pos, l, u);
				#endregion
				Array<double> GradL = 1.0;
				// A gradient history is requested from the inner solvers only when the callback or
				// the gradientNorm output will consume it.
				bool reportIter = (callback != null || !ILMath.isnull(gradientNorm));
				Array<int> subIterations = 1;
				using (var info = new FminCallbackInfo<double>()) {
					try {
						do {
							#region Lagrange Function
							// The closure reads rho0, lambda0 and mu0 when it runs, so each
							// subproblem minimizes the Lagrangian for the penalty and multipliers
							// stored at the end of the previous outer iteration.
							Optimization.ObjectiveFunction<double> L = pos => Lagrangian(objfunc, pos, rho0, lambda0, mu0, EqualityConstraint, InequalityConstraint);

							Optimization.ObjectiveFunction<double> satisfiesBounds = pos => {
								using (Scope.Enter(pos)) {
									// This measures stationarity under the bounds. It takes a unit
									// gradient step, projects it back onto [l, u] and returns the
									// largest change. The result is zero at a point where every
									// component is either stationary or pushed against an active
									// bound.
									return ILMath.maxall(ILMath.abs(projected(pos - Optimization.DefaultDerivativeFunction.Invoke(L, pos, null).T) - pos));
								}
							};
							#endregion

							switch (hessUpdates) {
							case HessianUpdateMethod.BFGS:
								// fminunc_bfgs_newton	--> BFGS + line search
								xSub = OptimizationInternal.fminunconst_bfgs_newton (
									L, argSubProblem, 500, null, null, null, 
									reportIter ? GradL : null, callback != null ? subIterations : null,
									tol, tolX, satisfiesBounds, TolRho);
								break;
							case HessianUpdateMethod.FiniteDiff:
								// fminunc_bfgs_newton	--> finite differences Hessian + line search
								xSub = OptimizationInternal.fminunconst_bfgs_newton (
									L, argSubProblem, 500, null, hessian, null,
									reportIter ? GradL : null, callback != null ? subIterations : null,
									tol, tolX, satisfiesBounds, TolRho);
								break;
							case HessianUpdateMethod.LBFGS:
								// fminunc_lbfgs_int	--> limited memory BFGS + line search
								xSub = OptimizationInternal.fminunconst_lbfgs_int(
									L, argSubProblem, 500, null, null,
									reportIter ? GradL : null, callback != null ? subIterations : null,
									tol, tolX, satisfiesBounds, TolRho);
								break;
							}
							CI = feval(IneqConst, xSub);
							CE = feval(EqConst, xSub);

							// Reproject the point onto the bounds
							xSub = Projection(xSub, l, u);
							// The measure is evaluated after projecting, so it refers to the point
							// that is actually returned.
							double optimality = (double)feval(satisfiesBounds, xSub);
							double distX = (double)ILMath.norm(xSub - argSubProblem, 2);
							// This is the complementarity residual for the inequalities. Each
							// entry is zero when a constraint is inactive with mu = 0 or active
							// with mu > 0.
							Array<double> CIcompl = ILMath.min(-CI, muval, true);
							double gKT = (double)ILMath.max(ILMath.norm(CIcompl, 1), ILMath.norm(CE, 1), true);
							
							if (!ILMath.isnull(iterations)) {
								// Once the record is full, writing column 2k+1 grows it to about
								// twice the needed width. This avoids growing it on every
								// iteration, and the unused columns are cut off in the finally
								// block.
								if (iterations.S[1] <= k + 1)
									iterations[0, 2 * k + 1] = 0.0;
								iterations[Globals.full, k + 1] = xSub;
							}
							if (!ILMath.isnull(gradientNorm)) {
								if (gradientNorm.S[1] <= k + 1)
									gradientNorm[0, 2*k + 1] = 0.0;
								// The last column of GradL holds the final gradient record from
								// the inner solver for this subproblem.
								gradientNorm[Globals.full, k] = GradL[":;end"];
							}
							if (callback != null) {
								info.IterCount = (int)k;
								info.DistX = distX;
								info.EqConst = CE;
								info.FCost = optimality;
								info.GradL = GradL[":;end"];
								info.IneqConst = CI;
								info.XSub = xSub;
								callback(info);
								if (info.Cancel) {
									// k is incremented before leaving so that the trimming in the
									// finally block keeps the column just written.
									k++;
									break;
								}
							}
							#region Convergence Check
							// Iteration stops when one of three things holds: the step and the
							// stationarity measure are both small, the step is exactly zero, or
							// the step is small and the measure has stalled. Even then a solution
							// is accepted only if the constraint checks below also pass.
							if (((distX < tolX) && (optimality < TolLambda)) ||
								((distX == 0) || ((distX < tolX) && (optimalityOld == optimality)))) {
								bool test3ConvCrit = true;
								if (EqualityConstraint != null) {
									test3ConvCrit &= ILMath.maxall(ILMath.abs(CE)).GetValue(0) < XTol;
								}
								if (test3ConvCrit && InequalityConstraint != null) {
									test3ConvCrit &= ILMath.maxall(CI).GetValue(0) <= tol * Math.Sqrt(gKT);
								}
								if (test3ConvCrit) {
									// k is incremented here so the trimmed history includes this
									// last iterate.
									k++;
									return xSub;
								}
							}
							#endregion
							PhivalNew = feval(PhiEval, xSub);
							fvalNew = feval(objfunc, xSub);

							#region Evaluate KT conditions
							LMval  = lambda0 + rho0 * CE; 
							muval	= ILMath.max(mu0 + rho0 * CI, 0.0, true); // Projection
							#endregion

							// This sets the tolerance for the next subproblem. For example, with
							// TolRho = 1e-2 and optimality = 1e-3 it gives min(1e-3, 5e-4) = 5e-4,
							// which is never allowed to fall below XTol.
							TolLambda = Math.Max(XTol, Math.Min(0.1 * TolRho, theta * optimality));

							#region Rho & Constraint Update
							// The first outer iteration only recomputes the penalty scaling from
							// the new point. The adaptive increase logic starts from the second
							// iteration.
							if (k == 0) {
								eta = 0;
								rhoCandidate = (double)ILMath.max(min_penalty_parameter, 10 * (ILMath.max(1.0, ILMath.abs(fvalNew), true) / ILMath.max(1.0, ILMath.abs(PhivalNew), true)), true);
								rho = Math.Min(rhoCandidate, max_penalty_parameter);
							} else {
								if ((bool)(ILMath.max(ILMath.norm(ILMath.max(CE, 0.0, true), 2), ILMath.max(ILMath.norm(CI, 2), ILMath.norm(CIcompl, 2), true), true) > tol)) {
									etaNew = eta;
								} else if ((bool)(ILMath.max(ILMath.norm(ILMath.max(CIOld, 0.0, true), 2), ILMath.max(ILMath.norm(CEOld, 2), ILMath.norm(ILMath.min(-CIOld, mu0, true), 2), true), true) <= tol) && (optimalityOld > TolRho)) {
									etaNew = eta + 1;
									// Each increase of eta narrows the allowed penalty range. For
									// eta = 1, rhoLow is 1e-7 and rhoHigh is 1e7; rhoLow is capped
									// at 1 and rhoHigh never falls below 1.
									double rhoLow = Math.Min(Math.Pow(rho_threshold, etaNew) * min_penalty_parameter, 1);
									double rhoHigh = Math.Max(Math.Pow(rho_threshold, -etaNew) * max_penalty_parameter, 1);
									rhoCandidate = (double)ILMath.max(rhoLow, 10 * (ILMath.max(1.0, ILMath.abs(fvalNew), true) / ILMath.max(1.0, ILMath.abs(PhivalNew), true)), true);
									rho = Math.Min(Math.Min(rhoCandidate, rhoHigh), rho0);
								} else {
									rho = rho0;
									etaNew = eta;
								}

								// The penalty is kept only if the constraint violation has at
								// least halved (theta = 0.5) compared with the previous outer
								// iteration.
								if ((bool)(ILMath.max(ILMath.norm(CE, 2), ILMath.norm(CIcompl, 2), true) <= theta *
									ILMath.max(ILMath.norm(CEOld, 2), ILMath.norm(ILMath.min(-CIOld, mu0, true), 2), true))) {
									// sufficient decrease of the constraint violation
									rho = rho0;
								} else {
									// Otherwise the penalty grows by a factor of 10, and it is at
									// least 10^eta * 1e-8.
									rho = Math.Max(rho_threshold * rho0, Math.Pow(rho_threshold, etaNew) * min_penalty_parameter);
								}
							}

							// Multiplier updates
							LMval = ILMath.max(lambda_lower_bound, ILMath.min(lambda_upper_bound, lambda0 + rho * CE, true), true);
							muval = ILMath.max(0.0, ILMath.min(mu_upper_bound, mu0 + rho * CI, true), true);
							k++;

							rho0 = rho;
							fval = fvalNew;
							CIOld = CI;
							CEOld = CE;
							Phival = PhivalNew;
							// The assignment is in place, so the same lambda0 and mu0 arrays are
							// reused, and the Lagrangian built in the next iteration reads the new
							// values.
							lambda0.a = LMval;
							mu0.a = muval;
							eta = etaNew;
							argSubProblem = xSub;
							optimalityOld = optimality;
							TolRho = TolLambda;
							#endregion
						} while (k <= maxIter);
					} finally {
						if (!ILMath.isnull(iterations))
							iterations.a = iterations[Globals.full, Globals.r(0, k)];
						// The gradient history has one column fewer than the iterates because
						// column 0 of iterations holds x0.
						if (!ILMath.isnull(gradientNorm))
							gradientNorm.a = gradientNorm[Globals.full, Globals.r(0, k - 1)];
					}
				}
				// This is reached after maxIter outer iterations or after a cancel. On a cancel it
				// returns the previous starting point, not the xSub that was just reported.
				return argSubProblem;
			}
		}

		#endregion
	}
}
