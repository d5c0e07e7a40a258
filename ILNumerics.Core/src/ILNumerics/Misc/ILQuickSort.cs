using ILNumerics;
using ILNumerics.Exceptions;
using ILNumerics.Misc;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ILNumerics.Misc
{
    /// <summary>
    /// Class encapsulates an optimized Multithreaded QuickSort algorithm for the use of ILNumerics
    /// </summary>
    public partial class ILQuickSort
    {
        #region Public and internal Methods

        /// <summary>
        /// Less code: Sorts specified vector in N*logN ascending order
        /// </summary>
        /// <param name="vecP">[in, out] Vector with values to be sorted ascending</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe public static void QuickSortAscMT(uint[] vecP, int lo, int hi, int inc)
        {
            // Empty and one-element arrays are already sorted. Returning here also keeps fixed
            // from yielding a null pointer for an empty array.
            if (vecP.Length < 2) return;
            fixed (uint* vec = vecP)
            {
                // The calling thread adds one to the count for itself. It cannot reach zero while
                // this thread is still partitioning, even if every pool worker finishes early.
                Interlocked.Increment(ref s_threadCount);
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                // The caller releases its own share only after its loop has drained. Any worker
                // queued meanwhile raised the count before it was queued, so the count stays above
                // zero until that worker ends.
                Interlocked.Decrement(ref s_threadCount);
                // The wait stays inside the fixed block because pool workers hold the raw pointer.
                // The array must stay pinned until the count shows every worker has returned.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Less code: Sorts specified vector in N*logN decending order
        /// </summary>
        /// <param name="vecP">[in, out] Vector with values to be sorted</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe public static void QuickSortDescMT(uint[] vecP, int lo, int hi, int inc)
        {
            // Empty and one-element arrays need no work, and fixed would yield a null pointer for
            // an empty array.
            if (vecP.Length < 2) return;
            fixed (uint* vec = vecP)
            {
                // The calling thread counts as one running sorter, so the count cannot reach zero
                // before this thread's own loop is done.
                Interlocked.Increment(ref s_threadCount);
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // Pool workers use the pinned pointer, so the spin wait must finish before the
                // fixed block releases the array.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Less code: Sorts specified vector in N*logN ascending order, performing the swapping operations simultaneously on a given index vector
        /// </summary>
        /// <param name="vecP">[in, out] Vector with values to be sorted ascending</param>
        /// <param name="idxP">[in, out] Index vector for the values - contains permutation index after sorting</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe public static void QuickSortAscIDXMT(uint[] vecP, int[] idxP, int lo, int hi, int inc)
        {
            // Nothing to sort for fewer than two values. The index array is not touched in that
            // case either.
            if (vecP.Length < 2) return;
            // make sure we pop tthe required amount of memory
            ILMemoryPool.Pool.New<int>((Int64)(Settings.MaxSafeQuicksortRecursionDepth * 2));
            fixed (uint* vec = vecP)
            fixed (int* vecIdx = idxP)
            {
                // The calling thread counts as one running sorter until its own loop has drained.
                Interlocked.Increment(ref s_threadCount);
                // Index entries are only moved together with their values; no index is ever
                // written fresh. The result is a permutation of positions only if idxP came in
                // holding positions.
                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // Both arrays stay pinned until every pool worker using their pointers has
                // decremented the count.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }
        /// <summary>
        /// Less code: Sorts specified vector in N*logN descending order, performing the swapping operations simultaneously on a given index vector
        /// </summary>
        /// <param name="vecP">[in, out] Vector with values to be sorted</param>
        /// <param name="idxP">[in, out] Index vector for the values - contains permutation index after sorting</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe public static void QuickSortDescIDXMT(uint[] vecP, int[] idxP, int lo, int hi, int inc)
        {
            if (vecP.Length < 2) return;
            // make sure we pop tthe required amount of memory
            ILMemoryPool.Pool.New<int>((Int64)(Settings.MaxSafeQuicksortRecursionDepth * 2));
            fixed (uint* vec = vecP)
            fixed (int* vecIdx = idxP)
            {
                Interlocked.Increment(ref s_threadCount);
                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // Both pointers are used by pool workers, so the wait must end before the fixed
                // blocks unpin the arrays.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        #endregion Public and internal Methods

        #region Method Definitions

        /// <summary>
        /// Less code: Sorts specified vector in N*logN ascending order
        /// </summary>
        /// <param name="vec">[in, out] Vector with values to be sorted ascending</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe static void QuickSortAsc_ITMT_noNaN(
            uint* vec,
            int lo,
            int hi,
            int inc
            )
        {
            // variabel declaration
            int i, j;
            uint t, pivot, head, tail, current;
            ILQuickSortQueueItemData newQS;
            uint* p, q;
            ILQuickSortQueueItemData queueItem;
            WaitCallback _ParallelSort = null;
            WaitCallback _ParallelSort_inner = null;

            // Each pass either insertion-sorts a short segment and then pops the next pending one,
            // or partitions a long segment. After partitioning, this thread continues with one
            // part and pushes the other or hands it to the pool. The loop ends only when a short
            // segment finishes and the stack is empty.
            while (true)
            {
                // Distances are in array slots, not elements. With inc = 2, lo = 0 and hi = 10,
                // the difference is 10 and the segment holds 6 elements. A part left empty by
                // partitioning has hi < lo, lands here, and the loop below does not run.
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // insertion sort the current sequence
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        // the last item of the already sorted list is the first item to be compared
                        // the list to be sorted occupies vector elements lo _to_ hi inclusive (irregularely spaced by (inc - 1) elements)
                        t = vec[i]; // save current head
                        // When t is smaller than everything before it, j ends at lo - inc, and the
                        // write below then lands on lo.
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // shift all greater elements an incremet up
                            current = vec[j];
                            // Stopping on equality keeps equal values in their incoming order
                            // within this short segment.
                            if (current <= t) break; // insert items do NOT swap elements of equal value
                            vec[j + inc] = current;
                        }
                        // move temporary head into correct spot (one less than the last item which is threated greater or equal j+1)
                        vec[j + inc] = t;
                    }
                    // sequence has been sorted, pop if possible
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0)
                        break;
                    // get next sequence from queue and perform another iteration
                    queueItem = s_quickSortStackMT.Pop();
                    // The popped segment may be long, in which case the next pass partitions it.
                    lo = queueItem.lo;
                    hi = queueItem.hi;
                }
                else
                {
                    // QSAsc

                    // fast pivot selection is efficient for large amount of values allocated to randomly place in the
                    // range. The items tail and head have to get stored to allow median value selection and movement.
                    i = lo + (((hi - lo) / inc) / 2) * inc;
                    // Median of three: head, middle and tail are read first because the lines
                    // below overwrite those slots.
                    head = vec[lo];
                    pivot = vec[i];
                    tail = vec[hi];

                    // The middle slot takes the element from lo + inc before that slot receives
                    // the median, so no element is lost. When the middle index equals lo + inc,
                    // this copy changes nothing and the saved pivot covers the slot.
                    vec[i] = vec[lo + inc];

                    // re-arrange head, pivot and tail
                    if (head > pivot)
                    {
                        // Every branch below leaves vec[lo] <= vec[lo + inc] <= vec[hi], with the
                        // median of the three at lo + inc.
                        if (head > tail)
                        {
                            // pivot < tail < head
                            if (tail > pivot)
                            {
                                vec[hi] = head;
                                vec[lo] = pivot;
                                vec[lo + inc] = tail;
                            }
                            // tail <= pivot < head
                            else
                            {
                                vec[hi] = head;
                                vec[lo] = tail;
                                vec[lo + inc] = pivot;
                            }
                        }
                        // pivot < head <= tail
                        else
                        {
                            vec[lo] = pivot;
                            vec[lo + inc] = head;
                        }
                    }
                    else if (pivot > tail)
                    {
                        // tail < pivot, head <= pivot
                        vec[hi] = pivot;
                        if (tail > head)
                            {vec[lo+inc] = tail;}
                        // tail <= head <= pivot
                        else
                        {
                            vec[lo + inc] = head;
                            vec[lo] = tail;
                        }
                    }
                    // head <= pivot <= tail
                    else
                       { vec[lo + inc] = pivot; }

                    // start sorting
                    p = vec + (lo + inc); // pivot item is not moved
                    // vec[hi] already holds a value >= t, so the upward scan of p stops at hi at
                    // the latest. The downward scan of q stops at lo + inc at the latest, because
                    // that slot holds t. Neither scan needs a bounds check.
                    q = vec + hi;
                    t = *p;
                    while (true)
                    {
                        p += inc; // move pivot item to next greater item
                        // Values equal to t stop both scans and get swapped, so long runs of equal
                        // values are split between both parts rather than all going to one side.
                        if (*p >= t)
                        {
                            do { q -= inc; } while (*q > t); // move tail item to next smaller
                            // Once q < p the scans have crossed. Everything up to q is <= t and
                            // everything from p on is >= t.
                            if (q < p) break; // done
                            //swap P with Q
                            current = *p;
                            *p = *q;
                            *q = current;
                        }
                    }
                    //swap pivot item (t) and q: q-inc is the end of the left half, p the start of the right half
                    (vec + lo)[inc] = *q;
                    *q = t;
                    // Elements between q and p would have to be both below and above t, so p sits
                    // exactly one step past q here.
                    i = (int)(p - vec); // beginning of right half 
                    j = (int)(q - vec); // pivot position, end of the left half is j - inc

                    // Both sides are element counts times inc. Example with lo = 0, hi = 18, inc =
                    // 2, j = 8, i = 10: the right side gives 10 (5 elements) and the left gives 8
                    // (4 elements), so the else branch runs.
                    if (hi - i + inc < j - lo)
                    {
                        // The size test is on the larger left part. The smaller right part goes to
                        // the pool and this thread keeps the larger one. The cap of 100 bounds
                        // outstanding handoffs.
                        if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((j - lo) / inc) > Settings.MinParallelElement2Count)
                        {
                            // The count is raised before queuing. Otherwise a caller spinning on
                            // the count could see zero while this item still waits in the pool.
                            Interlocked.Increment(ref s_threadCount);
                            // queueItem is a struct and is boxed when queued, so the worker gets
                            // its own copy, and later reuse of queueItem in this loop cannot alter
                            // it.
                            queueItem.lo = i;
                            queueItem.hi = hi;

                            // The callback is built once per call and reused, since it captures
                            // only vec and inc, which never change within this call.
                            if (_ParallelSort == null)
                                _ParallelSort = (o) =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    // The worker runs this same loop on its segment and may hand
                                    // off further parts itself.
                                    QuickSortAsc_ITMT_noNaN(vec, qSortO.lo, qSortO.hi, inc);
                                    // The decrement happens only after the worker's loop returns,
                                    // so the caller keeps waiting until the whole segment is done.
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort, queueItem);
                            hi = j - inc;
                        }
                        // Left branch is larger - push it and handle the right branch
                        else
                        {
                            // The larger part waits on the stack while the smaller one is finished
                            // first. The given capacity is only a starting size; Stack grows past
                            // it.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { hi = j - inc, lo = lo });
                            lo = i;
                        }
                    }
                    // Right branch is larger or equal
                    else
                    {
                        // The size test is on the larger right part. The smaller left part is
                        // handed off and this thread continues with the right part.
                        if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((hi - i + inc) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            // newQS is boxed when queued, so the worker receives a copy of these
                            // bounds.
                            newQS.lo = lo;
                            newQS.hi = j - inc;
                            
                            if (_ParallelSort_inner == null)
                                _ParallelSort_inner = o =>
                                {                                    
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    // The worker sorts lo to j - inc; the pivot at j is already in
                                    // its final place and belongs to neither part.
                                    QuickSortAsc_ITMT_noNaN(vec, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };
                            
                            ThreadPool.QueueUserWorkItem(_ParallelSort_inner, newQS);
                            lo = i;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            // The larger right part is pushed and the smaller left part is handled
                            // next.
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { lo = i, hi = hi });
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Less code: Sorts specified vector in N*logN ascending order
        /// </summary>
        /// <param name="vec">[in, out] Vector with values to be sorted ascending</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe static void QuickSortAsc_ITMT_noNaN(
            ulong* vec,
            int lo,
            int hi,
            int inc
            )
        {
            // variabel declaration
            int i, j;
            ulong t, pivot, head, tail, current;
            ILQuickSortQueueItemData newQS;
            ulong* p, q;
            ILQuickSortQueueItemData queueItem;
            WaitCallback _ParallelSort = null;
            WaitCallback _ParallelSort_inner = null;

            // Same scheme as the uint overload, applied to 64-bit values.
            while (true)
            {
                // A part left empty by partitioning (hi < lo) also falls in here and only triggers
                // a pop.
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // insertion sort the current sequence
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        // the last item of the already sorted list is the first item to be compared
                        // the list to be sorted occupies vector elements lo _to_ hi inclusive (irregularely spaced by (inc - 1) elements)
                        t = vec[i]; // save current head
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // shift all greater elements an incremet up
                            current = vec[j];
                            // Stopping on equality keeps equal values in their incoming order.
                            if (current <= t) break; // insert items do NOT swap elements of equal value
                            vec[j + inc] = current;
                        }
                        // move temporary head into correct spot (one less than the last item which is threated greater or equal j+1)
                        vec[j + inc] = t;
                    }
                    // sequence has been sorted, pop if possible
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0)
                        break;
                    // get next sequence from queue and perform another iteration
                    queueItem = s_quickSortStackMT.Pop();
                    lo = queueItem.lo;
                    hi = queueItem.hi;
                }
                else
                {
                    // QSAsc

                    // fast pivot selection is efficient for large amount of values allocated to randomly place in the
                    // range. The items tail and head have to get stored to allow median value selection and movement.
                    i = lo + (((hi - lo) / inc) / 2) * inc;
                    head = vec[lo];
                    pivot = vec[i];
                    tail = vec[hi];

                    // The middle slot takes the element from lo + inc before that slot receives
                    // the median.
                    vec[i] = vec[lo + inc];

                    // re-arrange head, pivot and tail
                    if (head > pivot)
                    {
                        // Every branch leaves vec[lo] <= vec[lo + inc] <= vec[hi], which the scans
                        // below rely on as sentinels.
                        if (head > tail)
                        {
                            // pivot < tail < head
                            if (tail > pivot)
                            {
                                vec[hi] = head;
                                vec[lo] = pivot;
                                vec[lo + inc] = tail;
                            }
                            // tail <= pivot < head
                            else
                            {
                                vec[hi] = head;
                                vec[lo] = tail;
                                vec[lo + inc] = pivot;
                            }
                        }
                        // pivot < head <= tail
                        else
                        {
                            vec[lo] = pivot;
                            vec[lo + inc] = head;
                        }
                    }
                    else if (pivot > tail)
                    {
                        // tail < pivot, head <= pivot
                        vec[hi] = pivot;
                        if (tail > head)
                            {vec[lo+inc] = tail;}
                        // tail <= head <= pivot
                        else
                        {
                            vec[lo + inc] = head;
                            vec[lo] = tail;
                        }
                    }
                    // head <= pivot <= tail
                    else
                       { vec[lo + inc] = pivot; }

                    // start sorting
                    p = vec + (lo + inc); // pivot item is not moved
                    // vec[hi] >= t stops p, and t itself at lo + inc stops q, so neither scan runs
                    // outside the segment.
                    q = vec + hi;
                    t = *p;
                    while (true)
                    {
                        p += inc; // move pivot item to next greater item
                        if (*p >= t)
                        {
                            do { q -= inc; } while (*q > t); // move tail item to next smaller
                            if (q < p) break; // done
                            //swap P with Q
                            current = *p;
                            *p = *q;
                            *q = current;
                        }
                    }
                    //swap pivot item (t) and q: q-inc is the end of the left half, p the start of the right half
                    (vec + lo)[inc] = *q;
                    *q = t;
                    i = (int)(p - vec); // beginning of right half 
                    j = (int)(q - vec); // pivot position, end of the left half is j - inc

                    // Compares element counts times inc; the larger part stays with this thread or
                    // on the stack.
                    if (hi - i + inc < j - lo)
                    {
                        if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((j - lo) / inc) > Settings.MinParallelElement2Count)
                        {
                            // The count is raised before queuing so the caller's spin wait cannot
                            // end while this item is still pending.
                            Interlocked.Increment(ref s_threadCount);
                            queueItem.lo = i;
                            queueItem.hi = hi;

                            if (_ParallelSort == null)
                                _ParallelSort = (o) =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    QuickSortAsc_ITMT_noNaN(vec, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort, queueItem);
                            hi = j - inc;
                        }
                        // Left branch is larger - push it and handle the right branch
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { hi = j - inc, lo = lo });
                            lo = i;
                        }
                    }
                    // Right branch is larger or equal
                    else
                    {
                        if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((hi - i + inc) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            newQS.lo = lo;
                            newQS.hi = j - inc;

                            if (_ParallelSort_inner == null)
                                _ParallelSort_inner = o =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    QuickSortAsc_ITMT_noNaN(vec, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort_inner, newQS);
                            lo = i;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { lo = i, hi = hi });
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Less code: Sorts specified vector in N*logN descending order
        /// </summary>
        /// <param name="vec">[in, out] Vector with values to be sorted</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe static void QuickSortDesc_ITMT_noNaN(
            uint* vec,
            int lo,
            int hi,
            int inc
            )
        {
            // variabel declaration
            int i, j;
            uint t, pivot, head, tail, current;
            ILQuickSortQueueItemData newQS;
            uint* p, q;
            ILQuickSortQueueItemData queueItem;
            WaitCallback _ParallelSort = null;
            WaitCallback _ParallelSort_inner = null;

            // Mirror of the ascending loop with every value comparison reversed; the part-size and
            // handoff logic is unchanged.
            while (true)
            {
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // insertion sort the current sequence
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        // the last item of the already sorted list is the first item to be compared
                        // the list to be sorted occupies vector elements lo to hi inclusive (irregularely spaced by (inc - 1) elements)
                        t = vec[i]; // save current head
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // shift all smaller elements an incremet up
                            current = vec[j];
                            // Stopping on equality keeps equal values in their incoming order.
                            if (current >= t) break; // insert items do NOT swap elements of equal value
                            vec[j + inc] = current;
                        }
                        // move temporary head into correct spot (one less than the last item which is threated smaller or equal j+1)
                        vec[j + inc] = t;
                    }
                    // sequence has been sorted, pop if possible
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0)
                        break;
                    // get next sequence from queue and perform another iteration
                    queueItem = s_quickSortStackMT.Pop();
                    lo = queueItem.lo;
                    hi = queueItem.hi;
                }
                else
                {
                    // QSDesc

                    // fast pivot selection is efficient for large amount of values allocated to randomly place in the
                    // range. The items tail and head have to get stored to allow median value selection and movement.
                    i = lo + (((hi - lo) / inc) / 2) * inc;
                    head = vec[lo];
                    pivot = vec[i];
                    tail = vec[hi];

                    // The middle slot takes the element from lo + inc before that slot receives
                    // the median.
                    vec[i] = vec[lo + inc];

                    // re-arrange head, pivot and tail
                    if (head < pivot)
                    {
                        // Every branch below leaves vec[lo] >= vec[lo + inc] >= vec[hi], with the
                        // median of the three at lo + inc.
                        if (head < tail)
                        {
                            // pivot > tail > head
                            if (tail < pivot)
                            {
                                vec[hi] = head;
                                vec[lo] = pivot;
                                vec[lo + inc] = tail;
                            }
                            // tail >= pivot > head
                            else
                            {
                                vec[hi] = head;
                                vec[lo] = tail;
                                vec[lo + inc] = pivot;
                            }
                        }
                        // pivot > head >= tail
                        else
                        {
                            vec[lo] = pivot;
                            vec[lo + inc] = head;
                        }
                    }
                    else if (pivot < tail)
                    {
                        // tail > pivot, head >= pivot
                        vec[hi] = pivot;
                        if (tail < head)
                        { vec[lo + inc] = tail; }
                        // tail >= head >= pivot
                        else
                        {
                            vec[lo + inc] = head;
                            vec[lo] = tail;
                        }
                    }
                    // head >= pivot >= tail
                    else
                    { vec[lo + inc] = pivot; }

                    // start sorting
                    p = vec + (lo + inc); // pivot item is not moved
                    // vec[hi] <= t stops the upward scan, and t at lo + inc stops the downward
                    // scan.
                    q = vec + hi;
                    t = *p;
                    while (true)
                    {
                        p += inc; // move pivot item to next smaller item
                        // Values equal to t stop both scans, so equal runs spread over both parts.
                        if (*p <= t)
                        {
                            do { q -= inc; } while (*q < t); // move tail item to next greater
                            if (q < p) break; // done
                            //swap P with Q
                            current = *p;
                            *p = *q;
                            *q = current;
                        }
                    }
                    //swap pivot item (t) and q: q-inc is the end of the left half, p the start of the right half
                    (vec + lo)[inc] = *q;
                    *q = t;
                    i = (int)(p - vec); // beginning of right half 
                    j = (int)(q - vec); // pivot position, end of the left half is j - inc

                    // Both sides are element counts times inc, as in the ascending loop.
                    if (hi - i + inc < j - lo)
                    {
                        // The size test is on the larger left part; the smaller right part goes to
                        // the pool.
                        if (s_threadCount < 100 && ((j - lo) / inc) > Settings.MinParallelElement2Count)
                        {
                            // The count is raised before queuing, so the caller's wait cannot end
                            // early.
                            Interlocked.Increment(ref s_threadCount);
                            queueItem.lo = i;
                            queueItem.hi = hi;

                            if (_ParallelSort == null)
                                _ParallelSort = (o) =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    QuickSortDesc_ITMT_noNaN(vec, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort, queueItem);
                            hi = j - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { hi = j - inc, lo = lo });
                            lo = i;
                        }
                    }
                    else
                    {
                        // The size test is on the larger right part; the smaller left part is
                        // handed off.
                        if (s_threadCount < 100 && ((hi - i + inc) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            newQS.lo = lo;
                            newQS.hi = j - inc;

                            if (_ParallelSort_inner == null)
                                _ParallelSort_inner = o =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    QuickSortDesc_ITMT_noNaN(vec, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort_inner, newQS);
                            lo = i;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { lo = i, hi = hi });
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Less code: Sorts specified vector in N*logN ascending order, performing the swapping operations simultaneously on a given index vector
        /// </summary>
        /// <param name="vec">[in, out] Vector with values to be sorted ascending</param>
        /// <param name="vecIdx">[in, out] Index vector for the values - contains permutation index after sorting</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe static void QuickSortAscIDX_ITMT_noNaN(
            uint* vec,
            int* vecIdx,
            int lo,
            int hi,
            int inc)
        {
            // variabel declaration
            ILQuickSortQueueItemData newQS;

            int i, j, k, idxT, idxH, idxP, idxC, idxTail;
            uint t, pivot, head, tail, current;
            ILQuickSortQueueItemData queueItem;
            WaitCallback _ParallelSort = null;
            WaitCallback _ParallelSort_inner = null;
            // Same scheme as the ascending value-only loop. Every move of a value is matched by
            // the same move in vecIdx, so each index stays beside its value.
            while (true)
            {
                // Empty parts (hi < lo) left by partitioning land here and only trigger a pop.
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // insertion sort the current sequence
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        // the last item of the already sorted list is the first item to be compared
                        // the list to be sorted occupies vector elements lo to hi inclusive (irregularely spaced by (inc - 1) elements)
                        t = vec[i]; idxT = vecIdx[i]; // save current head
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // shift all greater elements an incremet up
                            current = vec[j];
                            // Stopping on equality keeps equal values, and so their indices, in
                            // incoming order within this short segment.
                            if (current <= t) break; // insert items do NOT swap elements of equal value
                            vec[j + inc] = current;
                            // The index shifts together with its value, keeping both arrays in
                            // step.
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        // move temporary head into correct spot (one less than the last item which is threated greater or equal j+1)
                        vec[j + inc] = t; vecIdx[j + inc] = idxT;
                    }
                    // sequence has been sorted, pop if possible
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0)
                        break;
                    // get next sequence from queue and perform another iteration
                    queueItem = s_quickSortStackMT.Pop();
                    lo = queueItem.lo;
                    hi = queueItem.hi;
                }
                else
                {
                    // QSAsc

                    // fast pivot selection is efficient for large amount of values allocated to randomly place in the
                    // range. The items tail and head have to get stored to allow median value selection and movement.
                    i = lo + (((hi - lo) / inc) / 2) * inc;
                    // The index of each of the three values is saved, so it can follow its value
                    // through the median shuffle.
                    head = vec[lo]; idxH = vecIdx[lo];
                    pivot = vec[i]; idxP = vecIdx[i];
                    tail = vec[hi]; idxTail = vecIdx[hi];

                    // The middle slot takes both the value and the index from lo + inc before that
                    // slot is overwritten.
                    vec[i] = vec[lo + inc]; vecIdx[i] = vecIdx[lo + inc];

                    // re-arrange head, pivot and tail
                    if (head > pivot)
                    {
                        if (head > tail)
                        {
                            // pivot < tail < head
                            if (tail > pivot)
                            {
                                vec[hi] = head; vec[lo] = pivot; vec[lo + inc] = tail;
                                vecIdx[hi] = idxH; vecIdx[lo] = idxP; vecIdx[lo + inc] = idxTail;
                            }
                            // tail <= pivot < head
                            else
                            {
                                vec[hi] = head; vec[lo] = tail; vec[lo + inc] = pivot;
                                vecIdx[hi] = idxH; vecIdx[lo] = idxTail; vecIdx[lo + inc] = idxP;
                            }
                        }
                        // pivot < head <= tail
                        else
                        {
                            vec[lo] = pivot; vec[lo + inc] = head;
                            vecIdx[lo] = idxP; vecIdx[lo + inc] = idxH;
                        }
                    }
                    else if (pivot > tail)
                    {
                        // tail < pivot, head <= pivot
                        vec[hi] = pivot; vecIdx[hi] = idxP;
                        if (tail > head)
                        {
                            vec[lo + inc] = tail; vecIdx[lo + inc] = idxTail;
                        }
                        // tail <= head <= pivot
                        else
                        {
                            vec[lo + inc] = head; vecIdx[lo + inc] = idxH;
                            vec[lo] = tail; vecIdx[lo] = idxTail;
                        }
                    }
                    // head <= pivot <= tail
                    else { vec[lo + inc] = pivot; vecIdx[lo + inc] = idxP; }

                    // start sorting
                    i = lo + inc; // pivot item is not moved
                    // Indices are used here instead of pointers so that both arrays can be
                    // addressed with the same position. vec[hi] >= t and t at lo + inc bound both
                    // scans.
                    j = hi;
                    t = vec[i];
                    // k carries the pivot's index so it lands at j together with t.
                    k = vecIdx[i];
                    while (true)
                    {
                        // move pivot item to next greater item
                        i += inc;
                        if (vec[i] >= t)
                        {
                            do { j -= inc; } while (vec[j] > t); // move tail item to next smaller
                            // Once j < i the scans have crossed: up to j is <= t and from i on is
                            // >= t.
                            if (j < i) break; // done
                            //swap P with Q
                            current = vec[i]; idxC = vecIdx[i];
                            vec[i] = vec[j]; vec[j] = current;
                            vecIdx[i] = vecIdx[j]; vecIdx[j] = idxC;
                        }
                    }
                    //swap pivot item (t) and j: j-inc is the end of the left half, i the start of the right half
                    vec[lo + inc] = vec[j]; vec[j] = t;
                    // The pivot value and its index move to j together.
                    vecIdx[lo + inc] = vecIdx[j]; vecIdx[j] = k;

                    // Element counts times inc: the right part has (hi - i)/inc + 1 elements and
                    // the left part has (j - lo)/inc.
                    if (hi - i + inc < j - lo)
                    {
                        if (s_threadCount < 100 && ((j - lo) / inc) > Settings.MinParallelElement2Count)
                        {
                            // The count is raised before queuing so the caller's spin wait cannot
                            // end while this item is pending.
                            Interlocked.Increment(ref s_threadCount);
                            queueItem.lo = i;
                            queueItem.hi = hi;

                            if (_ParallelSort == null)
                                _ParallelSort = (o) =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    // The worker captures both pointers, which the public method
                                    // keeps pinned until the count reaches zero.
                                    QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort, queueItem);
                            hi = j - inc;
                        }
                        // Left branch is larger - push it and handle the right branch
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            // The larger left part is pushed and this thread continues with the
                            // smaller right part.
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { hi = j - inc, lo = lo });
                            lo = i;
                        }
                    }
                    // Right branch is larger or equal
                    else
                    {
                        if (s_threadCount < 100 && ((hi - i + inc) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            newQS.lo = lo;
                            newQS.hi = j - inc;

                            if (_ParallelSort_inner == null)
                                _ParallelSort_inner = (o) =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort_inner, newQS);
                            lo = i; // do not decrement yet - the newly created thread might create another one -> makes the current thread block and freeze 2 cores
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { lo = i, hi = hi });
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Less code: Sorts specified vector in N*logN descending order, performing the swapping operations simultaneously on a given index vector
        /// </summary>
        /// <param name="vec">[in, out] Vector with values to be sorted</param>
        /// <param name="vecIdx">[in, out] Index vector for the values - contains permutation index after sorting</param>
        /// <param name="lo">[in] For use on segments of sorted arrays - startin index</param>
        /// <param name="hi">[in] For use on segments of sorted arrays - ending index</param>
        /// <param name="inc">[in] For sorting complex array (2, n) the index is incremented by 2!</param>
        /// <remarks>The method is unsafe!</remarks>
        unsafe static void QuickSortDescIDX_ITMT_noNaN(
            uint* vec,
            int* vecIdx,
            int lo,
            int hi,
            int inc)
        {
            // variabel declaration
            ILQuickSortQueueItemData newQS;
            int i, j, k, idxT, idxH, idxP, idxC, idxTail;
            uint t, pivot, head, tail, current;
            ILQuickSortQueueItemData queueItem;
            WaitCallback _ParallelSort = null;
            WaitCallback _ParallelSort_inner = null;

            // Mirror of the ascending index loop with every value comparison reversed; each value
            // move is matched in vecIdx.
            while (true)
            {
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // insertion sort the current sequence
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        // the last item of the already sorted list is the first item to be compared
                        // the list to be sorted occupies vector elements lo to hi inclusive (irregularely spaced by (inc - 1) elements)
                        t = vec[i]; idxT = vecIdx[i]; // save current head
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // shift all smaller elements an incremet up
                            current = vec[j];
                            // Stopping on equality keeps equal values and their indices in
                            // incoming order.
                            if (current >= t) break; // insert items do NOT swap elements of equal value
                            vec[j + inc] = current;
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        // move temporary head into correct spot (one less than the last item which is threated smaller or equal j+1)
                        vec[j + inc] = t; vecIdx[j + inc] = idxT;
                    }
                    // sequence has been sorted, pop if possible
                    if (s_quickSortStackMT == null || s_quickSortStackMT.Count == 0)
                        break;
                    // get next sequence from queue and perform another iteration
                    queueItem = s_quickSortStackMT.Pop();
                    lo = queueItem.lo;
                    hi = queueItem.hi;
                }
                else
                {
                    // QSDesc

                    // fast pivot selection is efficient for large amount of values allocated to randomly place in the
                    // range. The items tail and head have to get stored to allow median value selection and movement.
                    i = lo + (((hi - lo) / inc) / 2) * inc;
                    // Saved indices let each index follow its value through the median shuffle.
                    head = vec[lo]; idxH = vecIdx[lo];
                    pivot = vec[i]; idxP = vecIdx[i];
                    tail = vec[hi]; idxTail = vecIdx[hi];

                    // Value and index at lo + inc are parked in the middle slot before lo + inc
                    // takes the median.
                    vec[i] = vec[lo + inc]; vecIdx[i] = vecIdx[lo + inc];

                    // re-arrange head, pivot and tail
                    if (head < pivot)
                    {
                        // Every branch below leaves vec[lo] >= vec[lo + inc] >= vec[hi], with
                        // matching indices.
                        if (head < tail)
                        {
                            // pivot > tail > head
                            if (tail < pivot)
                            {
                                vec[hi] = head; vec[lo] = pivot; vec[lo + inc] = tail;
                                vecIdx[hi] = idxH; vecIdx[lo] = idxP; vecIdx[lo + inc] = idxTail;
                            }
                            // tail >= pivot > head
                            else
                            {
                                vec[hi] = head; vec[lo] = tail; vec[lo + inc] = pivot;
                                vecIdx[hi] = idxH; vecIdx[lo] = idxTail; vecIdx[lo + inc] = idxP;
                            }
                        }
                        // pivot > head >= tail
                        else
                        {
                            vec[lo] = pivot; vec[lo + inc] = head;
                            vecIdx[lo] = idxP; vecIdx[lo + inc] = idxH;
                        }
                    }
                    else if (pivot < tail)
                    {
                        // tail > pivot, head >= pivot
                        vec[hi] = pivot; vecIdx[hi] = idxP;
                        if (tail < head)
                        {
                            vec[lo + inc] = tail; vecIdx[lo + inc] = idxTail;
                        }
                        // tail >= head >= pivot
                        else
                        {
                            vec[lo + inc] = head; vecIdx[lo + inc] = idxH;
                            vec[lo] = tail; vecIdx[lo] = idxTail;
                        }
                    }
                    // head >= pivot >= tail
                    else { vec[lo + inc] = pivot; vecIdx[lo + inc] = idxP; }

                    // start sorting
                    i = lo + inc; // pivot item is not moved
                    // vec[hi] <= t stops the upward scan, and t at lo + inc stops the downward
                    // scan.
                    j = hi;
                    t = vec[i];
                    k = vecIdx[i];
                    while (true)
                    {
                        // move pivot item to next smaller item
                        i += inc;
                        // Values equal to t stop both scans, so equal runs spread over both parts.
                        if (vec[i] <= t)
                        {
                            do { j -= inc; } while (vec[j] < t); // move tail item to next greater
                            if (j < i) break; // done
                            //swap P with Q
                            current = vec[i]; idxC = vecIdx[i];
                            vec[i] = vec[j]; vec[j] = current;
                            vecIdx[i] = vecIdx[j]; vecIdx[j] = idxC;
                        }
                    }
                    //swap pivot item (t) and j: j-inc is the end of the left half, i the start of the right half
                    vec[lo + inc] = vec[j]; vec[j] = t;
                    // The pivot's index k lands at j next to t.
                    vecIdx[lo + inc] = vecIdx[j]; vecIdx[j] = k;

                    // Both sides are element counts times inc, as in the ascending index loop.
                    if (hi - i + inc < j - lo)
                    {
                        if (s_threadCount < 100 && ((j - lo) / inc) > Settings.MinParallelElement2Count)
                        {
                            // The count is raised before queuing, so the caller's wait cannot end
                            // while this item is pending.
                            Interlocked.Increment(ref s_threadCount);
                            queueItem.lo = i;
                            queueItem.hi = hi;

                            if (_ParallelSort == null)
                                _ParallelSort = (o) =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort, queueItem);
                            hi = j - inc;
                        }
                        // Left branch is larger - push it and handle the right branch
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            // The larger left part is pushed and the smaller right part is handled
                            // next.
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { hi = j - inc, lo = lo });
                            lo = i;
                        }
                    }
                    // Right branch is larger or equal
                    else
                    {
                        if (s_threadCount < 100 && ((hi - i + inc) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            newQS.lo = lo;
                            newQS.hi = j - inc;

                            if (_ParallelSort_inner == null)
                                _ParallelSort_inner = (o) =>
                                {
                                    var qSortO = (ILQuickSortQueueItemData)o;
                                    QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, qSortO.lo, qSortO.hi, inc);
                                    Interlocked.Decrement(ref s_threadCount);
                                };

                            ThreadPool.QueueUserWorkItem(_ParallelSort_inner, newQS);
                            lo = i; // do not decrement yet - the newly created thread might create another one -> makes the current thread block and freeze 2 cores
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            s_quickSortStackMT.Push(new ILQuickSortQueueItemData { lo = i, hi = hi });
                            hi = j - inc;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
