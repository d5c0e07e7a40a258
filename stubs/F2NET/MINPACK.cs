// Replacement for the F2NET port of MINPACK (ILNumerics.F2NET.MINPACK), which is not to be had. It ports nothing:
// it hands the work on to the system's MINPACK, Debian's libminpack1 (the Fortran lmdif_, lmdif1_, lmder_, lmder1_;
// every argument by reference, cdecl). Only the members that the toolbox calls are here.
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ILNumerics.F2NET
{
    /// <summary>Double precision Levenberg-Marquardt routines of MINPACK, run by libminpack.</summary>
    public static unsafe class MINPACK
    {
        const string Lib = "libminpack.so.1";

        /// <summary>Objective function for lmdif/lmdif1: fvec = f(x); iflag 0 is the per-iteration notice.</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void delegate__hsmoza2c0(ref int m, ref int n, double* x, double* fvec, ref int iflag);

        /// <summary>Objective function for lmder/lmder1: iflag 1 asks for fvec, 2 for the jacobian fjac (column-major, ldfjac rows).</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void delegate__yx2ecyml0(ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref int iflag);

        public static void lmdif1(delegate__hsmoza2c0 func, ref int m, ref int n, double* x, double* fvec, ref double tol, ref int info, int* iwa, double* wa, ref int lwa)
        {
            var guard = new Guard();
            lmdif1_(guard.Wrap(func), ref m, ref n, x, fvec, ref tol, ref info, iwa, wa, ref lwa);
            guard.Rethrow();
        }

        public static void lmdif(delegate__hsmoza2c0 func, ref int m, ref int n, double* x, double* fvec, ref double ftol, ref double xtol, ref double gtol, ref int maxfev, ref double epsfcn, double* diag, ref int mode, ref double factor, ref int nprint, ref int info, ref int nfev, double* fjac, ref int ldfjac, int* ipvt, double* qtf, double* wa1, double* wa2, double* wa3, double* wa4)
        {
            var guard = new Guard();
            lmdif_(guard.Wrap(func), ref m, ref n, x, fvec, ref ftol, ref xtol, ref gtol, ref maxfev, ref epsfcn, diag, ref mode, ref factor, ref nprint, ref info, ref nfev, fjac, ref ldfjac, ipvt, qtf, wa1, wa2, wa3, wa4);
            guard.Rethrow();
        }

        public static void lmder1(delegate__yx2ecyml0 fcn, ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref double tol, ref int info, int* ipvt, double* wa, ref int lwa)
        {
            var guard = new Guard();
            lmder1_(guard.Wrap(fcn), ref m, ref n, x, fvec, fjac, ref ldfjac, ref tol, ref info, ipvt, wa, ref lwa);
            guard.Rethrow();
        }

        public static void lmder(delegate__yx2ecyml0 fcn, ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref double ftol, ref double xtol, ref double gtol, ref int maxfev, double* diag, ref int mode, ref double factor, ref int nprint, ref int info, ref int nfev, ref int njev, int* ipvt, double* qtf, double* wa1, double* wa2, double* wa3, double* wa4)
        {
            var guard = new Guard();
            lmder_(guard.Wrap(fcn), ref m, ref n, x, fvec, fjac, ref ldfjac, ref ftol, ref xtol, ref gtol, ref maxfev, diag, ref mode, ref factor, ref nprint, ref info, ref nfev, ref njev, ipvt, qtf, wa1, wa2, wa3, wa4);
            guard.Rethrow();
        }

        /// <summary>
        /// An exception must not unwind through the Fortran frames (the runtime would end the process). A callback
        /// that throws therefore stops MINPACK by iflag = -1, its own way to end a run, is not called again,
        /// and its exception is thrown again once MINPACK has returned.
        /// </summary>
        sealed class Guard
        {
            ExceptionDispatchInfo m_error;

            public delegate__hsmoza2c0 Wrap(delegate__hsmoza2c0 func)
            {
                return (ref int m, ref int n, double* x, double* fvec, ref int iflag) =>
                {
                    if (m_error == null)
                        try { func(ref m, ref n, x, fvec, ref iflag); }
                        catch (Exception e) { m_error = ExceptionDispatchInfo.Capture(e); }
                    if (m_error != null) iflag = -1;
                };
            }

            public delegate__yx2ecyml0 Wrap(delegate__yx2ecyml0 fcn)
            {
                return (ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref int iflag) =>
                {
                    if (m_error == null)
                        try { fcn(ref m, ref n, x, fvec, fjac, ref ldfjac, ref iflag); }
                        catch (Exception e) { m_error = ExceptionDispatchInfo.Capture(e); }
                    if (m_error != null) iflag = -1;
                };
            }

            public void Rethrow() => m_error?.Throw();
        }

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        static extern void lmdif1_(delegate__hsmoza2c0 func, ref int m, ref int n, double* x, double* fvec, ref double tol, ref int info, int* iwa, double* wa, ref int lwa);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        static extern void lmdif_(delegate__hsmoza2c0 func, ref int m, ref int n, double* x, double* fvec, ref double ftol, ref double xtol, ref double gtol, ref int maxfev, ref double epsfcn, double* diag, ref int mode, ref double factor, ref int nprint, ref int info, ref int nfev, double* fjac, ref int ldfjac, int* ipvt, double* qtf, double* wa1, double* wa2, double* wa3, double* wa4);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        static extern void lmder1_(delegate__yx2ecyml0 fcn, ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref double tol, ref int info, int* ipvt, double* wa, ref int lwa);

        [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
        static extern void lmder_(delegate__yx2ecyml0 fcn, ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref double ftol, ref double xtol, ref double gtol, ref int maxfev, double* diag, ref int mode, ref double factor, ref int nprint, ref int info, ref int nfev, ref int njev, int* ipvt, double* qtf, double* wa1, double* wa2, double* wa3, double* wa4);
    }
}
