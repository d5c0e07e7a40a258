using ILNumerics;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;

namespace ILNumerics.Misc {
    /// <summary>
    /// static class implementing different quicksort (variants) for .NET arrays
    /// 
    /// This routines are meant to be more efficient than Array.Sort!
    /// </summary>
    public partial class ILQuickSort {

        // The uint sorts below (descending, ascending and descending with indices) repeat those in
        // ILQuickSort.cs and stay out of the build.
#if false
        /// <summary>
        /// This fast quicksort implementation uses no idx array and assumes the vector to be sorted contains no NaN values
        /// </summary>
        [System.Security.SecuritySafeCritical]
        unsafe static void QuickSortDesc_ITMT_noNaN(uint* vec, int lo, int hi, int inc) {
            // lo and hi are inclusive element offsets, and inc is the stride between elements. hi
            // - lo must be a multiple of inc, or the downward scan can step past its sentinel at
            // lo + inc. Pending ranges go to the static s_quickSortStackMT, and each work item
            // queued from here is counted in s_threadCount.
            int lo0, hi0, mi0;
            uint a1, a2, a3, vlo, vhi, v;
            ILQuickSortQueueItemData hilo;
            uint* vp, vq;
            ILQuickSortQueueItemData tmpli, tmplh;
            // Created at most once per call and reused for every item queued from this loop. They
            // capture vec and inc, which do not change during a call.
            WaitCallback a = null, b = null;
            // Each pass handles one range, either by insertion sort or by one partition step. It
            // then takes the next range from the stack or continues with one half.
            while (true) {
                // insertion Sort for small partitions...
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // Insertion sort takes partitions of at most MinimumQuicksortLength elements,
                    // since (n - 1) * inc < M * inc means n <= M. The quicksort path needs at
                    // least three elements so that lo, lo + inc and hi are distinct. That holds
                    // while MinimumQuicksortLength is 2 or more.
                    for (hi0 = lo + inc; hi0 <= hi; hi0 += inc) {
                        v = vec[hi0];
                        mi0 = hi0 - inc;
                        while (mi0 >= lo) {
                            vlo = vec[mi0];
                            // The loop stops on equal keys, so equal values keep their order and
                            // are never shifted.
                            if (vlo >= v)
                                break;
                            *(vec + mi0 + inc) = vlo;
                            mi0 -= inc;
                        }
                        *(vec + mi0 + inc) = v;
                    }
                    // A finished small range falls through to fetching the next pending range.
                    goto nextrange;
                }

                // calc pivot
                lo0 = lo + (hi - lo) / inc / 2 * inc;
                // lo0 above is the middle element, rounded down to a multiple of inc from lo. For
                // lo=0, hi=20 and inc=2 it is 10.
                hi0 = hi;
                // Median-of-3 setup. The old value at lo + inc moves into the middle slot, which
                // frees lo + inc for the pivot and loses no element. After the branches, vec[lo]
                // holds the largest of the three samples, lo + inc the median and hi the smallest.
                // Those two ends act as sentinels for the unbounded scans below.
                a1 = vec[lo]; a2 = vec[lo0]; a3 = vec[hi];


                // find median-of-3
                vec[lo0] = vec[lo + inc];
                if (a1 < a2) {
                    if (a1 < a3) {
                        if (a3 < a2) {
                            vec[hi0] = a1; vec[lo] = a2; *(vec + lo + inc) = a3;
                        } else {
                            vec[hi0] = a1; vec[lo] = a3; *(vec + lo + inc) = a2;
                        }
                    } else {
                        vec[lo] = a2; *(vec + lo + inc) = a1;
                    }
                } else if (a2 < a3) {
                    vec[hi0] = a2;
                    if (a3 < a1) {
                        *(vec + lo + inc) = a3;
                    } else {
                        *(vec + lo + inc) = a1;
                        vec[lo] = a3;
                    }
                } else {
                    *(vec + lo + inc) = a2;
                }
                lo0 = lo + inc; hi0 = hi;
                vp = vec + lo0; vq = vec + hi0;


                // do partitioning
                v = *vp;
                while (true) {
                    // This scan has no bound check. It stops at hi at the latest, because
                    // median-of-3 left a value there that is not larger than the pivot.
                    vp += inc;
                    // Both scans stop on keys equal to the pivot, and those keys get swapped. Long
                    // runs of duplicates are therefore split between both parts instead of piling
                    // up on one side.
                    if (*vp <= v) {
                        do {
                            vq -= inc;
                        } while (*vq < v); // median-of-3 guarantees a stop even if no NaNs in data
                        // Once the pointers have crossed, everything left of vq is >= v and
                        // everything from vp on is <= v.
                        if (vq < vp) break; // partition done

                        vlo = *vp;
                        *vp = *vq;
                        *vq = vlo;
                    }
                }


                // partition ready, sort the resulting parts recursively:
                *(vec + lo + inc) = *vq;
                *vq = v;
                // The pivot parked at lo + inc has been swapped into vq, its final place, so it
                // belongs to neither part. If vp is two strides past vq, the element between them
                // equals v and is also final.
                lo0 = (int)(vp - vec); // first part is [lo0, hi]
                hi0 = (int)(vq - vec); // second part is [lo, hi0 - inc]


                // hand the smaller partition to a new thread (if allowed) and keep on 
                // with the bigger one, otherwise push the bigger one on the stack and 
                // keep on with the smaller one
                //
                // multi threading: MAX 100 threads allowed
                if (hi - lo0 + inc < hi0 - lo) {
                    // The test above compares element counts times inc. For lo=0, hi=18, inc=2,
                    // vq=8 and vp=10, the right part [10,18] gives 10 (5 elements) and the left
                    // part [0,6] gives 8 (4 elements). The thread threshold here counts elements
                    // of the larger part, not of the part being queued.
                    if (s_threadCount < 100 && (hi0 - lo) / inc > Settings.MinParallelElement2Count) {
                        // Count the worker before queueing it. Otherwise the waiting caller could
                        // see zero between queueing and the start of the worker.
                        Interlocked.Increment(ref s_threadCount);
                        tmpli.lo = lo0;
                        tmpli.hi = hi;
                        if (a == null) a = delegate(object o) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)o;
                            QuickSortDesc_ITMT_noNaN(vec, qd.lo, qd.hi, inc);
                            // Decremented only after the worker's sort has returned, so the
                            // caller's wait can end only after that work is done.
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        // ILQuickSortQueueItemData is a struct, so passing it as object boxes a
                        // copy. That lets tmpli be overwritten on the next split.
                        ThreadPool.QueueUserWorkItem(a, tmpli);
                        // The calling thread keeps the larger left part.
                        hi = hi0 - inc;
                    } else {
                        // The capacity is only a starting size, and Stack grows past it when
                        // needed.
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.hi = hi0 - inc;
                        hilo.lo = lo;
                        // Pushing the larger part and looping on the smaller one keeps the pending
                        // ranges about log2(n) deep on this path.
                        s_quickSortStackMT.Push(hilo);
                        lo = lo0;
                    }
                } else {
                    // Same rule mirrored: the right part is larger and stays on this thread, and
                    // the left part is queued.
                    if (s_threadCount < 100 && (hi - lo0 + inc) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmplh.lo = lo;
                        tmplh.hi = hi0 - inc;
                        if (b == null) b = delegate(object arg) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)arg;
                            QuickSortDesc_ITMT_noNaN(vec, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(b, tmplh);
                        lo = lo0;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.lo = lo0;
                        hilo.hi = hi;
                        s_quickSortStackMT.Push(hilo);
                        // The larger right part is pushed, and the smaller left part is processed
                        // next.
                        hi = hi0 - inc;
                    }
                }

            // A null stack means no range was ever pushed, and the loop ends.
            nextrange:
                if (s_quickSortStackMT != null) {
                    // With no pending range left, this call is done. Queued work items finish on
                    // their own threads.
                    if (s_quickSortStackMT.Count == 0) return;
                    hilo = s_quickSortStackMT.Pop();
                    lo = hilo.lo;
                    hi = hilo.hi;
                } else
                    break;
            }
        }
        /// <summary>
        /// This fast quicksort implementation uses a idx array and assumes the vector to be sorted contains no NaN values
        /// </summary>
        [System.Security.SecuritySafeCritical]
        unsafe static void QuickSortAscIDX_ITMT_noNaN(uint* vec, int* vecIdx, int lo, int hi, int inc) {
            // Every move of a value in vec is mirrored in vecIdx. vecIdx[k] therefore always
            // belongs to the value now at vec[k], and both arrays must cover the same offsets.
            int lo0, mi0, hi0, idxv, idx0, idx1, idx2;
            uint a0, a1, a2, v;
            int vlo, vhi;
            ILQuickSortQueueItemData hilo;
            ILQuickSortQueueItemData tmpli, tmplh;
            WaitCallback a = null, b = null;
            while (true) {
                // insertion Sort for small partitions...
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    for (hi0 = lo + inc; hi0 <= hi; hi0 += inc) {
                        // The index travels with its value through the shifts below.
                        a0 = vec[hi0]; idxv = vecIdx[hi0];
                        mi0 = hi0 - inc;
                        while (mi0 >= lo) {
                            a1 = vec[mi0];
                            // The loop stops on equal keys, so equal values keep their order
                            // together with their indices.
                            if (a1 <= a0)
                                break;
                            *(vec + mi0 + inc) = a1;
                            *(vecIdx + mi0 + inc) = vecIdx[mi0];
                            mi0 -= inc;
                        }
                        *(vec + mi0 + inc) = a0;
                        *(vecIdx + mi0 + inc) = idxv;
                    }
                    goto nextrange;
                }

                // calc pivot
                lo0 = lo + (hi - lo) / inc / 2 * inc;
                hi0 = hi;
                // lo0 above is the middle element, rounded down to a multiple of inc from lo.
                a0 = vec[lo]; a1 = vec[lo0]; a2 = vec[hi];
                idx0 = vecIdx[lo]; idx1 = vecIdx[lo0]; idx2 = vecIdx[hi];


                // find median-of-3
                vec[lo0] = vec[lo + inc];
                // The index of the element moved into the middle slot must follow it, or values
                // and indices drift apart.
                vecIdx[lo0] = vecIdx[lo + inc];
                // Ascending: vec[lo] gets the smallest sample, lo + inc the median and hi the
                // largest, each together with its index.
                if (a0 > a1) {
                    if (a0 > a2) {
                        if (a2 > a1) {
                            vec[hi0] = a0; vec[lo] = a1; *(vec + lo + inc) = a2;
                            vecIdx[hi0] = idx0; vecIdx[lo] = idx1; *(vecIdx + lo + inc) = idx2;
                        } else {
                            vec[hi0] = a0; vec[lo] = a2; *(vec + lo + inc) = a1;
                            vecIdx[hi0] = idx0; vecIdx[lo] = idx2; *(vecIdx + lo + inc) = idx1;
                        }
                    } else {
                        vec[lo] = a1; *(vec + lo + inc) = a0;
                        vecIdx[lo] = idx1; *(vecIdx + lo + inc) = idx0;
                    }
                } else if (a1 > a2) {
                    vec[hi0] = a1;
                    vecIdx[hi0] = idx1;
                    if (a2 > a0) {
                        *(vec + lo + inc) = a2;
                        *(vecIdx + lo + inc) = idx2;
                    } else {
                        *(vec + lo + inc) = a0;
                        vec[lo] = a2;
                        *(vecIdx + lo + inc) = idx0;
                        vecIdx[lo] = idx2;
                    }
                } else {
                    *(vec + lo + inc) = a1;
                    *(vecIdx + lo + inc) = idx1;
                }
                lo0 = lo + inc; hi0 = hi;


                // do partitioning
                mi0 = lo0; hi0 = hi;
                // vlo holds the pivot's index, which is written back together with v once the
                // pivot reaches its final place.
                v = *(vec + lo + inc); vlo = *(vecIdx + lo + inc);
                while (true) {
                    mi0 += inc;
                    // Left scan without a bound. It stops at hi at the latest, which holds a value
                    // >= v.
                    if (vec[mi0] >= v) {
                        do {
                            hi0 -= inc;
                        } while (vec[hi0] > v); // median-of-3 guarantees a stop even if no NaNs in data
                        if (hi0 < mi0) break; // partition done

                        // Swap value and index together.
                        a0 = vec[mi0];
                        vhi = vecIdx[mi0];
                        vec[mi0] = vec[hi0];
                        vec[hi0] = a0;
                        vecIdx[mi0] = vecIdx[hi0];
                        vecIdx[hi0] = vhi;
                    }
                }


                // partition ready, sort the resulting parts recursively:
                *(vec + lo + inc) = vec[hi0];
                vec[hi0] = v;
                *(vecIdx + lo + inc) = vecIdx[hi0];
                // The pivot's index goes to hi0, next to the pivot value.
                vecIdx[hi0] = vlo;

                // hand the smaller partition to a new thread (if allowed) and keep on 
                // with the bigger one, otherwise push the bigger one on the stack and 
                // keep on with the smaller one
                //
                // multi threading: MAX 100 threads allowed
                if (hi - mi0 + inc < hi0 - lo) {
                    // Values in [lo, hi0 - inc] are <= v and values in [mi0, hi] are >= v, so the
                    // same split logic applies to both arrays at once.
                    if (s_threadCount < 100 && (hi0 - lo) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmpli.lo = mi0;
                        tmpli.hi = hi;
                        if (a == null) a = delegate(object o) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)o;
                            QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(a, tmpli);
                        hi = hi0 - inc;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.hi = hi0 - inc;
                        hilo.lo = lo;
                        s_quickSortStackMT.Push(hilo);
                        lo = mi0;
                    }
                } else {
                    if (s_threadCount < 100 && (hi - mi0 + inc) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmplh.lo = lo;
                        tmplh.hi = hi0 - inc;
                        if (b == null) b = delegate(object arg) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)arg;
                            QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(b, tmplh);
                        lo = mi0;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.lo = mi0;
                        hilo.hi = hi;
                        s_quickSortStackMT.Push(hilo);
                        hi = hi0 - inc;
                    }
                }

            nextrange:
                if (s_quickSortStackMT != null) {
                    if (s_quickSortStackMT.Count == 0) return;
                    hilo = s_quickSortStackMT.Pop();
                    lo = hilo.lo;
                    hi = hilo.hi;
                } else
                    break;
            }
        }
        /// <summary>
        /// This fast quicksort implementation uses a idx array and assumes the vector to be sorted contains no NaN values
        /// </summary>
        [System.Security.SecuritySafeCritical]
        unsafe static void QuickSortDescIDX_ITMT_noNaN(uint* vec, int* vecIdx, int lo, int hi, int inc) {
            int lo0, mi0, hi0, idxv, idx0, idx1, idx2;
            uint a0, a1, a2, v;
            int vlo, vhi;
            ILQuickSortQueueItemData hilo;
            ILQuickSortQueueItemData tmpli, tmplh;
            WaitCallback a = null, b = null;
            while (true) {
                // insertion Sort for small partitions...
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    for (hi0 = lo + inc; hi0 <= hi; hi0 += inc) {
                        a0 = vec[hi0]; idxv = vecIdx[hi0];
                        mi0 = hi0 - inc;
                        while (mi0 >= lo) {
                            a1 = vec[mi0];
                            if (a1 >= a0)
                                break;
                            *(vec + mi0 + inc) = a1;
                            *(vecIdx + mi0 + inc) = vecIdx[mi0];
                            mi0 -= inc;
                        }
                        *(vec + mi0 + inc) = a0;
                        *(vecIdx + mi0 + inc) = idxv;
                    }
                    goto nextrange;
                }

                // calc pivot
                lo0 = lo + (hi - lo) / inc / 2 * inc;
                hi0 = hi;
                a0 = vec[lo]; a1 = vec[lo0]; a2 = vec[hi];
                idx0 = vecIdx[lo]; idx1 = vecIdx[lo0]; idx2 = vecIdx[hi];


                // find median-of-3
                vec[lo0] = vec[lo + inc];
                vecIdx[lo0] = vecIdx[lo + inc];
                // Descending: vec[lo] gets the largest sample, lo + inc the median and hi the
                // smallest.
                if (a0 < a1) {
                    if (a0 < a2) {
                        if (a2 < a1) {
                            vec[hi0] = a0; vec[lo] = a1; *(vec + lo + inc) = a2;
                            vecIdx[hi0] = idx0; vecIdx[lo] = idx1; *(vecIdx + lo + inc) = idx2;
                        } else {
                            vec[hi0] = a0; vec[lo] = a2; *(vec + lo + inc) = a1;
                            vecIdx[hi0] = idx0; vecIdx[lo] = idx2; *(vecIdx + lo + inc) = idx1;
                        }
                    } else {
                        vec[lo] = a1; *(vec + lo + inc) = a0;
                        vecIdx[lo] = idx1; *(vecIdx + lo + inc) = idx0;
                    }
                } else if (a1 < a2) {
                    vec[hi0] = a1;
                    vecIdx[hi0] = idx1;
                    if (a2 < a0) {
                        *(vec + lo + inc) = a2;
                        *(vecIdx + lo + inc) = idx2;
                    } else {
                        *(vec + lo + inc) = a0;
                        vec[lo] = a2;
                        *(vecIdx + lo + inc) = idx0;
                        vecIdx[lo] = idx2;
                    }
                } else {
                    *(vec + lo + inc) = a1;
                    *(vecIdx + lo + inc) = idx1;
                }
                lo0 = lo + inc; hi0 = hi;


                // do partitioning
                mi0 = lo0; hi0 = hi;
                v = *(vec + lo + inc); vlo = *(vecIdx + lo + inc);
                while (true) {
                    mi0 += inc;
                    // Left scan without a bound. It stops at hi at the latest, which holds a value
                    // <= v.
                    if (vec[mi0] <= v) {
                        do {
                            hi0 -= inc;
                        } while (vec[hi0] < v); // median-of-3 guarantees a stop even if no NaNs in data
                        if (hi0 < mi0) break; // partition done

                        a0 = vec[mi0];
                        vhi = vecIdx[mi0];
                        vec[mi0] = vec[hi0];
                        vec[hi0] = a0;
                        vecIdx[mi0] = vecIdx[hi0];
                        vecIdx[hi0] = vhi;
                    }
                }


                // partition ready, sort the resulting parts recursively:
                *(vec + lo + inc) = vec[hi0];
                vec[hi0] = v;
                *(vecIdx + lo + inc) = vecIdx[hi0];
                // The pivot's index follows the pivot value into its final slot.
                vecIdx[hi0] = vlo;

                // hand the smaller partition to a new thread (if allowed) and keep on 
                // with the bigger one, otherwise push the bigger one on the stack and 
                // keep on with the smaller one
                //
                // multi threading: MAX 100 threads allowed
                if (hi - mi0 + inc < hi0 - lo) {
                    if (s_threadCount < 100 && (hi0 - lo) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmpli.lo = mi0;
                        tmpli.hi = hi;
                        if (a == null) a = delegate(object o) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)o;
                            QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(a, tmpli);
                        hi = hi0 - inc;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.hi = hi0 - inc;
                        hilo.lo = lo;
                        s_quickSortStackMT.Push(hilo);
                        lo = mi0;
                    }
                } else {
                    if (s_threadCount < 100 && (hi - mi0 + inc) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmplh.lo = lo;
                        tmplh.hi = hi0 - inc;
                        if (b == null) b = delegate(object arg) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)arg;
                            QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(b, tmplh);
                        lo = mi0;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.lo = mi0;
                        hilo.hi = hi;
                        s_quickSortStackMT.Push(hilo);
                        hi = hi0 - inc;
                    }
                }

            nextrange:
                if (s_quickSortStackMT != null) {
                    if (s_quickSortStackMT.Count == 0) return;
                    hilo = s_quickSortStackMT.Pop();
                    lo = hilo.lo;
                    hi = hilo.hi;
                } else
                    break;
            }
        }
#endif



        /// <summary>
        /// Quicksorts an vector of type ushort 
        /// in ascending order using iterative quicksort algorithm
        /// 
        /// this version is optimized for the use within for the 
        /// sort() function. It uses defined constants in Settings
        /// to control resource usage and uses a faster 
        /// quick sort algorithm using a median-of-3 approach and uses
        /// internal classes instead of Comparers.
        /// 
        /// Big partitions are handed to the ThreadPool.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static unsafe void QuickSortAscMT(ushort[] vecP, int lo, int hi, int inc) {
            // Zero or one element needs no sorting. The check uses the array length, not the
            // lo..hi range. A null array throws here.
            if (vecP.Length < 2) return;
            // Pinning keeps vec valid for every worker started below.
            fixed (ushort* vec = vecP) {
                Interlocked.Increment(ref s_threadCount); // ensure thread count remains > 0 until thread completed!
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                // The caller gives up its own count. The spin then waits only for queued workers.
                Interlocked.Decrement(ref s_threadCount);
                // The wait has to stay inside the fixed block. Workers write through the pinned
                // pointer, and the GC may move the array once the pin is released.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Quicksorts an vector of type ushort 
        /// in descending order using iterative quicksort algorithm
        /// 
        /// this version is optimized for the use within for the 
        /// sort() function. It uses defined constants in Settings
        /// to control resource usage and uses a faster 
        /// quick sort algorithm using a median-of-3 approach and uses
        /// internal classes instead of Comparers.
        /// 
        /// Big partitions are handed to the ThreadPool.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static unsafe void QuickSortDescMT(ushort[] vecP, int lo, int hi, int inc) {
            if (vecP.Length < 2) return;
            fixed (ushort* vec = vecP) {
                Interlocked.Increment(ref s_threadCount); // ensure thread count remains > 0 until thread completed!
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Quicksorts an vector of type ushort 
        /// in ascending order - sorting the index-array in the same manner
        /// using iterative quicksort algorithm
        /// 
        /// this version is optimized for the use within for the 
        /// sort() function. It uses defined constants in Settings
        /// to control resource usage and uses a faster 
        /// quick sort algorithm using a median-of-3 approach and uses
        /// internal classes instead of Comparers.
        /// 
        /// Big partitions are handed to the ThreadPool.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static unsafe void QuickSortAscIDXMT(ushort[] vecP, int[] idxP, int lo, int hi, int inc) {
            if (vecP.Length < 2) return;
            // The pointers are pinned for the whole call, including the wait for workers.
            var stackSz = ILMemoryPool.Pool.New<int>(Settings.MaxSafeQuicksortRecursionDepth * 2);
            // idxP must have at least as many elements as vecP covers between lo and hi.
            fixed (int* vecIdx = idxP) {
                fixed (ushort* vec = vecP) {
                    Interlocked.Increment(ref s_threadCount); // ensure thread count remains > 0 until thread completed!
                    QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    SpinWait.SpinUntil(() => s_threadCount <= 0);
                }
            }
        }
        /// <summary>
        /// Quicksorts an vector of type ushort 
        /// in descending order - sorting the index-array in the same manner
        /// using iterative quicksort algorithm
        /// 
        /// this version is optimized for the use within for the 
        /// sort() function. It uses defined constants in Settings
        /// to control resource usage and uses a faster 
        /// quick sort algorithm using a median-of-3 approach and uses
        /// internal classes instead of Comparers.
        /// 
        /// Big partitions are handed to the ThreadPool.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static unsafe void QuickSortDescIDXMT(ushort[] vecP, int[] idxP, int lo, int hi, int inc) {
            if (vecP.Length < 2) return;
            var stackSz = ILMemoryPool.Pool.New<int>(Settings.MaxSafeQuicksortRecursionDepth * 2);
            fixed (int* vecIdx = idxP) {
                fixed (ushort* vec = vecP) {
                    // Holds one count for this caller, so the wait below cannot end while the
                    // top-level sort still runs.
                    Interlocked.Increment(ref s_threadCount);
                    QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    SpinWait.SpinUntil(() => s_threadCount <= 0);
                }
            }
        }

        /// <summary>
        /// This fast quicksort implementation uses no idx array and assumes the vector to be sorted contains no NaN values
        /// </summary>
        [System.Security.SecuritySafeCritical]
        unsafe static void QuickSortAsc_ITMT_noNaN(ushort* vec, int lo, int hi, int inc) {
            int lo0, hi0, mi0;
            ushort a1, a2, a3, vlo, vhi, v;
            ILQuickSortQueueItemData hilo;
            ushort* vp, vq;
            ILQuickSortQueueItemData tmpli, tmplh;
            WaitCallback a = null, b = null;
            while (true) {
                // insertion Sort for small partitions...
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    for (hi0 = lo + inc; hi0 <= hi; hi0 += inc) {
                        v = vec[hi0];
                        mi0 = hi0 - inc;
                        while (mi0 >= lo) {
                            vlo = vec[mi0];
                            if (vlo <= v)
                                break;
                            *(vec + mi0 + inc) = vlo;
                            mi0 -= inc;
                        }
                        *(vec + mi0 + inc) = v;
                    }
                    goto nextrange;
                }

                // calc pivot
                lo0 = lo + (hi - lo) / inc / 2 * inc;
                hi0 = hi;
                a1 = vec[lo]; a2 = vec[lo0]; a3 = vec[hi];


                // find median-of-3
                vec[lo0] = vec[lo + inc];
                // Ascending mirror of the median-of-3. vec[lo] gets the smallest of the three, lo
                // + inc the median and hi the largest.
                if (a1 > a2) {
                    if (a1 > a3) {
                        if (a3 > a2) {
                            vec[hi0] = a1; vec[lo] = a2; *(vec + lo + inc) = a3;
                        } else {
                            vec[hi0] = a1; vec[lo] = a3; *(vec + lo + inc) = a2;
                        }
                    } else {
                        vec[lo] = a2; *(vec + lo + inc) = a1;
                    }
                } else if (a2 > a3) {
                    vec[hi0] = a2;
                    if (a3 > a1) {
                        *(vec + lo + inc) = a3;
                    } else {
                        *(vec + lo + inc) = a1;
                        vec[lo] = a3;
                    }
                } else {
                    *(vec + lo + inc) = a2;
                }
                lo0 = lo + inc; hi0 = hi;
                vp = vec + lo0; vq = vec + hi0;


                // do partitioning
                v = *vp;
                while (true) {
                    vp += inc;
                    // The scan stops at hi at the latest, which holds a value not smaller than the
                    // pivot.
                    if (*vp >= v) {
                        do {
                            vq -= inc;
                        } while (*vq > v); // median-of-3 guarantees a stop even if no NaNs in data
                        if (vq < vp) break; // partition done

                        vlo = *vp;
                        *vp = *vq;
                        *vq = vlo;
                    }
                }


                // partition ready, sort the resulting parts recursively:
                *(vec + lo + inc) = *vq;
                *vq = v;
                // For ascending order, the right part [lo0, hi] holds values >= v and the left
                // part values <= v.
                lo0 = (int)(vp - vec); // first part is [lo0, hi]
                hi0 = (int)(vq - vec); // second part is [lo, hi0 - inc]


                // hand the smaller partition to a new thread (if allowed) and keep on 
                // with the bigger one, otherwise push the bigger one on the stack and 
                // keep on with the smaller one
                //
                // multi threading: MAX 100 threads allowed
                if (hi - lo0 + inc < hi0 - lo) {
                    // With MaxNumberThreads at 1 or less, every split goes to the stack and this
                    // sort runs only on the calling thread.
                    if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && (hi0 - lo) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmpli.lo = lo0;
                        tmpli.hi = hi;
                        if (a == null) a = delegate(object o) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)o;
                            QuickSortAsc_ITMT_noNaN(vec, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(a, tmpli);
                        hi = hi0 - inc;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.hi = hi0 - inc;
                        hilo.lo = lo;
                        s_quickSortStackMT.Push(hilo);
                        lo = lo0;
                    }
                } else {
                    if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && (hi - lo0 + inc) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmplh.lo = lo;
                        tmplh.hi = hi0 - inc;
                        if (b == null) b = delegate(object arg) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)arg;
                            QuickSortAsc_ITMT_noNaN(vec, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(b, tmplh);
                        lo = lo0;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.lo = lo0;
                        hilo.hi = hi;
                        s_quickSortStackMT.Push(hilo);
                        hi = hi0 - inc;
                    }
                }
                continue;

            nextrange:
                if (s_quickSortStackMT != null) {
                    if (s_quickSortStackMT.Count == 0) return;
                    hilo = s_quickSortStackMT.Pop();
                    lo = hilo.lo;
                    hi = hilo.hi;
                } else
                    break;
            }
        }


        /// <summary>
        /// This fast quicksort implementation uses no idx array and assumes the vector to be sorted contains no NaN values
        /// </summary>
        [System.Security.SecuritySafeCritical]
        unsafe static void QuickSortDesc_ITMT_noNaN(ushort* vec, int lo, int hi, int inc) {
            int lo0, hi0, mi0;
            ushort a1, a2, a3, vlo, vhi, v;
            ILQuickSortQueueItemData hilo;
            ushort* vp, vq;
            ILQuickSortQueueItemData tmpli, tmplh;
            WaitCallback a = null, b = null;
            while (true) {
                // insertion Sort for small partitions...
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    for (hi0 = lo + inc; hi0 <= hi; hi0 += inc) {
                        v = vec[hi0];
                        mi0 = hi0 - inc;
                        while (mi0 >= lo) {
                            vlo = vec[mi0];
                            if (vlo >= v)
                                break;
                            *(vec + mi0 + inc) = vlo;
                            mi0 -= inc;
                        }
                        *(vec + mi0 + inc) = v;
                    }
                    goto nextrange;
                }

                // calc pivot
                lo0 = lo + (hi - lo) / inc / 2 * inc;
                hi0 = hi;
                a1 = vec[lo]; a2 = vec[lo0]; a3 = vec[hi];


                // find median-of-3
                vec[lo0] = vec[lo + inc];
                // vec[lo] gets the largest sample, lo + inc the median and hi the smallest. Both
                // ends bound the scans below.
                if (a1 < a2) {
                    if (a1 < a3) {
                        if (a3 < a2) {
                            vec[hi0] = a1; vec[lo] = a2; *(vec + lo + inc) = a3;
                        } else {
                            vec[hi0] = a1; vec[lo] = a3; *(vec + lo + inc) = a2;
                        }
                    } else {
                        vec[lo] = a2; *(vec + lo + inc) = a1;
                    }
                } else if (a2 < a3) {
                    vec[hi0] = a2;
                    if (a3 < a1) {
                        *(vec + lo + inc) = a3;
                    } else {
                        *(vec + lo + inc) = a1;
                        vec[lo] = a3;
                    }
                } else {
                    *(vec + lo + inc) = a2;
                }
                lo0 = lo + inc; hi0 = hi;
                vp = vec + lo0; vq = vec + hi0;


                // do partitioning
                v = *vp;
                while (true) {
                    vp += inc;
                    // The scan stops at hi at the latest, which holds a value not larger than the
                    // pivot.
                    if (*vp <= v) {
                        do {
                            vq -= inc;
                        } while (*vq < v); // median-of-3 guarantees a stop even if no NaNs in data
                        if (vq < vp) break; // partition done

                        vlo = *vp;
                        *vp = *vq;
                        *vq = vlo;
                    }
                }


                // partition ready, sort the resulting parts recursively:
                *(vec + lo + inc) = *vq;
                *vq = v;
                // The left part holds values >= v and the right part values <= v. The pivot at vq
                // is final.
                lo0 = (int)(vp - vec); // first part is [lo0, hi]
                hi0 = (int)(vq - vec); // second part is [lo, hi0 - inc]


                // hand the smaller partition to a new thread (if allowed) and keep on 
                // with the bigger one, otherwise push the bigger one on the stack and 
                // keep on with the smaller one
                //
                // multi threading: MAX 100 threads allowed
                if (hi - lo0 + inc < hi0 - lo) {
                    if (s_threadCount < 100 &&  (hi0 - lo) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmpli.lo = lo0;
                        tmpli.hi = hi;
                        if (a == null) a = delegate(object o) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)o;
                            QuickSortDesc_ITMT_noNaN(vec, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(a, tmpli);
                        hi = hi0 - inc;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.hi = hi0 - inc;
                        hilo.lo = lo;
                        s_quickSortStackMT.Push(hilo);
                        lo = lo0;
                    }
                } else {
                    if (s_threadCount < 100 &&  (hi - lo0 + inc) / inc > Settings.MinParallelElement2Count) {
                        Interlocked.Increment(ref s_threadCount);
                        tmplh.lo = lo;
                        tmplh.hi = hi0 - inc;
                        if (b == null) b = delegate(object arg) {
                            ILQuickSortQueueItemData qd = (ILQuickSortQueueItemData)arg;
                            QuickSortDesc_ITMT_noNaN(vec, qd.lo, qd.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        };
                        ThreadPool.QueueUserWorkItem(b, tmplh);
                        lo = lo0;
                    } else {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        hilo.lo = lo0;
                        hilo.hi = hi;
                        s_quickSortStackMT.Push(hilo);
                        hi = hi0 - inc;
                    }
                }
                continue;

            nextrange:
                if (s_quickSortStackMT != null) {
                    if (s_quickSortStackMT.Count == 0) return;
                    hilo = s_quickSortStackMT.Pop();
                    lo = hilo.lo;
                    hi = hilo.hi;
                } else
                    break;
            }
        }
    }
}
