/*
 * Finds the smallest and largest byte in a block of data and writes the pair to pOut, with the
 * minimum in pOut[0] and the maximum in pOut[1]. Continous64OOP scans len bytes that lie next to
 * each other and counts them in a long. Strided32 scans len elements of an n-dimensional array,
 * starting at linear element number start and stepping by byte strides taken from a uint
 * descriptor. The two kernels share no state and work only on their locals and the memory they are
 * given. The static fields at the end hold tuning numbers and cached delegates for the
 * multi-threaded Process methods of this partial class.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ILNumerics.Core.Threading;
using static System.Runtime.CompilerServices.Unsafe;


namespace ILNumerics.Core.InnerLoops.GetLimits {
    /// <summary>
    /// InnerLoop implementation: Byte values, limits (min/max), multi threaded
    /// </summary>
    internal static partial class Byte {
        #region continuous 64
        /// <summary>
        /// Both lo and hi start at the first byte, which is read before len is checked, so the
        /// caller must pass at least one element.
        /// </summary>
        internal unsafe static void Continous64OOP(
            byte* pIn,
            byte* pOut,
            long len) {
            // single iteration unroll payed off with Byte!
            byte tmp;
            byte lo, hi;
            lo = hi = *pIn;
            // Handles eight bytes per pass. For len 21 this runs twice and covers 16 bytes, and
            // the tail loop below takes the last 5 bytes one by one.
            while (len >= 8) {
                tmp = *pIn;
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pIn + 1);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pIn + 2);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pIn + 3);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pIn + 4);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pIn + 5);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pIn + 6);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pIn + 7);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                pIn += 8;
                len -= 8;
            }
            while (len-- > 0) {
                tmp = *pIn;
                if (tmp < lo) lo = tmp; 
                if (tmp > hi) hi = tmp;
                pIn += 1;
            }
            *pOut = lo;
            pOut[1] = hi;
        }
        #endregion

        #region strided 32

        /// <summary>
        /// Elements are counted in column-major order, so dimension 0 changes fastest. The
        /// descriptor is read as follows: element 0 is the number of dimensions nd, the dimension
        /// lengths start at element 3, and nd byte strides come right after them. Offsets are
        /// worked out in uint arithmetic.
        /// </summary>
        internal unsafe static void Strided32(byte* pSrc, byte* pOut, uint start, uint len, uint* ordered_bytestrided_bsd) {
            Debug.Assert(len > 0);
            int nd = (int)*ordered_bytestrided_bsd;
            uint* dims = ordered_bytestrided_bsd + 3;
            uint* strds = dims + nd;
            uint str0 = *strds;
            // oddo is the current index in each dimension, and start is broken down into it.
            // Example: dims [3,4], strides [1,3], start 4 gives oddo [1,1] and ix 3. ix holds the
            // byte offset of dimensions 1 and up, and the offset for dimension 0 is added where
            // pCur is set.
            uint* oddo = stackalloc uint[nd];
            *oddo = start % *dims;
            uint tmp = start / *dims;
            uint ix = 0;
            int d = 1;
            // Stops as soon as the quotient reaches 0. The next loop then sets every higher index
            // that was not reached to 0, whatever the stack held.
            while (tmp > 0 && d < nd) {
                oddo[d] = (tmp % dims[d]);
                tmp = tmp / dims[d];
                ix += (oddo[d] * (strds[d]));
                d++;
            }
            // skip over dimensions full starting at index 0
            while (d < nd) {
                oddo[d++] = 0;
            }
            byte lo, hi, tmp2;
            // Starts at the extreme values of the type instead of at the first element, so the
            // first value read replaces both.
            lo = 255;
            hi = 0;
            // Given one vector of data to operate on, this loop will operate on
            // the entire vector of data. oddo are the indices against original 
            // vector dimensions. ix is the current linear adress. 
            do {
                byte* pCur = pSrc + (ix + (oddo[0] * str0));
                // s_end is the number of elements left in the current dimension-0 run, capped by
                // len. In the example with len 5, the first run takes 2 elements, at bytes 4 and
                // 5, and leaves len at 3.
                uint s_end = Math.Min(len, dims[0] - oddo[0]);
                len -= s_end;
                // The test is a strict > 8, so a run of exactly 8 takes one pass of the 4-block
                // and then four single steps.
                while (s_end > 8) {
                    tmp2 = *pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + str0);
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + (2 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + (3 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + (4 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + (5 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + (6 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + (7 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + (8 * str0); s_end -= 8;
                }
                while (s_end > 4) {
                    tmp2 = *pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + str0);
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + (2 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(pCur + (3 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + (4 * str0); s_end -= 4;
                }
                while (s_end-- > 0) {
                    tmp2 = *pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + str0;
                }

                // Moves on like an odometer. It sets dimension 0 back to 0 and increases the
                // lowest higher index that is not yet at its last value. Each index it passes on
                // the way wraps to 0, and the stride that index added is taken off ix again. In
                // the example, oddo[1] goes from 1 to 2 and ix from 3 to 6, so the next run reads
                // bytes 6, 7 and 8 and len reaches 0.
                if (len > 0) {
                    // fetch next line from src
                    *oddo = 0;
                    for (int p = 1; p < nd; p++) {
                        if (oddo[p] >= dims[p] - 1) {
                            ix -= strds[p] * (dims[p] - 1);
                            oddo[p] = 0;
                        } else {
                            ix += strds[p];
                            oddo[p]++;
                            break;
                        }
                    }
                }
            } while (len > 0);
            *pOut = lo;
            pOut[1] = hi;
        }
        #endregion

        /// <summary>
        /// These three numbers are non-readonly statics that all start at 10, one for each delegate
        /// below. A change to any of them is seen by every caller.
        /// </summary>
        internal static int s_threading_overhead_Cont64 = 10;
        internal static int s_threading_overhead_Strided32 = 10;
        internal static int s_threading_overhead_Strided64 = 10;

        #region delegates to support multi threading

        /// <summary>
        /// Storing the method group in a static field creates the delegate once, and every hand-off
        /// reuses that single instance.
        /// </summary>
        internal static Action<nint> Continous64OOPAction = Continous64OOPProcess;

        internal static Action<nint> Strided32Action = Strided32Process;

        internal static Action<nint> Strided64Action = Strided64Process;

        #endregion
    }
}
