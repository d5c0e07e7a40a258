// Replacement for the single precision F2NET MINPACK port (ILNumerics.F2NET.SMINPACK), which is not to be had.
// libminpack1 has no single precision routines: each call widens its arguments to double, runs the double routine
// of MINPACK (libminpack, see MINPACK.cs) and narrows the results back. Only the members that the toolbox names are here.
using System;
using System.Runtime.InteropServices;

namespace ILNumerics.F2NET
{
    /// <summary>Single precision Levenberg-Marquardt routines, run in double precision by libminpack.</summary>
    public static unsafe class SMINPACK
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void delegate__hsmoza2c0(ref int m, ref int n, float* x, float* fvec, ref int iflag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void delegate__yx2ecyml0(ref int m, ref int n, float* x, float* fvec, float* fjac, ref int ldfjac, ref int iflag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void delegate_lmdif_fcn(ref int m, ref int n, float* x, float* fvec, ref int iflag);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void delegate_lmder_fcn(ref int m, ref int n, float* x, float* fvec, float* fjac, ref int ldfjac, ref int iflag);

        // MINPACK's lmdif1 with lmdif below: the double lmdif1 would difference with double's epsilon, below what float residuals resolve.
        public static void lmdif1(delegate__hsmoza2c0 func, ref int m, ref int n, float* x, float* fvec, ref float tol, ref int info, int* iwa, float* wa, ref int lwa)
        {
            info = 0;
            if (n <= 0 || m < n || tol < 0 || lwa < m * n + 5 * n + m) return;
            int maxfev = 200 * (n + 1), mode = 1, nprint = 0, nfev = 0, ldfjac = m;
            float ftol = tol, xtol = tol, gtol = 0, epsfcn = 0, factor = 100;
            lmdif(func, ref m, ref n, x, fvec, ref ftol, ref xtol, ref gtol, ref maxfev, ref epsfcn, wa, ref mode, ref factor, ref nprint, ref info, ref nfev, wa + 5 * n + m, ref ldfjac, iwa, wa + n, wa + 2 * n, wa + 3 * n, wa + 4 * n, wa + 5 * n);
            if (info == 8) info = 4;
        }

        public static void lmdif(delegate__hsmoza2c0 func, ref int m, ref int n, float* x, float* fvec, ref float ftol, ref float xtol, ref float gtol, ref int maxfev, ref float epsfcn, float* diag, ref int mode, ref float factor, ref int nprint, ref int info, ref int nfev, float* fjac, ref int ldfjac, int* ipvt, float* qtf, float* wa1, float* wa2, float* wa3, float* wa4)
        {
            // The difference step is not taken below single precision's epsilon (2^-23), as a float lmdif would.
            double dftol = ftol, dxtol = xtol, dgtol = gtol, depsfcn = Math.Max(epsfcn, 1.1920929E-07), dfactor = factor;
            fixed (double* dx = ToDouble(x, n), dfvec = new double[m], ddiag = ToDouble(diag, n), dfjac = new double[ldfjac * n], dqtf = new double[n], wa = new double[3 * n + m])
            {
                // The iteration runs in double and only the results are narrowed, so iterates and
                // stopping points can differ from those of a solver that rounds every step to
                // single precision.
                MINPACK.lmdif(Widen(func), ref m, ref n, dx, dfvec, ref dftol, ref dxtol, ref dgtol, ref maxfev, ref depsfcn, ddiag, ref mode, ref dfactor, ref nprint, ref info, ref nfev, dfjac, ref ldfjac, ipvt, dqtf, wa, wa + n, wa + 2 * n, wa + 3 * n);
                Copy(dx, x, n); Copy(dfvec, fvec, m); Copy(ddiag, diag, n); Copy(dfjac, fjac, ldfjac * n); Copy(dqtf, qtf, n);
            }
        }

        public static void lmder1(delegate__yx2ecyml0 fcn, ref int m, ref int n, float* x, float* fvec, float* fjac, ref int ldfjac, ref float tol, ref int info, int* ipvt, float* wa, ref int lwa)
        {
            double dtol = tol;
            fixed (double* dx = ToDouble(x, n), dfvec = new double[m], dfjac = new double[ldfjac * n], dwa = new double[lwa])
            {
                MINPACK.lmder1(Widen(fcn), ref m, ref n, dx, dfvec, dfjac, ref ldfjac, ref dtol, ref info, ipvt, dwa, ref lwa);
                Copy(dx, x, n); Copy(dfvec, fvec, m); Copy(dfjac, fjac, ldfjac * n);
            }
        }

        public static void lmder(delegate__yx2ecyml0 fcn, ref int m, ref int n, float* x, float* fvec, float* fjac, ref int ldfjac, ref float ftol, ref float xtol, ref float gtol, ref int maxfev, float* diag, ref int mode, ref float factor, ref int nprint, ref int info, ref int nfev, ref int njev, int* ipvt, float* qtf, float* wa1, float* wa2, float* wa3, float* wa4)
        {
            double dftol = ftol, dxtol = xtol, dgtol = gtol, dfactor = factor;
            fixed (double* dx = ToDouble(x, n), dfvec = new double[m], dfjac = new double[ldfjac * n], ddiag = ToDouble(diag, n), dqtf = new double[n], wa = new double[3 * n + m])
            {
                MINPACK.lmder(Widen(fcn), ref m, ref n, dx, dfvec, dfjac, ref ldfjac, ref dftol, ref dxtol, ref dgtol, ref maxfev, ddiag, ref mode, ref dfactor, ref nprint, ref info, ref nfev, ref njev, ipvt, dqtf, wa, wa + n, wa + 2 * n, wa + 3 * n);
                Copy(dx, x, n); Copy(dfvec, fvec, m); Copy(dfjac, fjac, ldfjac * n); Copy(ddiag, diag, n); Copy(dqtf, qtf, n);
            }
        }

        // The callbacks see single precision copies; what they are asked for (fvec for iflag 1, fjac for 2) goes back.
        static MINPACK.delegate__hsmoza2c0 Widen(delegate__hsmoza2c0 func)
        {
            return (ref int m, ref int n, double* x, double* fvec, ref int iflag) =>
            {
                int flag = iflag;
                fixed (float* fx = ToSingle(x, n), ffvec = ToSingle(fvec, m))
                {
                    func(ref m, ref n, fx, ffvec, ref iflag);
                    if (flag != 0) Copy(ffvec, fvec, m);
                }
            };
        }

        static MINPACK.delegate__yx2ecyml0 Widen(delegate__yx2ecyml0 fcn)
        {
            return (ref int m, ref int n, double* x, double* fvec, double* fjac, ref int ldfjac, ref int iflag) =>
            {
                int flag = iflag;
                fixed (float* fx = ToSingle(x, n), ffvec = ToSingle(fvec, m), ffjac = ToSingle(fjac, ldfjac * n))
                {
                    fcn(ref m, ref n, fx, ffvec, ffjac, ref ldfjac, ref iflag);
                    if (flag == 1) Copy(ffvec, fvec, m);
                    if (flag == 2) Copy(ffjac, fjac, ldfjac * n);
                }
            };
        }

        static double[] ToDouble(float* p, int len)
        {
            var d = new double[len];
            for (int i = 0; i < len; i++) d[i] = p[i];
            return d;
        }

        static float[] ToSingle(double* p, int len)
        {
            var f = new float[len];
            for (int i = 0; i < len; i++) f[i] = (float)p[i];
            return f;
        }

        static void Copy(double* from, float* to, int len) { for (int i = 0; i < len; i++) to[i] = (float)from[i]; }

        static void Copy(float* from, double* to, int len) { for (int i = 0; i < len; i++) to[i] = from[i]; }
    }
}
