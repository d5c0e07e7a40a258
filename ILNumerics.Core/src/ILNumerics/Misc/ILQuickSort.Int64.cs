using ILNumerics.Exceptions;
using System.Collections.Generic;
using System.Threading;
using System.Security;

namespace ILNumerics.Misc {
    public partial class ILQuickSort {

        #region QuickSort unsigned short (ITM:ushort) multithreaded


        /// <summary>
        /// Sorts the strided elements vec[lo], vec[lo + inc], ..., vec[hi] (hi inclusive) ascending
        /// in place. Every move is applied to vecIdx at the same offset, so vecIdx is reordered
        /// exactly as vec. Both buffers must stay valid until s_threadCount drops to zero, because
        /// work items queued here keep using them.
        /// </summary>
        unsafe private static void QuickSortAscIDX_ITMT_noNaN(ushort* vec, int* vecIdx, int lo, int hi, int inc) {
            // current replace position
            int lop;
            // pivot value
            ushort pivot;
            // pivot value (index array)
            int pivotIdx;
            // old value at replace position
            ushort tmp;
            // old value at replace positin (index array)
            int tmpIdx;

            ushort vHi;
            ushort vLo;
            ushort vPivot;
            int vHiIdx;
            int vLoIdx;
            int vPivotIdx;

            while (true) {
                // A range takes this path when it holds at most Settings.MinimumQuicksortLength
                // elements. Example with a limit of 10 and inc = 3: lo = 0, hi = 27 is 10 elements
                // and is insertion sorted, while hi = 30 is 11 elements and is partitioned. A
                // range with hi < lo also lands here and sorts nothing. The partition path below
                // needs lo, lo + inc and hi to be distinct positions.
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // short range: insertion sort
                    for (int cur = lo + inc; cur <= hi; cur += inc) {
                        ushort val = vec[cur];
                        int valIdx = vecIdx[cur];
                        int pos = cur - inc;
                        // Strict > leaves equal values in their current order. pos >= lo is needed
                        // because short ranges have no sentinel values.
                        while (pos >= lo && vec[pos] > val) {
                            vec[pos + inc] = vec[pos];
                            vecIdx[pos + inc] = vecIdx[pos];
                            pos -= inc;
                        }
                        vec[pos + inc] = val;
                        vecIdx[pos + inc] = valIdx;
                    }
                    // continue with pending ranges
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0) return;
                    // Ranges deferred by a partition step resume here, last in first out. When the
                    // stack is empty, this call ends.
                    ILQuickSortQueueItemData next = s_quickSortStackMT.Pop();
                    lo = next.lo;
                    hi = next.hi;
                    continue;
                }

                /**
                * 
                * optimization: 
                *   making a good choice for the pivot element: first, middle and last element: 
                *   sort those and use the middle element
                **/
                // compute indices
                int llo = lo;
                int lhi = hi;
                // The span is divided by inc before halving, so the middle stays on the stride
                // grid. Example: lo = 4, hi = 24, inc = 2 gives 20 / 2 / 2 * 2 = 10, so lpivot =
                // 14. For four elements (lo = 0, hi = 6, inc = 2) the lower middle is taken: 6 / 2
                // / 2 * 2 = 2.
                int lpivot = lo + (lhi - llo) / inc / 2 * inc;
                // read v values
                vHi = vec[lhi];
                vLo = vec[llo];
                vPivot = vec[lpivot];
                // read idx values
                vHiIdx = vecIdx[lhi];
                vLoIdx = vecIdx[llo];
                vPivotIdx = vecIdx[lpivot];
                // store low pivot in middle of assumed elements
                vec[lpivot] = vec[llo + inc];
                // Together with the line above, this moves the second element into the middle slot
                // before llo + inc is overwritten by the median. The three samples are already
                // held in locals, so none of them is lost. With exactly three elements, lpivot
                // equals llo + inc and this is a self-copy.
                vecIdx[lpivot] = vecIdx[llo + inc];
                // Hi > pivot > Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  Hi < pivot < Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  otherwise: Lo <-> Hi
                if (vLo > vPivot) {
                    if (vLo > vHi) {
                        if (vHi > vPivot) {
                            vec[lhi] = vLo;
                            vec[llo] = vPivot;
                            vec[llo + inc] = vHi;
                            vecIdx[lhi] = vLoIdx;
                            vecIdx[llo] = vPivotIdx;
                            vecIdx[llo + inc] = vHiIdx;
                        } else {
                            vec[lhi] = vLo;
                            vec[llo] = vHi;
                            vec[llo + inc] = vPivot;
                            vecIdx[lhi] = vLoIdx;
                            vecIdx[llo] = vHiIdx;
                            vecIdx[llo + inc] = vPivotIdx;
                        }
                    } else {
                        // store pivot at low position
                        vec[llo] = vPivot;
                        vec[llo + inc] = vLo;
                        // same in index array
                        vecIdx[llo] = vPivotIdx;
                        vecIdx[llo + inc] = vLoIdx;
                    }
                } else if (vPivot > vHi) {
                    // store pivot at high position
                    vec[lhi] = vPivot;
                    vecIdx[lhi] = vPivotIdx;
                    if (vHi > vLo) {
                        vec[llo + inc] = vHi;
                        vecIdx[llo + inc] = vHiIdx;
                    } else {
                        // sort the small one to the lowest position
                        vec[llo + inc] = vLo;
                        vec[llo] = vHi;
                        vecIdx[llo + inc] = vLoIdx;
                        vecIdx[llo] = vHiIdx;
                    }
                } else {
                    // All three branches end with the smallest sample at llo, the median at llo +
                    // inc and the largest at lhi. In this branch the samples were already in that
                    // order, so llo and lhi keep their values.
                    vec[llo + inc] = vPivot;
                    vecIdx[llo + inc] = vPivotIdx;
                }

                // first element for replacement: very first
                lop = lo;

                // first element for comparing: second
                lo = lo + inc;

                // last element for comparison
                lhi = hi;

                // pivot is the median, stored in the second element
                pivot = vec[llo + inc];
                pivotIdx = vecIdx[llo + inc];
                // The scans rely on vec[llo] <= pivot <= vec[hi], set up above. The upward scan
                // must stop at hi at the latest, and the downward scan at llo + inc, which holds
                // the pivot. So neither inner loop needs a bounds check, and the median-of-three
                // step must run before this loop.
                while (true) {
                    while (true) {
                        // next comparison element
                        lo += inc;
                        // >= also stops on values equal to the pivot. Runs of equal values are
                        // then swapped across and split between both sides instead of all landing
                        // on one side.
                        if (vec[lo] >= pivot) break;
                    }
                    do {
                        // previous element for comparison
                        lhi = lhi - inc;
                    } while (vec[lhi] > pivot);
                    // Once the scans cross, everything below lo is <= pivot and everything above
                    // lhi is >= pivot. If both stop on the same element, it equals the pivot and
                    // the swap below exchanges it with itself.
                    if (lhi < lo) break;

                    // swap elements
                    tmp = vec[lo];
                    tmpIdx = vecIdx[lo];
                    vec[lo] = vec[lhi];
                    vecIdx[lo] = vecIdx[lhi];
                    vec[lhi] = tmp;
                    vecIdx[lhi] = tmpIdx;
                }
                // move pivot to its final position
                vec[llo + inc] = vec[lhi];
                // The value just moved into llo + inc is at most the pivot, because the downward
                // scan stopped on it, so the left part stays <= pivot. The pivot now sits at lhi,
                // its final sorted position, and belongs to neither subrange.
                vec[lhi] = pivot;
                vecIdx[llo + inc] = vecIdx[lhi];
                vecIdx[lhi] = pivotIdx;


                // The two sides are compared as counts times inc: hi - lo + inc for the right part
                // lo..hi, and lhi - lop for the left part lop..lhi - inc. Example with inc = 1,
                // lop = 0, lhi = 7, lo = 8, hi = 19: left 7, right 12. Work items are queued only
                // while the count is under 100 and the part is larger than
                // Settings.MinParallelElement2Count. The test and the increment are separate
                // steps, so several threads passing at once can go slightly over 100.
                if (hi - lo + inc < lhi - lop) {
                    // multithreaded handling of lhs > rhs
                    if (s_threadCount < 100 && ((lhi - lop) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        // s_threadCount was raised before the item is queued, so the waiting
                        // caller cannot see zero while this range is still pending. The right part
                        // lo..hi, the smaller one here, goes to a pool thread.
                        ILQuickSortQueueItemData q1;
                        q1.lo = lo;
                        q1.hi = hi;
                        // lo and hi go in through the boxed state object, not the closure. The
                        // closure shares this loop's variables, which are reassigned below, while
                        // the boxed struct keeps this range fixed. vec, vecIdx and inc never
                        // change after entry, so capturing them is enough.
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                // The count is lowered only after this call returns, and that
                                // includes every range it later takes from the stack. So the count
                                // covers all work this item leads to.
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q1);
                        hi = lhi - inc;
                        lo = llo;
                    } else {
                        if (s_quickSortStackMT == null) {
                            // The stack is created on first need. The capacity is only an initial
                            // size, and Stack<T> grows past it.
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        // The larger left part is deferred, and the loop continues with the
                        // smaller right part, whose bounds lo and hi already hold. Taking the
                        // smaller side first keeps the number of deferred ranges low.
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = lhi - inc, lo = lop });
                    }
                } else {
                    // Here the left part is not larger. The thread test uses the right part's
                    // element count, and the left part lop..lhi - inc is the one queued.
                    if (s_threadCount < 100 && ((hi - lo + inc) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q2;
                        q2.lo = lop;
                        q2.hi = lhi - inc;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q2);
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = lo, hi = hi });
                        hi = lhi - inc;
                        lo = llo;
                    }
                }
            }
        }


        /// <summary>
        /// Descending counterpart of the ascending ushort sort: every value comparison is reversed,
        /// and the index array moves the same way.
        /// </summary>
        unsafe private static void QuickSortDescIDX_ITMT_noNaN(ushort* vec, int* vecIdx, int lo, int hi, int inc) {
            // current replace position
            int lop;
            // pivot value
            ushort pivot;
            // pivot value (index array)
            int pivotIdx;
            // old value at replace position
            ushort tmp;
            // old value at replace positin (index array)
            int tmpIdx;

            ushort vHi;
            ushort vLo;
            ushort vPivot;
            int vHiIdx;
            int vLoIdx;
            int vPivotIdx;

            while (true) {
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // short range: insertion sort
                    for (int cur = lo + inc; cur <= hi; cur += inc) {
                        ushort val = vec[cur];
                        int valIdx = vecIdx[cur];
                        int pos = cur - inc;
                        // Strict < keeps equal values in their current order, as in the ascending
                        // insertion step.
                        while (pos >= lo && vec[pos] < val) {
                            vec[pos + inc] = vec[pos];
                            vecIdx[pos + inc] = vecIdx[pos];
                            pos -= inc;
                        }
                        vec[pos + inc] = val;
                        vecIdx[pos + inc] = valIdx;
                    }
                    // continue with pending ranges
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0) return;
                    ILQuickSortQueueItemData next = s_quickSortStackMT.Pop();
                    lo = next.lo;
                    hi = next.hi;
                    continue;
                }

                /**
                * 
                * optimization: 
                *   making a good choice for the pivot element: first, middle and last element: 
                *   sort those and use the middle element
                **/
                // compute indices
                int llo = lo;
                int lhi = hi;
                int lpivot = lo + (lhi - llo) / inc / 2 * inc;
                // read v values
                vHi = vec[lhi];
                vLo = vec[llo];
                vPivot = vec[lpivot];
                // read idx values
                vHiIdx = vecIdx[lhi];
                vLoIdx = vecIdx[llo];
                vPivotIdx = vecIdx[lpivot];
                // store low pivot in middle of assumed elements
                vec[lpivot] = vec[llo + inc];
                vecIdx[lpivot] = vecIdx[llo + inc];
                // Hi < pivot < Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  Hi > pivot > Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  otherwise: Lo <-> Hi
                if (vLo < vPivot) {
                    // This mirrors the ascending selection. The largest sample ends at llo, the
                    // median at llo + inc and the smallest at lhi, which makes them sentinels for
                    // the reversed scans.
                    if (vLo < vHi) {
                        if (vHi < vPivot) {
                            vec[lhi] = vLo;
                            vec[llo] = vPivot;
                            vec[llo + inc] = vHi;
                            vecIdx[lhi] = vLoIdx;
                            vecIdx[llo] = vPivotIdx;
                            vecIdx[llo + inc] = vHiIdx;
                        } else {
                            vec[lhi] = vLo;
                            vec[llo] = vHi;
                            vec[llo + inc] = vPivot;
                            vecIdx[lhi] = vLoIdx;
                            vecIdx[llo] = vHiIdx;
                            vecIdx[llo + inc] = vPivotIdx;
                        }
                    } else {
                        // store pivot at low position
                        vec[llo] = vPivot;
                        vec[llo + inc] = vLo;
                        // same in index array
                        vecIdx[llo] = vPivotIdx;
                        vecIdx[llo + inc] = vLoIdx;
                    }
                } else if (vPivot < vHi) {
                    // store pivot at high position
                    vec[lhi] = vPivot;
                    vecIdx[lhi] = vPivotIdx;
                    if (vHi < vLo) {
                        vec[llo + inc] = vHi;
                        vecIdx[llo + inc] = vHiIdx;
                    } else {
                        // sort the large one to the lowest position
                        vec[llo + inc] = vLo;
                        vec[llo] = vHi;
                        vecIdx[llo + inc] = vLoIdx;
                        vecIdx[llo] = vHiIdx;
                    }
                } else {
                    vec[llo + inc] = vPivot;
                    vecIdx[llo + inc] = vPivotIdx;
                }

                // first element for replacement: very first
                lop = lo;

                // first element for comparing: second
                lo = lo + inc;

                // last element for comparison
                lhi = hi;

                // pivot is the median, stored in the second element
                pivot = vec[llo + inc];
                pivotIdx = vecIdx[llo + inc];
                while (true) {
                    while (true) {
                        // next comparison element
                        lo += inc;
                        // <= stops on equal values for the same balancing reason as the ascending
                        // scan.
                        if (vec[lo] <= pivot) break;
                    }
                    do {
                        // previous element for comparison
                        lhi = lhi - inc;
                    } while (vec[lhi] < pivot);
                    if (lhi < lo) break;

                    // swap elements
                    tmp = vec[lo];
                    tmpIdx = vecIdx[lo];
                    vec[lo] = vec[lhi];
                    vecIdx[lo] = vecIdx[lhi];
                    vec[lhi] = tmp;
                    vecIdx[lhi] = tmpIdx;
                }
                // move pivot to its final position
                vec[llo + inc] = vec[lhi];
                vec[lhi] = pivot;
                vecIdx[llo + inc] = vecIdx[lhi];
                vecIdx[lhi] = pivotIdx;


                if (hi - lo + inc < lhi - lop) {
                    // multithreaded handling of lhs > rhs
                    if (s_threadCount < 100 && ((lhi - lop) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q1;
                        q1.lo = lo;
                        q1.hi = hi;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q1);
                        hi = lhi - inc;
                        lo = llo;
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = lhi - inc, lo = lop });
                    }
                } else {
                    if (s_threadCount < 100 && ((hi - lo + inc) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q2;
                        q2.lo = lop;
                        q2.hi = lhi - inc;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q2);
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = lo, hi = hi });
                        hi = lhi - inc;
                        lo = llo;
                    }
                }
            }
        }

        #endregion


        #region QuickSort signed long (ITM:long) multithreaded


        /// <summary>
        /// Sorts vecP[lo], vecP[lo + inc], ..., vecP[hi] ascending, spreading large partitions over
        /// pool threads, and returns only once all of them are done. vecP must be longer than hi.
        /// </summary>
        unsafe public static void QuickSortAscMT(long[] vecP, int lo, int hi, int inc) {
            // Fewer than two elements are already in order, so pinning and the shared counter are
            // skipped.
            if (vecP.Length < 2) return;
            fixed (long* vec = vecP) {
                // The caller adds its own share of one. Each queued work item adds one before it
                // is queued and removes one when it finishes.
                Interlocked.Increment(ref s_threadCount);
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                // This caller's share is dropped first, and the spin stays inside the fixed block.
                // Queued items still write through vec, so the array must stay pinned until the
                // count reaches zero.
                Interlocked.Decrement(ref s_threadCount);
                // wait until all other sorts have finished: ... busy wait loop:
                SpinWait.SpinUntil(() => (s_threadCount <= 0));
            }
        }

        unsafe public static void QuickSortDescMT(long[] vecP, int lo, int hi, int inc) {
            if (vecP.Length < 2) return;
            fixed (long* vec = vecP) {
                Interlocked.Increment(ref s_threadCount);
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // wait until all other sorts have finished: ... busy wait loop:
                SpinWait.SpinUntil(() => (s_threadCount <= 0));
            }
        }

        /// <summary>
        /// Like QuickSortAscMT, but idxP is reordered alongside vecP at the same offsets, so both
        /// arrays must be longer than hi.
        /// </summary>
        unsafe public static void QuickSortAscIDXMT(long[] vecP, int[] idxP, int lo, int hi, int inc) {
            if (vecP.Length < 2) return;
            ILMemoryPool.Pool.New<int>(Settings.MaxSafeQuicksortRecursionDepth * 2);
            fixed (int* vecIdx = idxP) {
                fixed (long* vec = vecP) {
                    Interlocked.Increment(ref s_threadCount);
                    QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    // wait until all other sorts have finished: ... busy wait loop:
                    SpinWait.SpinUntil(() => (s_threadCount <= 0));
                }
            }
        }

        unsafe public static void QuickSortDescIDXMT(long[] vecP, int[] idxP, int lo, int hi, int inc) {
            if (vecP.Length < 2) return;
            ILMemoryPool.Pool.New<int>(Settings.MaxSafeQuicksortRecursionDepth * 2);
            fixed (int* vecIdx = idxP) {
                fixed (long* vec = vecP) {
                    Interlocked.Increment(ref s_threadCount);
                    QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    // wait until all other sorts have finished: ... busy wait loop:
                    SpinWait.SpinUntil(() => (s_threadCount <= 0));
                }
            }
        }

        /// <summary>
        /// This variant walks pointers during partitioning but keeps ranges as element offsets.
        /// </summary>
        unsafe private static void QuickSortAsc_ITMT_noNaN(long* vec, int lo, int hi, int inc) {
            // pivot value
            long pivot;
            // old value at replace position
            long tmp;

            long vHi;
            long vLo;
            long vPivot;

            while (true) {
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // short range: insertion sort
                    for (int cur = lo + inc; cur <= hi; cur += inc) {
                        long val = vec[cur];
                        int pos = cur - inc;
                        while (pos >= lo && vec[pos] > val) {
                            vec[pos + inc] = vec[pos];
                            pos -= inc;
                        }
                        vec[pos + inc] = val;
                    }
                    // continue with pending ranges
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0) return;
                    ILQuickSortQueueItemData next = s_quickSortStackMT.Pop();
                    lo = next.lo;
                    hi = next.hi;
                    continue;
                }

                /**
                * 
                * optimization: 
                *   making a good choice for the pivot element: first, middle and last element: 
                *   sort those and use the middle element
                **/
                // compute indices
                int llo = lo;
                int lhi = hi;
                int lpivot = lo + ((lhi - llo) / inc / 2) * inc;
                // read v values
                vHi = vec[lhi];
                vLo = vec[llo];
                vPivot = vec[lpivot];
                // store low pivot in middle of assumed elements
                vec[lpivot] = vec[llo + inc];
                // Hi > pivot > Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  Hi < pivot < Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  otherwise: Lo <-> Hi
                if (vLo > vPivot) {
                    if (vLo > vHi) {
                        if (vHi > vPivot) {
                            vec[lhi] = vLo;
                            vec[llo] = vPivot;
                            vec[llo + inc] = vHi;
                        } else {
                            vec[lhi] = vLo;
                            vec[llo] = vHi;
                            vec[llo + inc] = vPivot;
                        }
                    } else {
                        // store pivot at low position
                        vec[llo] = vPivot;
                        vec[llo + inc] = vLo;
                    }
                } else if (vPivot > vHi) {
                    // store pivot at high position
                    vec[lhi] = vPivot;
                    if (vHi > vLo) {
                        vec[llo + inc] = vHi;
                    } else {
                        // sort the small one to the lowest position
                        vec[llo + inc] = vLo;
                        vec[llo] = vHi;
                    }
                } else {
                    vec[llo + inc] = vPivot;
                }

                // plo starts on the pivot slot and is advanced before each compare, so the first
                // value examined is at llo + 2 * inc, as in the index-based versions.
                long* plo = &vec[llo + inc];
                long* phi = &vec[lhi];
                // pivot is the median, stored in the second element
                pivot = *plo;
                while (true) {
                    while (true) {
                        // next comparison element
                        plo += inc;
                        if (*plo >= pivot) break;
                    }
                    do {
                        // previous element for comparison
                        phi -= inc;
                    } while (*phi > pivot);
                    // This works like the index test, because both pointers address the same
                    // pinned array.
                    if (phi < plo) break;

                    // swap elements
                    tmp = *plo;
                    *plo = *phi;
                    *phi = tmp;
                }
                // move pivot to its final position
                vec[llo + inc] = *phi;
                *phi = pivot;

                // Subtracting long* values gives a count of elements, not bytes, so lo and lhi
                // become element offsets again, as the range records need. Example: plo at
                // &vec[12] gives lo = 12.
                lo = (int)(plo - vec);
                lhi = (int)(phi - vec);


                // llo still holds this range's original start, so the left part is llo..lhi - inc.
                // In this method, queuing also requires Settings.MaxNumberThreads above one.
                if (hi - lo + inc < lhi - llo) {
                    // multithreaded handling of lhs > rhs
                    if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((lhi - llo) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q1;
                        q1.lo = lo;
                        q1.hi = hi;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q1);
                        hi = lhi - inc;
                        lo = llo;
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = lhi - inc, lo = llo });
                    }
                } else {
                    if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((hi - lo + inc) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q2;
                        q2.lo = llo;
                        q2.hi = lhi - inc;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q2);
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = lo, hi = hi });
                        hi = lhi - inc;
                        lo = llo;
                    }
                }
            }
        }

        /// <summary>
        /// Descending counterpart of the long pointer variant. Comparisons are reversed, and the
        /// largest sample acts as the low sentinel.
        /// </summary>
        unsafe private static void QuickSortDesc_ITMT_noNaN(long* vec, int lo, int hi, int inc) {
            // pivot value
            long pivot;
            // old value at replace position
            long tmp;

            long vHi;
            long vLo;
            long vPivot;

            while (true) {
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // short range: insertion sort
                    for (int cur = lo + inc; cur <= hi; cur += inc) {
                        long val = vec[cur];
                        int pos = cur - inc;
                        while (pos >= lo && vec[pos] < val) {
                            vec[pos + inc] = vec[pos];
                            pos -= inc;
                        }
                        vec[pos + inc] = val;
                    }
                    // continue with pending ranges
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0) return;
                    ILQuickSortQueueItemData next = s_quickSortStackMT.Pop();
                    lo = next.lo;
                    hi = next.hi;
                    continue;
                }

                /**
                * 
                * optimization: 
                *   making a good choice for the pivot element: first, middle and last element: 
                *   sort those and use the middle element
                **/
                // compute indices
                int llo = lo;
                int lhi = hi;
                int lpivot = lo + (lhi - llo) / inc / 2 * inc;
                // read v values
                vHi = vec[lhi];
                vLo = vec[llo];
                vPivot = vec[lpivot];
                // store low pivot in middle of assumed elements
                vec[lpivot] = vec[llo + inc];
                // Hi < pivot < Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  Hi > pivot > Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  otherwise: Lo <-> Hi
                if (vLo < vPivot) {
                    if (vLo < vHi) {
                        if (vHi < vPivot) {
                            vec[lhi] = vLo;
                            vec[llo] = vPivot;
                            vec[llo + inc] = vHi;
                        } else {
                            vec[lhi] = vLo;
                            vec[llo] = vHi;
                            vec[llo + inc] = vPivot;
                        }
                    } else {
                        // store pivot at low position
                        vec[llo] = vPivot;
                        vec[llo + inc] = vLo;
                    }
                } else if (vPivot < vHi) {
                    // store pivot at high position
                    vec[lhi] = vPivot;
                    if (vHi < vLo) {
                        vec[llo + inc] = vHi;
                    } else {
                        // sort the large one to the lowest position
                        vec[llo + inc] = vLo;
                        vec[llo] = vHi;
                    }
                } else {
                    vec[llo + inc] = vPivot;
                }

                long* plo = &vec[llo + inc];
                long* phi = &vec[lhi];
                // pivot is the median, stored in the second element
                pivot = *plo;
                while (true) {
                    while (true) {
                        // next comparison element
                        plo += inc;
                        // <= stops on equal values so that duplicates split between both sides.
                        if (*plo <= pivot) break;
                    }
                    do {
                        // previous element for comparison
                        phi -= inc;
                    } while (*phi < pivot);
                    if (phi < plo) break;

                    // swap elements
                    tmp = *plo;
                    *plo = *phi;
                    *phi = tmp;
                }
                // move pivot to its final position
                vec[llo + inc] = *phi;
                *phi = pivot;

                lo = (int)(plo - vec);
                lhi = (int)(phi - vec);


                if (hi - lo + inc < lhi - llo) {
                    // multithreaded handling of lhs > rhs
                    if (s_threadCount < 100 && ((lhi - llo) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q1;
                        q1.lo = lo;
                        q1.hi = hi;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q1);
                        hi = lhi - inc;
                        lo = llo;
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = lhi - inc, lo = llo });
                    }
                } else {
                    if (s_threadCount < 100 && ((hi - lo + inc) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q2;
                        q2.lo = llo;
                        q2.hi = lhi - inc;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q2);
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = lo, hi = hi });
                        hi = lhi - inc;
                        lo = llo;
                    }
                }
            }
        }

        /// <summary>
        /// long variant of the ushort index sort. Its steps and offset rules match it one for one.
        /// </summary>
        unsafe private static void QuickSortAscIDX_ITMT_noNaN(long* vec, int* vecIdx, int lo, int hi, int inc) {
            // current replace position
            int lop;
            // pivot value
            long pivot;
            // pivot value (index array)
            int pivotIdx;
            // old value at replace position
            long tmp;
            // old value at replace positin (index array)
            int tmpIdx;

            long vHi;
            long vLo;
            long vPivot;
            int vHiIdx;
            int vLoIdx;
            int vPivotIdx;

            while (true) {
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // short range: insertion sort
                    for (int cur = lo + inc; cur <= hi; cur += inc) {
                        long val = vec[cur];
                        int valIdx = vecIdx[cur];
                        int pos = cur - inc;
                        while (pos >= lo && vec[pos] > val) {
                            vec[pos + inc] = vec[pos];
                            vecIdx[pos + inc] = vecIdx[pos];
                            pos -= inc;
                        }
                        vec[pos + inc] = val;
                        vecIdx[pos + inc] = valIdx;
                    }
                    // continue with pending ranges
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0) return;
                    ILQuickSortQueueItemData next = s_quickSortStackMT.Pop();
                    lo = next.lo;
                    hi = next.hi;
                    continue;
                }

                /**
                * 
                * optimization: 
                *   making a good choice for the pivot element: first, middle and last element: 
                *   sort those and use the middle element
                **/
                // compute indices
                int llo = lo;
                int lhi = hi;
                int lpivot = lo + (lhi - llo) / inc / 2 * inc;
                // read v values
                vHi = vec[lhi];
                vLo = vec[llo];
                vPivot = vec[lpivot];
                // read idx values
                vHiIdx = vecIdx[lhi];
                vLoIdx = vecIdx[llo];
                vPivotIdx = vecIdx[lpivot];
                // store middle pivot in middle of assumed elements
                vec[lpivot] = vec[llo + inc];
                vecIdx[lpivot] = vecIdx[llo + inc];
                // Hi > pivot > Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  Hi < pivot < Lo ? sort Lo <-> pivot and Hi <-> pivot
                //  otherwise: Lo <-> Hi
                if (vLo > vPivot) {
                    if (vLo > vHi) {
                        if (vHi > vPivot) {
                            vec[lhi] = vLo;
                            vec[llo] = vPivot;
                            vec[llo + inc] = vHi;
                            vecIdx[lhi] = vLoIdx;
                            vecIdx[llo] = vPivotIdx;
                            vecIdx[llo + inc] = vHiIdx;
                        } else {
                            vec[lhi] = vLo;
                            vec[llo] = vHi;
                            vec[llo + inc] = vPivot;
                            vecIdx[lhi] = vLoIdx;
                            vecIdx[llo] = vHiIdx;
                            vecIdx[llo + inc] = vPivotIdx;
                        }
                    } else {
                        // store pivot at low position
                        vec[llo] = vPivot;
                        vec[llo + inc] = vLo;
                        // same in index array
                        vecIdx[llo] = vPivotIdx;
                        vecIdx[llo + inc] = vLoIdx;
                    }
                } else if (vPivot > vHi) {
                    // store pivot at high position
                    vec[lhi] = vPivot;
                    vecIdx[lhi] = vPivotIdx;
                    if (vHi > vLo) {
                        vec[llo + inc] = vHi;
                        vecIdx[llo + inc] = vHiIdx;
                    } else {
                        // sort the small one to the lowest position
                        vec[llo + inc] = vLo;
                        vec[llo] = vHi;
                        vecIdx[llo + inc] = vLoIdx;
                        vecIdx[llo] = vHiIdx;
                    }
                } else {
                    vec[llo + inc] = vPivot;
                    vecIdx[llo + inc] = vPivotIdx;
                }

                // first element for replacement: very first
                lop = lo;

                // first element for comparing: second
                lo = lo + inc;

                // last element for comparison
                lhi = hi;

                // pivot is the median, stored in the second element
                pivot = vec[llo + inc];
                pivotIdx = vecIdx[llo + inc];
                while (true) {
                    while (true) {
                        // next comparison element
                        lo += inc;
                        if (vec[lo] >= pivot) break;
                    }
                    do {
                        // previous element for comparison
                        lhi = lhi - inc;
                    } while (vec[lhi] > pivot);
                    if (lhi < lo) break;

                    // swap elements
                    tmp = vec[lo];
                    tmpIdx = vecIdx[lo];
                    vec[lo] = vec[lhi];
                    vecIdx[lo] = vecIdx[lhi];
                    vec[lhi] = tmp;
                    vecIdx[lhi] = tmpIdx;
                }
                // move pivot to its final position
                vec[llo + inc] = vec[lhi];
                // The element moved into llo + inc is at most the pivot, and the pivot lands at
                // lhi, its final position.
                vec[lhi] = pivot;
                vecIdx[llo + inc] = vecIdx[lhi];
                vecIdx[lhi] = pivotIdx;


                if (hi - lo + inc < lhi - lop) {
                    // multithreaded handling of lhs > rhs
                    if (s_threadCount < 100 && ((lhi - lop) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q1;
                        q1.lo = lo;
                        q1.hi = hi;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q1);
                        hi = lhi - inc;
                        lo = llo;
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = lhi - inc, lo = lop });
                    }
                } else {
                    if (s_threadCount < 100 && ((hi - lo + inc) / inc) > Settings.MinParallelElement2Count) {
                        // count up workload
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData q2;
                        q2.lo = lop;
                        q2.hi = lhi - inc;
                        ThreadPool.QueueUserWorkItem(
                            delegate(object o) {
                                ILQuickSortQueueItemData q = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, q.lo, q.hi, inc);
                                // count down workload
                                Interlocked.Decrement(ref s_threadCount);
                            }, q2);
                    } else {
                        if (s_quickSortStackMT == null) {
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        }
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = lo, hi = hi });
                        hi = lhi - inc;
                        lo = llo;
                    }
                }
            }
        }
        #endregion
    }
}
