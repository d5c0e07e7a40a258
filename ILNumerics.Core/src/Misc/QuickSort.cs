/*
 * Sorts an evenly spaced run of elements in an unmanaged ulong or uint buffer in place, ascending
 * or descending, and for the index variants moves a long array along with the values. Each method
 * sorts without recursion: it partitions around a median-of-three pivot and stores pending
 * subranges in the context from QuickSortThreadingContext.Local through PushQuickSortChunk and
 * PopQuickSortChunk. Ranges shorter than Settings.MinimumQuicksortLength elements are finished by
 * insertion sort. lo and hi are inclusive offsets, and neighbouring elements lie inc apart, so
 * elements can be sorted in place without first being copied together. Each call clears the chunk
 * count when it starts, so a second call that runs on the same context object before the first one
 * ends discards the first call's pending ranges.
 */
using ILNumerics;
using System.Runtime.InteropServices;

namespace ILNumerics.Core.Misc
{
    /// <summary>
    /// Implements a generic set of Quicksort sorting algorithms
    /// </summary>
    public static partial class QuickSort
    {
        #region ulong*
        /// <summary>
        /// Quicksort implementation for sorting an ulong item and reordering an additional index array.
        /// </summary>
        /// <remarks>
        /// <note type="note">
        /// In case multiple chunks need to be sorted, the <see cref="QuickSortThreadingContext"/> is used to temporarily
        /// remember the sorting ranges. 
        /// </note>
        /// <note type="inherits">For a detailed description of the used algorithm take a look at 
        /// <see href="http://en.wikipedia.org/wiki/Quicksort">Wikipedia: Quicksort</see></note>
        /// </remarks>
        /// <param name="vec">the input array item</param>
        /// <param name="vecIdx">the input index item</param>
        /// <param name="lo">lower bound of the sort range</param>
        /// <param name="hi">upper bound of the sort range</param>
        /// <param name="inc">the sort step</param>
        public unsafe static void QuickSortAscIDXST(ulong* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Returns when the range holds at most one element. The bounds are inclusive, so lo=0,
            // hi=0, inc=1 gives 0 < 1 and returns, while lo=0, hi=3, inc=3 covers two elements and
            // goes on. A hi below lo also returns here.
            if (hi - lo < inc) return;
            long i, j;
            // The stack of pending ranges lives in this context object and not on the call stack,
            // so the loop below does the work of recursion.
            var stk = QuickSortThreadingContext.Local;
            // Clearing the count drops any ranges left from earlier use, so the pops below only
            // return ranges that this call pushed.
            stk.QuickSortChunksCount = 0; // reset
            while (true)
            {
                // The test is in offset units. With inc=4 and a setting of 10, spans below 40 (ten
                // elements or fewer) take the insertion-sort branch.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    {
                        // Insertion sort holds each element from the second one on in t and ti,
                        // shifts larger predecessors one step right, and drops the held pair into
                        // the gap. Example: 3,1,2 becomes 1,3,2 after 1 passes 3, then 1,2,3 after
                        // 2 passes 3 and stops at 1.
                        for (i = lo + inc; i <= hi; i += inc)
                        {
                            var t = vec[i];
                            var ti = vecIdx[i];
                            for (j = i - inc; j >= lo; j -= inc)
                            {
                                // Breaking on <= stops the shift at the first predecessor that is
                                // not larger, so equal values keep their current order. If the
                                // loop runs out, j ends at lo - inc and the held value lands at
                                // lo.
                                if (vec[j] <= t) break;
                                vec[j + inc] = vec[j];
                                // Every write to vec is matched at the same offset in vecIdx, so
                                // each index entry stays paired with the value it started beside.
                                vecIdx[j + inc] = vecIdx[j];
                            }
                            vec[j + inc] = t;
                            vecIdx[j + inc] = ti;
                        }
                    }
                    // process custom sorting ranges 
                    if (stk.PopQuickSortChunk(out lo, out hi)) continue;
                    // An empty stack means every range this call pushed has been sorted.
                    return;
                }
                else
                {
                    // The middle sample lies halfway through the range in whole steps. lo=0,
                    // hi=20, inc=2 gives 10 steps, halved to 5, times 2, so i=10.
                    i = (lo + (int)(((hi - lo) / inc) >> 1) * inc);
                    ulong swapTmp;
                    long swapTmpIdx;
                    // All three samples and their index entries are copied to locals before any
                    // write, so the branches below can put them in any slot without losing a
                    // value.
                    ulong l = vec[lo];
                    ulong h = vec[i];
                    ulong t = vec[hi];
                    var lIdx = vecIdx[lo];
                    var hIdx = vecIdx[i];
                    var tIdx = vecIdx[hi];
                    // The element at lo + inc moves into the middle slot that the sample left.
                    // This frees lo + inc to receive the median.
                    vec[i] = vec[lo + inc];
                    vecIdx[i] = vecIdx[lo + inc];
                    // The branches put the smallest sample at lo, the median at lo + inc and the
                    // largest at hi, and write only the slots whose content changes. Example: l=5,
                    // h=1, t=3 takes the first inner branch and gives 1, 3, 5.
                    if (l > h)
                    {
                        if (l > t)
                        {
                            if (t > h)
                            {
                                vec[hi] = l; vec[lo] = h; vec[lo + inc] = t;
                                vecIdx[hi] = lIdx; vecIdx[lo] = hIdx; vecIdx[lo + (inc)] = tIdx;
                            }
                            else
                            {
                                vec[hi] = l; vec[lo] = t; vec[lo + inc] = h;
                                vecIdx[hi] = lIdx; vecIdx[lo] = tIdx; vecIdx[lo + (inc)] = hIdx;
                            }
                        }
                        else
                        {
                            // Here h < l <= t, so t already sits at hi and only lo and lo + inc
                            // are written.
                            vec[lo] = h; vec[lo + inc] = l;
                            vecIdx[lo] = hIdx; vecIdx[lo + inc] = lIdx;
                        }
                    }
                    else if (h > t)
                    {
                        // Reached when l <= h and h > t, so h is the largest sample. The order of
                        // t and l then decides what goes to lo and lo + inc.
                        vec[hi] = h;
                        vecIdx[hi] = hIdx;
                        if (t > l)
                        {
                            vec[lo + inc] = t;
                            vecIdx[lo + inc] = tIdx;
                        }
                        else
                        {
                            vec[lo + inc] = l; vec[lo] = t;
                            vecIdx[lo + inc] = lIdx; vecIdx[lo] = tIdx;
                        }
                    }
                    else
                    {
                        // Here l <= h <= t, so lo and hi already hold the extremes and only the
                        // median is placed.
                        vec[lo + inc] = h;
                        vecIdx[lo + inc] = hIdx;
                    }

                    // Partitioning starts past the pivot slot. lo, lo + inc and hi are already on
                    // their correct sides, so the first steps move i to lo + 2*inc and j to hi -
                    // inc.
                    i = lo + inc;
                    j = hi;
                    // The pivot and its index are kept in locals because vec[lo + inc] is
                    // overwritten when the pivot moves to its final slot.
                    ulong pivot = vec[lo + inc];
                    long pivotIdx = vecIdx[lo + inc];
                    while (true)
                    {
                        // The scans need no bounds checks. vec[hi] >= pivot and vec[lo] <= pivot
                        // act as sentinels, and after that the swapped elements do the same job.
                        // Both scans stop on values equal to the pivot, so long runs of equal keys
                        // are swapped across and split into two sides of similar size instead of
                        // piling up on one side.
                        do
                        {
                            i += inc;
                        }
                        while (vec[i] < pivot);
                        do
                        {
                            j -= inc;
                        }
                        while (vec[j] > pivot);
                        // Once the scans have crossed, every element from lo + inc to j is <=
                        // pivot and every element from i to hi is >= pivot.
                        if (j < i) break;
                        // The swap exchanges the value and its index entry together, so the
                        // pairing made by the insertion branch also holds through partitioning.
                        swapTmp = vec[i];
                        swapTmpIdx = vecIdx[i];
                        vec[i] = vec[j]; vec[j] = swapTmp;
                        vecIdx[i] = vecIdx[j]; vecIdx[j] = swapTmpIdx;
                    }

                    // vec[j] is <= pivot, so moving it to lo + inc keeps the left side valid, and
                    // the pivot reaches its final offset j.
                    vec[lo + inc] = vec[j];
                    vec[j] = pivot;
                    vecIdx[lo + inc] = vecIdx[j];
                    vecIdx[j] = pivotIdx;

                    // Both sides are measured in offset units. hi - i + inc is inc times the count
                    // of i..hi, and j - lo is inc times the count of lo..j - inc. An element
                    // between j and i, when there is one, equals the pivot and belongs to neither
                    // side.
                    if (hi - i + inc >= j - lo)
                    {
                        // The larger side waits on the stack and the loop goes on with the smaller
                        // one. The working range at least halves with each push, so the number of
                        // pending ranges stays near log2 of the element count.
                        stk.PushQuickSortChunk(i, hi);
                        hi = j - inc;          // internal correction
                    }
                    else
                    {
                        stk.PushQuickSortChunk(lo, j - inc);
                        lo = i;                // internal correction
                    }
                }
            }
        }
        #endregion

        #region ulong*
        /// <summary>
        /// Quicksort implementation for sorting an ulong item and reordering an additional index array.
        /// </summary>
        /// <remarks>
        /// <note type="note">
        /// In case multiple chunks need to be sorted, the <see cref="QuickSortThreadingContext"/> is used to temporarily
        /// remember the sorting ranges. 
        /// </note>
        /// <note type="inherits">For a detailed description of the used algorithm take a look at 
        /// <see href="http://en.wikipedia.org/wiki/Quicksort">Wikipedia: Quicksort</see></note>
        /// </remarks>
        /// <param name="vec">the input array item</param>
        /// <param name="vecIdx">the input index item</param>
        /// <param name="lo">lower bound of the sort range</param>
        /// <param name="hi">upper bound of the sort range</param>
        /// <param name="inc">the sort step</param>
        public unsafe static void QuickSortDescIDXST(ulong* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // This method mirrors the ascending index variant with every value comparison
            // reversed, so larger values end up at lower offsets. The index array is carried along
            // in the same way.
            if (hi - lo < inc) return;
            long i, j;
            var stk = QuickSortThreadingContext.Local;
            // The reset is needed for the same reason as in the ascending variant: ranges left
            // from earlier use would otherwise be popped and sorted.
            stk.QuickSortChunksCount = 0; // reset
            while (true)
            {
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    {
                        for (i = lo + inc; i <= hi; i += inc)
                        {
                            var t = vec[i];
                            var ti = vecIdx[i];
                            for (j = i - inc; j >= lo; j -= inc)
                            {
                                // Breaking on >= moves the held value only past smaller
                                // predecessors. Example: 1,3,2 becomes 3,1,2, then 3,2,1.
                                if (vec[j] >= t) break;
                                vec[j + inc] = vec[j];
                                vecIdx[j + inc] = vecIdx[j];
                            }
                            vec[j + inc] = t;
                            vecIdx[j + inc] = ti;
                        }
                    }
                    // process custom sorting ranges 
                    if (stk.PopQuickSortChunk(out lo, out hi)) continue;
                    return;
                }
                else
                {
                    // The middle offset uses the same step arithmetic as the ascending variant, so
                    // both directions sample the same three positions.
                    i = (lo + (int)(((hi - lo) / inc) >> 1) * inc);
                    ulong swapTmp;
                    long swapTmpIdx;
                    ulong l = vec[lo];
                    ulong h = vec[i];
                    ulong t = vec[hi];
                    var lIdx = vecIdx[lo];
                    var hIdx = vecIdx[i];
                    var tIdx = vecIdx[hi];
                    vec[i] = vec[lo + inc];
                    vecIdx[i] = vecIdx[lo + inc];
                    // Mirror of the ascending median step: the largest sample goes to lo, the
                    // median to lo + inc and the smallest to hi. Example: l=1, h=2, t=3 satisfies
                    // both tests and gives 3, 2, 1.
                    if (l < h)
                    {
                        if (h < t)
                        {
                            vec[hi] = l; vec[lo] = t; vec[lo + inc] = h;
                            vecIdx[hi] = lIdx; vecIdx[lo] = tIdx; vecIdx[lo + (inc)] = hIdx;
                        }
                        else
                        {
                            // Here l < h and t <= h, so h is the largest sample and the order of l
                            // and t picks the median.
                            if (l < t)
                            {
                                // Here l < t <= h, so all three slots change.
                                vec[lo] = h; vec[lo + inc] = t; vec[hi] = l;
                                vecIdx[lo] = hIdx; vecIdx[lo + inc] = tIdx; vecIdx[hi] = lIdx;
                            }
                            else
                            {
                                vec[lo] = h; vec[lo + inc] = l;
                                vecIdx[lo] = hIdx; vecIdx[lo + inc] = lIdx;
                            }
                        }
                    }
                    else if (h < t)
                    {
                        if (l < t)
                        {
                            // Reached with h <= l < t, so t moves to lo and l becomes the pivot.
                            vec[lo] = t; vec[hi] = h; vec[lo + inc] = l;
                            vecIdx[lo] = tIdx; vecIdx[hi] = hIdx; vecIdx[lo + inc] = lIdx;
                        }
                        else
                        {
                            // Here h < t <= l, so l already sits at lo.
                            vec[hi] = h; vec[lo + inc] = t;
                            vecIdx[hi] = hIdx; vecIdx[lo + inc] = tIdx;
                        }
                    }
                    else
                    {
                        // Here l >= h >= t, so the samples are already in descending order and
                        // only the median is written.
                        vec[lo + inc] = h;
                        vecIdx[lo + inc] = hIdx;
                    }

                    i = lo + inc;
                    j = hi;
                    ulong pivot = vec[lo + inc];
                    long pivotIdx = vecIdx[lo + inc];
                    while (true)
                    {
                        do
                        {
                            // In descending order the sentinels swap roles. vec[hi] <= pivot stops
                            // this upward scan and vec[lo] >= pivot stops the downward one.
                            i += inc;
                        }
                        while (vec[i] > pivot);
                        do
                        {
                            j -= inc;
                        }
                        while (vec[j] < pivot);
                        // After the crossing, lo + inc..j holds values >= pivot and i..hi holds
                        // values <= pivot.
                        if (j < i) break;
                        swapTmp = vec[i];
                        swapTmpIdx = vecIdx[i];
                        vec[i] = vec[j]; vec[j] = swapTmp;
                        vecIdx[i] = vecIdx[j]; vecIdx[j] = swapTmpIdx;
                    }

                    // vec[j] is >= pivot, so it can move to lo + inc on the left side while the
                    // pivot takes offset j.
                    vec[lo + inc] = vec[j];
                    vec[j] = pivot;
                    vecIdx[lo + inc] = vecIdx[j];
                    vecIdx[j] = pivotIdx;

                    // The size comparison and push order match the ascending variant, so the bound
                    // on pending ranges does not depend on sort direction.
                    if (hi - i + inc >= j - lo)
                    {
                        stk.PushQuickSortChunk(i, hi);
                        hi = j - inc;          // internal correction
                    }
                    else
                    {
                        stk.PushQuickSortChunk(lo, j - inc);
                        lo = i;                // internal correction
                    }
                }
            }
        }
        #endregion

        #region uint*
        /// <summary>
        /// Quicksort implementation for sorting an uint item.
        /// </summary>
        /// <remarks>
        /// <note type="note">
        /// In case multiple chunks need to be sorted, the <see cref="QuickSortThreadingContext"/> is used to temporarily
        /// remember the sorting ranges. 
        /// </note>
        /// <note type="inherits">For a detailed description of the used algorithm take a look at 
        /// <see href="http://en.wikipedia.org/wiki/Quicksort">Wikipedia: Quicksort</see></note>
        /// </remarks>
        /// <param name="vec">the input array item</param>
        /// <param name="lo">lower bound of the sort range</param>
        /// <param name="hi">upper bound of the sort range</param>
        /// <param name="inc">the sort step</param>
        public unsafe static void QuickSortAscST(uint* vec, long lo, long hi, long inc)
        {
            // This variant takes the same steps as the ascending index variant but moves only vec,
            // so no second array has to be kept aligned.
            if (hi - lo < inc) return;
            long i, j;
            var stk = QuickSortThreadingContext.Local;
            // Without this reset, ranges from an earlier call on the same context would be sorted
            // again here, with this call's lo and hi.
            stk.QuickSortChunksCount = 0; // reset
            while (true)
            {
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    {
                        // Without an index array each shift is one write, which keeps the
                        // insertion pass short for small ranges.
                        for (i = lo + inc; i <= hi; i += inc)
                        {
                            var t = vec[i];
                            for (j = i - inc; j >= lo; j -= inc)
                            {
                                if (vec[j] <= t) break;
                                vec[j + inc] = vec[j];
                            }
                            vec[j + inc] = t;
                        }
                    }
                    // process custom sorting ranges 
                    if (stk.PopQuickSortChunk(out lo, out hi)) continue;
                    return;
                }
                else
                {
                    i = (lo + (int)(((hi - lo) / inc) >> 1) * inc);
                    uint l = vec[lo];
                    uint h = vec[i];
                    uint t = vec[hi];
                    uint swapTmp;
                    // Freeing lo + inc before the samples are placed lets the median go there
                    // without an extra swap.
                    vec[i] = vec[lo + inc];
                    // Example: l=2, h=9, t=4 fails l > h and takes the h > t branch. 9 goes to hi,
                    // and since 4 > 2, 4 becomes the pivot at lo + inc while 2 stays at lo.
                    if (l > h)
                    {
                        if (l > t)
                        {
                            if (t > h)
                            {
                                vec[hi] = l; vec[lo] = h; vec[lo + inc] = t;
                            }
                            else
                            {
                                vec[hi] = l; vec[lo] = t; vec[lo + inc] = h;
                            }
                        }
                        else
                        {
                            vec[lo] = h; vec[lo + inc] = l;
                        }
                    }
                    else if (h > t)
                    {
                        vec[hi] = h;
                        if (t > l)
                        {
                            vec[lo + inc] = t;
                        }
                        else
                        {
                            vec[lo + inc] = l; vec[lo] = t;
                        }
                    }
                    else
                    {
                        vec[lo + inc] = h;
                    }

                    i = lo + inc;
                    j = hi;
                    // The pivot value is copied because its slot is overwritten once the crossing
                    // point is known.
                    uint pivot = vec[lo + inc];
                    while (true)
                    {
                        do
                        {
                            i += inc;
                        }
                        while (vec[i] < pivot);
                        do
                        {
                            j -= inc;
                        }
                        while (vec[j] > pivot);
                        if (j < i) break;
                        // Each swap moves a value >= pivot to the right side and a value <= pivot
                        // to the left.
                        swapTmp = vec[i]; vec[i] = vec[j]; vec[j] = swapTmp;
                    }

                    vec[lo + inc] = vec[j];
                    vec[j] = pivot;

                    // Continuing with the smaller side while the larger one waits keeps the stack
                    // in the context small.
                    if (hi - i + inc >= j - lo)
                    {
                        stk.PushQuickSortChunk(i, hi);
                        hi = j - inc;          // internal correction
                    }
                    else
                    {
                        stk.PushQuickSortChunk(lo, j - inc);
                        lo = i;                // internal correction
                    }
                }
            }
        }
        #endregion

        #region uint*
        /// <summary>
        /// Quicksort implementation for sorting an uint item.
        /// </summary>
        /// <remarks>
        /// <note type="note">
        /// In case multiple chunks need to be sorted, the <see cref="QuickSortThreadingContext"/> is used to temporarily
        /// remember the sorting ranges. 
        /// </note>
        /// <note type="inherits">For a detailed description of the used algorithm take a look at 
        /// <see href="http://en.wikipedia.org/wiki/Quicksort">Wikipedia: Quicksort</see></note>
        /// </remarks>
        /// <param name="vec">the input array item</param>
        /// <param name="lo">lower bound of the sort range</param>
        /// <param name="hi">upper bound of the sort range</param>
        /// <param name="inc">the sort step</param>
        public unsafe static void QuickSortDescST(uint* vec, long lo, long hi, long inc)
        {
            // Index-free descending variant: the comparisons match QuickSortDescIDXST, and only
            // vec is written.
            if (hi - lo < inc) return;
            long i, j;
            var stk = QuickSortThreadingContext.Local;
            // The count is cleared before any push, so the first pop can only return a range from
            // this call.
            stk.QuickSortChunksCount = 0; // reset
            while (true)
            {
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    {
                        for (i = lo + inc; i <= hi; i += inc)
                        {
                            var t = vec[i];
                            for (j = i - inc; j >= lo; j -= inc)
                            {
                                // Stopping at a predecessor that is >= t leaves equal values in
                                // their current order.
                                if (vec[j] >= t) break;
                                vec[j + inc] = vec[j];
                            }
                            vec[j + inc] = t;
                        }
                    }
                    // process custom sorting ranges 
                    if (stk.PopQuickSortChunk(out lo, out hi)) continue;
                    return;
                }
                else
                {
                    i = (lo + (int)(((hi - lo) / inc) >> 1) * inc);
                    uint l = vec[lo];
                    uint h = vec[i];
                    uint t = vec[hi];
                    uint swapTmp;
                    vec[i] = vec[lo + inc];
                    // Ties fall through to branches that treat equal samples as already ordered.
                    // Example: l=7, h=7, t=3 fails l < h and h < t, so the final else writes 7 to
                    // lo + inc, with 7 at lo and 3 at hi.
                    if (l < h)
                    {
                        if (h < t)
                        {
                            vec[hi] = l; vec[lo] = t; vec[lo + inc] = h;
                        }
                        else
                        {
                            if (l < t)
                            {
                                vec[lo] = h; vec[lo + inc] = t; vec[hi] = l;
                            }
                            else
                            {
                                vec[lo] = h; vec[lo + inc] = l;
                            }
                        }
                    }
                    else if (h < t)
                    {
                        if (l < t)
                        {
                            vec[lo] = t; vec[hi] = h; vec[lo + inc] = l;
                        }
                        else
                        {
                            vec[hi] = h; vec[lo + inc] = t;
                        }
                    }
                    else
                    {
                        vec[lo + inc] = h;
                    }

                    i = lo + inc;
                    j = hi;
                    // The median of the three samples is the pivot, with vec[lo] >= pivot and
                    // vec[hi] <= pivot around it.
                    uint pivot = vec[lo + inc];
                    while (true)
                    {
                        do
                        {
                            i += inc;
                        }
                        while (vec[i] > pivot);
                        do
                        {
                            j -= inc;
                        }
                        while (vec[j] < pivot);
                        // Crossing ends the partition; before that, each pair found out of place
                        // is exchanged.
                        if (j < i) break;
                        swapTmp = vec[i]; vec[i] = vec[j]; vec[j] = swapTmp;
                    }

                    // The pivot takes offset j, its final position, and is not touched again.
                    vec[lo + inc] = vec[j];
                    vec[j] = pivot;

                    // The larger side is pushed and the smaller side continues, as in the other
                    // variants.
                    if (hi - i + inc >= j - lo)
                    {
                        stk.PushQuickSortChunk(i, hi);
                        hi = j - inc;          // internal correction
                    }
                    else
                    {
                        stk.PushQuickSortChunk(lo, j - inc);
                        lo = i;                // internal correction
                    }
                }
            }
        }
        #endregion

        #region uint*
        /// <summary>
        /// Quicksort implementation for sorting an uint item and reordering an additional index array.
        /// </summary>
        /// <remarks>
        /// <note type="note">
        /// In case multiple chunks need to be sorted, the <see cref="QuickSortThreadingContext"/> is used to temporarily
        /// remember the sorting ranges. 
        /// </note>
        /// <note type="inherits">For a detailed description of the used algorithm take a look at 
        /// <see href="http://en.wikipedia.org/wiki/Quicksort">Wikipedia: Quicksort</see></note>
        /// </remarks>
        /// <param name="vec">the input array item</param>
        /// <param name="vecIdx">the input index item</param>
        /// <param name="lo">lower bound of the sort range</param>
        /// <param name="hi">upper bound of the sort range</param>
        /// <param name="inc">the sort step</param>
        public unsafe static void QuickSortAscIDXST(uint* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Ascending index variant for uint values. The index entries stay long, and every move
            // mirrors the ulong version step for step.
            if (hi - lo < inc) return;
            long i, j;
            var stk = QuickSortThreadingContext.Local;
            stk.QuickSortChunksCount = 0; // reset
            while (true)
            {
                // Short ranges end here, and so does the smaller side left after each partition
                // once it shrinks below the threshold.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    {
                        for (i = lo + inc; i <= hi; i += inc)
                        {
                            var t = vec[i];
                            var ti = vecIdx[i];
                            for (j = i - inc; j >= lo; j -= inc)
                            {
                                if (vec[j] <= t) break;
                                vec[j + inc] = vec[j];
                                vecIdx[j + inc] = vecIdx[j];
                            }
                            vec[j + inc] = t;
                            vecIdx[j + inc] = ti;
                        }
                    }
                    // process custom sorting ranges 
                    if (stk.PopQuickSortChunk(out lo, out hi)) continue;
                    return;
                }
                else
                {
                    // The middle sample, together with the first and last, gives the
                    // median-of-three pivot, which avoids the worst case on input that is already
                    // sorted or reverse sorted.
                    i = (lo + (int)(((hi - lo) / inc) >> 1) * inc);
                    uint swapTmp;
                    long swapTmpIdx;
                    uint l = vec[lo];
                    uint h = vec[i];
                    uint t = vec[hi];
                    var lIdx = vecIdx[lo];
                    var hIdx = vecIdx[i];
                    var tIdx = vecIdx[hi];
                    vec[i] = vec[lo + inc];
                    // The vacated middle slot takes the old lo + inc pair, and the index moves
                    // with its value.
                    vecIdx[i] = vecIdx[lo + inc];
                    if (l > h)
                    {
                        if (l > t)
                        {
                            if (t > h)
                            {
                                vec[hi] = l; vec[lo] = h; vec[lo + inc] = t;
                                vecIdx[hi] = lIdx; vecIdx[lo] = hIdx; vecIdx[lo + (inc)] = tIdx;
                            }
                            else
                            {
                                vec[hi] = l; vec[lo] = t; vec[lo + inc] = h;
                                vecIdx[hi] = lIdx; vecIdx[lo] = tIdx; vecIdx[lo + (inc)] = hIdx;
                            }
                        }
                        else
                        {
                            vec[lo] = h; vec[lo + inc] = l;
                            vecIdx[lo] = hIdx; vecIdx[lo + inc] = lIdx;
                        }
                    }
                    else if (h > t)
                    {
                        vec[hi] = h;
                        vecIdx[hi] = hIdx;
                        if (t > l)
                        {
                            vec[lo + inc] = t;
                            vecIdx[lo + inc] = tIdx;
                        }
                        else
                        {
                            vec[lo + inc] = l; vec[lo] = t;
                            vecIdx[lo + inc] = lIdx; vecIdx[lo] = tIdx;
                        }
                    }
                    else
                    {
                        vec[lo + inc] = h;
                        vecIdx[lo + inc] = hIdx;
                    }

                    i = lo + inc;
                    j = hi;
                    uint pivot = vec[lo + inc];
                    // pivotIdx travels with the pivot, so the final placement writes both arrays
                    // at offset j.
                    long pivotIdx = vecIdx[lo + inc];
                    while (true)
                    {
                        do
                        {
                            i += inc;
                        }
                        while (vec[i] < pivot);
                        do
                        {
                            j -= inc;
                        }
                        while (vec[j] > pivot);
                        // The crossing test comes before the swap, so the pair found after the
                        // scans cross is left where it is.
                        if (j < i) break;
                        swapTmp = vec[i];
                        swapTmpIdx = vecIdx[i];
                        vec[i] = vec[j]; vec[j] = swapTmp;
                        vecIdx[i] = vecIdx[j]; vecIdx[j] = swapTmpIdx;
                    }

                    vec[lo + inc] = vec[j];
                    vec[j] = pivot;
                    vecIdx[lo + inc] = vecIdx[j];
                    // After this the pivot pair is final, and only the ranges on either side of
                    // offset j remain to be sorted.
                    vecIdx[j] = pivotIdx;

                    // hi - i + inc and j - lo count the two sides in offset units. The side with
                    // more elements is pushed, and ties go to the right side.
                    if (hi - i + inc >= j - lo)
                    {
                        stk.PushQuickSortChunk(i, hi);
                        hi = j - inc;          // internal correction
                    }
                    else
                    {
                        stk.PushQuickSortChunk(lo, j - inc);
                        lo = i;                // internal correction
                    }
                }
            }
        }
        #endregion


    }
}
