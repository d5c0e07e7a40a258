/*
 * Sorts complex values in place with an iterative quicksort over every inc-th element from offset
 * lo to offset hi, in ascending or descending order, and can carry a parallel long index array
 * along with each move. Each method first empties the chunk stack of the
 * QuickSortThreadingContext.Local object, then lets a checkNaN helper lower hi or end the call. It
 * then loops: a segment longer than MinimumQuicksortLength elements is split around a
 * median-of-three pivot, the larger part is pushed onto the context's stack, and the smaller part
 * is processed next. A segment of that length or less is finished with insertion sort, and then
 * the next chunk is popped; the call returns once a pop finds the stack empty.
 */
using ILNumerics;

namespace ILNumerics.Core.Misc
{
    public static partial class QuickSort
    {
        /// <summary>
        /// The code reads and writes only vec[lo], vec[lo + inc] and so on up to vec[hi], so lo and
        /// hi are inclusive element offsets and every step moves by inc.
        /// </summary>
        public static unsafe void QuickSortAscST(complex* vec, long lo, long hi, long inc)
        {
            // With fewer than two elements there is nothing to order; for example lo = hi returns
            // here.
            if ((hi - lo) < inc) return;
            long i, j;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            // The chunk stack is emptied first so that PopQuickSortChunk below only returns ranges
            // pushed during this call.
            ctx.QuickSortChunksCount = 0;
            // The helper receives hi by reference and may lower it, so all later steps work on the
            // possibly shortened range; a true result ends the sort right away.
            if (checkNaNAsc(lo, ref hi, inc, vec))
                return;
        // This is the loop head for every segment. A segment has (hi - lo) / inc + 1 elements, so
        // with MinimumQuicksortLength 8 and inc 1 a nine-element segment (hi - lo = 8) is
        // partitioned, while an eight-element one goes to insertion sort.
        label_qsasc:
            if ((hi - lo) < (ILNumerics.Settings.MinimumQuicksortLength * inc))
                // jump to insertion sort
                goto label_inssortasc;
            // The middle is found by element count rather than raw offset so it stays on the
            // stride: lo = 0, hi = 20, inc = 2 gives 20 / 2 / 2 = 5 and i = 10, the sixth of
            // eleven elements.
            i = lo + (int)((hi - lo) / inc / 2) * inc;
            complex tmp_lo, tmp_i, tmp_hi, a, t, k;
            // sort first, middle and last element
            tmp_lo = vec[lo];                                       // buffer first element
            tmp_i = vec[i];                                         // buffer middle element
            tmp_hi = vec[hi];                                       // buffer last element
            // All three samples are buffered before any write, so the branches below can store
            // them in any order. The second element is parked in the middle slot because lo + inc
            // is about to receive the pivot.
            vec[i] = vec[lo + inc];                                 // save second element to middle
            // After these branches vec[lo] holds the smallest sample, vec[lo + inc] the median and
            // vec[hi] the largest. For example, samples 5, 1, 3 (lo, middle, hi) take the tmp_hi >
            // tmp_i path and end as 1, 3, 5.
            if (tmp_lo > tmp_i)
            {
                if (tmp_lo > tmp_hi)
                {
                    if (tmp_hi > tmp_i)
                    {
                        vec[hi] = tmp_lo;
                        vec[lo] = tmp_i;
                        vec[lo + inc] = tmp_hi;
                    }
                    else
                    {
                        vec[hi] = tmp_lo;
                        vec[lo] = tmp_hi;
                        vec[lo + inc] = tmp_i;
                    }
                }
                else
                {
                    vec[lo] = tmp_i;
                    vec[lo + inc] = tmp_lo;
                }
            }
            else
            {
                if (tmp_i > tmp_hi)
                {
                    vec[hi] = tmp_i;

                    if (tmp_hi > tmp_lo)
                    {
                        vec[lo + inc] = tmp_hi;
                    }
                    else
                    {
                        vec[lo + inc] = tmp_lo;
                        vec[lo] = tmp_hi;
                    }
                }
                else
                {
                    vec[lo + inc] = tmp_i;
                }
            }
            // Both scans step before they compare, so the first positions tested are lo + 2*inc
            // and hi - inc; vec[lo] and vec[hi] already sit on their correct sides.
            i = lo + inc;
            j = hi;
            k = vec[lo + inc];
            while (true)
            {
                // These scans have no bounds checks. vec[hi] is not less than k, so the upward
                // scan stops at hi at the latest, and the pivot at lo + inc stops the downward
                // scan.
                while (vec[i += inc] < k) { }
                while (vec[j -= inc] > k) { }
                // Once the scans cross, the scanned positions below i hold values not greater than
                // k and those above j hold values not less than k.
                if (j < i)
                    break;                                              // pivot reached! 
                // exchange i and j:
                t = vec[i];
                vec[i] = vec[j];
                vec[j] = t;
            }  
            // save pivot
            vec[lo + inc] = vec[j];
            // The pivot moves from lo + inc to j, which is its final place, and the element that
            // was at j (not greater than k) fills the vacated slot in the left part.
            vec[j] = k;
            // save new boundaries of right hand part in buffer
            if ((hi - i + inc) >= (j - lo))
            {
                // push [i, hi] to stack
                ctx.PushQuickSortChunk(i, hi);
                // Here the right range [i, hi] has at least as many elements as the left range
                // [lo, j - inc], since the test compares (hi - i + inc) with (j - lo), both equal
                // to counts times inc. Pushing the larger range and continuing with the smaller
                // one keeps the chunk stack short.
                hi = j - inc;
            }
            else
            {
                // push [lo, j - inc] to stack
                ctx.PushQuickSortChunk(lo, j - inc);
                // The left range was larger, so it waits on the stack and the right range is
                // sorted next.
                lo = i;
            }
            // The loop restarts with the narrowed range while the other range waits on the
            // context's stack.
            goto label_qsasc;
        // Insertion sort of the current short segment: each element is lifted out, larger
        // predecessors shift up one stride, and the element drops into the gap. The enclosing
        // while never repeats, because both of its paths leave it.
        label_inssortasc:
            while (true)
            {
                for (j = lo + inc; j <= hi; j += inc)
                {
                    a = vec[j];
                    for (i = j - inc; i >= lo; i -= inc)
                    {
                        t = vec[i];
                        // Stopping at t <= a leaves equal elements in their existing order.
                        if (t <= a)
                            break;
                        vec[i + inc] = t;
                    }
                    // If the scan ran past lo, i equals lo - inc here and the element lands at lo.
                    vec[i + inc] = a;
                }
                // A popped chunk goes back to the loop head, where it may be partitioned again or
                // insertion-sorted; an empty stack ends the call.
                if (!ctx.PopQuickSortChunk(out lo, out hi))
                    return;
                goto label_qsasc;
            }
        }

        /// <summary>
        /// This mirrors QuickSortAscST with every comparison reversed, producing descending order;
        /// strides, the median step and stack handling follow the same pattern.
        /// </summary>
        public static unsafe void QuickSortDescST(complex* vec, long lo, long hi, long inc)
        {
            if ((hi - lo) < inc) return;
            long i, j;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0;
            // The descending helper is called instead; it may likewise lower hi or end the sort.
            if (checkNaNDesc(lo, ref hi, inc, vec))
                return;
        label_qsasc:
            if ((hi - lo) < (ILNumerics.Settings.MinimumQuicksortLength * inc))
                // jump to insertion sort
                goto label_inssortasc;
            i = lo + (int)((hi - lo) / inc / 2L) * inc;
            complex tmp_lo, tmp_i, tmp_hi, a, t, k;
            // sort first, middle and last element
            tmp_lo = vec[lo];                                       // buffer first element
            tmp_i = vec[i];                                         // buffer middle element
            tmp_hi = vec[hi];                                       // buffer last element
            vec[i] = vec[lo + inc];                                 // save second element to middle
            // The ordering is inverted here: vec[lo] receives the largest sample, vec[lo + inc]
            // the median and vec[hi] the smallest. Samples 1, 5, 3 reach the tmp_lo < tmp_hi
            // branch and end as 5, 3, 1.
            if (tmp_lo < tmp_i)
            {
                if (tmp_i < tmp_hi)
                {
                    vec[hi] = tmp_lo;
                    vec[lo] = tmp_hi;
                    vec[lo + inc] = tmp_i;
                }
                else if (tmp_lo < tmp_hi)
                {
                    vec[lo] = tmp_i;
                    vec[lo + inc] = tmp_hi;
                    vec[hi] = tmp_lo;
                }
                else
                {
                    vec[lo] = tmp_i;
                    vec[lo + inc] = tmp_lo;
                }
            }
            else
            {
                if (tmp_i < tmp_hi)
                {
                    if (tmp_lo < tmp_hi)
                    {
                        vec[lo] = tmp_hi;
                        vec[hi] = tmp_i;
                        vec[lo + inc] = tmp_lo;
                    }
                    else
                    {
                        vec[hi] = tmp_i;
                        vec[lo + inc] = tmp_hi;
                    }
                }
                else
                {
                    vec[lo + inc] = tmp_i;
                }
            }
            i = lo + inc;
            j = hi;
            k = vec[lo + inc];
            while (true)
            {
                // vec[hi] is not greater than k and the pivot at lo + inc equals it, so these
                // unchecked scans stay inside the range just as in the ascending sort.
                while (vec[i += inc] > k) { }
                while (vec[j -= inc] < k) { }
                if (j < i)
                    break;                                              // pivot reached! 
                // exchange i and j:
                t = vec[i];
                vec[i] = vec[j];
                vec[j] = t;
            }  
            // save pivot
            vec[lo + inc] = vec[j];
            vec[j] = k;
            // save new boundaries of right hand part in buffer
            if ((hi - i + inc) >= (j - lo))
            {
                // push [i, hi] to stack
                ctx.PushQuickSortChunk(i, hi);
                // This uses the same size rule as the ascending sort, but here the left range
                // holds the values not smaller than the pivot.
                hi = j - inc;
            }
            else
            {
                // push [lo, j - inc] to stack
                ctx.PushQuickSortChunk(lo, j - inc);
                lo = i;
            }
            goto label_qsasc;
        label_inssortasc:
            while (true)
            {
                for (j = lo + inc; j <= hi; j += inc)
                {
                    a = vec[j];
                    for (i = j - inc; i >= lo; i -= inc)
                    {
                        t = vec[i];
                        // Stopping at t >= a keeps equal elements in their existing order while
                        // building a descending run.
                        if (t >= a)
                            break;
                        vec[i + inc] = t;
                    }
                    vec[i + inc] = a;
                }
                if (!ctx.PopQuickSortChunk(out lo, out hi))
                    return;
                goto label_qsasc;
            }
        }

        /// <summary>
        /// This is the ascending sort with every move of vec repeated on vecIdx at the same offset,
        /// so afterwards vecIdx[p] holds the index value that travelled with the element now at
        /// vec[p]. vecIdx is addressed with the same lo, hi and inc.
        /// </summary>
        public static unsafe void QuickSortAscIDXST(complex* vec, long* vecIdx, long lo, long hi, long inc)
        {
            if ((hi - lo) < inc) return;
            long i, j, sj, sk;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0;
            // Both arrays go to the helper, which may lower hi or end the sort, as in the other
            // variants.
            if (checkNaNIDXAsc(lo, ref hi, inc, vecIdx, vec))
                return;
        label_qsasc:
            if ((hi - lo) < (ILNumerics.Settings.MinimumQuicksortLength * inc))
                // jump to insertion sort
                goto label_inssortasc;
            i = lo + (int)((hi - lo) / inc / 2) * inc;
            // sort first, middle and last element
            complex tmp_lo, tmp_i, tmp_hi, a, t, k;
            // The index values of the three samples are buffered with them, so each branch below
            // applies the same permutation to both arrays.
            long stmp_lo, stmp_i, stmp_hi;
            tmp_lo = vec[lo];                                       // buffer first element
            tmp_i = vec[i];                                         // buffer middle element
            tmp_hi = vec[hi];                                       // buffer last element
            stmp_lo = vecIdx[lo];
            stmp_i = vecIdx[i];
            stmp_hi = vecIdx[hi];
            vec[i] = vec[lo + inc];                                 // save second element to middle
            vecIdx[i] = vecIdx[lo + inc];
            if (tmp_lo > tmp_i)
            {
                if (tmp_lo > tmp_hi)
                {
                    if (tmp_hi > tmp_i)
                    {
                        vec[hi] = tmp_lo;
                        vec[lo] = tmp_i;
                        vec[lo + inc] = tmp_hi;
                        vecIdx[hi] = stmp_lo;
                        vecIdx[lo] = stmp_i;
                        vecIdx[lo + inc] = stmp_hi;
                    }
                    else
                    {
                        vec[hi] = tmp_lo;
                        vec[lo] = tmp_hi;
                        vec[lo + inc] = tmp_i;
                        vecIdx[hi] = stmp_lo;
                        vecIdx[lo] = stmp_hi;
                        vecIdx[lo + inc] = stmp_i;
                    }
                }
                else
                {
                    vec[lo] = tmp_i;
                    vec[lo + inc] = tmp_lo;
                    vecIdx[lo] = stmp_i;
                    vecIdx[lo + inc] = stmp_lo;
                }
            }
            else
            {
                if (tmp_i > tmp_hi)
                {
                    vec[hi] = tmp_i;
                    vecIdx[hi] = stmp_i;
                    if (tmp_hi > tmp_lo)
                    {
                        vec[lo + inc] = tmp_hi;
                        vecIdx[lo + inc] = stmp_hi;
                    }
                    else
                    {
                        vec[lo + inc] = tmp_lo;
                        vec[lo] = tmp_hi;
                        vecIdx[lo + inc] = stmp_lo;
                        vecIdx[lo] = stmp_hi;
                    }
                }
                else
                {
                    vec[lo + inc] = tmp_i;
                    vecIdx[lo + inc] = stmp_i;
                }
            }
            i = lo + inc;
            j = hi;
            k = vec[lo + inc];
            // sk keeps the pivot's index value so it can follow the pivot to its final slot after
            // partitioning.
            sk = vecIdx[lo + inc];
            while (true)
            {
                while (vec[i += inc] < k) { }
                while (vec[j -= inc] > k) { }
                if (j < i)
                    break;                                              // pivot reached! 
                // exchange i and j:
                t = vec[i];
                // stmp_lo is no longer needed after the median step, so it serves as the swap
                // temporary for the index array.
                stmp_lo = vecIdx[i];
                vec[i] = vec[j];
                vec[j] = t;
                vecIdx[i] = vecIdx[j];
                vecIdx[j] = stmp_lo;
            }  
            // save pivot
            vec[lo + inc] = vec[j];
            // Both arrays move in step: the element at j and its index value go to lo + inc, and
            // the pivot with sk lands at j.
            vecIdx[lo + inc] = vecIdx[j];
            vec[j] = k;
            vecIdx[j] = sk;
            // save new boundaries of right hand part in buffer
            if ((hi - i + inc) >= (j - lo))
            {
                // push right partition to stack
                ctx.PushQuickSortChunk(i, hi);
                // current part is now the left one
                hi = j - inc;
            }
            else
            {
                // push left partition to stack
                ctx.PushQuickSortChunk(lo, j - inc);
                // current part is now the right one
                lo = i;
            }
            goto label_qsasc;
        label_inssortasc:
            while (true)
            {
                for (j = lo + inc; j <= hi; j += inc)
                {
                    a = vec[j];
                    // sj carries the index value of the element being inserted, and every shift of
                    // vec is repeated on vecIdx.
                    sj = vecIdx[j];
                    for (i = j - inc; i >= lo; i -= inc)
                    {
                        t = vec[i];
                        if (t <= a)
                            break;
                        vec[i + inc] = t;
                        vecIdx[i + inc] = vecIdx[i];
                    }
                    vec[i + inc] = a;
                    vecIdx[i + inc] = sj;
                }
                if (!ctx.PopQuickSortChunk(out lo, out hi))
                    return;
                goto label_qsasc;
            }
        }

        /// <summary>
        /// This is the descending counterpart of QuickSortAscIDXST: comparisons are reversed as in
        /// QuickSortDescST, and every value move is mirrored in vecIdx.
        /// </summary>
        public static unsafe void QuickSortDescIDXST(complex* vec, long* vecIdx, long lo, long hi, long inc)
        {
            if ((hi - lo) < inc) return;
            long i, j, sj, sk;
            QuickSortThreadingContext ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0;
            if (checkNaNIDXDesc(lo, ref hi, inc, vecIdx, vec))
                return;
        label_qsasc:
            if ((hi - lo) < ILNumerics.Settings.MinimumQuicksortLength * inc)
                // jump to insertion sort
                goto label_inssortasc;
            i = lo + (int)((hi - lo) / inc / 2) * inc;
            // sort first, middle and last element
            complex tmp_lo, tmp_i, tmp_hi, a, t, k;
            long stmp_lo, stmp_i, stmp_hi;
            tmp_lo = vec[lo];                                       // buffer first element
            tmp_i = vec[i];                                         // buffer middle element
            tmp_hi = vec[hi];                                       // buffer last element
            stmp_lo = vecIdx[lo];
            stmp_i = vecIdx[i];
            stmp_hi = vecIdx[hi];
            vec[i] = vec[lo + inc];                                 // save second element to middle
            vecIdx[i] = vecIdx[lo + inc];
            // Samples 2, 2, 7 fall to the else branch and then to tmp_lo < tmp_hi, ending as 7, 2,
            // 2 with their index values moved along.
            if (tmp_lo < tmp_i)
            {
                if (tmp_i < tmp_hi)
                {
                    vec[hi] = tmp_lo;
                    vec[lo] = tmp_hi;
                    vec[lo + inc] = tmp_i;
                    vecIdx[hi] = stmp_lo;
                    vecIdx[lo] = stmp_hi;
                    vecIdx[lo + inc] = stmp_i;
                }
                else if (tmp_lo < tmp_hi)
                {
                    vec[lo] = tmp_i;
                    vec[lo + inc] = tmp_hi;
                    vec[hi] = tmp_lo;
                    vecIdx[lo] = stmp_i;
                    vecIdx[lo + inc] = stmp_hi;
                    vecIdx[hi] = stmp_lo;
                }
                else
                {
                    vec[lo] = tmp_i;
                    vec[lo + inc] = tmp_lo;
                    vecIdx[lo] = stmp_i;
                    vecIdx[lo + inc] = stmp_lo;
                }
            }
            else
            {
                if (tmp_i < tmp_hi)
                {
                    if (tmp_lo < tmp_hi)
                    {
                        vec[lo] = tmp_hi;
                        vec[hi] = tmp_i;
                        vec[lo + inc] = tmp_lo;
                        vecIdx[lo] = stmp_hi;
                        vecIdx[hi] = stmp_i;
                        vecIdx[lo + inc] = stmp_lo;
                    }
                    else
                    {
                        vec[hi] = tmp_i;
                        vec[lo + inc] = tmp_hi;
                        vecIdx[hi] = stmp_i;
                        vecIdx[lo + inc] = stmp_hi;
                    }
                }
                else
                {
                    vec[lo + inc] = tmp_i;
                    vecIdx[lo + inc] = stmp_i;
                }
            }
            // hoare partition scheme:
            i = lo + inc;
            j = hi;
            // pivot is middle element buffered
            k = vec[lo + inc];
            sk = vecIdx[lo + inc]; // save pivot index
            while (true)
            {
                // test upper element against pivot, rise i
                while (vec[i += inc] > k) { }
                // test lower element against pivot, decrease j
                while (vec[j -= inc] < k) { }
                if (j < i)
                    // pivot reached => we are done
                    break;
                // exchange i and j:
                t = vec[i];
                // The value swap and the index swap must stay paired; swapping vec alone would
                // separate the index values from their elements.
                stmp_lo = vecIdx[i];
                vec[i] = vec[j];
                vec[j] = t;
                vecIdx[i] = vecIdx[j];
                vecIdx[j] = stmp_lo;
            }  
            // restore pivot element
            vec[lo + inc] = vec[j];
            vecIdx[lo + inc] = vecIdx[j];
            vec[j] = k;
            vecIdx[j] = sk;
            // save new boundaries of larger partition to buffer
            // => continue working in smaller partition in current iteration!
            if ((hi - i + inc) >= (j - lo))
            {
                // push right partition to stack
                ctx.PushQuickSortChunk(i, hi);
                // current part is now the left one
                hi = j - inc;
            }
            else
            {
                // push left partition to stack
                ctx.PushQuickSortChunk(lo, j - inc);
                // current part is now the right one
                lo = i;
            }
            // Work continues on the smaller range, and the larger one is resumed when the
            // insertion phase pops it.
            goto label_qsasc;
        // Insertion sort:
        label_inssortasc:
            while (true)
            {
                for (j = lo + inc; j <= hi; j += inc)
                {
                    a = vec[j];
                    sj = vecIdx[j];
                    // scan downwards to sort current element
                    for (i = j - inc; i >= lo; i -= inc)
                    {
                        t = vec[i];
                        // found correct place
                        if (t >= a)
                            break;
                        vec[i + inc] = t;
                        vecIdx[i + inc] = vecIdx[i];
                    }
                    // The element and its index value are written together into the gap left by
                    // the shifts.
                    vec[i + inc] = a;
                    vecIdx[i + inc] = sj;
                }
                if (!ctx.PopQuickSortChunk(out lo, out hi))
                    // done, no chunk available anymore
                    return;
                goto label_qsasc;
            }
        }
    }
}
