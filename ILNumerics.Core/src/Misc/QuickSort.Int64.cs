using ILNumerics;
using System;
using System.Linq;

namespace ILNumerics.Core.Misc
{
    /// <summary>
    /// Provides a wide range of quicksort methods highly specialized on data types and strides, index values.
    /// </summary>
    public static partial class QuickSort
    {
        /// <summary>
        /// Single threaded quicksort for vectors of 64 bit integers (ascending)
        /// </summary>
        public unsafe static void QuickSortAscST(long* vec, long lo, long hi, long inc)
        {
            // lo and hi are absolute element offsets into vec, both inclusive, and inc is the
            // stride between neighbours. Fewer than two elements means nothing to sort, and the
            // shared chunk stack is left untouched.
            if (hi - lo < inc)
                return;
            // The chunk stack lives in a per-thread context, so concurrent sorts on different
            // threads do not share pending chunks.
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            // The count is cleared so that chunks left over from an earlier sort on this thread
            // are never popped into this one.
            ctx.QuickSortChunksCount = 0; // reset count of sorted data chunks
                                          // Hoare QuickSort (average time O(n log n), worst case time O(n^2))
                                          // http://en.wikipedia.org/wiki/Quicksort
            long m; long i; //  middle and actual index
            // There is no recursion. The loop partitions the current range and pushes the larger
            // half onto the stack. It finishes small ranges with insertion sort and then pops the
            // next pending range.
            while (true)
            {
                // Both sides are scaled by inc because lo and hi are strided offsets. With inc = 3
                // and a threshold of 10, a range spans at least 30 offsets before it gets
                // partitioned.
                if (hi - lo >= ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    // if (there are at least more than MinimumQuicksortLength elements:
                    m = lo + (int)((hi - lo) / inc / 2) * inc;     // find middle index
                    // The three samples are read before any writes, because the writes below
                    // overwrite lo, m and hi.
                    long a = vec[lo]; long b = vec[m]; long c = vec[hi];
                    // The slot at lo + inc is about to receive the pivot, so its old value is
                    // parked at m. Without this the element at lo + inc would be lost.
                    vec[m] = vec[lo + inc];
                    // take median of first, last and middle as pivot:
                    // this significantly increases the speed in early stages
                    if (a > b)
                        if (a > c)
                            if (c > b)
                            {
                                // After each branch, vec[lo] holds the smallest sample, vec[lo +
                                // inc] the median (the pivot), and vec[hi] the largest. vec[lo]
                                // and vec[hi] then act as sentinels that stop both scans without
                                // bounds checks.
                                vec[lo] = b; vec[hi] = a; vec[lo + inc] = c;
                            }
                            else
                            {
                                vec[lo] = c; vec[hi] = a; vec[lo + inc] = b;
                            }
                        else
                        {
                            // Here c >= a > b, so c stays in place at hi.
                            vec[lo] = b; vec[lo + inc] = a;
                        }
                    else if (b > c)
                    {
                        // Here b > c and a <= b, so b is the largest and moves to hi. The only
                        // open question is which of a and c is smaller.
                        vec[hi] = b;
                        if (c > a)
                        {
                            vec[lo + inc] = c;
                        }
                        else
                        {
                            // If c is not above a, then c is the smallest and a is the median.
                            vec[lo + inc] = a; vec[lo] = c;
                        }
                    }
                    else
                    {
                        // Here a <= b <= c, so a and c are already in place and only the median b
                        // needs to move.
                        vec[lo + inc] = b;
                    }

                    // Scanning starts just after the pivot slot from the left and at hi from the
                    // right. The do-while decrements m before its first read, so vec[hi], which
                    // holds a value >= pivot, is never moved into the lower side.
                    i = lo + inc; m = hi;
                    // A copy of the pivot is kept because vec[lo + inc] is overwritten after the
                    // loop. The scans below still read the slot directly, and it keeps its value
                    // until the loop ends.
                    long pivot = vec[lo + inc];
                    while (true)
                    {
                        // find an index where comparison fails
                        i += inc;
                        // Values strictly below the pivot are skipped. Elements equal to the pivot
                        // stop both scans, which keeps runs of duplicates split evenly instead of
                        // degrading to O(n^2). The scan ends no later than at vec[hi], which is >=
                        // pivot.
                        if (vec[lo + inc] > vec[i]) continue;

                        // This scan moves down past values strictly above the pivot. vec[lo + inc]
                        // equals the pivot, so the scan never goes below lo + inc.
                        do m -= inc; while (vec[m] > vec[lo + inc]);
                        // if both results are equal or outer index is smaller than incremented inner index, exit the loop
                        if (m < i) break;

                        long tmp = vec[i];    // save value of index
                        vec[i] = vec[m];      // store value from m index at incremented inner index
                        vec[m] = tmp;         // store saved value at minus-decremented outer index  
                    }
                    // m now points at the last element <= pivot. Swapping the pivot into m leaves
                    // it at its final position, with every value left of m <= pivot and every
                    // value right of m >= pivot.
                    vec[lo + inc] = vec[m];
                    vec[m] = pivot;
                    // The larger side is pushed and the smaller side is kept in the loop, which
                    // bounds the number of pending chunks by about log2 of the length. The two
                    // sides are [lo, m - inc] and [i, hi]. When m + inc < i, the element between
                    // them equals the pivot and is already in place.
                    if (hi - i + inc >= m - lo)
                    {
                        ctx.PushQuickSortChunk(i, hi);
                        hi = m - inc; // continue with the remaining part in the loop body
                    }
                    else
                    {
                        // Mirror case: the left part is larger, so it is pushed and the loop
                        // continues on the right part starting at i.
                        ctx.PushQuickSortChunk(lo, m - inc);
                        lo = i;
                    }


                }
                else
                {
                    // Insertion Sort (best case time O(n), worst case time O(n^2), worst case space O(1)); 
                    //see: http://en.wikipedia.org/wiki/Insertion_sort
                    for (long j = lo + inc; j <= hi; j += inc)
                    {
                        // value is held apart so that larger predecessors can shift one stride up
                        // without a swap on each step.
                        long value = vec[j];
                        // i is signed, so i may fall to lo - inc when value is the smallest so
                        // far. The store below then lands at lo.
                        for (i = j - inc; i >= lo; i -= inc)
                        {
                            if (vec[i] > value)
                                vec[i + inc] = vec[i];
                            else
                                break;
                        }
                        // i + inc is the first slot whose predecessor is <= value. The strict
                        // comparison above keeps equal values in their original order within this
                        // chunk.
                        vec[i + inc] = value;
                    }
                    // Each range, including the first, ends up here. Popping a pending chunk
                    // resumes the loop on it, and an empty stack means the whole vector is sorted.
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;                      // continue with next data block
                    return;                            // shortcut for return in the coherent case
                }
            }
        }


        /// <summary>
        /// Single threaded quicksort on vectors of 64 bit integers (descending)
        /// </summary>
        public unsafe static void QuickSortDescST(long* vec, long lo, long hi, long inc)
        {
            // Same contract as the ascending version: lo and hi are inclusive strided offsets.
            // Fewer than two elements returns without touching the chunk stack.
            if (hi - lo < inc)
                return;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0; // reset count of sorted data chunks
                                          // Hoare QuickSort (average time O(n log n), worst case time O(n^2))
                                          // http://en.wikipedia.org/wiki/Quicksort
            long m; long i; //  middle and actual index
            while (true)
            {
                // Descending order mirrors the ascending code. Here vec[lo] receives the largest
                // sample and vec[hi] the smallest, and they act as sentinels for the reversed
                // scans.
                if (hi - lo >= ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    // if (there are at least MinimumQuicksortLength elements:
                    m = lo + (int)((hi - lo) / inc / 2) * inc;     // find middle index
                    long a = vec[lo]; long b = vec[m]; long c = vec[hi];
                    // The value at lo + inc is parked at m before the median is written into lo +
                    // inc.
                    vec[m] = vec[lo + inc];
                    // take median of first, last and middle as pivot:
                    // this significantly increases the speed in early stages
                    if (a < b)
                    {
                        if (b < c)
                        {
                            // Here a < b < c, so c is largest and goes to lo, a is smallest and
                            // goes to hi, and b becomes the pivot.
                            vec[hi] = a; vec[lo] = c; vec[lo + inc] = b;
                        }
                        else if (a < c)
                        {
                            vec[lo] = b; vec[lo + inc] = c; vec[hi] = a;
                        }
                        else
                        {
                            vec[lo] = b; vec[lo + inc] = a;
                        }
                    }
                    else if (b < c)
                    {
                        if (a < c)
                        {
                            vec[lo] = c; vec[hi] = b; vec[lo + inc] = a;
                        }
                        else
                        {
                            // Here a >= c > b, so a stays at lo and only b and c move.
                            vec[hi] = b; vec[lo + inc] = c;
                        }
                    }
                    else
                    {
                        // Here a >= b >= c already runs in descending order, so only the median b
                        // moves.
                        vec[lo + inc] = b;
                    }
                    // As in the ascending case, m is decremented before its first read, so
                    // vec[hi], which holds the smallest sample, is left on the upper side.
                    i = lo + inc; m = hi;
                    long pivot = vec[lo + inc];
                    while (true)
                    {
                        // find an index where comparison fails
                        i += inc;
                        // Values strictly greater than the pivot belong to the front. Equal values
                        // stop both scans, and vec[hi] <= pivot halts this scan.
                        if (vec[i] > pivot) continue;
                        // This scan stops at latest on vec[lo + inc], which equals the pivot.
                        do m -= inc; while (vec[m] < pivot);
                        // if both results are equal or outer index is smaller than incremented inner index, exit the loop
                        if (m < i) break;

                        long tmp = vec[i];    // save value of index
                        vec[i] = vec[m];      // store value from m index at incremented inner index
                        vec[m] = tmp;         // store saved value at minus-decremented outer index  
                    }
                    vec[lo + inc] = vec[m];
                    vec[m] = pivot;
                    // The larger side goes onto the stack and the loop keeps the smaller one,
                    // keeping the pending stack shallow.
                    if (hi - i + inc >= m - lo)
                    {
                        ctx.PushQuickSortChunk(i, hi);
                        hi = m - inc; // continue with the remaining part in the loop body
                    }
                    else
                    {
                        ctx.PushQuickSortChunk(lo, m - inc);
                        lo = i;
                    }


                }
                else
                {
                    // Insertion Sort (best case time O(n), worst case time O(n^2), worst case space O(1); 
                    //see: http://en.wikipedia.org/wiki/Insertion_sort
                    for (long j = lo + inc; j <= hi; j += inc)
                    {
                        long value = vec[j];
                        for (i = j - inc; i >= lo; i -= inc)
                        {
                            // The strict comparison keeps equal values in their order while
                            // smaller predecessors shift toward higher offsets.
                            if (vec[i] < value)
                                vec[i + inc] = vec[i];
                            else
                                break;
                        }
                        vec[i + inc] = value;
                    }
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;                      // continue with next data block
                    return;                            // shortcut for return in the coherent case
                }
            }
        }


        /// <summary>
        /// Single threaded quicksort for vectors of 64 bit integers (ascending)
        /// Indexing 64 bit integers.
        /// </summary>
        public unsafe static void QuickSortAscIDXST(long* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // vecIdx must be addressable at the same offsets lo..hi with the same stride as vec.
            // Every move in vec is mirrored in vecIdx, so each index stays paired with its value.
            if (hi - lo < inc)
                return;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0; // reset count of sorted data chunks
                                          // Hoare QuickSort (average time O(n log n), worst case time O(n^2))
                                          // http://en.wikipedia.org/wiki/Quicksort
            long m; long i; //  middle and actual index
            while (true)
            {
                if (hi - lo >= ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    // if (there are at least more than MinimumQuicksortLength elements:
                    m = lo + (int)((hi - lo) / inc / 2) * inc;     // find middle index
                    long a = vec[lo]; long b = vec[m]; long c = vec[hi];
                    // The companion indices of the three samples are saved before the writes below
                    // overwrite their slots.
                    long ai = vecIdx[lo]; long bi = vecIdx[m]; long ci = vecIdx[hi];
                    // Value and index are parked together, so that the pair from lo + inc survives
                    // at m.
                    vec[m] = vec[lo + inc]; vecIdx[m] = vecIdx[lo + inc];
                    // take median of first, last and middle as pivot:
                    // this significantly increases the speed in early stages
                    if (a > b)
                        if (a > c)
                            if (c > b)
                            {
                                // Each vec write below has a matching vecIdx write with the same
                                // letter. Mixing them up would break the pairing without changing
                                // the sorted values.
                                vec[lo] = b; vec[hi] = a; vec[lo + inc] = c; vecIdx[lo] = bi; vecIdx[hi] = ai; vecIdx[lo + inc] = ci;
                            }
                            else
                            {
                                vec[lo] = c; vec[hi] = a; vec[lo + inc] = b; vecIdx[lo] = ci; vecIdx[hi] = ai; vecIdx[lo + inc] = bi;
                            }
                        else
                        {
                            vec[lo] = b; vec[lo + inc] = a; vecIdx[lo] = bi; vecIdx[lo + inc] = ai;
                        }
                    else if (b > c)
                    {
                        vec[hi] = b; vecIdx[hi] = bi;
                        if (c > a)
                        {
                            vec[lo + inc] = c; vecIdx[lo + inc] = ci;
                        }
                        else
                        {
                            vec[lo + inc] = a; vec[lo] = c; vecIdx[lo + inc] = ai; vecIdx[lo] = ci;
                        }
                    }
                    else
                    {
                        vec[lo + inc] = b; vecIdx[lo + inc] = bi;
                    }
                    i = lo + inc; m = hi;
                    long pivot = vec[lo + inc];
                    // pivotIdx travels with pivot into the final slot at m after the scans.
                    long pivotIdx = vecIdx[lo + inc];
                    while (true)
                    {
                        // find an index where comparison fails
                        i += inc;
                        // The comparisons read vec only. The order of vecIdx follows purely from
                        // the value moves.
                        if (vec[lo + inc] > vec[i]) continue;
                        do m -= inc; while (vec[m] > vec[lo + inc]);
                        // if both results are equal or outer index is smaller than incremented inner index, exit the loop
                        if (m < i) break;
                        long tmp = vec[i];                          // save value of index
                        long tmpIdx = vecIdx[i];
                        vec[i] = vec[m]; vecIdx[i] = vecIdx[m];     // store value from m index at incremented inner index
                        vec[m] = tmp; vecIdx[m] = tmpIdx;           // store saved value at minus-decremented outer index  
                    }
                    // Both arrays move the last element <= pivot into the pivot slot, and then the
                    // pivot pair is placed at m.
                    vec[lo + inc] = vec[m]; vecIdx[lo + inc] = vecIdx[m];
                    vec[m] = pivot; vecIdx[m] = pivotIdx;
                    if (hi - i + inc >= m - lo)
                    {
                        ctx.PushQuickSortChunk(i, hi);
                        hi = m - inc; // continue with the remaining part in the loop body
                    }
                    else
                    {
                        ctx.PushQuickSortChunk(lo, m - inc);
                        lo = i;
                    }


                }
                else
                {
                    // Insertion Sort (best case time O(n), worst case time O(n^2), worst case space O(1); 
                    //see: http://en.wikipedia.org/wiki/Insertion_sort
                    for (long j = lo + inc; j <= hi; j += inc)
                    {
                        long value = vec[j];
                        // The index is saved alongside value because its slot is overwritten by
                        // the shift.
                        long idx = vecIdx[j];
                        for (i = j - inc; i >= lo; i -= inc)
                        {
                            if (vec[i] > value)
                            {
                                vec[i + inc] = vec[i];
                                // The index shifts in step with its value. Equal values keep their
                                // relative order within an insertion-sorted chunk, but the
                                // partition swaps may already have reordered them.
                                vecIdx[i + inc] = vecIdx[i];
                            }
                            else
                                break;
                        }
                        vec[i + inc] = value;
                        vecIdx[i + inc] = idx;
                    }
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;                      // continue with next data block
                    return;                            // shortcut for return in the coherent case
                }
            }
        }


        /// <summary>
        /// Single threaded quicksort on vectors of 64 bit integers (descending)
        /// indexing 64 bit integers.
        /// </summary>
        public unsafe static void QuickSortDescIDXST(long* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Descending mirror of the indexed sort. vecIdx shares the offsets and stride of vec,
            // and every value move is paired with an index move.
            if (hi - lo < inc)
                return;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0; // reset count of sorted data chunks
                                          // Hoare QuickSort (average time O(n log n), worst case time O(n^2))
                                          // http://en.wikipedia.org/wiki/Quicksort
            long m; long i; //  middle and actual index
            while (true)
            {
                if (hi - lo >= ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    // if (there are at least more than MinimumQuicksortLength elements:
                    m = lo + (int)((hi - lo) / inc / 2) * inc;     // find middle index
                    long a = vec[lo]; long b = vec[m]; long c = vec[hi];
                    // The sampled indices are captured before lo, m and hi are overwritten.
                    long ai = vecIdx[lo]; long bi = vecIdx[m]; long ci = vecIdx[hi];
                    vec[m] = vec[lo + inc]; vecIdx[m] = vecIdx[lo + inc];
                    // take median of first, last and middle as pivot:
                    // this significantly increases the speed in early stages
                    if (a < b)
                    {
                        if (b < c)
                        {
                            // Here a < b < c, so the largest sample c goes to lo with ci, the
                            // smallest a goes to hi with ai, and b is the pivot.
                            vec[hi] = a; vec[lo] = c; vec[lo + inc] = b; vecIdx[hi] = ai; vecIdx[lo] = ci; vecIdx[lo + inc] = bi;
                        }
                        else if (a < c)
                        {
                            vec[lo] = b; vec[lo + inc] = c; vec[hi] = a; vecIdx[lo] = bi; vecIdx[lo + inc] = ci; vecIdx[hi] = ai;
                        }
                        else
                        {
                            vec[lo] = b; vec[lo + inc] = a; vecIdx[lo] = bi; vecIdx[lo + inc] = ai; 
                        }
                    }
                    else if (b < c)
                    {
                        if (a < c)
                        {
                            vec[lo] = c; vec[hi] = b; vec[lo + inc] = a; vecIdx[lo] = ci; vecIdx[hi] = bi; vecIdx[lo + inc] = ai;
                        }
                        else
                        {
                            vec[hi] = b; vec[lo + inc] = c; vecIdx[hi] = bi; vecIdx[lo + inc] = ci;
                        }
                    }
                    else
                    {
                        vec[lo + inc] = b; vecIdx[lo + inc] = bi;
                    }
                    i = lo + inc; m = hi;
                    long pivot = vec[lo + inc];
                    long pivotIdx = vecIdx[lo + inc];
                    while (true)
                    {
                        // find an index where comparison fails
                        i += inc;
                        // The scan compares against the saved pivot copy. Values strictly greater
                        // than it stay in front, and vec[hi] <= pivot bounds the scan.
                        if (vec[i] > pivot) continue;
                        do m -= inc; while (vec[m] < pivot);
                        // if both results are equal or outer index is smaller than incremented inner index, exit the loop
                        if (m < i) break;
                        long tmp = vec[i];                          // save value of index
                        long tmpIdx = vecIdx[i];
                        vec[i] = vec[m]; vecIdx[i] = vecIdx[m];     // store value from m index at incremented inner index
                        vec[m] = tmp; vecIdx[m] = tmpIdx;           // store saved value at minus-decremented outer index  
                    }
                    // The pivot pair is restored at m, its final position, in both arrays.
                    vec[lo + inc] = vec[m]; vecIdx[lo + inc] = vecIdx[m];
                    vec[m] = pivot; vecIdx[m] = pivotIdx;
                    if (hi - i + inc >= m - lo)
                    {
                        ctx.PushQuickSortChunk(i, hi);
                        hi = m - inc; // continue with the remaining part in the loop body
                    }
                    else
                    {
                        ctx.PushQuickSortChunk(lo, m - inc);
                        lo = i;
                    }


                }
                else
                {
                    // Insertion Sort (best case time O(n), worst case time O(n^2), worst case space O(1); 
                    //see: http://en.wikipedia.org/wiki/Insertion_sort
                    for (long j = lo + inc; j <= hi; j += inc)
                    {
                        long value = vec[j];
                        long idx = vecIdx[j];
                        for (i = j - inc; i >= lo; i -= inc)
                        {
                            // A smaller predecessor shifts up one stride together with its index.
                            if (vec[i] < value)
                            {
                                vec[i + inc] = vec[i];
                                vecIdx[i + inc] = vecIdx[i];
                            }
                            else
                                break;
                        }
                        vec[i + inc] = value;
                        vecIdx[i + inc] = idx;
                    }
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;                      // continue with next data block
                    return;                            // shortcut for return in the coherent case
                }
            }
        }

        /// <summary>
        /// Single threaded quicksort for vectors of 32 bit integers (ascending)
        /// </summary>
        public unsafe static void QuickSortAscST(int* vec, long lo, long hi, long inc)
        {
            // The 32 bit variant has the same logic as the 64 bit one. Offsets and strides stay
            // long, so only the element type narrows.
            if (hi - lo < inc)
                return;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0; // reset count of sorted data chunks
                                          // Hoare QuickSort (average time O(n log n), worst case time O(n^2))
                                          // http://en.wikipedia.org/wiki/Quicksort
            long m; long i; //  middle and actual index
            while (true)
            {
                if (hi - lo >= ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    // if (there are at least more than MinimumQuicksortLength elements:
                    m = lo + (int)((hi - lo) / inc / 2) * inc;     // find middle index
                    int a = vec[lo]; int b = vec[m]; int c = vec[hi];
                    // The lo + inc value is parked at m before the median takes that slot.
                    vec[m] = vec[lo + inc];
                    // take median of first, last and middle as pivot:
                    // this significantly increases the speed in early stages
                    if (a > b)
                        if (a > c)
                            if (c > b)
                            {
                                vec[lo] = b; vec[hi] = a; vec[lo + inc] = c;
                            }
                            else
                            {
                                vec[lo] = c; vec[hi] = a; vec[lo + inc] = b;
                            }
                        else
                        {
                            vec[lo] = b; vec[lo + inc] = a;
                        }
                    else if (b > c)
                    {
                        vec[hi] = b;
                        if (c > a)
                        {
                            vec[lo + inc] = c;
                        }
                        else
                        {
                            vec[lo + inc] = a; vec[lo] = c;
                        }
                    }
                    else
                    {
                        vec[lo + inc] = b;
                    }

                    i = lo + inc; m = hi;
                    int pivot = vec[lo + inc];
                    while (true)
                    {
                        // find an index where comparison fails
                        i += inc;
                        // Values below the pivot are skipped, and equal values stop the scan.
                        // vec[hi] >= pivot acts as the sentinel.
                        if (vec[lo + inc] > vec[i]) continue;

                        do m -= inc; while (vec[m] > vec[lo + inc]);
                        // if both results are equal or outer index is smaller than incremented inner index, exit the loop
                        if (m < i) break;

                        int tmp = vec[i];    // save value of index
                        vec[i] = vec[m];      // store value from m index at incremented inner index
                        vec[m] = tmp;         // store saved value at minus-decremented outer index  
                    }
                    vec[lo + inc] = vec[m];
                    vec[m] = pivot;
                    // The larger part is pushed and the smaller part is kept, so the pending stack
                    // grows only logarithmically.
                    if (hi - i + inc >= m - lo)
                    {
                        ctx.PushQuickSortChunk(i, hi);
                        hi = m - inc; // continue with the remaining part in the loop body
                    }
                    else
                    {
                        ctx.PushQuickSortChunk(lo, m - inc);
                        lo = i;
                    }


                }
                else
                {
                    // Insertion Sort (best case time O(n), worst case time O(n^2), worst case space O(1); 
                    //see: http://en.wikipedia.org/wiki/Insertion_sort
                    for (long j = lo + inc; j <= hi; j += inc)
                    {
                        int value = vec[j];
                        for (i = j - inc; i >= lo; i -= inc)
                        {
                            if (vec[i] > value)
                                vec[i + inc] = vec[i];
                            else
                                break;
                        }
                        // Insertion ends one stride after the first predecessor that is <= value,
                        // or at lo.
                        vec[i + inc] = value;
                    }
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;                      // continue with next data block
                    return;                            // shortcut for return in the coherent case
                }
            }
        }


        /// <summary>
        /// Single threaded quicksort on vectors of 32 bit integers (descending)
        /// </summary>
        public unsafe static void QuickSortDescST(int* vec, long lo, long hi, long inc)
        {
            // The 32 bit descending variant follows the 64 bit descending logic. Fewer than two
            // elements returns at once.
            if (hi - lo < inc)
                return;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0; // reset count of sorted data chunks
                                          // Hoare QuickSort (average time O(n log n), worst case time O(n^2))
                                          // http://en.wikipedia.org/wiki/Quicksort
            long m; long i; //  middle and actual index
            while (true)
            {
                if (hi - lo >= ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    // if (there are at least more than MinimumQuicksortLength elements:
                    m = lo + (int)((hi - lo) / inc / 2) * inc;     // find middle index
                    int a = vec[lo]; int b = vec[m]; int c = vec[hi];
                    vec[m] = vec[lo + inc];
                    // take median of first, last and middle as pivot:
                    // this significantly increases the speed in early stages
                    if (a < b)
                    {
                        if (b < c)
                        {
                            vec[hi] = a; vec[lo] = c; vec[lo + inc] = b;
                        }
                        else if (a < c)
                        {
                            vec[lo] = b; vec[lo + inc] = c; vec[hi] = a;
                        }
                        else
                        {
                            vec[lo] = b; vec[lo + inc] = a;
                        }
                    }
                    else if (b < c)
                    {
                        if (a < c)
                        {
                            vec[lo] = c; vec[hi] = b; vec[lo + inc] = a;
                        }
                        else
                        {
                            vec[hi] = b; vec[lo + inc] = c;
                        }
                    }
                    else
                    {
                        vec[lo + inc] = b;
                    }
                    i = lo + inc; m = hi;
                    int pivot = vec[lo + inc];
                    while (true)
                    {
                        // find an index where comparison fails
                        i += inc;
                        // Elements greater than the pivot are skipped, and equal elements stop
                        // both scans so that duplicates are split evenly.
                        if (vec[i] > pivot) continue;
                        do m -= inc; while (vec[m] < pivot);
                        // if both results are equal or outer index is smaller than incremented inner index, exit the loop
                        if (m < i) break;

                        int tmp = vec[i];    // save value of index
                        vec[i] = vec[m];      // store value from m index at incremented inner index
                        vec[m] = tmp;         // store saved value at minus-decremented outer index  
                    }
                    vec[lo + inc] = vec[m];
                    vec[m] = pivot;
                    // The larger side is deferred to the stack and the smaller side is processed
                    // next.
                    if (hi - i + inc >= m - lo)
                    {
                        ctx.PushQuickSortChunk(i, hi);
                        hi = m - inc; // continue with the remaining part in the loop body
                    }
                    else
                    {
                        ctx.PushQuickSortChunk(lo, m - inc);
                        lo = i;
                    }


                }
                else
                {
                    // Insertion Sort (best case time O(n), worst case time O(n^2), worst case space O(1); 
                    //see: http://en.wikipedia.org/wiki/Insertion_sort
                    for (long j = lo + inc; j <= hi; j += inc)
                    {
                        int value = vec[j];
                        for (i = j - inc; i >= lo; i -= inc)
                        {
                            if (vec[i] < value)
                                vec[i + inc] = vec[i];
                            else
                                break;
                        }
                        vec[i + inc] = value;
                    }
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;                      // continue with next data block
                    return;                            // shortcut for return in the coherent case
                }
            }
        }

    }
}
