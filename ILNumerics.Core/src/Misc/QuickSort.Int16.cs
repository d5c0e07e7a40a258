using System.Runtime.CompilerServices;


namespace ILNumerics.Core.Misc
{

    /// <summary>
    /// Sorts a strided range of numbers in place. Each method works on the elements at lo, lo+inc,
    /// ..., hi, where lo and hi are element offsets and hi - lo is a multiple of inc. The IDX
    /// variants apply every move to vecIdx at the same offset, so vecIdx must have the same stride
    /// layout as vec.
    /// </summary>
    public static partial class QuickSort
    {
        /// <summary>
        /// Ascending sort of int values; vecIdx is permuted in step with vec.
        /// </summary>
        public static unsafe void QuickSortAscIDXST (int* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // quick sort with parallel sort of the index vector
            ////////////////////////////////////////////////////////////////
            // Inline version of QuickSort (no recursion)
            // for reference:
            // 
            // Niklaus Wirth, dt. 
            //     Algorithmen und Datenstrukturen, Teubner, 1983, S.74
            // Robert Sedgewick:
            //     Implementing Quicksort Programs, Comm. ACM 21, 1978, S.847ff.
            ////////////////////////////////////////////////////////////////
            if (hi - lo < inc) { return; }                                        // invalid arguments 

            // a scheme of using a parameter inc instead of 1 is used 
            // this is used instead of copying the vec vector


            long i, j, m;
            int k, v, w;
            int x, z;
            long l, p, q, r;

            // The chunk stack comes from a shared context object. The count is reset first, so
            // chunks left over from an earlier call are never popped here.
            QuickSortThreadingContext qt = QuickSortThreadingContext.Local;
            qt.QuickSortChunksCount = 0;

        // The threshold counts elements, so it is scaled by inc to compare it with an offset
        // difference.
        label_startQuicksort:
            if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)			// "small" part?
                goto label_insertsort;										    // so sort by straightforward insert sort             
            // Halving the element count, rather than the offset difference, keeps m on the stride
            // grid. Example: lo=0, hi=12, inc=3 gives 12/3/2 = 2, so m = 6.
            m = lo + (int)((hi - lo) / inc / 2) * inc;

            // sort lo, mid, until hi. We use the "median of three" variant. (selected from numerical recipes)
            v = vec[lo];
            w = vec[m];
            z = vec[hi];
            p = vecIdx[lo];
            q = vecIdx[m];
            r = vecIdx[hi];

            // The middle value is already held in w, so the slot at m takes the element from
            // lo+inc. This frees lo+inc to receive the median, which then serves as the pivot.
            vec[m] = vec[lo + inc];
            vecIdx[m] = vecIdx[lo + inc];

            // The smallest of the three samples goes to lo, the median to lo+inc and the largest
            // to hi. vec[lo] and vec[hi] then act as sentinels that stop both partition scans
            // without bounds checks.
            if (v > w)
            {														// (lo) > (mid),      
                if (v > z)
                {													// (lo) > (mid) and (hi),   so either sort is: ((hi) (lo) (mid)) or ((mid) (lo) (hi))
                    if (z > w)
                    {												//    // ((hi) (lo) (mid))
                        vec[hi] = v;
                        vec[lo] = w;
                        vec[lo + inc] = z;

                        vecIdx[hi] = p;
                        vecIdx[lo] = q;
                        vecIdx[lo + inc] = r;
                    }
                    else
                    {													//    // ((mid) (lo) (hi)
                        vec[hi] = v;
                        vec[lo] = z;
                        vec[lo + inc] = w;

                        vecIdx[hi] = p;
                        vecIdx[lo] = r;
                        vecIdx[lo + inc] = q;
                    }

                }
                else
                {														// (mid) < (lo) <= (hi)  so sort is: ((mid) (lo) (hi))
                    vec[lo] = w;
                    vec[lo + inc] = v;

                    vecIdx[lo] = q;
                    vecIdx[lo + inc] = p;

                }

            }
            else
            {															// (lo) <= (mid)
                if (w > z)
                {														//    and (mid) > (hi)
                    vec[hi] = w;
                    vecIdx[hi] = q;
                    if (z > v)
                    {
                        vec[lo + inc] = z;
                        vecIdx[lo + inc] = r;
                    }
                    else
                    {
                        vec[lo + inc] = v;
                        vec[lo] = z;

                        vecIdx[lo + inc] = p;
                        vecIdx[lo] = r;
                    }
                }
                else
                {														//    and (mid) <= (hi), all right
                    vec[lo + inc] = w;
                    vecIdx[lo + inc] = q;
                }
            }

            // The scan from the left stops at hi at the latest, because vec[hi] >= k. The scan
            // from the right stops at lo+inc at the latest, because that slot holds k itself.
            i = lo + inc; j = hi;										// start of partitioning
            k = vec[lo + inc];
            l = vecIdx[lo + inc];

            do
            {
                i += inc;
                // Elements equal to the pivot stop both scans and are swapped. Runs of equal
                // values are therefore split between both sides instead of all landing on one
                // side.
                if (vec[i] >= k)
                {										// search from lo for an element bigger than x
                    do { j -= inc; } while (vec[j] > k);					// search from hi for an element smaller than x
                    // When the scans have crossed, j is the last slot whose value is <= k, so the
                    // pivot can be moved there.
                    if (j < i) goto pivoted;									// no elements left that are unchecked?
                    w = vec[i];											// exchange individual elements
                    q = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = w;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = q;
                }

            } while (true);													// chunks are sorted balanced     

        pivoted:	// x[j] is smallest element      		

            vec[lo + inc] = vec[j];										// exchange pivot
            // The pivot is now final. Everything in [lo, j-inc] is <= k and everything in [i, hi]
            // is >= k.
            vec[j] = k;													// put pivot on right place
            vecIdx[lo + inc] = vecIdx[j];
            vecIdx[j] = l;
            // pivot  has done, push "big" chunk of jobs, iterate with the smaller part

            if ((hi - i + inc) >= (j - lo))
            {								// does upper part contains more elements?
                qt.PushQuickSortChunk(i, hi);								// put in job list, can be executed in parallel
                hi = j - inc;											// iterate with lower part, new: [lo..hi-1]
            }
            else
            {
                qt.PushQuickSortChunk(lo, j - inc);							// put in job list, can be executed in parallel
                lo = i;            										// iterate with upper part, new: [lo + 1..hi]
            }

            goto label_startQuicksort;										// better keep it linear.

        // Handles short ranges and finishes each chunk. The chunk is taken from the stack only
        // after the current range is done.
        label_insertsort:													// quicksort cuts off "small" parts by this: Wirth...

            for (i = lo + inc; i <= hi; i += inc)
            {
                x = vec[i];
                p = vecIdx[i];

                for (j = (i - inc); j >= lo; j -= inc)
                {
                    w = vec[j];
                    // The strict comparison stops at equal values, so equal elements keep their
                    // order within this pass.
                    if (w <= x) { break; }
                    vec[j + inc] = w;
                    vecIdx[j + inc] = vecIdx[j];
                }
                // If every earlier element was larger, the loop leaves with j = lo - inc, and the
                // value is written to lo.
                vec[j + inc] = x;											// j+1? as we do "for (j-- ..." and get out of Loop via break.
                vecIdx[j + inc] = p;

            }

            // The sort finishes only when the chunk stack is empty.
            if (!qt.PopQuickSortChunk(out lo, out hi))
                return;

            goto label_startQuicksort;

        }

        /// <summary>
        /// Descending sort of int values with the same index tracking. The comparisons are reversed
        /// relative to the ascending variant.
        /// </summary>
        public static unsafe void QuickSortDescIDXST (int* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // quick sort with parallel sort of the index vector
            ////////////////////////////////////////////////////////////////
            // Inline version of QuickSort (no recursion)
            // for reference:
            // 
            // Niklaus Wirth, dt. 
            //     Algorithmen und Datenstrukturen, Teubner, 1983, S.74
            // Robert Sedgewick:
            //     Implementing Quicksort Programs, Comm. ACM 21, 1978, S.847ff.
            ////////////////////////////////////////////////////////////////

            if (hi - lo < inc) { return; }                                        // invalid arguments 

            // a scheme of using a parameter inc instead of 1 is used 
            // this is used instead of copying the vec vector


            long i, j, m;
            int k, v, w;
            int x, z;
            long l, p, q, r;

            // The count is reset so chunks left in the shared context by an earlier call are not
            // processed here.
            QuickSortThreadingContext qt = QuickSortThreadingContext.Local;
            qt.QuickSortChunksCount = 0;

        label_startQuicksort:
            if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)			// "small" part?
                goto label_insertsort;										    // so sort by straightforward insert sort 

            // Keeps m on the stride grid, as in the ascending variant.
            m = lo + (int)((hi - lo) / inc / 2) * inc;

            v = vec[lo];
            w = vec[m];
            z = vec[hi];
            p = vecIdx[lo];
            q = vecIdx[m];
            r = vecIdx[hi];


            // The middle value is held in w, so the slot at m takes the element from lo+inc. This
            // frees lo+inc for the pivot.
            vec[m] = vec[lo + inc];
            vecIdx[m] = vecIdx[lo + inc];

            // Orders the three samples largest first. The largest goes to lo, the median to lo+inc
            // and the smallest to hi, so both ends act as scan sentinels.
            if (v < w)
            {														// (lo) < (mid), 
                if (w < z)
                {													// (lo) < (mid) < (hi),   so sort is: (hi mid lo)
                    vec[hi] = v;
                    vec[lo] = z;
                    vec[lo + inc] = w;

                    vecIdx[hi] = p;
                    vecIdx[lo] = r;
                    vecIdx[lo + inc] = q;

                }
                else
                {														// (hi) <= (mid)
                    if (v < z)
                    {                                           // (mid hi lo)
                        vec[lo] = w;
                        vec[lo + inc] = z;
                        vec[hi] = v;

                        vecIdx[lo] = q;
                        vecIdx[lo + inc] = r;
                        vecIdx[hi] = p;

                    }
                    else
                    {                                           // (mid lo hi)
                        vec[lo] = w;
                        vec[lo + inc] = v;

                        vecIdx[lo] = q;
                        vecIdx[lo + inc] = p;
                    }

                }

            }
            else
            {															// (lo) >= (mid)
                if (w < z)
                {														//    and (mid) < (hi)
                    if (v < z)
                    {												    //    (hi lo mid)
                        vec[lo] = z;
                        vec[hi] = w;
                        vec[lo + inc] = v;

                        vecIdx[lo] = r;
                        vecIdx[hi] = q;
                        vecIdx[lo + inc] = p;
                    }
                    else
                    {                                               //    (lo hi mid)
                        vec[hi] = w;
                        vec[lo + inc] = z;

                        vecIdx[hi] = q;
                        vecIdx[lo + inc] = r;
                    }

                }
                else
                {														//    (lo >= mid >= hi), all right (lo mid hi)
                    vec[lo + inc] = w;
                    vecIdx[lo + inc] = q;
                }
            }

            i = lo + inc; j = hi;										// start of partitioning
            k = vec[lo + inc];
            l = vecIdx[lo + inc];

            do
            {
                i += inc;
                // Elements equal to the pivot stop both scans and are swapped. This keeps the
                // partitions balanced on repeated values.
                if (vec[i] <= k)
                {										// search from lo for an element smaller than x
                    do { j -= inc; } while (vec[j] < k);					// search from hi for an element bigger than x
                    // The scans have crossed, so j is the last slot whose value is >= k.
                    if (j < i) goto pivoted;									// no elements left that are unchecked?
                    w = vec[i];											// exchange individual elements
                    q = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = w;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = q;
                }

            } while (true);													// chunks are sorted balanced     

        pivoted:

            vec[lo + inc] = vec[j];										// exchange pivot
            vec[j] = k;													// put pivot on right place
            vecIdx[lo + inc] = vecIdx[j];
            vecIdx[j] = l;
            // pivot  has done, push "big" chunk of jobs, iterate with the smaller part

            if ((hi - i + inc) >= (j - lo))
            {								// does upper part contains more elements?
                qt.PushQuickSortChunk(i, hi);								// put in job list, can be executed in parallel
                hi = j - inc;											// iterate with lower part, new: [lo..hi-1]
            }
            else
            {
                qt.PushQuickSortChunk(lo, j - inc);							// put in job list, can be executed in parallel
                lo = i;            										// iterate with upper part, new: [lo + 1..hi]
            }

            goto label_startQuicksort;										// better keep it linear.

        label_insertsort:													// quicksort cuts off "small" parts by this: Wirth...

            for (i = lo + inc; i <= hi; i += inc)
            {
                x = vec[i];
                p = vecIdx[i];

                for (j = (i - inc); j >= lo; j -= inc)
                {
                    w = vec[j];
                    // Here the inner loop shifts only smaller elements to the right, which yields
                    // descending order.
                    if (w >= x) { break; }
                    vec[j + inc] = w;
                    vecIdx[j + inc] = vecIdx[j];
                }
                vec[j + inc] = x;											// j+1? as we do "for (j-- ..." and get out of Loop via break.
                vecIdx[j + inc] = p;

            }

            // The sort finishes only when the chunk stack is empty.
            if (!qt.PopQuickSortChunk(out lo, out hi))
                return;

            goto label_startQuicksort;

        }


        /// <summary>
        /// Ascending sort of short values without an index array. The steps match the int variant
        /// with index tracking.
        /// </summary>
        public static unsafe void QuickSortAscST (short* vec, long lo, long hi, long inc)
        {
            if (hi - lo < inc) { return; }                                        // invalid arguments 

            // a scheme of using a parameter inc instead of 1 is used 
            // this is used instead of copying the vec vector


            long i, j, m;
            short k, v, w;
            short x, z;


            // The count is reset so chunks from an earlier call are not reused.
            QuickSortThreadingContext qt = QuickSortThreadingContext.Local;
            qt.QuickSortChunksCount = 0;

        label_startQuicksort:
            if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)			// "small" part?
                goto label_insertsort;										    // so sort by straightforward insert sort             
            // Keeps the middle offset on the stride grid. Example: lo=2, hi=22, inc=4 gives m = 2
            // + 20/4/2*4 = 10.
            m = lo + (int)((hi - lo) / inc / 2) * inc;

            // sort lo, mid, until hi. We use the "median of three" variant. (selected from numerical recipes)
            v = vec[lo];
            w = vec[m];
            z = vec[hi];


            // The median slot lo+inc is freed by moving its element to m, whose value is already
            // held in w.
            vec[m] = vec[lo + inc];

            if (v > w)
            {														// (lo) > (mid),      
                if (v > z)
                {													// (lo) > (mid) and (hi),   so either sort is: ((hi) (lo) (mid)) or ((mid) (lo) (hi))
                    if (z > w)
                    {												//    // ((hi) (lo) (mid))
                        vec[hi] = v;
                        vec[lo] = w;
                        vec[lo + inc] = z;
                    }
                    else
                    {													//    // ((mid) (lo) (hi)
                        vec[hi] = v;
                        vec[lo] = z;
                        vec[lo + inc] = w;
                    }

                }
                else
                {														// (mid) < (lo) <= (hi)  so sort is: ((mid) (lo) (hi))
                    vec[lo] = w;
                    vec[lo + inc] = v;
                }

            }
            else
            {															// (lo) <= (mid)
                if (w > z)
                {														//    and (mid) > (hi)
                    vec[hi] = w;
                    if (z > v)
                    {
                        vec[lo + inc] = z;
                    }
                    else
                    {
                        vec[lo + inc] = v;
                        vec[lo] = z;
                    }
                }
                else
                {														//    and (mid) <= (hi), all right
                    vec[lo + inc] = w;
                }
            }

            // vec[lo] <= k <= vec[hi] after the median step, so neither scan can run past the
            // range.
            i = lo + inc; j = hi;										// start of partitioning
            k = vec[lo + inc];

            do
            {
                i += inc;
                if (vec[i] >= k)
                {										// search from lo for an element bigger than x
                    do { j -= inc; } while (vec[j] > k);					// search from hi for an element smaller than x
                    if (j < i) goto pivoted;									// no elements left that are unchecked?
                    w = vec[i];											// exchange individual elements

                    vec[i] = vec[j];
                    vec[j] = w;

                }

            } while (true);													// chunks are sorted balanced     

        pivoted:	// x[j] is smallest element      		

            vec[lo + inc] = vec[j];										// exchange pivot
            vec[j] = k;													// put pivot on right place

            // pivot  has done, push "big" chunk of jobs, iterate with the smaller part

            if ((hi - i + inc) >= (j - lo))
            {								// does upper part contains more elements?
                qt.PushQuickSortChunk(i, hi);								// put in job list, can be executed in parallel
                hi = j - inc;											// iterate with lower part, new: [lo..hi-1]
            }
            else
            {
                qt.PushQuickSortChunk(lo, j - inc);							// put in job list, can be executed in parallel
                lo = i;            										// iterate with upper part, new: [lo + 1..hi]
            }

            goto label_startQuicksort;										// better keep it linear.

        label_insertsort:													// quicksort cuts off "small" parts by this: Wirth...

            for (i = lo + inc; i <= hi; i += inc)
            {
                x = vec[i];

                for (j = (i - inc); j >= lo; j -= inc)
                {
                    w = vec[j];
                    if (w <= x) { break; }
                    vec[j + inc] = w;
                }
                // When the inner loop runs to the end, j is lo - inc, so this writes to lo.
                vec[j + inc] = x;											// j+1? as we do "for (j-- ..." and get out of Loop via break.

            }

            if (!qt.PopQuickSortChunk(out lo, out hi))
                return;

            goto label_startQuicksort;

        }


        /// <summary>
        /// Descending sort of short values without an index array.
        /// </summary>
        public static unsafe void QuickSortDescST (short* vec, long lo, long hi, long inc)
        {
            if (hi - lo < inc) { return; }                                        // invalid arguments 

            // a scheme of using a parameter inc instead of 1 is used 
            // this is used instead of copying the vec vector


            long i, j, m;
            short k, v, w;
            short x, z;

            // The count is reset so chunks from an earlier call are not reused.
            QuickSortThreadingContext qt = QuickSortThreadingContext.Local;
            qt.QuickSortChunksCount = 0;

        label_startQuicksort:
            if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)			// "small" part?
                goto label_insertsort;										    // so sort by straightforward insert sort 

            m = lo + (int)((hi - lo) / inc / 2) * inc;

            v = vec[lo];
            w = vec[m];
            z = vec[hi];


            // Frees lo+inc for the median; the value that was at m is held in w.
            vec[m] = vec[lo + inc];

            if (v < w)
            {														// (lo) < (mid), 
                if (w < z)
                {													// (lo) < (mid) < (hi),   so sort is: (hi mid lo)
                    vec[hi] = v;
                    vec[lo] = z;
                    vec[lo + inc] = w;

                }
                else
                {														// (hi) <= (mid)
                    if (v < z)
                    {                                           // (mid hi lo)
                        vec[lo] = w;
                        vec[lo + inc] = z;
                        vec[hi] = v;
                    }
                    else
                    {                                           // (mid lo hi)
                        vec[lo] = w;
                        vec[lo + inc] = v;
                    }

                }

            }
            else
            {															// (lo) >= (mid)
                if (w < z)
                {														//    and (mid) < (hi)
                    if (v < z)
                    {												    //    (hi lo mid)
                        vec[lo] = z;
                        vec[hi] = w;
                        vec[lo + inc] = v;
                    }
                    else
                    {                                               //    (lo hi mid)
                        vec[hi] = w;
                        vec[lo + inc] = z;
                    }

                }
                else
                {														//    (lo >= mid >= hi), all right (lo mid hi)
                    vec[lo + inc] = w;
                }
            }

            // After the median step, vec[lo] >= k >= vec[hi], which bounds both scans.
            i = lo + inc; j = hi;										// start of partitioning
            k = vec[lo + inc];

            do
            {
                i += inc;
                if (vec[i] <= k)
                {										// search from lo for an element smaller than x
                    do { j -= inc; } while (vec[j] < k);					// search from hi for an element bigger than x
                    if (j < i) goto pivoted;									// no elements left that are unchecked?
                    w = vec[i];											// exchange individual elements
                    vec[i] = vec[j];			
                    vec[j] = w;											
                }	

            } while (true);													// chunks are sorted balanced     

        pivoted:

            vec[lo + inc] = vec[j];										// exchange pivot
            vec[j] = k;													// put pivot on right place

            // pivot  has done, push "big" chunk of jobs, iterate with the smaller part
            if ((hi - i + inc) >= (j - lo))
            {								// does upper part contains more elements?
                qt.PushQuickSortChunk(i, hi);								// put in job list, can be executed in parallel
                hi = j - inc;											// iterate with lower part, new: [lo..hi-1]
            }
            else
            {
                qt.PushQuickSortChunk(lo, j - inc);							// put in job list, can be executed in parallel
                lo = i;            										// iterate with upper part, new: [lo + 1..hi]
            }

            goto label_startQuicksort;										// better keep it linear.

        label_insertsort:													// quicksort cuts off "small" parts by this: Wirth...

            for (i = lo + inc; i <= hi; i += inc)
            {
                x = vec[i];

                for (j = (i - inc); j >= lo; j -= inc)
                {
                    w = vec[j];
                    if (w >= x) { break; }
                    vec[j + inc] = w;
                }
                // j is lo - inc when every earlier element was smaller, so the value is written to
                // lo.
                vec[j + inc] = x;											
            }
            if (!qt.PopQuickSortChunk(out lo, out hi))
                return;
            goto label_startQuicksort;

        }

        /// <summary>
        /// Ascending sort of short values; vecIdx is permuted in step with vec.
        /// </summary>
        public static unsafe void QuickSortAscIDXST (short* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // quick sort with parallel sort of the index vector
            ////////////////////////////////////////////////////////////////
            // Inline version of QuickSort (no recursion)
            // for reference:
            // 
            // Niklaus Wirth, dt. 
            //     Algorithmen und Datenstrukturen, Teubner, 1983, S.74
            // Robert Sedgewick:
            //     Implementing Quicksort Programs, Comm. ACM 21, 1978, S.847ff.
            ////////////////////////////////////////////////////////////////
            if (hi - lo < inc) { return; }                                        // invalid arguments 

            // a scheme of using a parameter inc instead of 1 is used 
            // this is used instead of copying the vec vector


            long i, j, m;
            short k, v, w;
            short x, z;
            long l, p, q, r;

            // The count is reset so chunks from an earlier call are not popped.
            QuickSortThreadingContext qt = QuickSortThreadingContext.Local;
            qt.QuickSortChunksCount = 0;

        label_startQuicksort:
            if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)			// "small" part?
                goto label_insertsort;										    // so sort by straightforward insert sort             
            // Keeps m on the stride grid by halving the element count.
            m = lo + (int)((hi - lo) / inc / 2) * inc;

            // sort lo, mid, until hi. We use the "median of three" variant. (selected from numerical recipes)
            v = vec[lo];
            w = vec[m];
            z = vec[hi];
            p = vecIdx[lo];
            q = vecIdx[m];
            r = vecIdx[hi];

            // Frees lo+inc for the median together with its index. Both values from m are held in
            // w and q.
            vec[m] = vec[lo + inc];
            vecIdx[m] = vecIdx[lo + inc];

            // Places the smallest sample at lo, the median at lo+inc and the largest at hi, each
            // with its index, so the ends serve as sentinels.
            if (v > w)
            {														// (lo) > (mid),      
                if (v > z)
                {													// (lo) > (mid) and (hi),   so either sort is: ((hi) (lo) (mid)) or ((mid) (lo) (hi))
                    if (z > w)
                    {												//    // ((hi) (lo) (mid))
                        vec[hi] = v;
                        vec[lo] = w;
                        vec[lo + inc] = z;

                        vecIdx[hi] = p;
                        vecIdx[lo] = q;
                        vecIdx[lo + inc] = r;
                    }
                    else
                    {													//    // ((mid) (lo) (hi)
                        vec[hi] = v;
                        vec[lo] = z;
                        vec[lo + inc] = w;

                        vecIdx[hi] = p;
                        vecIdx[lo] = r;
                        vecIdx[lo + inc] = q;
                    }

                }
                else
                {														// (mid) < (lo) <= (hi)  so sort is: ((mid) (lo) (hi))
                    vec[lo] = w;
                    vec[lo + inc] = v;

                    vecIdx[lo] = q;
                    vecIdx[lo + inc] = p;

                }

            }
            else
            {															// (lo) <= (mid)
                if (w > z)
                {														//    and (mid) > (hi)
                    vec[hi] = w;
                    vecIdx[hi] = q;
                    if (z > v)
                    {
                        vec[lo + inc] = z;
                        vecIdx[lo + inc] = r;
                    }
                    else
                    {
                        vec[lo + inc] = v;
                        vec[lo] = z;

                        vecIdx[lo + inc] = p;
                        vecIdx[lo] = r;
                    }
                }
                else
                {														//    and (mid) <= (hi), all right
                    vec[lo + inc] = w;
                    vecIdx[lo + inc] = q;
                }
            }

            // The scans are bounded by vec[hi] >= k on the right and by the pivot itself at lo+inc
            // on the left.
            i = lo + inc; j = hi;										// start of partitioning
            k = vec[lo + inc];
            l = vecIdx[lo + inc];

            do
            {
                i += inc;
                if (vec[i] >= k)
                {										// search from lo for an element bigger than x
                    do { j -= inc; } while (vec[j] > k);					// search from hi for an element smaller than x
                    // The scans have crossed, so j marks the last slot whose value is <= k.
                    if (j < i) goto pivoted;									// no elements left that are unchecked?
                    w = vec[i];											// exchange individual elements
                    q = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = w;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = q;
                }

            } while (true);													// chunks are sorted balanced     

        pivoted:	// x[j] is smallest element      		

            vec[lo + inc] = vec[j];										// exchange pivot
            vec[j] = k;													// put pivot on right place
            vecIdx[lo + inc] = vecIdx[j];
            vecIdx[j] = l;
            // pivot  has done, push "big" chunk of jobs, iterate with the smaller part

            if ((hi - i + inc) >= (j - lo))
            {								// does upper part contains more elements?
                qt.PushQuickSortChunk(i, hi);								// put in job list, can be executed in parallel
                hi = j - inc;											// iterate with lower part, new: [lo..hi-1]
            }
            else
            {
                qt.PushQuickSortChunk(lo, j - inc);							// put in job list, can be executed in parallel
                lo = i;            										// iterate with upper part, new: [lo + 1..hi]
            }

            goto label_startQuicksort;										// better keep it linear.

        label_insertsort:													// quicksort cuts off "small" parts by this: Wirth...

            for (i = lo + inc; i <= hi; i += inc)
            {
                x = vec[i];
                p = vecIdx[i];

                for (j = (i - inc); j >= lo; j -= inc)
                {
                    w = vec[j];
                    if (w <= x) { break; }
                    vec[j + inc] = w;
                    vecIdx[j + inc] = vecIdx[j];
                }
                // j is lo - inc when every earlier element was larger, so the value and its index
                // land at lo.
                vec[j + inc] = x;											// j+1? as we do "for (j-- ..." and get out of Loop via break.
                vecIdx[j + inc] = p;

            }

            // The sort finishes only when the chunk stack is empty.
            if (!qt.PopQuickSortChunk(out lo, out hi))
                return;

            goto label_startQuicksort;

        }          
    }
}
