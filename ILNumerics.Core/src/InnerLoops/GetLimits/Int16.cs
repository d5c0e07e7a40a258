/*
 * Finds the smallest and largest value in a block of Int16 data and writes them to pOut[0] and
 * pOut[1]. The input always arrives as a byte pointer, and each kernel reads shorts through casts.
 * Continous64OOP reads packed shorts 2 bytes apart, with an element count held in a long.
 * Strided32 reads len elements of an n-dimensional array starting at linear element number start,
 * and steps by byte strides from a uint descriptor. Neither kernel keeps state between calls. The
 * class also holds tuning fields and cached Action<nint> delegates that point to the
 * multi-threaded Process methods of this partial class.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ILNumerics.Core.Threading;
using static System.Runtime.CompilerServices.Unsafe;

namespace ILNumerics.Core.InnerLoops.GetLimits {
    /// <summary>
    /// InnerLoop implementation: Int16 (Short) values, limits (min/max), multi threaded
    /// </summary>
    internal static partial class Int16 {
        #region continuos 64
        /// <summary>
        /// len counts shorts, not bytes. The first short is read before len is tested, so len must
        /// be at least 1.
        /// </summary>
        internal unsafe static void Continous64OOP(
            byte* pIn,
            short* pOut,
            long len) {
            // single iteration unroll payed off still with Int32, but not with Double
            short tmp;
            short lo, hi;
            lo = hi = *(short*)pIn;
            // Each pass takes eight shorts, which is 16 bytes, so the byte offsets run 0, 2, 4 and
            // so on up to 14. For len 11 this runs once, and the tail loop reads the last 3
            // shorts.
            while (len >= 8) {
                tmp = *(short*)pIn;
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(short*)(pIn + 2);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(short*)(pIn + 4);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(short*)(pIn + 6);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(short*)(pIn + 8);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(short*)(pIn + 10);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(short*)(pIn + 12);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp; 
                tmp = *(short*)(pIn + 14);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                pIn += 16;
                len -= 8;
            }
            while (len-- > 0) {
                tmp = *(short*)pIn;
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                pIn += 2;
            }
            *pOut = lo;
            pOut[1] = hi;
        }
        #endregion

        #region strided 32

        /// <summary>
        /// Takes the descriptor as nd in element 0, the nd dimension lengths from element 3 onward,
        /// and then nd byte strides. For packed shorts the stride of dimension 0 is 2. start is a
        /// column-major element number, and the result goes to pOut[0] for the minimum and pOut[1]
        /// for the maximum.
        /// </summary>
        internal unsafe static void Strided32(byte* pSrc, short* pOut, uint start, uint len, uint* ordered_bytestrided_bsd) {
            Debug.Assert(len > 0);
            int nd = (int)*ordered_bytestrided_bsd;
            uint* dims = ordered_bytestrided_bsd + 3;
            uint* strds = dims + nd;
            uint str0 = *strds;
            // oddo keeps one index per dimension. Example: dims [5,2], strides [2,10], start 7
            // gives oddo[0] = 7 % 5 = 2, then oddo[1] = 1, and ix = 1 * 10 = 10.
            uint* oddo = stackalloc uint[nd];
            *oddo = start % *dims;
            uint tmp = start / *dims;
            uint ix = 0;
            int d = 1;
            // Leaves the loop early once the quotient is 0. The loop after it writes 0 into each
            // index that was not reached.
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
            short lo, hi, tmp2;
            // Starting at MaxValue and MinValue means the first element read replaces both, so no
            // separate first read is needed.
            lo = short.MaxValue;
            hi = short.MinValue;
            // Given one vector of data to operate on, this loop will operate on
            // the entire vector of data. oddo are the indices against original 
            // vector dimensions. ix is the current linear adress. 
            do {
                // The offset is ix plus oddo[0] times str0. In the example that is 10 + 2 * 2,
                // which puts pCur at byte 14.
                byte* pCur = pSrc + (ix + (oddo[0] * str0));
                // This is the rest of the current dimension-0 run, capped by len. In the example
                // it is min(len, 5 - 2). With len 3, the shorts at bytes 14, 16 and 18 are read,
                // and the method finishes after this single run.
                uint s_end = Math.Min(len, dims[0] - oddo[0]);
                len -= s_end;
                // Because the test is > 8, a run of 8 is finished by one pass of the 4-block and
                // four single steps.
                while (s_end > 8) {
                    tmp2 = *(short*)pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + str0);
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + (2 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + (3 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + (4 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + (5 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + (6 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + (7 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + (8 * str0); s_end -= 8;
                }
                while (s_end > 4) {
                    tmp2 = *(short*)pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + str0);
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + (2 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(short*)(pCur + (3 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + (4 * str0); s_end -= 4;
                }
                while (s_end-- > 0) {
                    tmp2 = *(short*)pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + str0;
                }

                // Only runs when elements remain. It sets dimension 0 to 0 and carries upward. An
                // index at its last value wraps to 0, and strds[p] * (dims[p] - 1) is taken off
                // ix, which is exactly what that index had added. The first index not at its end
                // is increased by one, and the loop stops there.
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
        /// These three tuning numbers are mutable statics that all start at 10, one for each
        /// delegate below. A change to one of them is seen by all threads.
        /// </summary>
        internal static int s_threading_overhead_Cont64 = 10;
        internal static int s_threading_overhead_Strided32 = 10;
        internal static int s_threading_overhead_Strided64 = 10;

        #region delegates to support multi threading

        /// <summary>
        /// The delegate is created once when the class is initialised, so every hand-off of work
        /// reuses the same instance.
        /// </summary>
        internal static Action<nint> Continous64OOPAction = Continous64OOPProcess;

        internal static Action<nint> Strided32Action = Strided32Process;

        internal static Action<nint> Strided64Action = Strided64Process;

        #endregion
    }
}
