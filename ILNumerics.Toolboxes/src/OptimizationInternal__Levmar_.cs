using System;
using System.Runtime.InteropServices;

namespace ILNumerics.Toolboxes {
  /// <summary>
  /// Cdecl must match the native MINPACK export. The delegate instances also have to stay alive for
  /// the whole native call.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  unsafe delegate void lmder_callback(ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref int iflag);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  unsafe delegate void lmder_callbackf(ref int m, ref int n, float* x, float* fvec, float* fjac, ref int ldfjac, ref int iflag);
  [System.Security.SuppressUnmanagedCodeSecurity]
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  unsafe delegate void lmdif_callback(ref int m, ref int n, double* x, double* fvec, ref int iflag);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  [System.Security.SuppressUnmanagedCodeSecurity]
  unsafe delegate void lmdif_callbackf(ref int m, ref int n, float* x, float* fvec, ref int iflag);
  
  
  /// <summary>
  /// Wraps MINPACK lmder and lmdif for double precision. The constructor runs the whole solve and
  /// the properties then report the results.
  /// </summary>
  class ILLevmar : OptimizationInternal, System.IDisposable
  {
    #region DLL imports - double 
    [DllImport("minpack", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LMDIF1")]
    //______________________________________________________________________
    // void lmdif1_(fcn *, int *m, int *n, double *x, double *fvec, double *tol,
    // int *info, int *iwa, double *wa, int *lwa)
    static extern unsafe void lmdif1(lmdif_callback func, 
      ref int m, 
      ref int n, 
      double* x, 
      double* fvec, 
      ref double tol, 
      ref int info, 
      int[] iwa, 
      double[] wa, 
      ref int lwa);

    [DllImport("minpack", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LMDIF")]
    //______________________________________________________________________
    // void lmdif_(fcn *, int *m, int *n, double *x, double *fvec, double * ftol,
    // double *xtol, double *gtol, int *maxfev, double *epsfcn, double *diag,
    // int *mode, double *factor, int *nprint, int *info, int *nfev, double * fjac,
    // int * ldfjac, int * ipvt, double *qtf, double *wa1, double *wa2, double *wa3, 
    // double *wa4)
    static extern unsafe void lmdif(lmdif_callback func, 
      ref int m, 
      ref int n, 
      double* x, 
      double* fvec, 
      ref double ftol, 
      ref double xtol,
      ref double gtol,
      ref int maxfev,
      ref double epsfcn,
      double* diag,
      ref int mode,
      ref double factor,
      ref int nprint,
      ref int info,
      ref int nfev,
      double* fjac,
      ref int ldfjac,
      int* ipvt,
      double* qtf,
      double* wa1,
      double* wa2,
      double* wa3,
      double* wa4);

    [DllImport("minpack", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LMDER1")]
    //______________________________________________________________________
    // void lmder1_(fcn *, int *m, int *n, double *x, double *fvec, double *fjac,
    // int *ldfjac, double *tol, int *info, int *ipvt, double *wa, int * lwa)
    static extern unsafe void lmder1(lmder_callback fcn,
        ref int m,
        ref int n, 
        double* x, 
        double* fvec, 
        double* fjac,
        ref int ldfjac,
        ref double *tol,
        ref int info, 
        int *ipvt, 
        double *wa, 
        ref int lwa);

    [DllImport("minpack", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LMDER")]
    //______________________________________________________________________
    // void lmder_(fcn *, int *m, int *n, double *x, double *fvec, double *fjac,
    // int *ldfjac, double *ftol, double *xtol, double *gtol, int *maxfev, 
    // double *diag, int *mode, double *factor, int *nprint, int *info, int *nfev, 
    // int *njev, int *ipvt, double *qtf, double *wa1, double *wa2, double *wa3, 
    // double *wa4)
    static extern unsafe void lmder(lmder_callback fcn, 
      ref int m, 
      ref int n, 
      double* x,
      double* fvec,
      double* fjac, 
      ref int ldfjac,
      ref double ftol,
      ref double xtol,
      ref double gtol,
      ref int maxfev,
      double* diag,
      ref int mode,
      ref double factor,
      ref int nprint,
      ref int info,
      ref int nfev,
      ref int njev,
      int* ipvt,
      double* qtf,
      double* wa1,
      double* wa2,
      double* wa3,
      double* wa4);
    #endregion
    #region DLL imports - single
    [DllImport("sminpack", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LMDIF1")]
    //______________________________________________________________________
    // void lmdif1_(fcn *, int *m, int *n, double *x, double *fvec, double *tol,
    // int *info, int *iwa, double *wa, int *lwa)
    static extern unsafe void lmdif1f(lmdif_callbackf func,
      ref int m,
      ref int n,
      float* x,
      ref float* fvec,
      ref float tol,
      ref int info,
      int[] iwa,
      float[] wa,
      ref int lwa);

    [DllImport("sminpack", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LMDIF")]
    //______________________________________________________________________
    // void lmdif_(fcn *, int *m, int *n, double *x, double *fvec, double * ftol,
    // double *xtol, double *gtol, int *maxfev, double *epsfcn, double *diag,
    // int *mode, double *factor, int *nprint, int *info, int *nfev, double * fjac,
    // int * ldfjac, int * ipvt, double *qtf, double *wa1, double *wa2, double *wa3, 
    // double *wa4)
    static extern unsafe void lmdif(lmdif_callback func,
      ref int m,
      ref int n,
      float* x,
      float* fvec,
      ref float ftol,
      ref float xtol,
      ref float gtol,
      ref int maxfev,
      ref float epsfcn,
      float* diag,
      ref int mode,
      float* factor,
      ref int nprint,
      ref int info,
      ref int nfev,
      float* fjac,
      ref int ldfjac,
      int* ipvt,
      float* qtf,
      float* wa1,
      float* wa2,
      float* wa3,
      float* wa4);

    [DllImport("sminpack", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LMDER1")]
    //______________________________________________________________________
    // void lmder1_(fcn *, int *m, int *n, double *x, double *fvec, double *fjac,
    // int *ldfjac, double *tol, int *info, int *ipvt, double *wa, int * lwa)
    static extern unsafe void lmder1(lmder_callbackf fcn,
        ref int m,
        ref int n,
        float* x,
        float* fvec,
        float* fjac,
        ref int ldfjac,
        ref float* tol,
        ref int info,
        int* ipvt,
        float* wa,
        ref int lwa);

    [DllImport("sminpack", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LMDER")]
    //______________________________________________________________________
    // void lmder_(fcn *, int *m, int *n, double *x, double *fvec, double *fjac,
    // int *ldfjac, double *ftol, double *xtol, double *gtol, int *maxfev, 
    // double *diag, int *mode, double *factor, int *nprint, int *info, int *nfev, 
    // int *njev, int *ipvt, double *qtf, double *wa1, double *wa2, double *wa3, 
    // double *wa4)
    static extern unsafe void lmder(lmder_callbackf fcn,
      ref int m,
      ref int n,
      float* x,
      float* fvec,
      float* fjac,
      ref int ldfjac,
      ref float ftol,
      ref float xtol,
      ref float gtol,
      ref int maxfev,
      float* diag,
      ref int mode,
      ref float factor,
      ref int nprint,
      ref int info,
      ref int nfev,
      ref int njev,
      int* ipvt,
      float* qtf,
      float* wa1,
      float* wa2,
      float* wa3,
      float* wa4);
    #endregion

    public ILRetArray<double> Solution { get { return m_solution; } }
    public ILRetArray<double> GradientNorms { get {
      if (!m_trackIterations) return ILMath.empty<double>();
      // Returns columns 0 to m_iterCount and leaves out the unused columns left by the doubling
      // growth in AddIteration.
      return m_gradientNorms[ILMath.full, ILMath.r(0.0, (double)m_iterCount)];
    } }
    public ILRetArray<double> Iterations { get {
      if (!m_trackIterations) return ILMath.empty<double>();
      // Cuts off the spare columns that come from growing the array by doubling.
      return m_iterations[ILMath.full, ILMath.r(0.0, (double)m_iterCount)];
    } }
    public int FuncEvalCount { get { return m_funcEvalCount; }}
    public ILRetArray<double> Residuals { get { return m_Fx; } }
    public int IterationCount { get { return m_iterCount; } }


    ILArray<double> m_solution = ILMath.localMember<double>();
    ILArray<double> m_iterations = ILMath.localMember<double>();
    ILArray<double> m_gradientNorms = ILMath.localMember<double>();
    ILArray<double> m_pos = ILMath.localMember<double>();
    ILArray<double> m_Fx = ILMath.localMember<double>();
    double[] m_FxArr;
    double[] m_posArr;
    bool m_trackIterations;
    int m_funcEvalCount;
    int m_iterCount;
    Optimization.ObjectiveFunction<double> m_callbackObjFunc;
    Optimization.DerivativeFunction<double> m_callbackJacobian;


    public ILLevmar(Optimization.ObjectiveFunction<double> objFunc,
      ILInArray<double> x0,
      Optimization.DerivativeFunction<double> jacobianFunc = null,
      int maxIter = 200,
      bool trackIterations = false,
      double tol = 1e-8,
      double tolf = 1e-8) {
        using (ILScope.Enter(x0)){
      if (objFunc == null) 
        throw new System.ArgumentException("objfunc must define a function with a system of nonlinear equations. See documentation!");
      if (ILMath.isnull(x0))
        throw new System.ArgumentException("input x0 must not be null.");
      if (ILMath.anyall(ILMath.isnan(x0)) || ILMath.anyall(ILMath.isinf(x0)))
        throw new System.ArgumentOutOfRangeException("The initial solution estimate must not be NaN or inf.");
      if (tol < 0.0 || Double.IsNaN(tol) || Double.IsInfinity(tol) )
        throw new System.ArgumentOutOfRangeException("The error tolerance 'tol' must be a non-negative number.");
      if (tol < 0.0 || Double.IsNaN(tol) || Double.IsInfinity(tol) )
        throw new System.ArgumentOutOfRangeException("The error tolerance 'tolf' must be a non-negative number.");
      // Seeds the iteration store with x0 as its first column, so the width of that column sets
      // the row count for every position stored later.
      m_iterations.a = x0;
      // A scalar seed gives the norm store one row, which AddGradientNorm then widens by doubling.
      m_gradientNorms.a = -1;
      // With an empty x0 the method returns early. Solution, Residuals and the counters keep their
      // defaults and the native routine is never called.
      if (ILMath.isempty(x0)) return;
      m_trackIterations = trackIterations;
      // The first evaluation fixes m, the number of equations, so objFunc must return the same
      // length at every later position.
      m_Fx.a = objFunc(x0);
      m_pos.a = x0;
      if (jacobianFunc != null) {
        m_callbackJacobian = jacobianFunc;
        // m: number of function equations. Get it from F(x0):
        int m = (int)m_Fx.Length;
        // number of variables: number of elem. of x0:
        int n = (int)x0.Length; 
        // Example: maxIter 200 with n 3 gives maxfev 800.
        int maxfev = maxIter * (int)(n + 1);
        int mode = 1;   // 1: variables scaled with internal scaling vector, 2: scaling is provided in 'diag'
        // nprint 0 turns off the iflag 0 calls, so m_iterCount stays at -1 and no iterations are
        // recorded.
        int nprint = trackIterations ? 1 : 0;
        int nfev = 0;
        int njev = 0;
        int ldfjac = m; // leading dimension of 'fjac', ldfjac >= m
        int info = 0;   // return status of optimization algorithm
        int[] ipivot = ILMath.New<int>(n);    // integer output array, we don't need that here.
        
        double[] wa = ILMath.New<double>(n);
        double[] fjac = ILMath.New<double>(m * n);
        double[] diag = ILMath.New<double>(n);
        double[] qtf = ILMath.New<double>(n);
        double[] wa2 = ILMath.New<double>(n);
        double[] wa3 = ILMath.New<double>(n);
        double[] wa4 = ILMath.New<double>(m);

        // Initial step bound factor. 100 is the value MINPACK recommends by default.
        double factor = 100.0;
        double ftol = tolf;
        // A gtol of 0 turns off the gradient-orthogonality test, so only ftol, xtol and maxfev can
        // stop the run.
        double gtol = 0.0;
        double xtol = tol; 
        // Starts at -1 so the first iflag 0 callback lifts it to 0, which is the column index of
        // that first iteration.
        m_iterCount = -1;
        try {
          m_FxArr = m_Fx.GetArrayForWrite();
          m_posArr = m_pos.GetArrayForWrite();
          unsafe {
            // The pinned buffers must stay fixed for the whole native call, since the callbacks
            // write into m_posArr and m_FxArr while lmder is running.
            fixed (double* ppos = m_posArr) 
            fixed (double* pFxArr = m_FxArr)
            fixed (int* pipvt = ipivot) fixed (double* pqtf = qtf) 
            fixed (double* pwa1 = wa) fixed (double* pwa2 = wa2) fixed (double* pwa3 = wa3) 
            fixed (double *pwa4 = wa4)
            fixed (double* pfjac = fjac) fixed (double *pdiag = diag) { 
              // Must be set before the native call, because the callbacks read this field.
              m_callbackObjFunc = objFunc;
              // Native code writes the solution straight into m_posArr through ppos, so m_pos
              // holds the result after the call and m_solution just takes it over.
              lmder(lmder_callbackFunc, ref m, ref n, ppos, pFxArr, pfjac, ref ldfjac,
                  ref ftol, ref xtol, ref gtol, ref maxfev, pdiag,
                  ref mode, ref factor, ref nprint, ref info, ref nfev, ref njev, pipvt, pqtf,
                  pwa1, pwa2, pwa3, pwa4);
              // After the call m_pos holds the final parameters, which are copied from native
              // memory through the pinned m_posArr.
              m_solution.a = m_pos;
              m_funcEvalCount = nfev;
            }
          }
        } finally {
          ILMath.free(wa);
          ILMath.free(fjac);
          ILMath.free(diag);
          ILMath.free(qtf);
          ILMath.free(wa2);
          ILMath.free(wa3);
          ILMath.free(wa4);
          ILMath.free(ipivot);
        }
      } else { // no jacobian given: use levenberg_marquardt_...
        // m: number of function equations. Get it from F(x0):
        int m = (int)m_Fx.Length;
        // number of variables: number of elem. of x0:
        int n = (int)x0.Length; 
        int maxfev = maxIter * (int)(n + 1);
        int mode = 1;
        int nprint = trackIterations ? 1 : 0;
        int nfev = 0;
        int ldfjac = m; // number of Fx
        int info = 0;
        int[] ipivot = ILMath.New<int>(n);

        double factor = 100.0;
        double ftol = tolf;
        double gtol = 0.0;
        double xtol = tol; 
        // Machine epsilon is used as the relative step for the forward-difference Jacobian in
        // lmdif.
        double epsfcn = ILMath.eps;
        m_iterCount = -1;

        double[] diag = ILMath.New<double>(n);
        // The Jacobian is m by n, stored column-major with leading dimension ldfjac, which is m
        // here.
        double[] fjac = ILMath.New<double>(ldfjac * n);
        double[] qtf = ILMath.New<double>(n);
        double[] wa1 = ILMath.New<double>(n);
        double[] wa2 = ILMath.New<double>(n);
        double[] wa3 = ILMath.New<double>(n);
        double[] wa4 = ILMath.New<double>(m);
        try {
          m_FxArr = m_Fx.GetArrayForWrite();
          m_posArr = m_pos.GetArrayForWrite();
          unsafe {
            fixed (double *ppos = m_posArr, pFxArr = m_FxArr, pdiag = diag, pfjac = fjac, pqtf = qtf,
                   pwa1 = wa1, pwa2 = wa2, pwa3 = wa3, pwa4 = wa4) 
            fixed (int* pipvt = ipivot) {
              m_callbackObjFunc = objFunc;
              lmdif(lmdif_callbackFunc, ref m, ref n, ppos, pFxArr, ref ftol, ref xtol, 
                  ref gtol, ref maxfev, ref epsfcn, pdiag, ref mode,
                  ref factor, ref nprint, ref info, ref nfev, pfjac, ref ldfjac, pipvt,
                  pqtf, pwa1, pwa2, pwa3, pwa4);
              m_solution.a = m_pos;
              m_funcEvalCount = nfev;
            }
          }
        } finally {
          ILMath.free(diag);
          ILMath.free(fjac);
          ILMath.free(qtf);
          ILMath.free(wa1);
          ILMath.free(wa2);
          ILMath.free(wa3);
          ILMath.free(wa4);
          ILMath.free(ipivot);
        }
      }
    }
  }

  public void Dispose() {
    // m_gradientNorms is not disposed here.
    if (!ILMath.isnull(m_solution)) m_solution.Dispose();
    if (!ILMath.isnull(m_iterations)) m_iterations.Dispose();
    if (!ILMath.isnull(m_pos)) m_pos.Dispose();
    if (!ILMath.isnull(m_Fx)) m_Fx.Dispose();
  }

  private unsafe void lmdif_callbackFunc(ref int m, ref int n, double* x, double* fvec, ref int iflag) {
    using (ILScope.Enter()) {
      // copy x to a double array, which can be accessed through ILArray
      System.Runtime.InteropServices.Marshal.Copy((IntPtr)x, m_posArr, 0, n);
      // With nprint set to 1 the routine calls back with iflag 0 at the start of each iteration,
      // and nothing is written to fvec on that call.
      if (iflag == 0) { // start of new iteration
        m_iterCount++;
        if (m_trackIterations) {
          AddIteration();
          // With no user Jacobian, the gradient norm for tracking is taken from
          // Optimization.jacobian_fast.
          AddGradientNorm(Optimization.jacobian_fast);
        }
      } else { // evaluate function at current position
        // The objective is evaluated at m_pos, which shares storage with m_posArr that was just
        // filled from x.
        ILArray<double> fx = m_callbackObjFunc(m_pos); 
        System.Runtime.InteropServices.Marshal.Copy(fx.GetArrayForRead(), 0, (IntPtr)fvec, m);
      }
    }
  }

  private unsafe void lmder_callbackFunc(ref int m, ref int n, 
    double* x , double* fvec , double* fjac , ref int ldfjac , ref int iflag ) {
    using (ILScope.Enter()) {
      switch (iflag) {
        case 0: // start of new iteration
          m_iterCount++;
          if (m_trackIterations) {
            // The position is copied only when it is being recorded, because case 1 and case 2
            // copy x themselves.
            System.Runtime.InteropServices.Marshal.Copy((IntPtr)x, m_posArr, 0, n);
            AddIteration();
            AddGradientNorm(m_callbackJacobian);
          } break;
        case 1: // evaluate function at current position
          // copy x to a double array, which can be accessed through ILArray
          System.Runtime.InteropServices.Marshal.Copy((IntPtr)x, m_posArr, 0, n);
          ILArray<double> fx = m_callbackObjFunc(m_pos); 
          System.Runtime.InteropServices.Marshal.Copy(fx.GetArrayForRead(), 0, (IntPtr)fvec, m);
          break;
        case 2: // evaluate jacobian
          // copy x to a double array, which can be accessed through ILArray
          System.Runtime.InteropServices.Marshal.Copy((IntPtr)x, m_posArr, 0, n);
          // Copies the current residuals into m_Fx so the Jacobian function can reuse F(x) and
          // skip another evaluation.
          System.Runtime.InteropServices.Marshal.Copy((IntPtr)fvec, m_FxArr, 0, m);
          ILArray<double> jac = m_callbackJacobian(m_callbackObjFunc, m_pos, m_Fx);
          // Copies m*n values in the order the array returns them, and MINPACK reads fjac
          // column-major with leading dimension ldfjac = m.
          System.Runtime.InteropServices.Marshal.Copy(jac.GetArrayForRead(), 0, (IntPtr)fjac, m * n);
          break;
      }
    }
  }

  void AddIteration() {
    // Capacity doubles by concatenating the array with itself. A width of 1 grows to 2, 4, 8 and
    // so on, and the old columns are overwritten later.
    if (ILMath.isempty(m_iterations) || m_iterations.S[1] <= m_iterCount) {
      m_iterations.a = ILMath.horzcat(m_iterations, m_iterations);
    }
    m_iterations[":", (double)m_iterCount] = m_pos;
  }

  void AddGradientNorm(Optimization.DerivativeFunction<double> func) {
    if (ILMath.isempty(m_gradientNorms) || m_gradientNorms.S[1] <= m_iterCount) {
      m_gradientNorms.a = ILMath.horzcat(m_gradientNorms, m_gradientNorms);
    }
    // Passes null for F(x), so the derivative function has to compute the residuals itself.
    m_gradientNorms[":", (double)m_iterCount] = ILMath.norm(func(m_callbackObjFunc, m_pos, null));
  }

  }
} 
