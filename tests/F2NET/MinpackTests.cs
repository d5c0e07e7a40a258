using System;
using ILNumerics.F2NET;
using Xunit;

namespace ILNumerics.Tests.F2NET
{
    // The MINPACK replacement hands the Levenberg-Marquardt routines on to libminpack: fits of
    // y = a*exp(b*t) to data made from known a and b, with and without a jacobian, the way Levmar calls them.
    public unsafe class MinpackTests
    {
        const double A = 2.5, B = -1.3;
        static readonly double[] T = { 0, 0.2, 0.4, 0.6, 0.8, 1.0, 1.2, 1.4, 1.6, 1.8, 2.0, 2.5 };

        static double Y(int i) => A * Math.Exp(B * T[i]);

        static void Residuals(int m, double* x, double* fvec)
        {
            // Model minus data, so all residuals vanish at x = (A, B).
            for (int i = 0; i < m; i++) fvec[i] = x[0] * Math.Exp(x[1] * T[i]) - Y(i);
        }

        static int Lmder(MINPACK.delegate__yx2ecyml0 fcn, double[] x)
        {
            // fjac is column-major with leading dimension m; mode 1 lets MINPACK set diag itself,
            // and nprint 0 asks for no print calls.
            int m = T.Length, n = 2, ldfjac = m, maxfev = 200, mode = 1, nprint = 0, info = 0, nfev = 0, njev = 0;
            double ftol = 1e-12, xtol = 1e-12, gtol = 0, factor = 100;
            double[] fvec = new double[m], fjac = new double[m * n], diag = new double[n], qtf = new double[n], wa = new double[3 * n + m];
            int[] ipvt = new int[n];
            // wa splits into three work vectors of n and one of m: 3 * 2 + 12 = 18 doubles.
            fixed (double* px = x, pf = fvec, pj = fjac, pd = diag, pq = qtf, pw = wa)
            fixed (int* pi = ipvt)
                MINPACK.lmder(fcn, ref m, ref n, px, pf, pj, ref ldfjac, ref ftol, ref xtol, ref gtol, ref maxfev, pd,
                    ref mode, ref factor, ref nprint, ref info, ref nfev, ref njev, pi, pq, pw, pw + n, pw + 2 * n, pw + 3 * n);
            // info 1 to 4 mean convergence; other values mean bad input, a call limit or too tight
            // a tolerance.
            return info;
        }

        [Fact]
        public void Lmder_FitsExponentialWithJacobian()
        {
            int jacobians = 0;
            // The start a = 1, b = 0 is a constant model, far from the solution.
            double[] x = { 1, 0 };
            int info = Lmder((ref int m, ref int n, double* px, double* fvec, double* fjac, ref int ldfjac, ref int iflag) =>
            {
                // iflag 1 asks for residuals, 2 for the jacobian, and each call must leave the
                // other array alone.
                if (iflag == 1) Residuals(m, px, fvec);
                if (iflag == 2)
                {
                    jacobians++;
                    for (int i = 0; i < m; i++)
                    {
                        // Column 0 holds d/da = exp(b t); column 1, one leading dimension on,
                        // holds d/db = a t exp(b t).
                        fjac[i] = Math.Exp(px[1] * T[i]);
                        fjac[i + ldfjac] = px[0] * T[i] * Math.Exp(px[1] * T[i]);
                    }
                }
            }, x);

            Assert.InRange(info, 1, 4);
            Assert.True(jacobians > 0);
            // The data are exact, so the fit reaches A and B nearly to rounding.
            Assert.Equal(A, x[0], 1e-9);
            Assert.Equal(B, x[1], 1e-9);
        }

        [Fact]
        public void Lmdif_FitsExponentialWithoutJacobian()
        {
            int m = T.Length, n = 2, ldfjac = m, maxfev = 600, mode = 1, nprint = 0, info = 0, nfev = 0;
            // An epsfcn below double precision makes the difference step follow machine precision
            // instead.
            double ftol = 1e-12, xtol = 1e-12, gtol = 0, epsfcn = 1e-16, factor = 100;
            double[] x = { 1, 0 }, fvec = new double[m], fjac = new double[m * n], diag = new double[n], qtf = new double[n], wa = new double[3 * n + m];
            int[] ipvt = new int[n];
            MINPACK.delegate__hsmoza2c0 func = (ref int mm, ref int nn, double* px, double* pf, ref int iflag) =>
            {
                // iflag 0 is a print request, which nprint = 0 never makes; any other value asks
                // for residuals.
                if (iflag != 0) Residuals(mm, px, pf);
            };
            fixed (double* px = x, pf = fvec, pj = fjac, pd = diag, pq = qtf, pw = wa)
            fixed (int* pi = ipvt)
                MINPACK.lmdif(func, ref m, ref n, px, pf, ref ftol, ref xtol, ref gtol, ref maxfev, ref epsfcn, pd,
                    ref mode, ref factor, ref nprint, ref info, ref nfev, pj, ref ldfjac, pi, pq, pw, pw + n, pw + 2 * n, pw + 3 * n);

            Assert.InRange(info, 1, 4);
            // Forward differences cost n extra evaluations per jacobian, so more than 2 calls
            // occur.
            Assert.True(nfev > 2);
            // The looser tolerance allows for the jacobian being estimated by differences.
            Assert.Equal(A, x[0], 1e-7);
            Assert.Equal(B, x[1], 1e-7);
        }

        [Fact]
        public void CallbackException_StopsTheRunAndReachesTheCaller()
        {
            // Thrown inside the callback, below the native frames: MINPACK must stop and the
            // exception must come out of lmder, with no further call of the callback.
            int calls = 0;
            var ex = Assert.Throws<InvalidOperationException>(() => Lmder(
                (ref int m, ref int n, double* px, double* fvec, double* fjac, ref int ldfjac, ref int iflag) =>
                {
                    calls++;
                    throw new InvalidOperationException("stop");
                }, new double[] { 1, 0 }));
            Assert.Equal("stop", ex.Message);
            // The callback ran once: the throw on its first call ended the run.
            Assert.Equal(1, calls);
        }
    }
}
