using System;
using System.Diagnostics;
using System.ComponentModel;
using Func = ILNumerics.Toolboxes.Optimization.ObjectiveFunction<double>;
using JacFunc = ILNumerics.Toolboxes.Optimization.DerivativeFunction<double>;
using ILNumerics.F2NET;
using System.IO;
using ILNumerics.Core;
using ILNumerics.Core.MemoryLayer;
using System.Security;
using static ILNumerics.ILMath;
using static ILNumerics.Globals;


namespace ILNumerics.Toolboxes {

    /// <summary>
    /// Implements the levmar (levenberg-marquardt algorithm) optimization method. 
    /// </summary>
    /// <seealso cref="Levmar.Levmar(Func, InArray{double}, JacFunc, int, bool, double, double)"/>
    [SecuritySafeCritical]
    unsafe class Levmar : OptimizationInternal, IDisposable {

        static s_lmdif1_dlg s_lmdif1 = F2NET.SMINPACK.lmdif1;
        static s_lmdif_dlg s_lmdif = F2NET.SMINPACK.lmdif;
        static s_lmder1_dlg s_lmder1 = F2NET.SMINPACK.lmder1;
        static s_lmder_dlg s_lmder = F2NET.SMINPACK.lmder;

        static d_lmdif1_dlg d_lmdif1 = F2NET.MINPACK.lmdif1;
        static d_lmdif_dlg d_lmdif = F2NET.MINPACK.lmdif;
        static d_lmder1_dlg d_lmder1 = F2NET.MINPACK.lmder1;
        static d_lmder_dlg d_lmder = F2NET.MINPACK.lmder;

        double* m_FxArr;
        double* m_posArr;
        int m_iterCount;
        bool m_trackIterations;
        Func m_callbackObjFunc;
        JacFunc m_callbackJacobian;

        /// <summary>
        /// Runs once per process before any Levmar is built. It picks the double precision backend
        /// for every later optimization: native minpack if it loads and gives the expected answer,
        /// otherwise the managed port.
        /// </summary>
        static Levmar() {
            // ensure the toolbox license is ok
            LicenseManager.Validate(typeof(Optimization));

            // Stays false unless the test fit below reproduces the reference value. Any failure or
            // mismatch leaves it false, so the finally block restores the managed delegates.
            bool native = false;
            Trace.Write("Probing for minpack.dll ... ");
            try {
                // These assignments only bind delegates. A missing or wrong-platform library shows
                // up later, at the first real call inside the test Levmar, which is why that call
                // sits in the same try block.
                d_lmdif1 = DMinpackNative.lmdif1;
                d_lmdif = DMinpackNative.lmdif;
                d_lmder1 = DMinpackNative.lmder1;
                d_lmder = DMinpackNative.lmder;
                // Running a complete fit through the native entry points checks the whole path:
                // loading, the calling convention and the callback marshalling. This constructor
                // call re-enters Levmar while the static constructor is still running, and it then
                // uses whatever delegates were assigned above.
                Levmar test = new Levmar(XPoly,
                    ILMath.vector(-5.0, -5.0));
                // The reference value is the real root of the second equation of XPoly, 3*x^3 - 2
                // = 0. The 1E-12 bound rejects a library that loads but computes differently.
                native = (bool)(abs(test.Solution[1] - 0.8735804647362989) < 1E-12);
                Trace.WriteLineIf(native, "success. Native minpack will be used (" + (Environment.Is64BitProcess ? "x64" : "x86") + ").");
            } catch (DllNotFoundException) { 
            } catch (FileNotFoundException) {
            } catch (Exception) {
            } finally {
                // One check covers every path: an exception of any kind, or a result that does not
                // match. All four delegates are reset together, so native and managed entry points
                // are never mixed.
                if (!native) {
                    Trace.WriteLine("not found or not matching the current platform. Default implementation will be used: managed minpack delivers the same robustness und precision.");
                    d_lmdif1 = F2NET.MINPACK.lmdif1;
                    d_lmdif = F2NET.MINPACK.lmdif;
                    d_lmder1 = F2NET.MINPACK.lmder1;
                    d_lmder = F2NET.MINPACK.lmder;
                }
            }
        }
        /// <summary>
        /// Test system for the probe: two independent equations in two unknowns, each with a known
        /// root. It is evaluated from the start point (-5, -5).
        /// </summary>
        static RetArray<double> XPoly(InArray<double> A) {
            using (Scope.Enter(A)) {
                return vector(2 * A.GetValue(0) * A.GetValue(0) - 1,
                    3 * A.GetValue(1) * A.GetValue(1) * A.GetValue(1) - 2);
            }
        }

        #region Results

        Array<double> m_solution = localMember<double>();

        /// <summary>
        /// Gets the solution (argmin) found by the optimization.
        /// </summary>
        public RetArray<double> Solution {
            get {
                return m_solution;
            }
        }

        Array<double> m_iterations = localMember<double>();

        /// <summary>
        /// Gets the track of the min point approximation for each iteration of the optimization routine.
        /// </summary>
        /// <value>
        /// <para>
        /// The <see cref="Iterations"/> property gives a list of n-by-1 
        /// vectors (X argmin) with the same dimensionality as the function arguments. Each column represents one of the 
        /// iteration steps taken. The first column contains the initial point, from 
        /// which the optimization was started. 
        /// </para>
        /// </value>
        /// <remarks>
        /// If the optimization has been called without the <c>trackIterations</c> optional switch, 
        /// the returned array is always empty.
        /// </remarks>
        /// <seealso cref="Levmar.Levmar(Func, InArray{double}, JacFunc, int, bool, double, double)">Details about Levmar algorithm initialization</seealso>
        public RetArray<double> Iterations {
            // With tracking on, m_iterations can hold more columns than were used, because
            // AddIteration doubles its capacity. The slice returns only columns 0..m_iterCount.
            get {
                if (!m_trackIterations)
                    return empty();
                return m_iterations[full, r(0, m_iterCount)];
            }
        }
        Array<double> m_gradientNorms = localMember<double>();

        /// <summary>
        /// Gets the norms of the objective function gradient for each iteration step.
        /// </summary>
        /// <value>
        /// <para>
        /// The vector given through <see cref="GradientNorms">GradientNorms[]</see> 
        /// gives the norm values of the gradient of the objective 
        /// function at the approximated min point, one column for 
        /// each iteration (position given by the <see cref="Iterations"/> property). 
        /// </para>
        /// </value>
        /// <remarks>
        /// If the optimization has been called without the <c>trackIterations</c> optional switch, 
        /// the returned array is always empty.
        /// </remarks>
        public RetArray<double> GradientNorms {
            // Same capacity trimming as Iterations: only the first m_iterCount + 1 columns hold
            // recorded norms.
            get {
                if (!m_trackIterations)
                    return empty();
                return m_gradientNorms[full, r(0, m_iterCount)];
            }
        }

        /// <summary>
        /// Number of function evaluations taken.
        /// </summary>
        /// <value>
        /// This property yields the number of evaluations of the objective function.
        /// </value>
        public int FuncEvalCount {
            get { return m_funcEvalCount; }
        }
        int m_funcEvalCount = 0; 

        Array<double> m_pos = localMember<double>();

        Array<double> m_Fx = localMember<double>();

        /// <summary>
        /// The values of the objective function (residuals) at the solution.
        /// </summary>
        public RetArray<double> Residuals {
            get { return m_Fx; }
        }

        public int IterationCount {
            get { return m_iterCount; } 
        }
        #endregion
        /// <summary>
        /// Construct the levmar optimizer and run the optimization.
        /// </summary>
        /// <param name="objFunc">The objective function. <para>The asociated delegate performs the evaluation of the objective function. 
        /// The actual implementation is problem specific and serves to evaluate the objective/cost function at a 
        /// given point.</para>
        /// </param>
        /// <param name="x0">The solution estimate start point. </param>
        /// <param name="jacobianFunc">Optional. The derivative function. <para>The associated delegate computes the jacobian 
        /// of the objective function. The actual implementation is problem specific.</para></param>
        /// <param name="trackIterations">Set to true for complete history of iteration steps being recorded. </param>
        /// <param name="maxIter">Limits the number of function evaluations to maxIter * (n + 1), with n being the number of elements in x0. </param>
        /// <param name="tol">The tolerance requirement for the change in the values of x. </param>
        /// <param name="tolf">The tolerance requirement for the change in the the values of the objective function. </param>
        /// <remarks>
        /// <para>
        /// The required parameter <paramref name="objFunc">objFunc</paramref> is a delegate function, which needs to 
        /// be provided for the evaluation of the objective function at a given point. 
        /// </para>
        /// </remarks>
        public Levmar(Func objFunc, InArray<double> x0,
            JacFunc jacobianFunc = null, int maxIter = 200,
            bool trackIterations = false, double tol = 1e-8,
            double tolf = 1e-8) {

            // x0 enters the scope here, so the arrays assigned from it below stay valid after the
            // constructor returns.
            using (Scope.Enter(x0)) {

                // ----- ERROR TESTS
                if (objFunc == null)
                    throw new ArgumentException("objfunc must define a function with " +
                        "a system of nonlinear equations. See documentation!");
                if (isnull(x0))
                    throw new ArgumentException("input x0 must not be null.");
                // NaN or Inf in the start point would spread through every residual and the
                // jacobian, so it is rejected before the objective function is called.
                if ((bool)anyall(isnan(x0)) || (bool)anyall(isinf(x0))) // any value NaN or Inf
                    throw new ArgumentOutOfRangeException("The initial solution estimate " +
                         "must not be NaN or inf.");
                if (tol < 0 || Double.IsNaN(tol) || Double.IsInfinity(tol))
                    throw new ArgumentOutOfRangeException("The error tolerance 'tol' " +
                        "must be a non-negative number.");
                if (tolf < 0 || Double.IsNaN(tolf) || Double.IsInfinity(tolf))
                    throw new ArgumentOutOfRangeException("The error tolerance 'tolf' " +
                        "must be a non-negative number.");

                // initialize results defaults
                m_iterations.a = x0;
                // These defaults stay in place when x0 is empty. In that case the constructor
                // returns before any solver call, and Solution stays at its initial value.
                m_gradientNorms.a = empty();

                // trivial exits 
                if (isempty(x0)) { return; }

                // -----


                m_trackIterations = trackIterations;

                // initialize fx: evaluate at (x0): Check output dimensionality
                m_Fx.a = objFunc(x0);

                // m_pos is the buffer that minpack iterates on directly, through m_posArr. After
                // the solver returns, it holds the final point.
                m_pos.a = x0;  // will be changed inside the function during calls from minpack
             
                // With a user jacobian, lmder is used. Without one, lmdif approximates the
                // jacobian by forward differences.
                if (jacobianFunc != null) {
                    m_callbackJacobian = jacobianFunc;

                    // Set up lmder() input params: ipnut stage
                    int m = (int)m_Fx.Length;
                    int n = (int)x0.Length;
                    int mode = 1;
                    // A positive nprint makes minpack call back with iflag = 0 once per iteration.
                    // This is the only trigger for iteration tracking.
                    int nprint = trackIterations ? 1 : 0;
                    // The evaluation budget grows with the number of unknowns. For example, n = 3
                    // with the default maxIter = 200 gives 800 evaluations.
                    int maxFunEval = maxIter * (n + 1);
                    int info = 0;
                    int nfev = 0;
                    int njev = 0;
                    // fjac is packed with no padding: leading dimension m, so the m-by-n jacobian
                    // uses exactly m*n doubles.
                    int ldfjac = m;
                    MemoryHandle IPVT = New<int>(n, 0, false);

                    double ftol = tolf;
                    double xtol = tol;
                    // A gtol of 0 disables the gradient orthogonality test. Only ftol, xtol and
                    // the evaluation budget can end the run.
                    double gtol = 0;
                    // Initial step bound multiplier, passed with mode 1, so minpack scales the
                    // variables itself and diag needs no input.
                    double factor = 100;

                    // alloc and frontload the memory for all temporary variables
                    MemoryHandle diag = New<double>(n, 0, false);
                    MemoryHandle fjac = New<double>(ldfjac * n, 0, false);
                    MemoryHandle qtf = New<double>(n, 0, false);
                    MemoryHandle wa1 = New<double>(n, 0, false);
                    MemoryHandle wa2 = New<double>(n, 0, false);
                    MemoryHandle wa3 = New<double>(n, 0, false);
                    MemoryHandle wa4 = New<double>(m, 0, false);
                    
                    // Every handle allocated above is freed in the finally block, even when a
                    // callback or the solver throws.
                    try {
                        // output
                        m_FxArr = (double*)(IntPtr)m_Fx.GetHostPointerForWrite(StorageOrders.ColumnMajor);
                        // Writable host pointers for m_Fx and m_pos are handed to minpack, so the
                        // solver reads and writes these arrays in place.
                        m_posArr = (double*)(IntPtr)m_pos.GetHostPointerForWrite(StorageOrders.ColumnMajor);
                        // Starts at -1 because the first iflag = 0 callback increments it to 0
                        // before writing column 0.
                        m_iterCount = -1;

                        double* pdiag = (double*)(IntPtr)diag.Pointer;
                        double* pfjac = (double*)(IntPtr)fjac.Pointer;
                        double* pqtf = (double*)(IntPtr)qtf.Pointer;
                        double* pwa1 = (double*)(IntPtr)wa1.Pointer;
                        double* pwa2 = (double*)(IntPtr)wa2.Pointer;
                        double* pwa3 = (double*)(IntPtr)wa3.Pointer;
                        double* pwa4 = (double*)(IntPtr)wa4.Pointer;
                        int* iPVT = (int*)(IntPtr)IPVT.Pointer;
                        m_callbackObjFunc = objFunc;
                        // minpack keeps its current point in x, apart from m_pos where the callbacks
                        // put each trial point, so that a rejected step leaves x as it was.
                        double* x = stackalloc double[n];
                        Buffer.MemoryCopy(m_posArr, x, n * sizeof(double), n * sizeof(double));
                        d_lmder(lmder_callbackFunc, ref m, ref n, x, m_FxArr, pfjac, ref ldfjac,
                            ref ftol, ref xtol, ref gtol, ref maxFunEval, pdiag,
                            ref mode, ref factor, ref nprint, ref info, ref nfev, ref njev, iPVT, pqtf, pwa1, pwa2, pwa3, pwa4);
                        Buffer.MemoryCopy(x, m_posArr, n * sizeof(double), n * sizeof(double));
                        // m_pos now holds the last point minpack wrote. The value of info is not
                        // checked, so stopping on the budget and converging both yield a solution.
                        m_solution.a = m_pos;
                        m_funcEvalCount = nfev;
                    } finally {  // release all temporary stuff
                        if (diag != null) free<double>(diag, 0, false);
                        if (fjac != null) free<double>(fjac, 0, false);
                        if (qtf != null) free<double>(qtf, 0, false);
                        if (wa1 != null) free<double>(wa1, 0, false);
                        if (wa2 != null) free<double>(wa2, 0, false);
                        if (wa3 != null) free<double>(wa3, 0, false);
                        if (wa4 != null) free<double>(wa4, 0, false);
                        if (IPVT != null) free<int>(IPVT, 0, false);
                    }

                } else {  // jacobiFunc == null
                    // setup for lmdif: Input stage, Params yet
                    int m = (int)m_Fx.Length;
                    int n = (int)x0.Length;
                    int mode = 1;
                    int nprint = trackIterations ? 1 : 0;
                    int maxFunEval = maxIter * (n + 1);

                    int info = 0;                           // output
                    int nfev = 0;                           // output

                    int fjacRowHght = m;
                    MemoryHandle iPVT = New<int>(n, 0, false);

                    // prepare termination criteria for tol
                    double ftol = tolf;
                    double xtol = tol;
                    double gtol = 0;
                    // Step size for the finite-difference jacobian, derived from eps.
                    double epsfcn = eps;
                    double factor = 100;

                    // iteration history
                    m_iterCount = -1;

                    // provide scratch arrays for temporary use:
                    MemoryHandle diag = New<double>(n, 0, false);
                    MemoryHandle fjac = New<double>(fjacRowHght * n, 0, false);  // jacobian columns (consecutively)
                    MemoryHandle qtf = New<double>(n, 0, false);
                    MemoryHandle wa1 = New<double>(n, 0, false);
                    MemoryHandle wa2 = New<double>(n, 0, false);
                    MemoryHandle wa3 = New<double>(n, 0, false);
                    MemoryHandle wa4 = New<double>(m, 0, false);

                    try {
                        m_FxArr = (double*)(IntPtr)m_Fx.GetHostPointerForWrite(StorageOrders.ColumnMajor);
                        m_posArr = (double*)(IntPtr)m_pos.GetHostPointerForWrite(StorageOrders.ColumnMajor);
                        // Despite the name, this is the diag scratch array, not integer workspace.
                        double* iwa = (double*)(IntPtr)diag.Pointer;
                        double* pfjac = (double*)(IntPtr)fjac.Pointer;
                        double* pqtf = (double*)(IntPtr)qtf.Pointer;
                        double* pwa1 = (double*)(IntPtr)wa1.Pointer;
                        double* pwa2 = (double*)(IntPtr)wa2.Pointer;
                        double* pwa3 = (double*)(IntPtr)wa3.Pointer;
                        double* pwa4 = (double*)(IntPtr)wa4.Pointer;
                        int* ipvt = (int*)(IntPtr)iPVT.Pointer;
                        m_callbackObjFunc = objFunc;
                        // The lmdif argument order differs from lmder: fjac and its leading
                        // dimension come after nfev.
                        double* x = stackalloc double[n];
                        Buffer.MemoryCopy(m_posArr, x, n * sizeof(double), n * sizeof(double));
                        d_lmdif(lmdif_callbackFunc, ref m, ref n, x, m_FxArr, ref ftol, ref xtol, ref gtol,
                            ref maxFunEval, ref epsfcn, iwa, ref mode, ref factor, ref nprint, ref info, ref nfev, pfjac,
                            ref fjacRowHght, ipvt, pqtf, pwa1, pwa2, pwa3, pwa4);
                        Buffer.MemoryCopy(x, m_posArr, n * sizeof(double), n * sizeof(double));
                        m_solution.a = m_pos; // copy result to output
                        m_funcEvalCount = nfev;
                    } finally {   // release all temporary stuff
                        if (diag != null) free<double>(diag, 0, false);
                        if (fjac != null) free<double>(fjac, 0, false);
                        if (qtf != null) free<double>(qtf, 0, false);
                        if (wa1 != null) free<double>(wa1, 0, false);
                        if (wa2 != null) free<double>(wa2, 0, false);
                        if (wa3 != null) free<double>(wa3, 0, false);
                        if (wa4 != null) free<double>(wa4, 0, false);
                        if (iPVT != null) free<int>(iPVT, 0, false);
                    }
                }
            }
        }
        #region external callbacks and backends to marshall J
        
        /// <summary>
        /// Release all memory allocated in this class.
        /// </summary>
        public void Dispose() {
            // Only these four arrays are released. m_gradientNorms is not released here.
            if (!isnull(m_solution)) {
                m_solution.Dispose();
            }
            if (!isnull(m_iterations)) {
                m_iterations.Dispose();
            }
            if (!isnull(m_pos)) {
                m_pos.Dispose();
            }
            if (!isnull(m_Fx)) {
                m_Fx.Dispose();
            }
        }

        /// <summary>
        /// Callback for lmdif. minpack may pass its own work vector rather than m_posArr, so x is
        /// copied into m_pos before it is used.
        /// </summary>
        void lmdif_callbackFunc(ref int m, ref int n, double* x, double* fvec, ref int iflag) {
            using (Scope.Enter()) {
                if (m_posArr != x)
                    Buffer.MemoryCopy(x, m_posArr, n * sizeof(double), n * sizeof(double));
                // iflag 0 is the per-iteration notice, and fvec must not be written then. Any
                // other value asks for residuals.
                if (iflag == 0) {  // new iteration (according to lmdif1 doc)
                    m_iterCount ++;
                    if (m_trackIterations) {
                        AddIteration();
                        // Without a user jacobian, gradient norms come from
                        // Optimization.jacobian_fast at the current point.
                        AddGradientNorm(Optimization.jacobian_fast);
                    }
                } else {
                    // Pins the returned array and copies exactly m residuals into minpack's
                    // buffer. A result shorter than m would make this read past its end.
                    Buffer.MemoryCopy((void*)(IntPtr)((Array<double>)m_callbackObjFunc(m_pos)).GetHostPointerForRead(StorageOrders.ColumnMajor), fvec, m * sizeof(double), m * sizeof(double));
                }
            }
        }
        /// <summary>
        /// Callback for lmder. iflag 1 asks for residuals, 2 for the jacobian, and 0 is the
        /// per-iteration notice.
        /// </summary>
        void lmder_callbackFunc(ref int m, ref int n, double* x, double* fvec,
            double* fjac, ref int ldfjac, ref int iflag) {
            using (Scope.Enter()) {
                switch (iflag) {
                    case 0:  // print this iteration 
                        m_iterCount ++;
                        if (m_trackIterations) {
                            // x is copied here only when tracking is on, because m_pos is needed
                            // just to record the point.
                            Buffer.MemoryCopy(x, m_posArr, n * sizeof(double), n * sizeof(double));
                            AddIteration();

                            AddGradientNorm(m_callbackJacobian);
                        }
                        break;
                    case 1: {  // objective function values: n->m; x: n x 1; fx: m x 1
                            if (m_posArr != x)
                                Buffer.MemoryCopy(x, m_posArr, n * sizeof(double), n * sizeof(double));
                            Buffer.MemoryCopy((void*)(IntPtr)((Array<double>)m_callbackObjFunc(m_pos)).GetHostPointerForRead(StorageOrders.ColumnMajor), fvec, m * sizeof(double), m * sizeof(double));
                            break; }
                    case 2: {  // derivates of the objective function 
                            // x n x 1
                            if (m_posArr != x)
                                Buffer.MemoryCopy(x, m_posArr, n * sizeof(double), n * sizeof(double));
                            // The jacobian callback receives m_Fx as the residuals at x, so the
                            // current fvec is copied into it first.
                            if (fvec != m_FxArr)
                                Buffer.MemoryCopy(fvec, m_FxArr, m * sizeof(double), m * sizeof(double));
                            // The user jacobian must be m-by-n in column-major order. Exactly m*n
                            // values are copied into fjac.
                            Buffer.MemoryCopy((void*)(IntPtr)((Array<double>)m_callbackJacobian(m_callbackObjFunc, m_pos, m_Fx)).GetHostPointerForRead(StorageOrders.ColumnMajor),
                                fjac, m * n * sizeof(double), m * n * sizeof(double));
                            // leave pos and Fx unchanged
                            break; }
                    default:
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// handles the result tracking: Assign the update of the iterations []-property
        /// </summary>
        void AddIteration() {
            // The first call takes m_pos as the first column. Later calls double the column count
            // whenever m_iterCount reaches the capacity, which keeps appends amortized.
            if (isempty(m_iterations))
                m_iterations.a = m_pos;
            else {
                if (m_iterations.S[1] <= m_iterCount)
                    m_iterations.a = ILMath.horzcat(m_iterations, m_iterations);
            }
            // Writes the current point into the column indexed by the zero-based iteration
            // counter.
            m_iterations[":", (double)m_iterCount] = m_pos;
        }
        /// <summary>
        /// handles the result tracking: Assign the update of the gradientNorms []-property
        /// </summary>
        /// <param name="func">The derivative function used to compute the gradient at the current point.</param>
        void AddGradientNorm(JacFunc func) {
            // On the first call, the norm of the jacobian at m_pos becomes the initial content.
            // null is passed for the residuals, so the derivative function must handle that.
            if (isempty(m_gradientNorms))
                m_gradientNorms.a = norm(func(m_callbackObjFunc, m_pos, null));
            else {
                // Same doubling rule as AddIteration: capacity grows when the counter reaches the
                // current column count.
                if (m_gradientNorms.S[1] <= m_iterCount)
                    m_gradientNorms.a = ILMath.horzcat(m_gradientNorms, m_gradientNorms);
                m_gradientNorms[":", (double)m_iterCount] = norm(func(m_callbackObjFunc, m_pos, null));
            }
        }
    }
}
