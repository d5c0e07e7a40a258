/*
 * Describes the native MINPACK Levenberg-Marquardt least-squares routines to .NET. The delegate
 * types give the call signatures of the lmdif, lmdif1, lmder and lmder1 routines in a double and a
 * float flavour. DMinpackNative binds the four double-precision entry points of the native
 * "minpack" library through P/Invoke with the Cdecl convention. Every scalar goes by ref and every
 * array by raw pointer, so the native code reads and writes the caller's memory directly. Callers
 * must keep those buffers pinned, for example with fixed, and keep the callback delegate reachable
 * for the whole call. The native routine calls back into managed code repeatedly while it
 * iterates.
 */
using System.Security;

namespace ILNumerics.Toolboxes {
    /// <summary>
    /// levenberg
    /// </summary>
    public unsafe delegate void d_lmdif_dlg(ILNumerics.F2NET.MINPACK.delegate__hsmoza2c0 func, ref int m, ref int n, double* x, double* fvec, ref double ftol, ref double xtol, ref double gtol, ref int maxfev, ref double epsfcn, double* diag, ref int mode, ref double factor, ref int nprint, ref int info, ref int nfev, double* fjac, ref int ldfjac, int* ipvt, double* qtf, double* wa1, double* wa2, double* wa3, double* wa4);
    /// <summary>
    /// levenberg, calls d_lmdif_dlg
    /// </summary>
    public unsafe delegate void d_lmdif1_dlg(ILNumerics.F2NET.MINPACK.delegate__hsmoza2c0 func, ref int m, ref int n, double* x, double* fvec, ref double tol, ref int info, int* iwa, double* wa, ref int lwa);
    /// <summary>
    /// levenberg
    /// </summary>
    public unsafe delegate void d_lmder_dlg(ILNumerics.F2NET.MINPACK.delegate__yx2ecyml0 fcn, ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref double ftol, ref double xtol, ref double gtol, ref int maxfev, double* diag, ref int mode, ref double factor, ref int nprint, ref int info, ref int nfev, ref int njev, int*ipvt, double* qtf, double* wa1, double* wa2, double* wa3, double* wa4);
    /// <summary>
    /// levenberg, calls d_lmder_dlg
    /// </summary>
    public unsafe delegate void d_lmder1_dlg(ILNumerics.F2NET.MINPACK.delegate__yx2ecyml0 fcn, ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref double tol, ref int info, int* ipvt, double* wa, ref int lwa);
    /// <summary>
    /// levenberg
    /// </summary>
    public unsafe delegate void s_lmdif_dlg(ILNumerics.F2NET.SMINPACK.delegate__hsmoza2c0 func, ref int m, ref int n, float* x, float* fvec, ref float ftol, ref float xtol, ref float gtol, ref int maxfev, ref float epsfcn, float* diag, ref int mode, ref float factor, ref int nprint, ref int info, ref int nfev, float* fjac, ref int ldfjac, int* ipvt, float* qtf, float* wa1, float* wa2, float* wa3, float* wa4);
    /// <summary>
    /// levenberg, calls s_lmdif_dlg
    /// </summary>
    public unsafe delegate void s_lmdif1_dlg(ILNumerics.F2NET.SMINPACK.delegate__hsmoza2c0 func, ref int m, ref int n, float* x, float* fvec, ref float tol, ref int info, int* iwa, float* wa, ref int lwa);
    /// <summary>
    /// levenberg
    /// </summary>
    public unsafe delegate void s_lmder_dlg(ILNumerics.F2NET.SMINPACK.delegate__yx2ecyml0 fcn, ref int m, ref int n, float* x, float* fvec, float* fjac, ref int ldfjac, ref float ftol, ref float xtol, ref float gtol, ref int maxfev, float* diag, ref int mode, ref float factor, ref int nprint, ref int info, ref int nfev, ref int njev, int*ipvt, float* qtf, float* wa1, float* wa2, float* wa3, float* wa4);
    /// <summary>
    /// levenberg, calls s_lmder_dlg
    /// </summary>
    public unsafe delegate void s_lmder1_dlg(ILNumerics.F2NET.SMINPACK.delegate__yx2ecyml0 fcn, ref int m, ref int n, float* x, float* fvec, float* fjac, ref int ldfjac, ref float tol, ref int info, int* ipvt, float* wa, ref int lwa);

    /// <summary>
    /// MINPACK nonlinear least squares
    /// </summary>
    public static class DMinpackNative {

        /// <summary>
        /// Simplified driver that takes one tolerance tol in place of separate ftol, xtol and gtol.
        /// The callback of type delegate__hsmoza2c0 supplies only residuals, which the routine
        /// writes into fvec. iwa and wa are caller-owned work arrays, and lwa gives the length of
        /// wa. The outcome code comes back in info. The "minpack" library is looked up by name on
        /// the first call, so a missing native binary surfaces as DllNotFoundException at that call
        /// rather than at load.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("minpack", EntryPoint = "LMDIF1", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal static unsafe extern void lmdif1(ILNumerics.F2NET.MINPACK.delegate__hsmoza2c0 func, ref int m, ref int n, double* x, double* fvec, ref double tol, ref int info, int* iwa, double* wa, ref int lwa);

        /// <summary>
        /// Full-control variant of lmdif1 that exposes every stopping criterion and the maxfev
        /// limit. epsfcn sets the finite-difference step. diag, mode and factor control scaling and
        /// the initial step bound. On return, nfev holds the evaluation count and fjac, laid out
        /// with leading dimension ldfjac, holds the factored Jacobian. ipvt, qtf and wa1 to wa4
        /// must be caller-allocated buffers that the routine fills.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("minpack", EntryPoint = "LMDIF", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal static unsafe extern void lmdif(ILNumerics.F2NET.MINPACK.delegate__hsmoza2c0 func, ref int m, ref int n, double* x, double* fvec, ref double ftol, ref double xtol, ref double gtol, ref int maxfev,ref double epsfcn, double* diag, ref int mode, ref double factor, ref int nprint, ref int info, ref int nfev, double* fjac, ref int ldfjac, int* ipvt, double* qtf, double* wa1, double* wa2, double* wa3, double* wa4);
        /// <summary>
        /// Simplified driver whose callback of type delegate__yx2ecyml0 fills the Jacobian into
        /// fjac as well as the residuals into fvec. The Jacobian uses leading dimension ldfjac. The
        /// work array wa has length lwa.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("minpack", EntryPoint = "LMDER1", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal static unsafe extern void lmder1(ILNumerics.F2NET.MINPACK.delegate__yx2ecyml0 fcn, ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref double tol, ref int info, int* ipvt, double* wa, ref int lwa);

        /// <summary>
        /// Full-control variant of lmder1 with the same parameters as lmdif except epsfcn. It also
        /// reports njev, the number of Jacobian evaluations requested through fcn, next to nfev.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("minpack", EntryPoint = "LMDER", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        internal static unsafe extern void lmder(ILNumerics.F2NET.MINPACK.delegate__yx2ecyml0 fcn, ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref double ftol, ref double xtol, ref double gtol, ref int maxfev, double* diag, ref int mode, ref double factor, ref int nprint, ref int info, ref int nfev, ref int njev, int* ipvt, double* qtf, double* wa1, double* wa2, double* wa3, double* wa4);
    }
}
