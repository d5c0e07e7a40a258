using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace ILNumerics.Core.Misc
{
    /// <summary>
    /// Sorting methods using the QuickSort algorithm.
    /// </summary>
    public static partial class QuickSort
    {
        /// <summary>
        /// Sorts the input vector in <paramref name="vec"/> in ascending order.
        /// (Uses explicit stack).
        /// </summary>
        /// <remarks>Logical vector is indexed. Additionally, the output vector will contain the indices
        /// which relate to the sorted values.</remarks>
        /// <param name="vec">Vector to be sorted.</param>
        /// <param name="vecIdx">Indices </param>
        /// <param name="lo">starting index in <paramref name="vec"/>.</param>
        /// <param name="hi">last index to sort up to in <paramref name="vec"/>.</param>
        /// <param name="inc">increment for indices - stride.</param>
        public unsafe static void QuickSortAscIDXST(byte* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Don't sort unless we have to.
            if (hi - lo < inc) { return; }

            long i;
            // The chunk stack lives in the context, not on the call stack. Resetting the count
            // discards anything left over, so each call starts with an empty stack, even one
            // sharing this context.
            QuickSortThreadingContext context = QuickSortThreadingContext.Local;
            context.QuickSortChunksCount = 0;

            while (true)
            {
                // (hi - lo) / inc + 1 is the element count. For example, lo = 0, hi = 18, inc = 2
                // spans 10 elements. Ranges below the configured length times the stride go to
                // insertion sort, which also ends every partition chain.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {   // explicit sorting of small chunks: insertion sort
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        // The index is carried in lockstep with the value, so vecIdx[k] always
                        // names the origin of vec[k].
                        byte temp = vec[i]; long idxTemp = vecIdx[i];
                        var j = i - inc;
                        // The strict comparison keeps equal values in their arrival order within
                        // this pass. Checking j >= lo first stops the scan at the range start,
                        // before vec[j] is read.
                        while (j >= lo && temp < vec[j]) 
                        {
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                            j -= inc;
                        }
                        vec[j + inc] = temp;
                        vecIdx[j + inc] = idxTemp;
                    }
                    // A finished small range pops the next pending chunk. The method returns only
                    // when the stack is empty.
                    if (context.PopQuickSortChunk(out lo, out hi)) { continue; }
                    return;
                }
                else
                {   //-- pick a pivot...quicksort
                    // The middle is rounded down to a multiple of the stride from lo, so it lands
                    // on an element of the strided vector. For example, lo = 0, hi = 20, inc = 2
                    // gives (20 / 2 / 2) * 2 = 10.
                    long middle = (lo + (int)((hi - lo) / inc / 2) * inc);
                    // The three samples are held in locals, so their slots can be overwritten
                    // freely below.
                    byte vlo = vec[lo], vmiddle = vec[middle], vhi = vec[hi];
                    long idxLo = vecIdx[lo], idxMmiddle = vecIdx[middle], idxHi = vecIdx[hi];
                    // The element at lo + inc is moved into the middle slot. This frees lo + inc
                    // to receive the median without losing any value.
                    vec[middle] = vec[lo + inc];
                    vecIdx[middle] = vecIdx[lo + inc];
                    //-- sort lo, middle, high (as) + move middle 1 inc ahead of lo
                    if (vlo > vmiddle)
                    {
                        if (vlo > vhi)
                        {
                            if (vhi > vmiddle) { vec[hi] = vlo; vec[lo] = vmiddle; vec[lo + inc] = vhi; vecIdx[hi] = idxLo; vecIdx[lo] = idxMmiddle; vecIdx[lo + inc] = idxHi; }
                            else { vec[hi] = vlo; vec[lo] = vhi; vec[lo + inc] = vmiddle; vecIdx[hi] = idxLo; vecIdx[lo] = idxHi; vecIdx[lo + inc] = idxMmiddle; }
                        }
                        else { vec[lo] = vmiddle; vec[lo + inc] = vlo; vecIdx[lo] = idxMmiddle; vecIdx[lo + inc] = idxLo; }
                    }
                    else if (vmiddle > vhi)
                    {
                        vec[hi] = vmiddle; vecIdx[hi] = idxMmiddle;
                        if (vhi > vlo) { vec[lo + inc] = vhi; vecIdx[lo + inc] = idxHi; }
                        else { vec[lo + inc] = vlo; vec[lo] = vhi; vecIdx[lo + inc] = idxLo; vecIdx[lo] = idxHi; }
                    }
                    else { vec[lo + inc] = vmiddle; vecIdx[lo + inc] = idxMmiddle; }
                    //-- sort lo + 1 ... hi - 1
                    i = lo + inc; var j = hi;
                    // After the median-of-three step, vec[lo] <= pivot <= vec[hi]. These two ends
                    // act as sentinels: the inner scans below cannot run past the range without
                    // any bounds checks.
                    var pivot = vec[lo + inc]; var idxPivot = vecIdx[lo + inc];
                    while (true)
                    {   //-- move lower... move upper... swap...
                        // Pre-increment and pre-decrement make the first probes lo + 2*inc and hi
                        // - inc. Both scans stop on values equal to the pivot, so long runs of
                        // equal values still split near the middle.
                        while (vec[i += inc] < pivot) { } while (vec[j -= inc] > pivot) { }
                        // Once the scans cross, j is the last slot holding a value <= pivot and i
                        // the first holding a value >= pivot.
                        if (j < i) { break; }
                        var itemIndex = vec[i]; var idxTemp = vecIdx[i];
                        vec[i] = vec[j]; vec[j] = itemIndex;
                        vecIdx[i] = vecIdx[j]; vecIdx[j] = idxTemp;
                    }

                    // The pivot moves to j, its final sorted position. j never goes below lo +
                    // inc, because the scan stops at the pivot slot at the latest. Then lo..j-inc
                    // holds values <= pivot and i..hi holds values >= pivot.
                    vec[lo + inc] = vec[j]; vec[j] = pivot; // put the pivot in place
                    vecIdx[lo + inc] = vecIdx[j]; vecIdx[j] = idxPivot;

                    //-- push the bounds of the larger partition to the stack
                    //   and repeat sorting the smaller partition without sacrificing the call stack
                    if (hi - i + inc >= j - lo)
                    {
                        // The larger part is pushed and the loop keeps the smaller one. This keeps
                        // the number of pending chunks logarithmic in the range length.
                        context.PushQuickSortChunk(i, hi);
                        hi = j - inc;
                    }
                    else
                    {
                        context.PushQuickSortChunk(lo, j - inc);
                        lo = i;
                    }
                }
            }
        }


        /// <summary>
        /// Sorts the input vector in <paramref name="vec"/> in descending order.
        /// (Uses explicit stack).
        /// </summary>
        /// <remarks>Logical vector is indexed. Additionally, the output vector will contain the indices
        /// which relate to the sorted values.</remarks>
        /// <param name="vec">Vector to be sorted.</param>
        /// <param name="vecIdx">Indices </param>
        /// <param name="lo">starting index in <paramref name="vec"/>.</param>
        /// <param name="hi">last index to sort up to in <paramref name="vec"/>.</param>
        /// <param name="inc">increment for indices - stride.</param>
        public unsafe static void QuickSortDescIDXST(byte* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Don't sort unless we have to.
            if (hi - lo < inc) { return; }

            long i;
            // The chunk stack in the context is emptied so this call starts fresh, as in the
            // ascending byte variant.
            QuickSortThreadingContext context = QuickSortThreadingContext.Local;
            context.QuickSortChunksCount = 0;

            while (true)
            {
                // This is the same small-range cutoff as the ascending variant: fewer elements
                // than the configured length go to insertion sort.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {   // explicit sorting of small chunks: insertion sort
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        byte temp = vec[i]; long idxTemp = vecIdx[i];
                        var j = i - inc;
                        // The comparison is reversed, so larger values shift toward lo. Ties keep
                        // their order within the pass.
                        while (j >= lo && temp > vec[j]) 
                        {
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                            j -= inc;
                        }
                        vec[j + inc] = temp;
                        vecIdx[j + inc] = idxTemp;
                    }
                    if (context.PopQuickSortChunk(out lo, out hi)) { continue; }
                    return;
                }
                else
                {   //-- pick a pivot...quicksort
                    // The middle is aligned to the stride, as in the ascending variant.
                    long middle = (lo + (int)((hi - lo) / inc / 2) * inc);
                    byte vlo = vec[lo], vmiddle = vec[middle], vhi = vec[hi];
                    long idxLo = vecIdx[lo], idxMmiddle = vecIdx[middle], idxHi = vecIdx[hi];
                    // The three samples are held in locals. The freed lo + inc slot will receive
                    // the median.
                    vec[middle] = vec[lo + inc];
                    vecIdx[middle] = vecIdx[lo + inc];
                    //-- sort lo, middle, high (as) + move middle 1 inc ahead of lo
                    if (vlo < vmiddle)
                    {
                        if (vmiddle < vhi) { vec[hi] = vlo; vec[lo] = vhi; vec[lo + inc] = vmiddle; vecIdx[hi] = idxLo; vecIdx[lo] = idxHi; vecIdx[lo + inc] = idxMmiddle; }
                        else {
                            if (vlo < vhi) { vec[lo] = vmiddle; vec[lo + inc] = vhi; vec[hi] = vlo; vecIdx[lo] = idxMmiddle; vecIdx[lo + inc] = idxHi; vecIdx[hi] = idxLo; }
                            else { vec[lo] = vmiddle; vec[lo + inc] = vlo; vecIdx[lo] = idxMmiddle; vecIdx[lo + inc] = idxLo; }
                        }
                    }
                    else if (vmiddle < vhi)
                    {
                        if (vlo < vhi) { vec[lo] = vhi; vec[lo + inc] = vlo; vec[hi] = vmiddle; vecIdx[lo] = idxHi; vecIdx[lo + inc] = idxLo; vecIdx[hi] = idxMmiddle; }
                        else { vec[hi] = vmiddle; vec[lo + inc] = vhi; vecIdx[hi] = idxMmiddle; vecIdx[lo + inc] = idxHi; }
                    }
                    else { vec[lo + inc] = vmiddle; vecIdx[lo + inc] = idxMmiddle; }
                    //-- sort lo + 1 ... hi - 1
                    i = lo + inc; var j = hi;
                    // Here vec[lo] is the largest of the three samples and vec[hi] the smallest.
                    // They bound the inner scans as sentinels for descending order.
                    var pivot = vec[lo + inc]; var idxPivot = vecIdx[lo + inc];
                    while (true)
                    {   //-- move lower... move upper... swap...
                        // The left scan skips values above the pivot and the right scan skips
                        // values below it. Both stop on equal values.
                        while (vec[i += inc] > pivot) { } while (vec[j -= inc] < pivot) { }
                        if (j < i) { break; }
                        var itemIndex = vec[i]; var idxTemp = vecIdx[i];
                        vec[i] = vec[j]; vec[j] = itemIndex;
                        vecIdx[i] = vecIdx[j]; vecIdx[j] = idxTemp;
                    }

                    // The pivot goes to j. Everything from lo to j - inc is >= pivot, and
                    // everything from i to hi is <= pivot.
                    vec[lo + inc] = vec[j]; vec[j] = pivot; // put the pivot in place
                    vecIdx[lo + inc] = vecIdx[j]; vecIdx[j] = idxPivot;

                    //-- push the bounds of the larger partition to the stack
                    //   and repeat sorting the smaller partition without sacrificing the call stack
                    if (hi - i + inc >= j - lo)
                    {
                        // The larger part is pushed and the loop continues on the smaller one,
                        // keeping the stack shallow.
                        context.PushQuickSortChunk(i, hi);
                        hi = j - inc;
                    }
                    else
                    {
                        context.PushQuickSortChunk(lo, j - inc);
                        lo = i;
                    }
                }
            }
        }


        /// <summary>
        /// Sorts the input vector in <paramref name="vec"/> in ascending order.
        /// (Uses explicit stack).
        /// </summary>
        /// <param name="vec">Vector to be sorted.</param>
        /// <param name="lo">starting index in <paramref name="vec"/>.</param>
        /// <param name="hi">last index to sort up to in <paramref name="vec"/>.</param>
        /// <param name="inc">increment for indices - stride.</param>
        public unsafe static void QuickSortAscST(sbyte* vec, long lo, long hi, long inc)
        {
            // Don't sort unless we have to.
            if (hi - lo < inc) { return; }

            long i;

            // The stack is reset per call, as in the byte variants.
            QuickSortThreadingContext context = QuickSortThreadingContext.Local;
            context.QuickSortChunksCount = 0;

            while (true)
            {
                // The insertion sort cutoff works the same way for signed values. Comparisons use
                // sbyte ordering, so negative values sort first.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {   // explicit sorting of small chunks: insertion sort
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        sbyte temp = vec[i];
                        var j = i - inc;
                        while (j >= lo && temp < vec[j])
                        {
                            vec[j + inc] = vec[j];
                            j -= inc;
                        }
                        vec[j + inc] = temp;
                    }
                    if (context.PopQuickSortChunk(out lo, out hi)) { continue; }
                    return;
                }
                else
                {   //-- pick a pivot...quicksort
                    // The middle is aligned to the stride. For example, lo = 3, hi = 15, inc = 3
                    // gives 3 + 2 * 3 = 9.
                    long middle = (lo + (int)((hi - lo) / inc / 2) * inc);
                    sbyte vlo = vec[lo], vmiddle = vec[middle], vhi = vec[hi];
                    // The middle slot takes the displaced lo + inc value. The three samples are
                    // already saved in locals.
                    vec[middle] = vec[lo + inc];
                    //-- sort lo, middle, high (as) + move middle 1 inc ahead of lo
                    if (vlo > vmiddle)
                    {
                        if (vlo > vhi)
                        {
                            if (vhi > vmiddle) { vec[hi] = vlo; vec[lo] = vmiddle; vec[lo + inc] = vhi; }
                            else { vec[hi] = vlo; vec[lo] = vhi; vec[lo + inc] = vmiddle; }
                        }
                        else { vec[lo] = vmiddle; vec[lo + inc] = vlo; }
                    }
                    else if (vmiddle > vhi)
                    {
                        vec[hi] = vmiddle;
                        if (vhi > vlo) { vec[lo + inc] = vhi; }
                        else { vec[lo + inc] = vlo; vec[lo] = vhi; }
                    }
                    else { vec[lo + inc] = vmiddle; }
                    //-- sort lo + 1 ... hi - 1
                    i = lo + inc; var j = hi;
                    // Here vec[lo] <= pivot <= vec[hi], and these ends stop the unguarded scans
                    // below.
                    var pivot = vec[lo + inc];
                    while (true)
                    {   //-- move lower... move upper... swap...
                        // The scans stop on equal values, which keeps duplicate runs from piling
                        // into one side.
                        while (vec[i += inc] < pivot) { } while (vec[j -= inc] > pivot) { }
                        if (j < i) { break; }
                        var itemIndex = vec[i];
                        vec[i] = vec[j]; vec[j] = itemIndex;
                    }

                    // j is the pivot's final position. The left part ends at j - inc, and the
                    // right part starts at i.
                    vec[lo + inc] = vec[j]; vec[j] = pivot; // put the pivot in place

                    //-- push the bounds of the larger partition to the stack
                    //   and repeat sorting the smaller partition without sacrificing the call stack
                    if (hi - i + inc >= j - lo)
                    {
                        // Pushing the larger part keeps the pending chunk count logarithmic.
                        context.PushQuickSortChunk(i, hi);
                        hi = j - inc;
                    }
                    else
                    {
                        context.PushQuickSortChunk(lo, j - inc);
                        lo = i;
                    }
                }
            }
        }




        /// <summary>
        /// Sorts the input vector in <paramref name="vec"/> in descending order.
        /// (Uses explicit stack).
        /// </summary>
        /// <param name="vec">Vector to be sorted.</param>
        /// <param name="lo">starting index in <paramref name="vec"/>.</param>
        /// <param name="hi">last index to sort up to in <paramref name="vec"/>.</param>
        /// <param name="inc">increment for indices - stride.</param>
        public unsafe static void QuickSortDescST(sbyte* vec, long lo, long hi, long inc)
        {
            // Don't sort unless we have to.
            if (hi - lo < inc) { return; }

            long i;

            // The stack is reset for this call.
            QuickSortThreadingContext context = QuickSortThreadingContext.Local;
            context.QuickSortChunksCount = 0;

            while (true)
            {
                // This is the same small-range cutoff, with descending insertion sort below.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {   // explicit sorting of small chunks: insertion sort
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        sbyte temp = vec[i];
                        var j = i - inc;
                        while (j >= lo && temp > vec[j])
                        {
                            vec[j + inc] = vec[j];
                            j -= inc;
                        }
                        vec[j + inc] = temp;
                    }
                    if (context.PopQuickSortChunk(out lo, out hi)) { continue; }
                    return;
                }
                else
                {   //-- pick a pivot...quicksort
                    // The middle is aligned to the stride, as above.
                    long middle = (lo + (int)((hi - lo) / inc / 2) * inc);
                    sbyte vlo = vec[lo], vmiddle = vec[middle], vhi = vec[hi];
                    // The lo + inc value refills the middle slot before the median is placed
                    // there.
                    vec[middle] = vec[lo + inc];
                    //-- sort lo, middle, high (as) + move middle 1 inc ahead of lo
                    if (vlo < vmiddle)
                    {
                        if (vmiddle < vhi) { vec[hi] = vlo; vec[lo] = vhi; vec[lo + inc] = vmiddle; }
                        else
                        {
                            if (vlo < vhi) { vec[lo] = vmiddle; vec[lo + inc] = vhi; vec[hi] = vlo; }
                            else { vec[lo] = vmiddle; vec[lo + inc] = vlo; }
                        }
                    }
                    else if (vmiddle < vhi)
                    {
                        if (vlo < vhi) { vec[lo] = vhi; vec[lo + inc] = vlo; vec[hi] = vmiddle; }
                        else { vec[hi] = vmiddle; vec[lo + inc] = vhi; }
                    }
                    else { vec[lo + inc] = vmiddle; }
                    //-- sort lo + 1 ... hi - 1
                    i = lo + inc; var j = hi;
                    // Here vec[lo] >= pivot >= vec[hi], which gives the sentinels for the
                    // descending scans.
                    var pivot = vec[lo + inc];
                    while (true)
                    {   //-- move lower... move upper... swap...
                        // The comparisons are reversed for descending order. The scans stop on
                        // equal values.
                        while (vec[i += inc] > pivot) { } while (vec[j -= inc] < pivot) { }
                        if (j < i) { break; }
                        var itemIndex = vec[i];
                        vec[i] = vec[j]; vec[j] = itemIndex;
                    }

                    // The pivot is placed at j. The left part holds values >= pivot.
                    vec[lo + inc] = vec[j]; vec[j] = pivot; // put the pivot in place

                    //-- push the bounds of the larger partition to the stack
                    //   and repeat sorting the smaller partition without sacrificing the call stack
                    if (hi - i + inc >= j - lo)
                    {
                        // The larger part is pushed and the smaller one is processed next.
                        context.PushQuickSortChunk(i, hi);
                        hi = j - inc;
                    }
                    else
                    {
                        context.PushQuickSortChunk(lo, j - inc);
                        lo = i;
                    }
                }
            }
        }


        /// <summary>
        /// Sorts the input vector in <paramref name="vec"/> in ascending order.
        /// (Uses explicit stack).
        /// </summary>
        /// <remarks>Logical vector is indexed. Additionally, the output vector will contain the indices
        /// which relate to the sorted values.</remarks>
        /// <param name="vec">Vector to be sorted.</param>
        /// <param name="vecIdx">Indices </param>
        /// <param name="lo">starting index in <paramref name="vec"/>.</param>
        /// <param name="hi">last index to sort up to in <paramref name="vec"/>.</param>
        /// <param name="inc">increment for indices - stride.</param>
        public unsafe static void QuickSortAscIDXST(sbyte* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Don't sort unless we have to.
            if (hi - lo < inc) { return; }

            long i;

            // The stack is reset for this call.
            QuickSortThreadingContext context = QuickSortThreadingContext.Local;
            context.QuickSortChunksCount = 0;

            while (true)
            {
                // This is the same cutoff as the unindexed ascending variant. Indices move
                // together with their values.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {   // explicit sorting of small chunks: insertion sort
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        // The index travels with its value, so vecIdx keeps pointing at each
                        // value's origin.
                        sbyte temp = vec[i]; long idxTemp = vecIdx[i];
                        var j = i - inc;
                        while (j >= lo && temp < vec[j])
                        {
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                            j -= inc;
                        }
                        vec[j + inc] = temp;
                        vecIdx[j + inc] = idxTemp;
                    }
                    if (context.PopQuickSortChunk(out lo, out hi)) { continue; }
                    return;
                }
                else
                {   //-- pick a pivot...quicksort
                    // The middle is aligned to the stride, as above.
                    long middle = (lo + (int)((hi - lo) / inc / 2) * inc);
                    sbyte vlo = vec[lo], vmiddle = vec[middle], vhi = vec[hi];
                    // The sample indices are saved alongside the sample values, so each
                    // median-of-three write can place the matching index.
                    long idxLo = vecIdx[lo], idxMmiddle = vecIdx[middle], idxHi = vecIdx[hi];
                    // The lo + inc value and its index fill the middle slot.
                    vec[middle] = vec[lo + inc];
                    vecIdx[middle] = vecIdx[lo + inc];
                    //-- sort lo, middle, high (as) + move middle 1 inc ahead of lo
                    if (vlo > vmiddle)
                    {
                        if (vlo > vhi)
                        {
                            if (vhi > vmiddle) { vec[hi] = vlo; vec[lo] = vmiddle; vec[lo + inc] = vhi; vecIdx[hi] = idxLo; vecIdx[lo] = idxMmiddle; vecIdx[lo + inc] = idxHi; }
                            else { vec[hi] = vlo; vec[lo] = vhi; vec[lo + inc] = vmiddle; vecIdx[hi] = idxLo; vecIdx[lo] = idxHi; vecIdx[lo + inc] = idxMmiddle; }
                        }
                        else { vec[lo] = vmiddle; vec[lo + inc] = vlo; vecIdx[lo] = idxMmiddle; vecIdx[lo + inc] = idxLo; }
                    }
                    else if (vmiddle > vhi)
                    {
                        vec[hi] = vmiddle; vecIdx[hi] = idxMmiddle;
                        if (vhi > vlo) { vec[lo + inc] = vhi; vecIdx[lo + inc] = idxHi; }
                        else { vec[lo + inc] = vlo; vec[lo] = vhi; vecIdx[lo + inc] = idxLo; vecIdx[lo] = idxHi; }
                    }
                    else { vec[lo + inc] = vmiddle; vecIdx[lo + inc] = idxMmiddle; }
                    //-- sort lo + 1 ... hi - 1
                    i = lo + inc; var j = hi;
                    // The pivot's index is held beside it until the pivot reaches its final slot.
                    var pivot = vec[lo + inc]; var idxPivot = vecIdx[lo + inc];
                    while (true)
                    {   //-- move lower... move upper... swap...
                        // Here vec[lo] and vec[hi] act as sentinels, and the scans stop on equal
                        // values.
                        while (vec[i += inc] < pivot) { } while (vec[j -= inc] > pivot) { }
                        if (j < i) { break; }
                        var itemIndex = vec[i]; var idxTemp = vecIdx[i];
                        vec[i] = vec[j]; vec[j] = itemIndex;
                        vecIdx[i] = vecIdx[j]; vecIdx[j] = idxTemp;
                    }

                    // The pivot and its index land at j together.
                    vec[lo + inc] = vec[j]; vec[j] = pivot; // put the pivot in place
                    vecIdx[lo + inc] = vecIdx[j]; vecIdx[j] = idxPivot;

                    //-- push the bounds of the larger partition to the stack
                    //   and repeat sorting the smaller partition without sacrificing the call stack
                    if (hi - i + inc >= j - lo)
                    {
                        // Pushing the larger part bounds the number of pending chunks.
                        context.PushQuickSortChunk(i, hi);
                        hi = j - inc;
                    }
                    else
                    {
                        context.PushQuickSortChunk(lo, j - inc);
                        lo = i;
                    }
                }
            }
        }
    }
}
