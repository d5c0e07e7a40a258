/*
 * Finds the minimum and maximum of a block of Int32 data and stores them in pOut[0] and pOut[1].
 * Continous64OOP turns the byte pointer into an int pointer once and scans len packed ints,
 * counting with a long. Strided32 goes through len elements of an n-dimensional array, beginning
 * at linear element number start. It keeps an index for each dimension and a byte offset for
 * dimensions 1 and up, both taken from a uint descriptor. The kernels share nothing except the
 * static tuning values and the delegate fields. Those delegates wrap the Process methods of this
 * partial class.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ILNumerics.Core.Threading;
using static System.Runtime.CompilerServices.Unsafe;

namespace ILNumerics.Core.InnerLoops.GetLimits {
    /// <summary>
    /// InnerLoop implementation: Int32 (int) values, limits (min/max), multi threaded
    /// </summary>
    internal static partial class Int32 {
        #region continuos 64
        /// <summary>
        /// len is a count of ints. The first int is read to seed lo and hi before len is checked,
        /// so callers must pass at least one element.
        /// </summary>
        internal unsafe static void Continous64OOP(
            byte* pIn,
            int* pOut,
            long len) {
            // single iteration unroll payed off still with Int32, but not with Double
            int tmp;
            // Casting once lets the loop below step by whole ints with no byte arithmetic.
            int* pL = (int*)pIn;
            int lo, hi;
            lo = hi = *pL;
            // Takes eight ints per pass. For len 19 it runs twice, covering 16 ints, and the tail
            // loop reads the last 3.
            while (len >= 8) {
                tmp = *pL;
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pL + 1);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pL + 2);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pL + 3);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pL + 4);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pL + 5);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                tmp = *(pL + 6);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp; 
                tmp = *(pL + 7);
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                pL += 8;
                len -= 8;
            }
            while (len-- > 0) {
                tmp = *pL;
                if (tmp < lo) lo = tmp; if (tmp > hi) hi = tmp;
                pL += 1;
            }
            *pOut = lo;
            pOut[1] = hi;
        }
        #endregion

        #region strided 32

        /// <summary>
        /// The descriptor is read as nd at element 0, the dimension lengths from element 3, and
        /// then nd strides measured in bytes. For packed ints, dimension 0 has a stride of 4.
        /// Elements are counted column-major from start, and len of them are read.
        /// </summary>
        internal unsafe static void Strided32(byte* pSrc, int* pOut, uint start, uint len, uint* ordered_bytestrided_bsd) {
            Debug.Assert(len > 0);
            int nd = (int)*ordered_bytestrided_bsd;
            uint* dims = ordered_bytestrided_bsd + 3;
            uint* strds = dims + nd;
            uint str0 = *strds;
            // oddo holds the current index per dimension. Example: dims [4,3,2], strides
            // [4,16,48], start 13 gives oddo[0] = 1 and a quotient of 3. That splits into oddo[1]
            // = 0 and oddo[2] = 1, so ix = 48.
            uint* oddo = stackalloc uint[nd];
            *oddo = start % *dims;
            uint tmp = start / *dims;
            uint ix = 0;
            int d = 1;
            // If start lies in the first column, the quotient is already 0 and the loop is
            // skipped. The next loop then sets every higher index to 0.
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
            int lo, hi, tmp2;
            // Starting from the extreme values of the type lets any element read take both places.
            lo = int.MaxValue;
            hi = int.MinValue;
            // Given one vector of data to operate on, this loop will operate on
            // the entire vector of data. oddo are the indices against original 
            // vector dimensions. ix is the current linear adress. 
            do {
                // In the example, pCur = pSrc + 48 + 1 * 4, which is byte 52. s_end then allows at
                // most 4 - 1 = 3 elements before the run reaches the end of dimension 0.
                byte* pCur = pSrc + (ix + (oddo[0] * str0));
                uint s_end = Math.Min(len, dims[0] - oddo[0]);
                len -= s_end;
                // Because the test is strict, a run of exactly 8 falls through to one pass of the
                // 4-block followed by four single steps.
                while (s_end > 8) {
                    tmp2 = *(int*)pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + str0);
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + (2 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + (3 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + (4 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + (5 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + (6 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + (7 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + (8 * str0); s_end -= 8;
                }
                while (s_end > 4) {
                    tmp2 = *(int*)pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + str0);
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + (2 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    tmp2 = *(int*)(pCur + (3 * str0));
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + (4 * str0); s_end -= 4;
                }
                while (s_end-- > 0) {
                    tmp2 = *(int*)pCur;
                    if (tmp2 < lo) lo = tmp2; if (tmp2 > hi) hi = tmp2;
                    pCur = pCur + str0;
                }

                // Moves to the next dimension-0 line. In the example, oddo[1] is 0, which is below
                // its last index 2, so it becomes 1 and ix becomes 64. If oddo[1] had been 2, ix
                // would lose 16 * 2 = 32, oddo[1] would wrap to 0, and the carry would go on to
                // dimension 2.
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
        /// These three tuning values are mutable statics that all start at 10, one for each
        /// delegate below. They are not readonly, so a change is seen by every caller.
        /// </summary>
        internal static int s_threading_overhead_Cont64 = 10;
        internal static int s_threading_overhead_Strided32 = 10;
        internal static int s_threading_overhead_Strided64 = 10;

        #region delegates to support multi threading

        /// <summary>
        /// The delegate is stored in a static field, so one instance is built and then reused for
        /// every hand-off of work.
        /// </summary>
        internal static Action<nint> Continous64OOPAction = Continous64OOPProcess;

        internal static Action<nint> Strided32Action = Strided32Process;

        internal static Action<nint> Strided64Action = Strided64Process;

        #endregion
    }
}
