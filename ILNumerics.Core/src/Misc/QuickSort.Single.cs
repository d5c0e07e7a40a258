/*
 * Sorts a strided run of a short or float buffer in place, ascending or descending, and in the
 * index variants moves a parallel long buffer in lockstep with every value. Each routine is an
 * iterative quicksort. It takes a median of three, parks that pivot at lo + inc and partitions
 * around it. It then pushes the larger part onto the chunk stack of
 * QuickSortThreadingContext.Local and keeps working on the smaller part. Parts of at most
 * Settings.MinimumQuicksortLength elements are insertion sorted, after which the next chunk is
 * popped; the routine returns once the stack is empty. The float routines first pass the range to
 * a NaN helper that can change hi or end the sort, and every routine resets the stack count on
 * entry.
 */
namespace ILNumerics.Core.Misc
{
    public static partial class QuickSort
    {
        /// <summary>
        /// Sorts vec[lo], vec[lo+inc], ..., vec[hi] in descending order, with hi inclusive, and
        /// writes every moved value's vecIdx entry to the same offset, so vecIdx ends up permuted
        /// exactly like vec. The stepping assumes hi - lo is a multiple of inc. Short values cannot
        /// be NaN, so unlike the float routines there is no NaN pre-pass.
        /// </summary>
        public static unsafe void QuickSortDescIDXST(short* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // A gap smaller than one stride means at most one element, or hi below lo, so there is
            // nothing to order.
            if (hi - lo < inc) return;
            long i, j, mid;
            short temp;
            short pvt;
            short med, last;
            long idx_temp;
            long idx_lo, idx_mid, idx_hi;

            var ctx = QuickSortThreadingContext.Local;
             // Setting the count to zero empties this context's chunk stack, which serves as the
             // to-do list in place of recursion for the rest of the call.
             ctx.QuickSortChunksCount = 0;

            while (true)
            {
                // The chunk holds (hi - lo)/inc + 1 elements, so this test picks every chunk of at
                // most MinimumQuicksortLength elements; e.g. inc = 2, lo = 0, hi = 8 is 5 elements
                // and is insertion sorted whenever the threshold is 5 or more.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    /*------------------------------
                     * insertion sort                  
                     * (descending!)
                     *------------------------------*/
                    // start with second entry and move to start
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        idx_temp = vecIdx[i];
                        // Walks left and shifts each element smaller than pvt one stride to the
                        // right. Stopping on >= leaves equal values in their current order.
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            if (vec[j] >= pvt)
                                break;
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        vec[j + inc] = pvt;
                        vecIdx[j + inc] = idx_temp;
                    }
                    // A finished small chunk pulls the next pending range. A false result means no
                    // range is left, so the whole input is sorted.
                    if (!ctx.PopQuickSortChunk(out lo, out hi)) return;
                    continue;
                }
                /*----------------------------------
                 * quick sort: choose pivot
                 *---------------------------------*/
                mid = lo + (int)((hi - lo) / inc / 2) * inc;
                // sort lowest and highest element
                pvt = vec[lo];
                // mid lies on the stride grid because the gap is divided by inc before halving;
                // e.g. lo = 0, hi = 30, inc = 3 gives 30/3/2 = 5, so mid = 15. All three
                // candidates and their indices are read before any slot is written.
                med = vec[mid];
                last = vec[hi];
                idx_lo = vecIdx[lo];
                idx_mid = vecIdx[mid];
                idx_hi = vecIdx[hi];
                // lo + inc is about to receive the median, so its current element and index move
                // into the mid slot, whose value is already saved in med and idx_mid.
                vec[mid] = vec[lo + inc];
                vecIdx[mid] = vecIdx[lo + inc];
                // The branches put the largest of the three at lo, the median at lo + inc and the
                // smallest at hi. A branch leaves lo or hi unwritten when that slot already holds
                // the right value. E.g. pvt = 5, med = 9, last = 7 takes the pvt < last case:
                // vec[lo] = 9, vec[lo + inc] = 7, vec[hi] = 5.
                if (pvt < med)
                {
                    if (med < last)
                    {
                        vec[hi] = pvt;
                        vec[lo] = last;
                        vec[lo + inc] = med;
                        vecIdx[hi] = idx_lo;
                        vecIdx[lo] = idx_hi;
                        vecIdx[lo + inc] = idx_mid;
                    }
                    else if (pvt < last)
                    {
                        vec[lo] = med;
                        vec[lo + inc] = last;
                        vec[hi] = pvt;
                        vecIdx[lo] = idx_mid;
                        vecIdx[lo + inc] = idx_hi;
                        vecIdx[hi] = idx_lo;
                    }
                    else
                    {
                        vec[lo] = med;
                        vec[lo + inc] = pvt;
                        vecIdx[lo] = idx_mid;
                        vecIdx[lo + inc] = idx_lo;
                    }
                }
                else if (med < last)
                {
                    if (pvt < last)
                    {
                        vec[lo] = last;
                        vec[hi] = med;
                        vec[lo + inc] = pvt;
                        vecIdx[lo] = idx_hi;
                        vecIdx[hi] = idx_mid;
                        vecIdx[lo + inc] = idx_lo;
                    }
                    else
                    {
                        vec[hi] = med;
                        vec[lo + inc] = last;
                        vecIdx[hi] = idx_mid;
                        vecIdx[lo + inc] = idx_hi;
                    }
                }
                else
                {
                    // Here pvt >= med >= last, so lo and hi stay as they are and only the median
                    // goes to lo + inc.
                    vec[lo + inc] = med;
                    vecIdx[lo + inc] = idx_mid;
                }
                /*   now begin partitioning
                 *   pvt - pivot
                 * i: where up-scan stops (elem. less eq. pivot)
                 * j: where down-scan stops (elem greater eq. pivot)
                 */
                i = lo + inc;
                // Both scans start inside the ordered ends. vec[hi] <= pivot stops the up-scan,
                // and the pivot at lo + inc stops the down-scan, so neither scan needs a bounds
                // test.
                j = hi;

                pvt = vec[lo + inc];
                // idx_lo is reused to hold the pivot's index until the pivot reaches its final
                // slot.
                idx_lo = vecIdx[lo + inc];

                while (true)
                {
                    i = i + inc;
                    // In a descending sort, values above the pivot already belong on the left, so
                    // the up-scan skips them and stops on the first value <= pivot.
                    if (vec[i] > pvt)
                        continue;
                    // The down-scan skips values below the pivot and stops on one >= pivot, at the
                    // latest at lo + inc.
                    do
                    {
                        j -= inc;
                    } while (vec[j] < pvt);
                    if (j < i) // indexes crossing, j <= i - inc
                        break;
                    // Values equal to the pivot stop both scans and are swapped, so long runs of
                    // duplicates are split over both sides instead of piling onto one.
                    temp = vec[i];
                    idx_temp = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = idx_temp;
                }

                // vec[j] belongs on the left, so it swaps with the pivot parked at lo + inc. The
                // pivot lands at j, and idx_lo goes with it into vecIdx[j].
                vec[lo + inc] = vec[j];
                vec[j] = pvt;
                vecIdx[lo + inc] = vecIdx[j];
                vecIdx[j] = idx_lo;

                // hi - i + inc and j - lo are the stride-scaled sizes of the right part [i, hi]
                // and the left part [lo, j - inc], and the pivot at j is in neither. The larger
                // part is pushed and the loop continues on the smaller, which keeps the stack
                // logarithmic in the element count. E.g. lo = 0, j = 4, i = 5, hi = 20, inc = 1
                // gives 16 >= 4, so [5, 20] is pushed and hi becomes 3.
                if (hi - i + inc >= j - lo)
                {
                    ctx.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    ctx.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            }
        }

        //  -- ascending sort
        public static unsafe void QuickSortAscST(float* vec, long lo, long hi, long inc)
        {
            // Ascending float sort of vec[lo], vec[lo+inc], ..., vec[hi] without an index buffer;
            // a range of fewer than two elements returns at once.
            if (hi - lo < inc) return;
            long i, j, mid;
            float temp;
            float pvt;
            float med, last;

            // create a stack to allow internal sorting
            // while processing the lefover chunks
            var ctx = QuickSortThreadingContext.Local;
             ctx.QuickSortChunksCount = 0;

            // check for NaN input. Hop over when present.
            if (checkNaNAsc(lo, ref hi, inc, vec))
                return; // no finite numbers in vector

            //-- new, faster quicksort algorithm with less stack usage
            while (true)
            {
                // checkNaNAsc takes hi by ref, so from here on only the range it left is sorted.
                // Chunks within the threshold go to insertion sort.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    /*------------------------------
                     * insertion sort                  
                     *------------------------------*/
                    // start with second entry and move to start
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // Stopping at the first value <= pvt keeps equal values in order, so
                            // each small chunk is sorted stably.
                            if (vec[j] <= pvt)
                                break;
                            vec[j + inc] = vec[j];
                        }
                        vec[j + inc] = pvt;
                    }
                    // Every finished small chunk pops the next one, and the method returns when
                    // the stack is empty.
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                // choose median
                mid = lo + (int)((hi - lo) / inc / 2) * inc;

                // sort lowest and highest element
                pvt = vec[lo];
                med = vec[mid];
                last = vec[hi];
                // The old value at lo + inc is saved into the mid slot before lo + inc is
                // overwritten with the median.
                vec[mid] = vec[lo + inc];
                // The branches leave the smallest of the three at lo, the median at lo + inc and
                // the largest at hi. E.g. 5, 1, 3 takes pvt > last and then last > med, giving
                // vec[lo] = 1, vec[lo + inc] = 3, vec[hi] = 5.
                if (pvt > med)
                {
                    if (pvt > last)
                    {
                        if (last > med)
                        {
                            vec[hi] = pvt;
                            vec[lo] = med;
                            vec[lo + inc] = last;
                        }
                        else
                        {
                            vec[hi] = pvt;
                            vec[lo] = last;
                            vec[lo + inc] = med;
                        }
                    }
                    else
                    {
                        vec[lo] = med;
                        vec[lo + inc] = pvt;
                    }
                }
                else if (med > last)
                {
                    // med is the largest here, so it goes to hi in both sub-cases; lo is rewritten
                    // only when last is smaller than pvt.
                    vec[hi] = med;
                    if (last > pvt)
                    {
                        vec[lo + inc] = last;
                    }
                    else
                    {
                        vec[lo + inc] = pvt;
                        vec[lo] = last;
                    }
                }
                else
                {
                    // pvt <= med <= last is already in order, so only the median moves to lo +
                    // inc.
                    vec[lo + inc] = med;
                }

                /*
                 * now begin partitioning
                 *   pvt - pivot
                 * i: where up-scan stops (elem. greater eq. pivot)
                 * j: where down-scan stops (elem less eq. pivot)
                 */
                i = lo + inc;
                // The largest of the three at hi stops the up-scan, and the pivot at lo + inc
                // stops the down-scan, which is why the median-of-three arrangement must come
                // first.
                j = hi;

                pvt = vec[lo + inc];
                while (true)
                {
                    i = i + inc;
                    // Smaller values stay left; the up-scan stops on any value >= pivot.
                    if (vec[i] < pvt)
                        continue;
                    // The down-scan leaves larger values on the right and stops on a value <=
                    // pivot.
                    do
                    {
                        j -= inc;
                    } while (vec[j] > pvt);
                    if (j < i) // indexes crossing, j <= i - inc
                        break;
                    temp = vec[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                }

                // The pivot swaps with the last left-side value, which leaves it between the two
                // parts at j.
                vec[lo + inc] = vec[j];
                vec[j] = pvt;

                // The larger part is pushed and the smaller one is processed next, so pending
                // chunks on the stack stay few.
                if (hi - i + inc >= j - lo)
                {
                    ctx.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    ctx.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            }
        }




        //  -- descending sort
        public static unsafe void QuickSortDescST(float* vec, long lo, long hi, long inc)
        {
            // Descending float sort without an index buffer. It mirrors QuickSortAscST with every
            // comparison reversed, so the largest value ends at lo.
            if (hi - lo < inc) return;
            long i, j, mid;
            float temp;
            float pvt;
            float med, last;

            // create a stack to allow internal sorting
            // while processing the lefover chunks
            var ctx = QuickSortThreadingContext.Local;
             ctx.QuickSortChunksCount = 0;

            // check for NaN input. Hop over when present.
            if (checkNaNDesc(lo, ref hi, inc, vec))
                return; // no finite numbers in vector

            //-- new, faster quicksort algorithm with less stack usage
            while (true)
            {
                // hi may have been changed by checkNaNDesc, which takes it by ref. The threshold
                // test counts elements as (hi - lo)/inc + 1.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    /*------------------------------
                     * insertion sort                  
                     * (descending!)
                     *------------------------------*/
                    // start with second entry and move to start
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // Values smaller than pvt shift right, and the scan stops on one >=
                            // pvt, which keeps equal values in order.
                            if (vec[j] >= pvt)
                                break;
                            vec[j + inc] = vec[j];
                        }
                        vec[j + inc] = pvt;
                    }
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                // choose median
                mid = lo + (int)((hi - lo) / inc / 2) * inc;

                // sort lowest and highest element
                pvt = vec[lo];
                med = vec[mid];
                last = vec[hi];
                vec[mid] = vec[lo + inc];
                // Largest goes to lo, median to lo + inc, smallest to hi. E.g. pvt = 2, med = 8,
                // last = 5 takes the pvt < last case: vec[lo] = 8, vec[lo + inc] = 5, vec[hi] = 2.
                if (pvt < med)
                {
                    if (med < last)
                    {
                        vec[hi] = pvt;
                        vec[lo] = last;
                        vec[lo + inc] = med;
                    }
                    else if (pvt < last)
                    {
                        vec[lo] = med;
                        vec[lo + inc] = last;
                        vec[hi] = pvt;
                    }
                    else
                    {
                        vec[lo] = med;
                        vec[lo + inc] = pvt;
                    }
                }
                else if (med < last)
                {
                    if (pvt < last)
                    {
                        vec[lo] = last;
                        vec[hi] = med;
                        vec[lo + inc] = pvt;
                    }
                    else
                    {
                        vec[hi] = med;
                        vec[lo + inc] = last;
                    }
                }
                else
                {
                    // pvt >= med >= last already, so only the median moves.
                    vec[lo + inc] = med;
                }

                /*
                 * now begin partitioning
                 *   pvt - pivot
                 * i: where up-scan stops (elem. less eq. pivot)
                 * j: where down-scan stops (elem greater eq. pivot)
                 */
                i = lo + inc;
                j = hi;

                // vec[hi], the smallest of the three, stops the up-scan, and the pivot stops the
                // down-scan.
                pvt = vec[lo + inc];
                while (true)
                {
                    i = i + inc;
                    // Values above the pivot stay on the left.
                    if (vec[i] > pvt)
                        continue;
                    do
                    {
                        j -= inc;
                    } while (vec[j] < pvt);
                    if (j < i) // indexes crossing, j <= i - inc
                        break;
                    temp = vec[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                }

                // The pivot trades places with vec[j], its final slot between the parts.
                vec[lo + inc] = vec[j];
                vec[j] = pvt;

                // Same split rule as the other routines: the part with more elements is pushed and
                // the smaller one is continued.
                if (hi - i + inc >= j - lo)
                {
                    ctx.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    ctx.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            }
        }



        // -- ascending sort with index vector
        //     this routine is completely recursion - free
        public static unsafe void QuickSortAscIDXST(float* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Fewer than two elements need no sorting and no stack setup.
            if (hi - lo < inc) return;
            long i, j, mid;
            float temp;
            long idx_temp;
            float pvt;
            float med, last;
            long idx_lo, idx_mid, idx_hi;

            // create a stack to allow internal sorting
            // while processing the lefover chunks
            var ctx = QuickSortThreadingContext.Local;
             ctx.QuickSortChunksCount = 0;

            // check for NaN input. Hop over when present.
            if (checkNaNIDXAsc(lo, ref hi, inc, vecIdx, vec))
                return; // no finite numbers in vector

            //-- new, faster quicksort algorithm with less stack usage
            while (true)
            {
                // After the NaN helper, which receives both buffers and hi by ref, chunks within
                // the threshold are insertion sorted with vec and vecIdx shifted together.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    /*------------------------------
                     * insertion sort                  
                     *------------------------------*/
                    // start with second entry and move to start
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        idx_temp = vecIdx[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // Stopping on <= keeps equal values, and so their indices, in their
                            // current relative order.
                            if (vec[j] <= pvt)
                                break;
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        vec[j + inc] = pvt;
                        vecIdx[j + inc] = idx_temp;
                    }
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                // choose median
                mid = lo + (int)((hi - lo) / inc / 2) * inc;

                // sort lowest and highest element
                pvt = vec[lo];
                med = vec[mid];
                last = vec[hi];
                // The three indices are saved alongside the values, because the mid and lo + inc
                // slots are overwritten before the arrangement.
                idx_lo = vecIdx[lo];
                idx_mid = vecIdx[mid];
                idx_hi = vecIdx[hi];
                vec[mid] = vec[lo + inc];
                vecIdx[mid] = vecIdx[lo + inc];
                // Smallest at lo, median at lo + inc and largest at hi, each with its own index.
                // E.g. values 4, 9, 6 take the med > last branch with last > pvt: vec[hi] = 9,
                // vec[lo + inc] = 6, and vec[lo] keeps 4 with idx_lo.
                if (pvt > med)
                {
                    if (pvt > last)
                    {
                        if (last > med)
                        {
                            vec[hi] = pvt;
                            vec[lo] = med;
                            vec[lo + inc] = last;
                            vecIdx[hi] = idx_lo;
                            vecIdx[lo] = idx_mid;
                            vecIdx[lo + inc] = idx_hi;
                        }
                        else
                        {
                            vec[hi] = pvt;
                            vec[lo] = last;
                            vec[lo + inc] = med;
                            vecIdx[hi] = idx_lo;
                            vecIdx[lo] = idx_hi;
                            vecIdx[lo + inc] = idx_mid;
                        }
                    }
                    else
                    {
                        vec[lo] = med;
                        vec[lo + inc] = pvt;
                        vecIdx[lo] = idx_mid;
                        vecIdx[lo + inc] = idx_lo;
                    }
                }
                else if (med > last)
                {
                    // med is the largest here, so it and idx_mid go to hi in both sub-cases.
                    vec[hi] = med;
                    vecIdx[hi] = idx_mid;
                    if (last > pvt)
                    {
                        vec[lo + inc] = last;
                        vecIdx[lo + inc] = idx_hi;
                    }
                    else
                    {
                        vec[lo + inc] = pvt;
                        vec[lo] = last;
                        vecIdx[lo + inc] = idx_lo;
                        vecIdx[lo] = idx_hi;
                    }
                }
                else
                {
                    vec[lo + inc] = med;
                    vecIdx[lo + inc] = idx_mid;
                }
                /*   now begin partitioning
                 *   pvt - pivot
                 * i: where up-scan stops (elem. greater eq. pivot)
                 * j: where down-scan stops (elem less eq. pivot)
                 */
                i = lo + inc;
                j = hi;

                pvt = vec[lo + inc];
                // idx_lo now carries the pivot's index until the pivot is placed at j.
                idx_lo = vecIdx[lo + inc];

                while (true)
                {
                    i = i + inc;
                    // Smaller values stay left; equal ones stop the scan and get swapped along
                    // with their indices.
                    if (vec[i] < pvt)
                        continue;
                    do
                    {
                        j -= inc;
                    } while (vec[j] > pvt);
                    if (j < i) // indexes crossing, j <= i - inc
                        break;
                    temp = vec[i];
                    idx_temp = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = idx_temp;
                }

                // The pivot and its index move to j, and the left-side element from j fills lo +
                // inc.
                vec[lo + inc] = vec[j];
                vec[j] = pvt;
                vecIdx[lo + inc] = vecIdx[j];
                vecIdx[j] = idx_lo;

                // Pushing the larger part keeps the pending stack short; each popped range is
                // sorted later with the same index bookkeeping.
                if (hi - i + inc >= j - lo)
                {
                    ctx.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    ctx.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            }
        }


        /// <summary>
        /// Descending float sort that moves vecIdx in lockstep with vec, with hi inclusive and inc
        /// as the stride. checkNaNIDXDesc runs first and can change hi or end the sort.
        /// </summary>
        public static unsafe void QuickSortDescIDXST(float* vec, long* vecIdx,
                                                    long lo, long hi, long inc)
        {
            // Fewer than two elements return at once.
            if (hi - lo < inc) return;
            long i, j, mid;
            float temp;
            long idx_temp;
            float pvt;
            float med, last;
            long idx_lo, idx_mid, idx_hi;

            // create a stack to allow internal sorting
            // while processing the lefover chunks
            var ctx = QuickSortThreadingContext.Local;
             ctx.QuickSortChunksCount = 0;

            // check for NaN input. Hop over when present.
            if (checkNaNIDXDesc(lo, ref hi, inc, vecIdx, vec))
                return; // no finite numbers in vector

            //-- new, faster quicksort algorithm with less stack usage
            while (true)
            {
                // This insertion sort is descending even though its banner doesn't say so: it
                // shifts values smaller than pvt right.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    /*------------------------------
                     * insertion sort                  
                     *------------------------------*/
                    // start with second entry and move to start
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        idx_temp = vecIdx[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // Breaking on >= keeps equal values, and so their indices, in their
                            // current order.
                            if (vec[j] >= pvt)
                                break;
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        vec[j + inc] = pvt;
                        vecIdx[j + inc] = idx_temp;
                    }
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                // choose median
                mid = lo + (int)((hi - lo) / inc / 2) * inc;

                // sort lowest and highest element
                pvt = vec[lo];
                med = vec[mid];
                last = vec[hi];
                // All three indices are saved first, since mid and lo + inc are overwritten next.
                idx_lo = vecIdx[lo];
                idx_mid = vecIdx[mid];
                idx_hi = vecIdx[hi];
                vec[mid] = vec[lo + inc];
                vecIdx[mid] = vecIdx[lo + inc];
                // Largest with its index to lo, median to lo + inc, smallest to hi. E.g. 3, 1, 7
                // takes the med < last branch with pvt < last: vec[lo] = 7, vec[hi] = 1, vec[lo +
                // inc] = 3.
                if (pvt < med)
                {
                    if (med < last)
                    {
                        vec[hi] = pvt;
                        vec[lo] = last;
                        vec[lo + inc] = med;
                        vecIdx[hi] = idx_lo;
                        vecIdx[lo] = idx_hi;
                        vecIdx[lo + inc] = idx_mid;
                    }
                    else if (pvt < last)
                    {
                        vec[lo] = med;
                        vec[lo + inc] = last;
                        vec[hi] = pvt;
                        vecIdx[lo] = idx_mid;
                        vecIdx[lo + inc] = idx_hi;
                        vecIdx[hi] = idx_lo;
                    }
                    else
                    {
                        vec[lo] = med;
                        vec[lo + inc] = pvt;
                        vecIdx[lo] = idx_mid;
                        vecIdx[lo + inc] = idx_lo;
                    }
                }
                else if (med < last)
                {
                    if (pvt < last)
                    {
                        vec[lo] = last;
                        vec[hi] = med;
                        vec[lo + inc] = pvt;
                        vecIdx[lo] = idx_hi;
                        vecIdx[hi] = idx_mid;
                        vecIdx[lo + inc] = idx_lo;
                    }
                    else
                    {
                        vec[hi] = med;
                        vec[lo + inc] = last;
                        vecIdx[hi] = idx_mid;
                        vecIdx[lo + inc] = idx_hi;
                    }
                }
                else
                {
                    vec[lo + inc] = med;
                    vecIdx[lo + inc] = idx_mid;
                }
                /*   now begin partitioning
                 *   pvt - pivot
                 * i: where up-scan stops (elem. less eq. pivot)
                 * j: where down-scan stops (elem greater eq. pivot)
                 */
                i = lo + inc;
                j = hi;

                pvt = vec[lo + inc];
                // idx_lo is repurposed to carry the pivot's index through partitioning.
                idx_lo = vecIdx[lo + inc];

                while (true)
                {
                    i = i + inc;
                    // Values greater than the pivot stay left; the smallest of the three at hi
                    // stops this scan.
                    if (vec[i] > pvt)
                        continue;
                    do
                    {
                        j -= inc;
                    } while (vec[j] < pvt);
                    if (j < i) // indexes crossing, j <= i - inc
                        break;
                    temp = vec[i];
                    idx_temp = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = idx_temp;
                }

                // The pivot and its saved index settle at j, between the two parts.
                vec[lo + inc] = vec[j];
                vec[j] = pvt;
                vecIdx[lo + inc] = vecIdx[j];
                vecIdx[j] = idx_lo;

                // The larger part goes on the stack and the smaller is sorted next; the routine
                // ends when a pop finds nothing left.
                if (hi - i + inc >= j - lo)
                {
                    ctx.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    ctx.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            }
        }
    }
}
