/*
 * Sorts a strided range of a short array in place (and one float overload), ascending or
 * descending, optionally keeping a parallel int index array in step with every move. Each core
 * method is one loop rather than recursion. Short ranges get insertion sort; longer ones get a
 * median-of-three pivot and a partition. After partitioning, one side stays in lo/hi and the other
 * is either pushed on the class-level stack s_quickSortStackMT or handed to a thread-pool worker
 * running the same method. The workers share the pinned pointers, that stack and the counter
 * s_threadCount. The public entry pins the arrays, runs the descending index sort and spins until
 * s_threadCount drops back to zero.
 */
using System.Collections.Generic;
using System.Threading;
using System.Runtime;
using System.Security.Permissions;
using System.Security;

namespace ILNumerics.Misc {
    /// <summary>
    /// provides an implementation of the fast ILNumerics Quicksort algorithm
    /// </summary>
    public partial class ILQuickSort {

        /// <summary>
        /// Sorts an array of signed words
        /// in order to remain compatible with other implementations, <paramref name="idxP"/> is usually 1 based.  
        /// 
        /// </summary>
        /// <param name="vecP">array to be sorted</param>
        /// <param name="idxP">Will hold the index of the i'th largest item in vecP in idxP[i]. </param>
        /// <param name="lo">The lower bound with respect to inc</param>
        /// <param name="hi">The upper bound with respect to inc</param>
        /// <param name="inc">The element increment or stepping</param>
        public static unsafe void QuickSortDescIDXMT(short[] vecP, int[] idxP, int lo, int hi, int inc) {
            // Arrays of zero or one element need no sorting. Returning here also keeps &vecP[0]
            // below from indexing an empty array. The check looks at the whole array length, not
            // at the lo..hi range.
            if (vecP.Length < 2) return;
            ILMemoryPool.Pool.New<int>(Settings.MaxSafeQuicksortRecursionDepth * 2);
            // Both arrays stay pinned for the whole sort, because workers queued to the thread
            // pool keep writing through the raw pointers until they return.
            fixed (int* idx = idxP) {
                fixed (short* pvec = &vecP[0]) {
                    // The calling thread counts itself, so the counter cannot reach zero while
                    // this thread is still partitioning. Each worker is counted up before it is
                    // queued and counted down when its call returns.
                    Interlocked.Increment(ref s_threadCount);
                    QuickSortDescIDX_ITMT_noNaN(pvec, idx, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    // Busy-waits until the decrements of the queued workers bring the counter to
                    // zero. Only then do the fixed blocks end and the arrays get unpinned.
                    SpinWait.SpinUntil(() => s_threadCount <= 0); //there may be slaves still active
                }
            }
        }

        /// <summary>
        /// core method performing the quicksort
        /// </summary>
        static unsafe void QuickSortAsc_ITMT_noNaN(short* vec, int lo, int hi, int inc) {
            // Sorts vec[lo], vec[lo+inc], ... up to vec[hi] ascending in place. lo and hi are
            // absolute element offsets, and every element touched lies on the grid lo + k*inc.
            int i, j, d;
            short med, tmp, vecLo, vecMid, vecHi;
            short* pp, qq;
            // Thread-pool callbacks are built lazily, at most one per branch and per call of this
            // method, and reused for every piece handed off. They capture only vec and inc, which
            // never change here; the changing bounds travel in the state object instead.
            WaitCallback borders = null;
            WaitCallback borders2 = null;
            // Each pass either finishes a short range by insertion sort and pops the next deferred
            // piece, or partitions the current range and keeps one side for the next pass.
            while (true) {
                
                // Spans are measured in offsets, so the limit is scaled by inc. With a limit of 10
                // and inc 3, any range with hi - lo below 30 (at most 10 elements) is sorted by
                // insertion.
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // use insertion sort
                    d = lo + inc;
                    // Each vec[d] is lifted into tmp. Strictly larger predecessors shift one
                    // stride to the right, so equal values keep their relative order.
                    while (d <= hi) {
                        tmp = vec[d];
                        j = d - inc;
                        while (j >= lo) {
                            if (vec[j] > tmp) {
                                vec[j + inc] = vec[j];
                                j -= inc;
                            } else {
                                break;
                            }
                        }
                        // j stops one stride before the insertion point, or at lo - inc when tmp
                        // is smaller than everything to its left.
                        vec[j + inc] = tmp;
                        d += inc;
                    }
                    // The stack is created only on the first push, so null means nothing was ever
                    // deferred. A null or empty stack ends the call. Otherwise the next deferred
                    // piece becomes the current range.
                    if (s_quickSortStackMT == null) {
                        break;
                    } else {
                        if (s_quickSortStackMT.Count == 0) { break; }
                        var it = s_quickSortStackMT.Pop();
                        lo = it.lo;
                        hi = it.hi;
                    }
                    continue;
                }

                // Keeps the middle sample on the inc grid. For lo 0, hi 10, inc 2 it gives 0 +
                // (10/2/2)*2 = 4, the third of the six elements 0, 2, 4, 6, 8, 10.
                d = lo + ((hi - lo) / inc / 2) * inc; //Calculate inc based.

                // find median of vec[lo], vec[hi] and vec[d] and store it in position d  http://en.wikipedia.org/wiki/Quicksort#Choice_of_pivot
                vecLo = vec[lo];
                vecMid = vec[d];
                vecHi = vec[hi];
                // lo+inc is about to receive the pivot, so its current element moves into d first.
                // The three samples are already held in locals, so none is lost.
                vec[d] = vec[lo + inc];
                // These branches order the three samples so that vec[lo] gets the smallest,
                // vec[lo+inc] the median and vec[hi] the largest. Example: samples 5, 2, 9 take
                // the outer then the inner else, giving 2 at lo, 5 at lo+inc and 9 left at hi.
                if (vecLo > vecMid) {
                    if (vecLo > vecHi) {
                        if (vecHi > vecMid) {
                            vec[hi] = vecLo; vec[lo] = vecMid; vec[lo + inc] = vecHi;
                        } else {
                            vec[hi] = vecLo; vec[lo] = vecHi; vec[lo + inc] = vecMid;
                        }
                    } else {
                        vec[lo] = vecMid; vec[lo + inc] = vecLo;
                    }

                } else if (vecMid > vecHi) {
                    // Here vecLo <= vecMid and the middle sample is the largest, so it goes to hi.
                    // The larger of the other two becomes the pivot and the smaller stays at or
                    // moves to lo.
                    vec[hi] = vecMid;
                    if (vecHi > vecLo) {
                        vec[lo + inc] = vecHi;
                    } else {
                        vec[lo + inc] = vecLo; vec[lo] = vecHi;
                    }
                } else {
                    // The samples are already ordered lo <= mid <= hi, so only the median moves.
                    vec[lo + inc] = vecMid;
                }

                // partition
                pp = vec + lo + inc; //starts at vec[lo + inc]
                // vec[lo] <= med <= vec[hi] now act as sentinels. The upward scan stops at hi at
                // the latest and the downward scan at lo, so neither pointer needs a bounds check.
                qq = vec + hi;
                med = *pp;
                while (true) {

                    pp += inc;
                    // Elements smaller than the pivot are skipped. An element equal to the pivot
                    // also stops the scan, which spreads runs of equal values over both sides.
                    if (*pp >= med) {
                        do {
                            qq -= inc;
                        } while (*qq > med);
                        // Once the pointers cross, every element after qq is >= med and every
                        // element before pp is <= med.
                        if (qq < pp) break;

                        tmp = *pp; //vec[i]
                        *pp = *qq; //vec[j]
                        *qq = tmp;
                    }
                }
                // The pivot trades places with the last element <= med that qq found, so it lands
                // at its final sorted offset j. Neither later range includes j.
                vec[lo + inc] = *qq;
                *qq = med;
                // Pointer differences become element offsets from vec again, on the same grid as
                // lo and hi.
                i = (int)(pp - vec);
                j = (int)(qq - vec);

                // Both sides are compared by their span in offsets: hi - i + inc for [i, hi] and j
                // - lo for [lo, j - inc], each being element count times inc. This branch runs
                // when the right side is the smaller one.
                if (hi - i + inc < j - lo) {
                    // A worker starts only when fewer than 100 are counted, more than one thread
                    // is allowed, and the left side, which this thread keeps, has more than
                    // MinParallelElement2Count elements.
                    if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((j - lo) / inc > Settings.MinParallelElement2Count)) {
                        // The counter goes up before queueing, so the entry method's wait cannot
                        // see zero while this piece is still pending.
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        // The smaller right side goes to the worker, and this thread continues
                        // with the left side.
                        itm.lo = i;
                        itm.hi = hi;
                        if (borders == null) {
                            borders = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                // The worker runs this same method on its own range. It shares
                                // vec, the stack and the counter with every other thread sorting
                                // through these methods.
                                QuickSortAsc_ITMT_noNaN(vec, it.lo, it.hi, inc);
                                // Counts down once the call returns. The last decrement releases
                                // the spin wait in the entry method.
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders, itm);
                        hi = j - inc;
                    } else {
                        // Without a worker, the larger left side is deferred on the stack and the
                        // loop goes on with the smaller right side. The stack starts with capacity
                        // MaxSafeQuicksortRecursionDepth.
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = j - inc, lo = lo });
                        lo = i;
                    }
                    continue;
                } else {
                    // Mirror case, where the left side is smaller or equal. Here the size test
                    // looks at the right side, which this thread keeps.
                    if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((hi - i + inc) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        // The left side [lo, j - inc] is handed to the worker, and this thread
                        // moves lo past the pivot.
                        itm.lo = lo;
                        itm.hi = j - inc;
                        if (borders2 == null) {
                            borders2 = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders2, itm);
                        lo = i;
                    } else {
                        // Without a worker, the right side is deferred and the loop goes on with
                        // the left side.
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = i, hi = hi });
                        hi = j - inc;
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// core method performing the quicksort
        /// </summary>
        static unsafe void QuickSortDesc_ITMT_noNaN(short* vec, int lo, int hi, int inc) {
            // The same loop as the ascending short version with every comparison reversed, so
            // values run from largest to smallest. The sentinel at lo holds the largest sample and
            // the one at hi the smallest.
            int i, j, d;
            short med, tmp, vecLo, vecMid, vecHi;
            short* pp, qq;
            WaitCallback borders = null;
            WaitCallback borders2 = null;
            while (true) {
                
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // use insertion sort
                    d = lo + inc;
                    while (d <= hi) {
                        tmp = vec[d];
                        j = d - inc;
                        while (j >= lo) {
                            // Strictly smaller predecessors shift right, so equal values keep
                            // their order here as well.
                            if (vec[j] < tmp) {
                                vec[j + inc] = vec[j];
                                j -= inc;
                            } else {
                                break;
                            }
                        }
                        vec[j + inc] = tmp;
                        d += inc;
                    }
                    // This draws on the same shared stack as the other core methods.
                    if (s_quickSortStackMT == null) {
                        break;
                    } else {
                        if (s_quickSortStackMT.Count == 0) { break; }
                        var it = s_quickSortStackMT.Pop();
                        lo = it.lo;
                        hi = it.hi;
                    }
                    continue;
                }

                // The midpoint is computed on the grid exactly as in the ascending version.
                d = lo + ((hi - lo) / inc / 2) * inc; //Calculate inc based.

                // find median of vec[lo], vec[hi] and vec[d] and store it in position d  http://en.wikipedia.org/wiki/Quicksort#Choice_of_pivot
                vecLo = vec[lo];
                vecMid = vec[d];
                vecHi = vec[hi];
                vec[d] = vec[lo + inc];
                // Example: samples 3, 8, 1. 3 < 8 holds but 3 < 1 does not, so the else branch
                // puts 8 at lo and 3 at lo+inc, leaving 1 at hi.
                if (vecLo < vecMid) {
                    if (vecLo < vecHi) {
                        if (vecHi < vecMid) {
                            vec[hi] = vecLo; vec[lo] = vecMid; vec[lo + inc] = vecHi;
                        } else {
                            vec[hi] = vecLo; vec[lo] = vecHi; vec[lo + inc] = vecMid;
                        }
                    } else {
                        vec[lo] = vecMid; vec[lo + inc] = vecLo;
                    }

                } else if (vecMid < vecHi) {
                    // Here the middle sample is the smallest and goes to hi. The smaller of the
                    // other two becomes the pivot.
                    vec[hi] = vecMid;
                    if (vecHi < vecLo) {
                        vec[lo + inc] = vecHi;
                    } else {
                        vec[lo + inc] = vecLo; vec[lo] = vecHi;
                    }
                } else {
                    vec[lo + inc] = vecMid;
                }

                // partition
                pp = vec + lo + inc; //starts at vec[lo + inc]
                qq = vec + hi;
                med = *pp; 
                while (true) {
                    pp += inc;
                    // The upward scan stops at the first element not larger than the pivot, the
                    // downward scan at the first not smaller. vec[hi] and vec[lo] guarantee both
                    // stops.
                    if (*pp <= med) {
                        do {
                            qq -= inc;
                        } while (*qq < med);
                        if (qq < pp) break;

                        tmp = *pp; //vec[i]
                        *pp = *qq; //vec[j]
                        *qq = tmp;
                    } 
                }
                // The pivot settles at j, with larger values before it and smaller ones after it.
                vec[lo + inc] = *qq;
                *qq = med;
                i = (int)(pp - vec);
                j = (int)(qq - vec);
                
                if (hi - i + inc < j - lo) {
                    // This test reads only the worker cap and the size of the side kept here.
                    // Settings.MaxNumberThreads is not consulted.
                    if ((s_threadCount < 100) && ((j - lo) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        itm.lo = i; itm.hi = hi;
                        if (borders == null) {
                            borders = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                // The worker recurses into the descending method, so a handed-off
                                // piece is sorted the same way as the rest.
                                QuickSortDesc_ITMT_noNaN(vec, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders, itm);
                        hi = j - inc;
                    } else {
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = j - inc, lo = lo });
                        lo = i;
                    }
                    continue;
                } else {
                    // Mirror case: the left side is handed off when the right side, which stays
                    // here, is large enough.
                    if ((s_threadCount < 100) && ((hi - i + inc) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        itm.lo = lo;
                        itm.hi = j - inc;
                        if (borders2 == null) {
                            borders2 = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders2, itm);
                        lo = i;
                    } else {
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = i, hi = hi });
                        hi = j - inc;
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// core method performing the quicksort
        /// </summary>
        static unsafe void QuickSortAscIDX_ITMT_noNaN(short* vec, int* vecIdx, int lo, int hi, int inc) {
            // An ascending sort that carries a parallel int array. Every write to vec at an offset
            // is matched by the same write to vecIdx, so each index stays with its value.
            int i, j, d, idxTmp, idxLo, idxMid, idxHi;
            short med, tmp, vecLo, vecMid, vecHi;
            WaitCallback borders = null;
            WaitCallback borders2 = null;

            while (true) {
                
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // use insertion sort
                    d = lo + inc;
                    while (d <= hi) {
                        tmp = vec[d];
                        // The index of the element being inserted travels with it and is written
                        // back at the same slot.
                        idxTmp = vecIdx[d];
                        j = d - inc;
                        while (j >= lo) {
                            if (vec[j] > tmp) {
                                vec[j + inc] = vec[j];
                                vecIdx[j + inc] = vecIdx[j];
                                j -= inc;
                            } else {
                                break;
                            }
                        }
                        vec[j + inc] = tmp;
                        vecIdx[j + inc] = idxTmp;
                        d += inc;
                    }
                    if (s_quickSortStackMT == null) {
                        break;
                    } else {
                        if (s_quickSortStackMT.Count == 0) { break; }
                        var it = s_quickSortStackMT.Pop();
                        lo = it.lo;
                        hi = it.hi;
                    }
                    continue;
                }

                d = lo + ((hi - lo) / inc / 2) * inc; //Calculate inc based.

                // find median of vec[lo], vec[hi] and vec[d] and store it in position d  http://en.wikipedia.org/wiki/Quicksort#Choice_of_pivot
                vecLo = vec[lo]; vecMid = vec[d]; vecHi = vec[hi];
                // The sample indices are saved with their values so that every median-of-three
                // move can be repeated on vecIdx.
                idxLo = vecIdx[lo]; idxMid = vecIdx[d]; idxHi = vecIdx[hi];
                vec[d] = vec[lo + inc];
                // The displaced element's index follows it to d, just as its value does.
                vecIdx[d] = vecIdx[lo + inc];
                if (vecLo > vecMid) {
                    if (vecLo > vecHi) {
                        if (vecHi > vecMid) {
                            vec[hi] = vecLo; vec[lo] = vecMid; vec[lo + inc] = vecHi;
                            vecIdx[hi] = idxLo; vecIdx[lo] = idxMid; vecIdx[lo + inc] = idxHi;
                        } else {
                            vec[hi] = vecLo; vec[lo] = vecHi; vec[lo + inc] = vecMid;
                            vecIdx[hi] = idxLo; vecIdx[lo] = idxHi; vecIdx[lo + inc] = idxMid;
                        }
                    } else {
                        vec[lo] = vecMid; vec[lo + inc] = vecLo;
                        vecIdx[lo] = idxMid; vecIdx[lo + inc] = idxLo;
                    }

                } else if (vecMid > vecHi) {
                    vec[hi] = vecMid; vecIdx[hi] = idxMid;
                    if (vecHi > vecLo) {
                        vec[lo + inc] = vecHi;
                        vecIdx[lo + inc] = idxHi;
                    } else {
                        vec[lo + inc] = vecLo; vec[lo] = vecHi;
                        vecIdx[lo + inc] = idxLo; vecIdx[lo] = idxHi;
                    }
                } else {
                    vec[lo + inc] = vecMid;
                    vecIdx[lo + inc] = idxMid;
                }

                // partition

                i = lo + inc; j = hi;
                // The pivot value and its index are both held while the range is scanned.
                med = vec[lo + inc];
                // idxTmp is free again after the insertion branch and keeps the pivot's index
                // until the final placement. idxLo is then reused inside the swap.
                idxTmp = vecIdx[lo + inc];
                while (true) {

                    i += inc;
                    // The scans work on offsets i and j instead of pointers but follow the same
                    // sentinel rules as the pointer versions.
                    if (vec[i] >= med) {
                        do {
                            j -= inc;
                        } while (vec[j] > med);
                        if (j < i) break;

                        tmp = vec[i];
                        idxLo = vecIdx[i]; //use as temp
                        vec[i] = vec[j];
                        vecIdx[i] = vecIdx[j];
                        vec[j] = tmp;
                        vecIdx[j] = idxLo;
                    } 
                }
                // The pivot's value and index move to j together, and the element that stood at j
                // moves to lo+inc together with its index.
                vec[lo + inc] = vec[j];
                vec[j] = med;
                vecIdx[lo + inc] = vecIdx[j];
                vecIdx[j] = idxTmp;

                if (hi - i + inc < j - lo) {
                    // As in the descending short version, only the worker cap and the side size
                    // decide whether a worker starts.
                    if ((s_threadCount < 100) && ((j - lo) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        itm.lo = i; itm.hi = hi;
                        if (borders == null) {
                            borders = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                // Workers receive both pointers, so the index array must stay
                                // pinned as long as the value array.
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders, itm);
                        hi = j - inc;
                    } else {
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = j - inc, lo = lo });
                        lo = i;
                    }
                    continue;
                } else {
                    // Mirror case: the left piece is handed off together with its part of the
                    // index array, which shares the same offsets.
                    if ((s_threadCount < 100) && ((hi - i + inc) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        itm.lo = lo;
                        itm.hi = j - inc;
                        if (borders2 == null) {
                            borders2 = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders2, itm);
                        lo = i;
                    } else {
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = i, hi = hi });
                        hi = j - inc;
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// core method performing the quicksort
        /// </summary>
        static unsafe void QuickSortDescIDX_ITMT_noNaN(short* vec, int* vecIdx, int lo, int hi, int inc) {
            // The descending counterpart of the index sort and the method QuickSortDescIDXMT
            // calls. It reverses every comparison of the ascending index version.
            int i, j, d, idxTmp, idxLo, idxMid, idxHi;
            short med, tmp, vecLo, vecMid, vecHi;
            WaitCallback borders = null;
            WaitCallback borders2 = null;

            while (true) {
                
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // use insertion sort
                    d = lo + inc;
                    while (d <= hi) {
                        tmp = vec[d];
                        idxTmp = vecIdx[d];
                        j = d - inc;
                        while (j >= lo) {
                            // Strictly smaller predecessors shift right along with their indices,
                            // so equal values keep their original index order.
                            if (vec[j] < tmp) {
                                vec[j + inc] = vec[j];
                                vecIdx[j + inc] = vecIdx[j];
                                j -= inc;
                            } else {
                                break;
                            }
                        }
                        vec[j + inc] = tmp;
                        vecIdx[j + inc] = idxTmp;
                        d += inc;
                    }
                    if (s_quickSortStackMT == null) {
                        break;
                    } else {
                        if (s_quickSortStackMT.Count == 0) { break; }
                        var it = s_quickSortStackMT.Pop();
                        lo = it.lo;
                        hi = it.hi;
                    }
                    continue;
                }

                d = lo + ((hi - lo) / inc / 2) * inc; //Calculate inc based.

                // find median of vec[lo], vec[hi] and vec[d] and store it in position d  http://en.wikipedia.org/wiki/Quicksort#Choice_of_pivot
                vecLo = vec[lo]; vecMid = vec[d]; vecHi = vec[hi];
                idxLo = vecIdx[lo]; idxMid = vecIdx[d]; idxHi = vecIdx[hi];
                vec[d] = vec[lo + inc];
                vecIdx[d] = vecIdx[lo + inc];
                // Example: samples 4, 4, 7. 4 < 4 fails and 4 < 7 holds, so 4 goes to hi with its
                // index and, since 7 < 4 fails, 4 from lo becomes the pivot while 7 moves to lo.
                if (vecLo < vecMid) {
                    if (vecLo < vecHi) {
                        if (vecHi < vecMid) {
                            vec[hi] = vecLo; vec[lo] = vecMid; vec[lo + inc] = vecHi;
                            vecIdx[hi] = idxLo; vecIdx[lo] = idxMid; vecIdx[lo + inc] = idxHi;
                        } else {
                            vec[hi] = vecLo; vec[lo] = vecHi; vec[lo + inc] = vecMid;
                            vecIdx[hi] = idxLo; vecIdx[lo] = idxHi; vecIdx[lo + inc] = idxMid;
                        }
                    } else {
                        vec[lo] = vecMid; vec[lo + inc] = vecLo;
                        vecIdx[lo] = idxMid; vecIdx[lo + inc] = idxLo;
                    }

                } else if (vecMid < vecHi) {
                    vec[hi] = vecMid; vecIdx[hi] = idxMid;
                    if (vecHi < vecLo) {
                        vec[lo + inc] = vecHi;
                        vecIdx[lo + inc] = idxHi;
                    } else {
                        vec[lo + inc] = vecLo; vec[lo] = vecHi;
                        vecIdx[lo + inc] = idxLo; vecIdx[lo] = idxHi;
                    }
                } else {
                    vec[lo + inc] = vecMid;
                    vecIdx[lo + inc] = idxMid;
                }


                // partition

                i = lo + inc; j = hi;
                med = vec[lo + inc];
                idxTmp = vecIdx[lo + inc];
                while (true) {
                    i += inc;
                    // The upward scan stops at elements <= the pivot, the downward scan at
                    // elements >= it. The largest sample at lo and the smallest at hi bound both
                    // scans.
                    if (vec[i] <= med) {
                        do {
                            j -= inc;
                        } while (vec[j] < med);
                        if (j < i) break;

                        tmp = vec[i];
                        idxLo = vecIdx[i]; //use as temp
                        vec[i] = vec[j];
                        vecIdx[i] = vecIdx[j];
                        vec[j] = tmp;
                        vecIdx[j] = idxLo;
                    } 
                }
                // The pivot and its index land at j, so the value and index arrays stay paired
                // after partitioning.
                vec[lo + inc] = vec[j];
                vec[j] = med;
                vecIdx[lo + inc] = vecIdx[j];
                vecIdx[j] = idxTmp;

                if (hi - i + inc < j - lo) {
                    // The cap of 100 counted workers is shared with every other sort that uses
                    // this counter.
                    if ((s_threadCount < 100) && ((j - lo) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        itm.lo = i; itm.hi = hi;
                        if (borders == null) {
                            borders = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                // A worker sorts its piece of both arrays with this same
                                // descending index method.
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders, itm);
                        hi = j - inc;
                    } else {
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = j - inc, lo = lo });
                        lo = i;
                    }
                    continue;
                } else {
                    // Mirror case: the left side goes to a worker while this thread keeps the
                    // right side.
                    if ((s_threadCount < 100) && ((hi - i + inc) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        itm.lo = lo;
                        itm.hi = j - inc;
                        if (borders2 == null) {
                            borders2 = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders2, itm);
                        lo = i;
                    } else {
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = i, hi = hi });
                        hi = j - inc;
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// core method performing the quicksort
        /// </summary>
        static unsafe void QuickSortAsc_ITMT_noNaN(float* vec, int lo, int hi, int inc) {
            // The ascending algorithm over float data. It matches the short version step for step
            // except for the stop test in the partition.
            int i, j, d;
            float med, tmp, vecLo, vecMid, vecHi;
            float* pp, qq;
            WaitCallback borders = null;
            WaitCallback borders2 = null;
            while (true) {
                
                if (hi - lo < Settings.MinimumQuicksortLength * inc) {
                    // use insertion sort
                    d = lo + inc;
                    while (d <= hi) {
                        tmp = vec[d];
                        j = d - inc;
                        while (j >= lo) {
                            if (vec[j] > tmp) {
                                vec[j + inc] = vec[j];
                                j -= inc;
                            } else {
                                break;
                            }
                        }
                        vec[j + inc] = tmp;
                        d += inc;
                    }
                    if (s_quickSortStackMT == null) {
                        break;
                    } else {
                        if (s_quickSortStackMT.Count == 0) { break; }
                        var it = s_quickSortStackMT.Pop();
                        lo = it.lo;
                        hi = it.hi;
                    }
                    continue;
                }

                // The midpoint is on the inc grid, as in the short version.
                d = lo + ((hi - lo) / inc / 2) * inc; //Calculate inc based.

                // find median of vec[lo], vec[hi] and vec[d] and store it in position d  http://en.wikipedia.org/wiki/Quicksort#Choice_of_pivot
                vecLo = vec[lo];
                vecMid = vec[d];
                vecHi = vec[hi];
                vec[d] = vec[lo + inc];
                if (vecLo > vecMid) {
                    if (vecLo > vecHi) {
                        if (vecHi > vecMid) {
                            vec[hi] = vecLo; vec[lo] = vecMid; vec[lo + inc] = vecHi;
                        } else {
                            vec[hi] = vecLo; vec[lo] = vecHi; vec[lo + inc] = vecMid;
                        }
                    } else {
                        vec[lo] = vecMid; vec[lo + inc] = vecLo;
                    }

                } else if (vecMid > vecHi) {
                    vec[hi] = vecMid;
                    if (vecHi > vecLo) {
                        vec[lo + inc] = vecHi;
                    } else {
                        vec[lo + inc] = vecLo; vec[lo] = vecHi;
                    }
                } else {
                    vec[lo + inc] = vecMid;
                }

                // partition
                pp = vec + lo + inc; //starts at vec[lo + inc]
                qq = vec + hi;
                med = *pp;
                while (true) {

                    pp += inc;
                    // Written as a negation rather than >=. Any comparison with NaN is false, so
                    // this test also stops the scan when a value is unordered.
                    if (!(*pp < med)) {
                        do {
                            qq -= inc;
                        } while (*qq > med);
                        if (qq < pp) break;

                        tmp = *pp; //vec[i]
                        *pp = *qq; //vec[j]
                        *qq = tmp;
                    }
                }
                vec[lo + inc] = *qq;
                *qq = med;
                i = (int)(pp - vec);
                j = (int)(qq - vec);

                if (hi - i + inc < j - lo) {
                    // Parallel hand-off uses the same three conditions as the short ascending
                    // version, including Settings.MaxNumberThreads.
                    if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((j - lo) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        itm.lo = i;
                        itm.hi = hi;
                        if (borders == null) {
                            borders = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                // The worker recurses into the float overload, since vec is a
                                // float pointer here.
                                QuickSortAsc_ITMT_noNaN(vec, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders, itm);
                        hi = j - inc;
                    } else {
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { hi = j - inc, lo = lo });
                        lo = i;
                    }
                    continue;
                } else {
                    // Mirror case for floats: the left side is handed off when the right side,
                    // which stays here, has enough elements.
                    if (s_threadCount < 100  && Settings.MaxNumberThreads > 1 && ((hi - i + inc) / inc > Settings.MinParallelElement2Count)) {
                        Interlocked.Increment(ref s_threadCount); // count up parallel threads
                        //copy struct  
                        ILQuickSortQueueItemData itm = new ILQuickSortQueueItemData();
                        itm.lo = lo;
                        itm.hi = j - inc;
                        if (borders2 == null) {
                            borders2 = new WaitCallback(
                            (o) => {
                                ILQuickSortQueueItemData it = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, it.lo, it.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            });
                        }
                        ThreadPool.QueueUserWorkItem(borders2, itm);
                        lo = i;
                    } else {
                        if (s_quickSortStackMT == null) s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                        s_quickSortStackMT.Push(new ILQuickSortQueueItemData() { lo = i, hi = hi });
                        hi = j - inc;
                    }
                    continue;
                }
            }
        }

    }
}
