/*
 * Sorts strided ranges of integer arrays in place, ascending or descending, optionally moving a
 * parallel int index array in step with the values. Each public wrapper returns early for arrays
 * shorter than two, pins the arrays and counts itself in the static s_threadCount. It then runs an
 * unsafe worker and spins until that counter drops to zero, so the pinned memory outlives any
 * thread-pool work still writing through it. Each worker loops instead of recursing directly.
 * Spans below Settings.MinimumQuicksortLength strides are insertion sorted; larger ones are
 * partitioned around a median of three, and one side is queued to the thread pool or pushed onto
 * the static stack s_quickSortStackMT while the loop continues on the other. A worker ends when
 * its range is small and that stack is absent or empty.
 */
using System;
using System.Collections.Generic;
using ILNumerics.Exceptions;
using System.Threading;
using System.Security;  

namespace ILNumerics.Misc 
{
    /// <summary>
    /// Contains methods to sort arrays.
    /// </summary>
    public partial class ILQuickSort
    {
        /// <summary>
        /// Sorts the long values at lo, lo+inc, ..., hi of vec into descending order and repeats
        /// every move on vecIdx at the same offset, so each index entry stays beside its value. hi
        /// is inclusive and inc is the stride; neither is checked, so every touched offset must lie
        /// inside the memory both pointers address. Partitioning and hand-off follow the int
        /// workers below, with comparisons reversed so larger values end up at lower offsets.
        /// </summary>
        static unsafe void QuickSortDescIDX_ITMT_noNaN(Int64* vec,int *vecIdx,int lo, int hi, int inc)
        {
            //given a list of values (vec) and another list of indexes into vec .. partition and 
            // sort in place
            while (true)
            {
                int m;
                int i;
                int j;
                long v;
                long tmp,val;
                long loV,mV,hiV;
                int rIdx,loIdx,hiIdx,mIdx;

                // Small spans are insertion sorted. Example: with inc 2, lo 0 and hi 6 the span is
                // 6, covering the four elements at 0, 2, 4 and 6; this branch is taken when 6 is
                // below twice Settings.MinimumQuicksortLength.
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // Use InsertionSort on small arrays
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        // v and rIdx hold the element being inserted, because the shifts below
                        // overwrite slot i.
                        v = vec[i];
                        rIdx = vecIdx[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            tmp = vec[j];
                            // Stopping on equal values keeps equal keys in their existing order
                            // within this pass, and keeps larger values in front for descending
                            // order.
                            if (tmp >= v)
                                break;
                            vec[j + inc] = tmp;
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        // j has stopped one stride before the insertion slot, either on a value at
                        // least as large or at lo - inc when every earlier value was smaller.
                        vec[j + inc] = v;
                        vecIdx[j + inc] = rIdx;
                    }
                    // When no worker has created the shared stack yet, there is no deferred range
                    // to resume, so the worker ends here.
                    if (s_quickSortStackMT == null)
                        break;
                    else
                    {
                        // An empty stack leaves no deferred range, so the worker returns.
                        if (s_quickSortStackMT.Count == 0)
                            return;
                        // Resumes the most recently deferred range; the same loop handles it, so
                        // its size decides again between insertion sort and partitioning.
                        ILQuickSortQueueItemData item = s_quickSortStackMT.Pop();
                        lo = item.lo;
                        hi = item.hi;
                        continue;
                    }
                }
                else
                {
                    // Use quicksort on large arrays

                    // Pick a pivot and move it out of the way
                    m = lo + (((hi - lo) / inc) / 2) * inc;

                    // Median of three: the first, middle and last elements are read before any
                    // write. m stays on the stride grid: lo 0, hi 10, inc 2 gives (10 / 2) / 2 = 2
                    // strides, so m = 4.
                    loV = vec[lo]; mV = vec[m]; hiV = vec[hi];
                    loIdx = vecIdx[lo]; mIdx = vecIdx[m]; hiIdx = vecIdx[hi];
                    // The element at lo+inc moves into slot m, freeing lo+inc for the median; m's
                    // own value and index are already saved in mV and mIdx.
                    vec[m] = vec[lo + inc];
                    vecIdx[m] = vecIdx[lo + inc];

                    // The branches below put the largest candidate at lo, the smallest at hi and
                    // the median at lo+inc. Example: loV 5, mV 9, hiV 7 passes loV < mV, loV < hiV
                    // and hiV < mV, writing 9 to lo, 7 to lo+inc and 5 to hi.
                    if (loV < mV)
                    {
                        if (loV < hiV)
                        {
                            if (hiV < mV)
                            {
                                vec[hi] = loV; vec[lo] = mV; vec[lo + inc] = hiV;
                                vecIdx[hi] = loIdx; vecIdx[lo] = mIdx; vecIdx[lo + inc] = hiIdx;
                            }
                            else
                            {
                                vec[hi] = loV; vec[lo] = hiV; vec[lo + inc] = mV;
                                vecIdx[hi] = loIdx; vecIdx[lo] = hiIdx; vecIdx[lo + inc] = mIdx;
                            }
                        }
                        else
                        {
                            // Here mV > loV >= hiV, so hi already holds the smallest.
                            vec[lo] = mV; vec[lo + inc] = loV;
                            vecIdx[lo] = mIdx; vecIdx[lo + inc] = loIdx;
                        }
                    }
                    else
                    {
                        if (mV < hiV)
                        {
                            // mV is the smallest and goes to hi; the larger of hiV and loV ends at
                            // lo, the other at lo+inc.
                            vec[hi] = mV;
                            vecIdx[hi] = mIdx;
                            if (hiV < loV)
                            { vec[lo + inc] = hiV; vecIdx[lo + inc] = hiIdx; }
                            else
                            { vec[lo + inc] = loV; vec[lo] = hiV; vecIdx[lo + inc] = loIdx; vecIdx[lo] = hiIdx; }

                        }
                        else
                        {
                            // loV >= mV >= hiV is already in order at lo and hi; only the median
                            // moves.
                            vec[lo + inc] = mV;
                            vecIdx[lo + inc] = mIdx;
                        }
                    }

                    // We now have the median of the list in it's proper sorted position
                    // Morph the left-to-right pointers for partitioning
                    i = lo + inc;
                    j = hi;
                    // The median at lo+inc is the pivot. Because vec[hi] <= v, the left-to-right
                    // scan stops at hi at the latest; because vec[lo+inc] equals v, the
                    // right-to-left scan stops there at the latest. Neither scan needs a bounds
                    // check.
                    v = vec[lo + inc];
                    rIdx = vecIdx[lo + inc];
                    do
                    {
                        i += inc;
                    } while (vec[i] > v);
                    do
                    {
                        j -= inc;
                    } while (vec[j] < v);
                    // Both scans stop on values equal to the pivot, so runs of equal keys are
                    // split across both sides instead of piling onto one.
                    while (j >= i)
                    {
                        // vec[i] is not above the pivot and vec[j] is not below it, so they trade
                        // places. The index entries are swapped with them, with loIdx reused as
                        // scratch.
                        tmp = vec[i]; vec[i] = vec[j]; vec[j] = tmp;
                        loIdx = vecIdx[i]; vecIdx[i] = vecIdx[j]; vecIdx[j] = loIdx;
                        do
                        {
                            i += inc;
                        } while (vec[i] > v);
                        do
                        {
                            j -= inc;
                        } while (vec[j] < v);
                    }
                    // Swap the "list[lo]" value with right-most list value that is "<v"
                    // This has the effect of getting the pagan to be placed in it's proper
                    // sorted position inside the list.
                    vec[lo + inc] = vec[j]; vec[j] = v;
                    // The pivot now rests at j in its final position. The remaining work is
                    // lo..j-inc, holding values not below it, and i..hi, holding values not above
                    // it.
                    vecIdx[lo + inc] = vecIdx[j]; vecIdx[j] = rIdx;
                    // Recurse on larger of two partitions
                    if (hi - i + inc < j - lo)
                    {
                        // Reaching here means the right span hi - i + inc is shorter than the left
                        // span j - lo. If fewer than 100 workers are counted and the left part has
                        // more than Settings.MinParallelElement2Count elements, the smaller right
                        // part is queued and this thread keeps the left.
                        if (s_threadCount < 100 && (j - lo)/inc > Settings.MinParallelElement2Count)
                        {
                            // The counter is raised before queuing, while this thread is still
                            // counted. The total therefore cannot reach zero while queued work
                            // remains, and the waiting wrapper keeps the arrays pinned.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;
                            // The range travels as the boxed state object; the pointers and inc
                            // are captured from this call.
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, ot.lo, ot.hi, inc);
                                // Lowered only after the queued call has returned.
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            // This thread continues on the left part lo..j-inc.
                            hi = j - inc;
                        }
                        else
                        {
                            // The shared stack is created on first use with capacity
                            // Settings.MaxSafeQuicksortRecursionDepth; nothing in this code sets
                            // it back to null.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = j - inc;
                            item.lo = lo;
                            // The larger left part is deferred and this thread continues with the
                            // smaller right part i..hi.
                            s_quickSortStackMT.Push(item);
                            lo = i;
                        }
                    }
                    else
                    {
                        // The right part is at least as long as the left. If it has more than
                        // Settings.MinParallelElement2Count elements and fewer than 100 workers
                        // are counted, lo..j-inc is queued and this thread keeps i..hi.
                        if (s_threadCount < 100 && (hi - i + inc) / inc > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = j - inc;
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDescIDX_ITMT_noNaN(vec,vecIdx, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            lo = i;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;

                            s_quickSortStackMT.Push(item);
                            // Without a hand-off, the right part is deferred on the stack and the
                            // loop continues with lo..j-inc.
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts vecP in place in ascending order over the strided, inclusive range lo..hi, using
        /// the thread pool for large parts. It returns only after the counter of workers falls to
        /// zero. lo, hi and inc are passed on unchecked and must address elements of vecP.
        /// </summary>
        public static unsafe void QuickSortAscMT(int[] vecP, int lo, int hi, int inc)
        {
            // Arrays with fewer than two elements are returned unchanged, whatever lo and hi are.
            if (vecP.Length < 2)
                return;
            // Pinning keeps the address stable for the raw pointer shared by this thread and any
            // queued workers.
            fixed (int* vec = vecP)
            {
                // The caller counts as one worker while it sorts, so the worker's limit of 100
                // includes it.
                Interlocked.Increment(ref s_threadCount);
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // Waits until every queued worker has lowered the counter; leaving the fixed block
                // earlier would unpin vecP while pool threads still write through the pointer. The
                // counter is static, so this also waits for counted work from other concurrent
                // sorts.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Same as the ascending int overload above, but produces descending order.
        /// </summary>
        public static unsafe void QuickSortDescMT(int[] vecP, int lo, int hi, int inc)
        {
            if (vecP.Length < 2)
                return;
            fixed (int* vec = vecP)
            {
                // Counting the caller keeps the total above zero until this worker returns.
                Interlocked.Increment(ref s_threadCount);
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // Holds the pin until all queued descending work has finished.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Sorts vecP ascending and moves the entries of idxP in step, so afterwards idxP[k] holds
        /// the entry that started beside the value now at vecP[k]. idxP must cover the same offsets
        /// as vecP; only vecP's length is checked.
        /// </summary>
        public static unsafe void QuickSortAscIDXMT(int[] vecP, int[] idxP, int lo, int hi, int inc)
        {
            if (vecP.Length < 2)
                return;
            ILMemoryPool.Pool.New<int>(Settings.MaxSafeQuicksortRecursionDepth * 2);
            // Both arrays stay pinned until the spin-wait ends, because queued workers write
            // through both pointers.
            fixed (int* vecIdx = idxP)
            {
                fixed (int* vec = vecP)
                {
                    Interlocked.Increment(ref s_threadCount);
                    QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    SpinWait.SpinUntil(() => s_threadCount <= 0);
                }
            }
        }

        /// <summary>
        /// Descending counterpart of the index-tracking overload above; idxP has the same
        /// requirements.
        /// </summary>
        public static unsafe void QuickSortDescIDXMT(int[] vecP, int[] idxP, int lo, int hi, int inc)
        {
            if (vecP.Length < 2)
                return;
            ILMemoryPool.Pool.New<int>(Settings.MaxSafeQuicksortRecursionDepth * 2);
            fixed (int* vecIdx = idxP)
            {
                // vecP is pinned inside idxP's fixed block, so both pins last through the
                // spin-wait.
                fixed (int* vec = vecP)
                {
                    Interlocked.Increment(ref s_threadCount);
                    QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    SpinWait.SpinUntil(() => s_threadCount <= 0);
                }
            }
        }

        /// <summary>
        /// Ascending worker for pinned int data. It alternates between insertion sorting a small
        /// range and median-of-three partitioning a large one, walking the partition with raw
        /// pointers. After each partition one side is queued or pushed and the loop keeps the
        /// other, so recursion happens only through queued work items.
        /// </summary>
        private static unsafe void QuickSortAsc_ITMT_noNaN(int* vec, int lo, int hi, int inc)
        {
            while (true)
            {
                int m;
                int i;
                int j;
                int v;
                int tmp,val;
                int loV,mV,hiV;

                // Same small-range test as the other workers: a span hi - lo below
                // Settings.MinimumQuicksortLength strides.
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // Use InsertionSort on small arrays
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        v = vec[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            tmp = vec[j];
                            // Example with inc 1 on 3, 1, 2: inserting 1 shifts 3 right and gives
                            // 1, 3, 2; inserting 2 shifts 3 and stops at 1, giving 1, 2, 3.
                            // Breaking on equal values leaves equal keys in their existing order.
                            if (tmp <= v)
                                break;
                            vec[j + inc] = tmp;
                        }
                        vec[j + inc] = v;
                    }
                    // Without a shared stack nothing has been deferred, so the worker stops.
                    if (s_quickSortStackMT == null)
                        break;
                    else
                    {
                        if (s_quickSortStackMT.Count == 0)
                            return;
                        // Pops the most recently deferred range; since the stack is static, any
                        // worker may have pushed it.
                        ILQuickSortQueueItemData item = s_quickSortStackMT.Pop();
                        lo = item.lo;
                        hi = item.hi;
                        continue;
                    }
                }
                else
                {
                    // Use quicksort on large arrays

                    // Pick a pivot and move it out of the way
                    m = lo + (((hi - lo) / inc) / 2) * inc;

                    // The branches below put the smallest candidate at lo, the largest at hi and
                    // the median at lo+inc. Example: 8, 2, 5 at lo, m, hi passes loV > mV, loV >
                    // hiV and hiV > mV, so lo gets 2, lo+inc gets 5 and hi gets 8.
                    loV = vec[lo]; mV = vec[m]; hiV = vec[hi];
                    // Moves the element from lo+inc into m so that slot can take the median
                    // without losing a value.
                    vec[m] = vec[lo + inc];

                    if (loV > mV)
                    {
                        if (loV > hiV)
                        {
                            if (hiV > mV)
                            {
                                vec[hi] = loV; vec[lo] = mV; vec[lo + inc] = hiV;
                            }
                            else
                            {
                                vec[hi] = loV; vec[lo] = hiV; vec[lo + inc] = mV;
                            }
                        }
                        else
                        {
                            // Here mV < loV <= hiV, so hi already holds the largest.
                            vec[lo] = mV; vec[lo + inc] = loV;
                        }
                    }
                    else
                    {
                        if (mV > hiV)
                        {
                            // Here loV <= mV and mV > hiV: mV is the largest and goes to hi, and
                            // the smaller of hiV and loV goes to lo.
                            vec[hi] = mV;
                            if (hiV > loV)
                            { vec[lo + inc] = hiV; }
                            else
                            { vec[lo + inc] = loV; vec[lo] = hiV; }

                        }
                        else
                        {
                            // Here loV <= mV <= hiV: lo and hi are already right, and only the
                            // median moves.
                            vec[lo + inc] = mV;
                        }
                    }

                    // We now have the median of the list in it's proper sorted position
                    // Morph the left-to-right pointers for partitioning
                    int* pi = vec + lo + inc;
                    // pi and pj walk the range in strides. vec[hi] >= v stops pi at hi at the
                    // latest, and vec[lo+inc] equal to v stops pj there at the latest.
                    int* pj = vec + hi;
                    v = *pi;
                    do
                    {
                        pi += inc;
                    } while (*pi < v);
                    do
                    {
                        pj -= inc;
                    } while (*pj > v);
                    // Each pass swaps a value not below the pivot on the left with one not above
                    // it on the right. The scans stop on equal values, so duplicates spread to
                    // both sides.
                    while (pj >= pi)
                    {
                        tmp = *pi; *pi = *pj; *pj = tmp;
                        do
                        {
                            pi += inc;
                        } while (*pi < v);
                        do
                        {
                            pj -= inc;
                        } while (*pj > v);
                    }
                    // Swap the "list[lo]" value with right-most list value that is "<v"
                    // This has the effect of getting the pagan to be placed in it's proper
                    // sorted position inside the list.
                    vec[lo + inc] = *pj; *pj = v;
                    // Converts the pointers back to offsets: the pivot now sits at j, leaving
                    // lo..j-inc and i..hi to sort. Example with inc 1, lo 0, hi 99: if the scans
                    // end at j 60 and i 61, the left span j - lo is 60 and the right span hi - i +
                    // inc is 39.
                    i = (int)(pi - vec);
                    j = (int)(pj - vec);

                    // Recurse on larger of two partitions
                    if (hi - i + inc < j - lo)
                    {
                        // The right span is shorter here. Queuing also requires
                        // Settings.MaxNumberThreads above 1, fewer than 100 counted workers and
                        // more than Settings.MinParallelElement2Count elements on the left, such
                        // as the 60 elements of lo 0, j 60. The right part i..hi is then queued
                        // and this thread keeps lo..j-inc.
                        if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && (j - lo) / inc > Settings.MinParallelElement2Count)
                        {
                            // Counted before queuing, so the wrapper's spin-wait cannot finish
                            // while this item is pending.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;
                            // The range goes as the state argument; vec and inc are captured from
                            // this call.
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAsc_ITMT_noNaN(vec, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            hi = j - inc;
                        }
                        else
                        {
                            // On the sequential path the larger left part is deferred on the
                            // shared stack, and the loop continues with i..hi.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = j - inc;
                            item.lo = lo;
                            s_quickSortStackMT.Push(item);
                            lo = i;
                        }
                    }
                    else
                    {
                        // The left part is not longer. The same limits are applied to the right
                        // part; when they pass, lo..j-inc is queued and this thread keeps i..hi.
                        if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && (hi - i + inc) / inc > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = j - inc;
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAsc_ITMT_noNaN(vec, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            lo = i;
                        }
                        else
                        {
                            // On the sequential path the right part is deferred and the loop
                            // continues with lo..j-inc.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;

                            s_quickSortStackMT.Push(item);
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Descending counterpart of the pointer-based ascending worker, with every value
        /// comparison reversed. After the median step vec[lo] holds the largest candidate and
        /// vec[hi] the smallest, and partitioning moves larger values toward lo. Its hand-off test
        /// uses only the worker count and the part size.
        /// </summary>
        private static unsafe void QuickSortDesc_ITMT_noNaN(int* vec, int lo, int hi, int inc)
        {
            while (true)
            {
                int m;
                int i;
                int j;
                int v;
                int tmp, val;
                int loV, mV, hiV;

                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // Use InsertionSort on small arrays
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        v = vec[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            tmp = vec[j];
                            // Breaking on tmp >= v keeps larger values first and equal keys in
                            // their existing order.
                            if (tmp >= v)
                                break;
                            vec[j + inc] = tmp;
                        }
                        vec[j + inc] = v;
                    }
                    if (s_quickSortStackMT == null)
                        break;
                    else
                    {
                        if (s_quickSortStackMT.Count == 0)
                            return;
                        ILQuickSortQueueItemData item = s_quickSortStackMT.Pop();
                        lo = item.lo;
                        hi = item.hi;
                        continue;
                    }
                }
                else
                {
                    // Use quicksort on large arrays

                    // Pick a pivot and move it out of the way
                    m = lo + (((hi - lo) / inc) / 2) * inc;

                    loV = vec[lo]; mV = vec[m]; hiV = vec[hi];
                    vec[m] = vec[lo + inc];

                    // Example: loV 4, mV 9, hiV 6 passes every test in this branch and gives lo 9,
                    // lo+inc 6, hi 4.
                    if (loV < mV)
                    {
                        if (loV < hiV)
                        {
                            if (hiV < mV)
                            {
                                vec[hi] = loV; vec[lo] = mV; vec[lo + inc] = hiV;
                            }
                            else
                            {
                                vec[hi] = loV; vec[lo] = hiV; vec[lo + inc] = mV;
                            }
                        }
                        else
                        {
                            vec[lo] = mV; vec[lo + inc] = loV;
                        }
                    }
                    else
                    {
                        if (mV < hiV)
                        {
                            vec[hi] = mV;
                            if (hiV < loV)
                            { vec[lo + inc] = hiV; }
                            else
                            { vec[lo + inc] = loV; vec[lo] = hiV; }

                        }
                        else
                        {
                            vec[lo + inc] = mV;
                        }
                    }

                    // We now have the median of the list in it's proper sorted position
                    // Morph the left-to-right pointers for partitioning
                    int* pi = vec + lo + inc;
                    // vec[hi] <= v stops pi at hi at the latest, and vec[lo+inc] equal to v stops
                    // pj there, so the scans need no bounds checks.
                    int* pj = vec + hi;
                    v = *pi;
                    do
                    {
                        pi += inc;
                    } while (*pi > v);
                    do
                    {
                        pj -= inc;
                    } while (*pj < v);
                    // Swaps a value not above the pivot, found from the left, with one not below
                    // it, found from the right.
                    while (pj >= pi)
                    {
                        tmp = *pi; *pi = *pj; *pj = tmp;
                        do
                        {
                            pi += inc;
                        } while (*pi > v);
                        do
                        {
                            pj -= inc;
                        } while (*pj < v);
                    }
                    // Swap the "list[lo]" value with right-most list value that is "<v"
                    // This has the effect of getting the pagan to be placed in it's proper
                    // sorted position inside the list.
                    vec[lo + inc] = *pj; *pj = v;
                    // The pivot rests at j. The left part lo..j-inc holds values not below it, and
                    // the right part i..hi holds values not above it.
                    i = (int)(pi - vec);
                    j = (int)(pj - vec);

                    // Recurse on larger of two partitions
                    if (hi - i + inc < j - lo)
                    {
                        // The left part is larger; this thread keeps it when the smaller right
                        // part can be queued.
                        if (s_threadCount < 100 && (j - lo) / inc > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDesc_ITMT_noNaN(vec, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            hi = j - inc;
                        }
                        else
                        {
                            // Without a hand-off, the left part is deferred and the loop continues
                            // with the right.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = j - inc;
                            item.lo = lo;
                            s_quickSortStackMT.Push(item);
                            lo = i;
                        }
                    }
                    else
                    {
                        // The right part is at least as long: the left part is queued when the
                        // limits allow, otherwise the right part is deferred.
                        if (s_threadCount < 100 && (hi - i + inc) / inc > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = j - inc;
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDesc_ITMT_noNaN(vec, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            lo = i;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;

                            s_quickSortStackMT.Push(item);
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ascending int worker that also keeps vecIdx aligned: each write or swap on vec is
        /// repeated on vecIdx at the same offset. The partition loop advances the offsets i and j
        /// instead of moving pointers; otherwise it matches the ascending worker above.
        /// </summary>
        private static unsafe void QuickSortAscIDX_ITMT_noNaN(int* vec, int* vecIdx, int lo, int hi, int inc)
        {
            //given a list of values (vec) and another list of indexes into vec .. partition and 
            // sort in place
            while (true)
            {
                int m;
                int i;
                int j;
                int v;
                int tmp,val;
                int loV,mV,hiV;
                int rIdx,loIdx,hiIdx,mIdx;

                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // Use InsertionSort on small arrays
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        v = vec[i];
                        // rIdx holds the index entry of the value being inserted, so it can be
                        // dropped into the same slot.
                        rIdx = vecIdx[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            tmp = vec[j];
                            if (tmp <= v)
                                break;
                            vec[j + inc] = tmp;
                            // The index entry shifts together with its value.
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        vec[j + inc] = v;
                        vecIdx[j + inc] = rIdx;
                    }
                    if (s_quickSortStackMT == null)
                        break;
                    else
                    {
                        if (s_quickSortStackMT.Count == 0)
                            return;
                        ILQuickSortQueueItemData item = s_quickSortStackMT.Pop();
                        lo = item.lo;
                        hi = item.hi;
                        continue;
                    }
                }
                else
                {
                    // Use quicksort on large arrays

                    // Pick a pivot and move it out of the way
                    m = lo + (((hi - lo) / inc) / 2) * inc;

                    loV = vec[lo]; mV = vec[m]; hiV = vec[hi];
                    // The three index entries are saved as well, so they can follow their values
                    // into lo, lo+inc and hi.
                    loIdx = vecIdx[lo]; mIdx = vecIdx[m]; hiIdx = vecIdx[hi];
                    vec[m] = vec[lo + inc];
                    // Slot m takes the element from lo+inc together with its index entry.
                    vecIdx[m] = vecIdx[lo + inc];

                    if (loV > mV)
                    {
                        if (loV > hiV)
                        {
                            if (hiV > mV)
                            {
                                vec[hi] = loV; vec[lo] = mV; vec[lo + inc] = hiV;
                                vecIdx[hi] = loIdx; vecIdx[lo] = mIdx; vecIdx[lo + inc] = hiIdx;
                            }
                            else
                            {
                                vec[hi] = loV; vec[lo] = hiV; vec[lo + inc] = mV;
                                vecIdx[hi] = loIdx; vecIdx[lo] = hiIdx; vecIdx[lo + inc] = mIdx;
                            }
                        }
                        else
                        {
                            vec[lo] = mV; vec[lo + inc] = loV;
                            vecIdx[lo] = mIdx; vecIdx[lo + inc] = loIdx;
                        }
                    }
                    else
                    {
                        if (mV > hiV)
                        {
                            vec[hi] = mV;
                            vecIdx[hi] = mIdx;
                            if (hiV > loV)
                            { vec[lo + inc] = hiV; vecIdx[lo + inc] = hiIdx; }
                            else
                            { vec[lo + inc] = loV; vec[lo] = hiV; vecIdx[lo + inc] = loIdx; vecIdx[lo] = hiIdx; }

                        }
                        else
                        {
                            vec[lo + inc] = mV;
                            vecIdx[lo + inc] = mIdx;
                        }
                    }

                    // We now have the median of the list in it's proper sorted position
                    // Morph the left-to-right pointers for partitioning
                    i = lo + inc;
                    j = hi;
                    v = vec[lo + inc];
                    // rIdx is the pivot's index entry; it is written beside the pivot once the
                    // pivot's final offset is known.
                    rIdx = vecIdx[lo + inc];
                    do
                    {
                        i += inc;
                    } while (vec[i] < v);
                    do
                    {
                        j -= inc;
                    } while (vec[j] > v);
                    while (j >= i)
                    {
                        tmp = vec[i]; vec[i] = vec[j]; vec[j] = tmp;
                        // loIdx is free at this point and serves as scratch for swapping the index
                        // entries.
                        loIdx = vecIdx[i]; vecIdx[i] = vecIdx[j]; vecIdx[j] = loIdx;
                        do
                        {
                            i += inc;
                        } while (vec[i] < v);
                        do
                        {
                            j -= inc;
                        } while (vec[j] > v);
                    }
                    // Swap the "list[lo]" value with right-most list value that is "<v"
                    // This has the effect of getting the pagan to be placed in it's proper
                    // sorted position inside the list.
                    vec[lo + inc] = vec[j]; vec[j] = v;
                    // The pivot's index entry lands at j together with the pivot, keeping vec and
                    // vecIdx aligned.
                    vecIdx[lo + inc] = vecIdx[j]; vecIdx[j] = rIdx;
                    // Recurse on larger of two partitions
                    if (hi - i + inc < j - lo)
                    {
                        // Same hand-off rule as the int workers: the smaller right part is queued
                        // when the larger left part exceeds Settings.MinParallelElement2Count and
                        // fewer than 100 workers are counted.
                        if (s_threadCount < 100 && (j - lo)/inc > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            hi = j - inc;
                        }
                        else
                        {
                            // On the sequential path lo..j-inc is deferred and the loop continues
                            // with i..hi.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = j - inc;
                            item.lo = lo;
                            s_quickSortStackMT.Push(item);
                            lo = i;
                        }
                    }
                    else
                    {
                        // The right part is at least as long: lo..j-inc is queued when allowed,
                        // otherwise i..hi is deferred.
                        if (s_threadCount < 100 && (hi - i + inc)/inc > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = j - inc;
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAscIDX_ITMT_noNaN(vec,vecIdx, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            lo = i;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;

                            s_quickSortStackMT.Push(item);
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Descending counterpart of the index-tracking int worker, and the int version of the long
        /// worker at the top. Comparisons are reversed and vecIdx follows every move of vec.
        /// </summary>
        private static unsafe void QuickSortDescIDX_ITMT_noNaN(int* vec, int* vecIdx, int lo, int hi, int inc)
        {
            //given a list of values (vec) and another list of indexes into vec .. partition and 
            // sort in place
            while (true)
            {
                int m;
                int i;
                int j;
                int v;
                int tmp,val;
                int loV,mV,hiV;
                int rIdx,loIdx,hiIdx,mIdx;

                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // Use InsertionSort on small arrays
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        v = vec[i];
                        rIdx = vecIdx[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            tmp = vec[j];
                            // Larger values stay in front; the index entry is written below
                            // together with its value.
                            if (tmp >= v)
                                break;
                            vec[j + inc] = tmp;
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        vec[j + inc] = v;
                        vecIdx[j + inc] = rIdx;
                    }
                    if (s_quickSortStackMT == null)
                        break;
                    else
                    {
                        if (s_quickSortStackMT.Count == 0)
                            return;
                        ILQuickSortQueueItemData item = s_quickSortStackMT.Pop();
                        lo = item.lo;
                        hi = item.hi;
                        continue;
                    }
                }
                else
                {
                    // Use quicksort on large arrays

                    // Pick a pivot and move it out of the way
                    m = lo + (((hi - lo) / inc) / 2) * inc;

                    loV = vec[lo]; mV = vec[m]; hiV = vec[hi];
                    loIdx = vecIdx[lo]; mIdx = vecIdx[m]; hiIdx = vecIdx[hi];
                    vec[m] = vec[lo + inc];
                    vecIdx[m] = vecIdx[lo + inc];

                    // The largest candidate goes to lo, the smallest to hi and the median to
                    // lo+inc, each with its index entry.
                    if (loV < mV)
                    {
                        if (loV < hiV)
                        {
                            if (hiV < mV)
                            {
                                vec[hi] = loV; vec[lo] = mV; vec[lo + inc] = hiV;
                                vecIdx[hi] = loIdx; vecIdx[lo] = mIdx; vecIdx[lo + inc] = hiIdx;
                            }
                            else
                            {
                                vec[hi] = loV; vec[lo] = hiV; vec[lo + inc] = mV;
                                vecIdx[hi] = loIdx; vecIdx[lo] = hiIdx; vecIdx[lo + inc] = mIdx;
                            }
                        }
                        else
                        {
                            vec[lo] = mV; vec[lo + inc] = loV;
                            vecIdx[lo] = mIdx; vecIdx[lo + inc] = loIdx;
                        }
                    }
                    else
                    {
                        if (mV < hiV)
                        {
                            vec[hi] = mV;
                            vecIdx[hi] = mIdx;
                            if (hiV < loV)
                            { vec[lo + inc] = hiV; vecIdx[lo + inc] = hiIdx; }
                            else
                            { vec[lo + inc] = loV; vec[lo] = hiV; vecIdx[lo + inc] = loIdx; vecIdx[lo] = hiIdx; }

                        }
                        else
                        {
                            vec[lo + inc] = mV;
                            vecIdx[lo + inc] = mIdx;
                        }
                    }

                    // We now have the median of the list in it's proper sorted position
                    // Morph the left-to-right pointers for partitioning
                    i = lo + inc;
                    j = hi;
                    // The scans below rely on vec[hi] <= v and vec[lo+inc] equal to v to stop
                    // without bounds checks.
                    v = vec[lo + inc];
                    rIdx = vecIdx[lo + inc];
                    do
                    {
                        i += inc;
                    } while (vec[i] > v);
                    do
                    {
                        j -= inc;
                    } while (vec[j] < v);
                    while (j >= i)
                    {
                        tmp = vec[i]; vec[i] = vec[j]; vec[j] = tmp;
                        loIdx = vecIdx[i]; vecIdx[i] = vecIdx[j]; vecIdx[j] = loIdx;
                        do
                        {
                            i += inc;
                        } while (vec[i] > v);
                        do
                        {
                            j -= inc;
                        } while (vec[j] < v);
                    }
                    // Swap the "list[lo]" value with right-most list value that is "<v"
                    // This has the effect of getting the pagan to be placed in it's proper
                    // sorted position inside the list.
                    vec[lo + inc] = vec[j]; vec[j] = v;
                    // The pivot and its index entry settle together at j.
                    vecIdx[lo + inc] = vecIdx[j]; vecIdx[j] = rIdx;
                    // Recurse on larger of two partitions
                    if (hi - i + inc < j - lo)
                    {
                        // The left part is larger: the right part is queued when allowed,
                        // otherwise the left part is deferred.
                        if (s_threadCount < 100 && (j - lo)/inc > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            hi = j - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = j - inc;
                            item.lo = lo;
                            s_quickSortStackMT.Push(item);
                            lo = i;
                        }
                    }
                    else
                    {
                        // The right part is at least as long: the left part is queued when
                        // allowed, otherwise the right part is deferred.
                        if (s_threadCount < 100 && (hi - i + inc)/inc > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = j - inc;
                            ThreadPool.QueueUserWorkItem((o) =>
                            {
                                ILQuickSortQueueItemData ot = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDescIDX_ITMT_noNaN(vec,vecIdx, ot.lo, ot.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, item);
                            lo = i;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = i;
                            item.hi = hi;

                            s_quickSortStackMT.Push(item);
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        ///
        /// in-place sorting of "vec" increasing from "lo" to "hi"
        /// 
        public static unsafe void QuickSortAscMT(short[] vecP, int lo, int hi, int inc)
        {
            // Returns at once for fewer than two elements; lo, hi and inc are otherwise used
            // unchecked.
            if (vecP.Length < 2)
                return;
            // Stays pinned for the whole call, including the spin-wait, because queued workers use
            // the pointer.
            fixed (short* vec = vecP)
            {
                Interlocked.Increment(ref s_threadCount);
                // Overload resolution picks the worker that takes short*.
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // Waits for all counted workers, including those from other concurrent sorts,
                // before unpinning.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        ///
        /// in-place sorting of "vec" decreasing from "lo" to "hi"
        /// 
        public static unsafe void QuickSortDescMT(short[] vecP, int lo, int hi, int inc)
        {
            // Same guard as the ascending short overload.
            if (vecP.Length < 2)
                return;
            fixed (short* vec = vecP)
            {
                Interlocked.Increment(ref s_threadCount);
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // Keeps the short array pinned until the counter reaches zero.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }
        
        /// <summary>
        /// Sorts the short values ascending and moves the idxP entries in step with them. idxP must
        /// cover every offset in lo..hi, and only vecP's length is checked.
        /// </summary>
        public static unsafe void QuickSortAscIDXMT(short[] vecP, int[] idxP, int lo, int hi, int inc)
        {
            if (vecP.Length < 2)
                return;
            ILMemoryPool.Pool.New<int>(Settings.MaxSafeQuicksortRecursionDepth * 2); 
            // The two fixed statements share one block, so both arrays stay pinned until the
            // spin-wait ends.
            fixed (int* vecIdx = idxP)
            fixed (short* vec = vecP)
            {
                // Counts the calling thread, so the worker's limit of 100 includes it and the
                // counter stays above zero until the worker returns.
                Interlocked.Increment(ref s_threadCount);
                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }
    }
}
