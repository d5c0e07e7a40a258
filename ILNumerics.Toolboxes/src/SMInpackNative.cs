using System.Runtime.InteropServices;
using ILNumerics.F2NET;

namespace ILNumerics.Toolboxes {
    /// <summary>
    /// P/Invoke wrapper for the single precision (32bit) native methods of the minpack library.
    /// </summary>
    public class SMinpackNative {

        /// <summary>
        /// The lmdif1 (native) function.
        /// </summary>
        /// <param name="func">The seleceted callback function to the objective function.</param>
        /// <param name="m">The m.</param>
        /// <param name="n">The n.</param>
        /// <param name="x">The x.</param>
        /// <param name="fvec">The FVEC.</param>
        /// <param name="tol">The tol.</param>
        /// <param name="info">The info.</param>
        /// <param name="iwa">The iwa.</param>
        /// <param name="wa">The wa.</param>
        /// <param name="lwa">The lwa.</param>
        [DllImport(@"sminpack", EntryPoint = "LMDIF1", CallingConvention = CallingConvention.Cdecl)]
        internal static unsafe extern void lmdif1(SMINPACK.delegate_lmdif_fcn func, ref int m, ref int n, float* x, float* fvec, ref float tol, ref int info, int* iwa, float* wa, ref int lwa);

        /// <summary>
        /// P/Invoke for the 32bit sminpack.dll: Full entry for LMDIF() minimization function
        /// </summary>
        /// <param name="func">The selected callback function for the objective function.</param>
        /// <param name="m">The m - number of functions in the objective function.</param>
        /// <param name="n">The n - number of variables.</param>
        /// <param name="x">The x - argument array of size n.</param>
        /// <param name="fvec">The fvec - function residues array of size m.</param>
        /// <param name="ftol">The ftol.</param>
        /// <param name="xtol">The xtol.</param>
        /// <param name="gtol">The gtol.</param>
        /// <param name="maxfev">The maximum number of allowed function evaluations.</param>
        /// <param name="epsfcn">The epsfcn.</param>
        /// <param name="diag">The diag - neeeds to be of size &gt;= n and to define scale multipliers. </param>
        /// <param name="mode">The mode - choose 1 for diagonal and internal scaling.</param>
        /// <param name="factor">The factor (init step bound).</param>
        /// <param name="nprint">The nprint.</param>
        /// <param name="info">The info (output).</param>
        /// <param name="nfev">The NFEV (output).</param>
        /// <param name="fjac">The fjac - array of size ldfjac * n to hold the jacobian (output).</param>
        /// <param name="ldfjac">The ldfjac - leading dimension of fjac, &gt;= m.</param>
        /// <param name="ipvt">The ipvt - array of size n to hold permutations - {>= n}.</param>
        /// <param name="qtf">The qtf array of size &gt;= n (to store scratch var 1).</param>
        /// <param name="wa1">The wa1 array of size &gt;= n (to store scratch var 2)</param>
        /// <param name="wa2">The wa2 array of size &gt;= n (to store scratch var 3)</param>
        /// <param name="wa3">The wa3 array of size &gt;= n (to store scratch var 4)</param>
        /// <param name="wa4">The wa4 array of size &gt;= m (to store scratch var 5)</param>
        [DllImport(@"sminpack", EntryPoint = "LMDIF", CallingConvention = CallingConvention.Cdecl)]
        internal static unsafe extern void lmdif(SMINPACK.delegate_lmdif_fcn func, ref int m, ref int n, float* x, float* fvec,
            ref float ftol, ref float xtol, ref float gtol, ref int maxfev, ref float epsfcn, float* diag, ref int mode, ref float factor,
            ref int nprint, ref int info, ref int nfev, float* fjac, ref int ldfjac, int* ipvt, float* qtf, float* wa1, float* wa2, float* wa3, float* wa4);

        /// <summary>
        /// P/Invoke: LMDER1 for sminpack.dll
        /// </summary>
        /// <param name="fcn">The function callback.</param>
        /// <param name="m">Number of residuals per iteration(sizeof(fvec)).</param>
        /// <param name="n">Number of parameters (size of parameters array 'x').</param>
        /// <param name="x">Parameters array - content will change according to the progress of the minimum approximation. Needs to be of size 'n'. </param>
        /// <param name="fvec">fvec - the evauated function at each iteration. Needs to be of size 'm'. </param>
        /// <param name="fjac">fjac - the jacobian with m rows, n cols ( m x n).</param>
        /// <param name="ldfjac">The ldfjac - must not be less than m ({ ldfjac >= m }).</param>
        /// <param name="tol">The tolerance value - iterations end when the relative error between two iteration steps has reached at most this value.</param>
        /// <param name="info">The info.</param>
        /// <param name="ipvt">The ipvt.</param>
        /// <param name="wa">The wa.</param>
        /// <param name="lwa">The lwa.</param>
        [DllImport(@"sminpack", EntryPoint = "LMDER1", CallingConvention = CallingConvention.Cdecl)]
        internal static unsafe extern void lmder1(SMINPACK.delegate_lmder_fcn fcn, ref int m, ref int n, float* x,
            float* fvec, float* fjac, ref int ldfjac, ref float tol, ref int info, int* ipvt, float* wa, ref int lwa);


        /// <summary>
        /// Full fortan LMDER (levenberg-marquardt algorithm) interface.
        /// </summary>
        /// <param name="fcn">Callback subroutine computing the function values and the jacobian of the problem.</param>
        /// <param name="m">Number of residuals per iteration (size of array 'fvec').</param>
        /// <param name="n">Number of parameters (size of parameters array 'x').</param>
        /// <param name="x">
        /// Parameters array - content will change according to the progress of the 
        /// minimum approximation. Needs to be of size 'n'.
        /// </param>
        /// <param name="fvec">fvec - the evauated function at each iteration. Needs to be of size 'm'.</param>
        /// <param name="fjac">fjac - holds the jacobian with m rows, n cols ( m x n).</param>
        /// <param name="ldfjac">The ldfjac - leading dimension of fjac: <c>ldfjac &gt;= m</c>.</param>
        /// <param name="ftol">
        /// ftol - termination occurs when both the actual and predicted relative 
        /// reductions in the sum of squares are at most ftol. Therefore, ftol measures 
        /// the relative error desired in the sum of squares.
        /// </param>
        /// <param name="xtol">
        /// xtol - termination occurs when the relative error between two consecutive 
        /// iterates is at most xtol. Therefore, xtol measures the relative error 
        /// desired in the approximate solution.
        /// </param>
        /// <param name="gtol">
        /// gtol - termination occurs when the cosine of the angle between fvec and 
        /// any column of the jacobian is at most gtol in absolute value. Therefore, 
        /// gtol measures the orthogonality desired between the function vector and 
        /// the columns of the jacobian.
        /// </param>
        /// <param name="maxfev">
        /// The maximum number of allowed function evaluations.
        /// Termination occurs when the number of calls to fcn with iflag = 1 has 
        /// reached maxfev.
        /// </param>
        /// <param name="diag">
        /// The diag - needs to be of size >= n. diag contains positive entries that serve as 
        /// multiplicative scale factors for the variables. If mode is set to 2, diag must be initialized by the user.
        /// </param>
        /// <param name="mode">The mode - choose 1 for diagonal and internal scaling.</param>
        /// <param name="factor">The factor (init step bound).</param>
        /// <param name="nprint">The nprint - positive values enable calls of fcn with iflag = 0 at each iteration.</param>
        /// <param name="info">The info (output).</param>
        /// <param name="nfev">The number of function evaluations performed (output).</param>
        /// <param name="njev">Number of jacobian evaluations performed (output).</param>
        /// <param name="ipvt">The ipvt - an integer array of length n.</param>
        /// <param name="qtf">The qtf array of size >= n (to store scratch var 1).</param>
        /// <param name="wa1">The wa1 array of size >= n (to store scratch var 2).</param>
        /// <param name="wa2">The wa2 array of size >= n (to store scratch var 3).</param>
        /// <param name="wa3">The wa3 array of size >= n (to store scratch var 4).</param>
        /// <param name="wa4">The wa4 array of size >= m (to store scratch var 5).</param>
        /// <remarks>
        /// <para>
        /// For documentation and usage of lmder see http://www.netlib.org/minpack/.
        /// </para>
        /// </remarks>
        [DllImport(@"sminpack", EntryPoint = "LMDER", CallingConvention = CallingConvention.Cdecl)]
        internal static unsafe extern void lmder(SMINPACK.delegate_lmder_fcn fcn, ref int m, ref int n, float* x,
            float* fvec, float* fjac, ref int ldfjac, ref float ftol, ref float xtol, ref float gtol, ref int maxfev,
            float* diag, ref int mode, ref float factor, ref int nprint, ref int info, ref int nfev, ref int njev, int* ipvt,
            float* qtf, float* wa1, float* wa2, float* wa3, float* wa4);
    }
}
