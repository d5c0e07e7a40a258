using System.Numerics;

namespace ILNumerics.Core.Misc
{
    public static partial class QuickSort
    {
        #region double*
        // The double sorts: NaNs go behind the numbers (checkNaN*), then the range is sorted unless
        // it is in order already.
        public static unsafe void QuickSortAscST(double* vec, long lo, long hi, long inc)
        {
            // hi goes by reference, so the sort covers only the range the check leaves.
            // Comparisons with NaN are always false, and the partition needs every element to
            // compare, so this check must come first.
            if (hi - lo < inc || checkNaNAsc(lo, ref hi, inc, vec)) return;
            sortAscST(vec, lo, hi, inc);
        }

        public static unsafe void QuickSortDescST(double* vec, long lo, long hi, long inc)
        {
            if (hi - lo < inc || checkNaNDesc(lo, ref hi, inc, vec)) return;
            sortDescST(vec, lo, hi, inc);
        }

        public static unsafe void QuickSortAscIDXST(double* vec, long* vecIdx, long lo, long hi, long inc)
        {
            if (hi - lo < inc || checkNaNIDXAsc(lo, ref hi, inc, vecIdx, vec)) return;
            sortAscIDXST(vec, vecIdx, lo, hi, inc);
        }

        public static unsafe void QuickSortDescIDXST(double* vec, long* vecIdx, long lo, long hi, long inc)
        {
            if (hi - lo < inc || checkNaNIDXDesc(lo, ref hi, inc, vecIdx, vec)) return;
            sortDescIDXST(vec, vecIdx, lo, hi, inc);
        }
        #endregion

        #region ulong*
        /// <summary>
        /// ulong has no NaN, so no check pass is needed. Ranges of fewer than two elements return
        /// inside sortAscST.
        /// </summary>
        public static unsafe void QuickSortAscST(ulong* vec, long lo, long hi, long inc) => sortAscST(vec, lo, hi, inc);

        public static unsafe void QuickSortDescST(ulong* vec, long lo, long hi, long inc) => sortDescST(vec, lo, hi, inc);
        #endregion

        #region any ordered type
        // The float sorts (QuickSort.Single.cs) without their NaN pass: lo and hi are element offsets, hi
        // included, inc the distance between neighbours; the chunks still to be sorted wait in the
        // thread's QuickSortThreadingContext.

        static unsafe void sortAscST<T>(T* vec, long lo, long hi, long inc) where T : unmanaged, IComparisonOperators<T, T, bool>
        {
            // At most one element (hi - lo < inc) leaves nothing to do. An empty range with hi <
            // lo returns here too.
            if (hi - lo < inc) return;
            long i, j, mid;
            T temp;
            T pvt;
            T med, last;

            // The chunk stack belongs to this thread's context. Resetting the count drops anything
            // a previous sort left behind, so the pops below only see chunks pushed by this call.
            var ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0;

            while (true)
            {
                // Short ranges get insertion sort. Ranges of one element or none, which the
                // partition can push or leave, also end up here and do nothing. The partition
                // below reads lo, lo + inc and hi as separate elements, so it relies on the
                // threshold keeping at least three elements in any range that reaches it.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // Stopping at <= keeps equal values in their order. When the shift
                            // runs off the front, j is lo - inc and pvt lands at lo.
                            if (vec[j] <= pvt)
                                break;
                            vec[j + inc] = vec[j];
                        }
                        vec[j + inc] = pvt;
                    }
                    // Takes the next pending chunk, or finishes when the stack is empty.
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                // Dividing by inc before halving keeps mid on the stride grid. Example: lo 0, hi
                // 9, inc 3 gives (9 / 3 / 2) * 3 = 3, while (hi - lo) / 2 would give 4, between
                // elements.
                mid = lo + ((hi - lo) / inc / 2) * inc;

                // Median of three. Afterwards the smallest of vec[lo], vec[mid] and vec[hi] sits
                // at lo, the median at lo + inc and the largest at hi. The element from lo + inc
                // takes mid's slot, and only slots whose value changes are written.
                pvt = vec[lo];
                med = vec[mid];
                last = vec[hi];
                vec[mid] = vec[lo + inc];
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
                    vec[lo + inc] = med;
                }

                // vec[lo] <= pivot and vec[hi] >= pivot now act as sentinels. The i scan stops at
                // hi at the latest, and the j scan stops at lo + inc, where the pivot itself sits,
                // so neither scan checks bounds.
                i = lo + inc;
                j = hi;

                pvt = vec[lo + inc];
                while (true)
                {
                    // The first element tested is lo + 2 * inc, since lo and lo + inc are already
                    // placed.
                    i = i + inc;
                    // Both scans stop on values equal to the pivot, so many duplicates are still
                    // split near the middle.
                    if (vec[i] < pvt)
                        continue;
                    do
                    {
                        j -= inc;
                    } while (vec[j] > pvt);
                    if (j < i)
                        break;
                    temp = vec[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                }

                // The pivot goes to j, its final place. The value from j, which is <= pivot, fills
                // lo + inc.
                vec[lo + inc] = vec[j];
                vec[j] = pvt;

                // Both sides measure count times inc: the right part i..hi and the left part lo..j
                // - inc. The larger part is pushed and the smaller continued, so the stack holds
                // about log2 of the length at most. j itself is excluded.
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

        static unsafe void sortDescST<T>(T* vec, long lo, long hi, long inc) where T : unmanaged, IComparisonOperators<T, T, bool>
        {
            // Mirror of sortAscST with every comparison reversed. Median-of-three leaves the
            // largest at lo, the median at lo + inc and the smallest at hi, and larger values end
            // up in front.
            if (hi - lo < inc) return;
            long i, j, mid;
            T temp;
            T pvt;
            T med, last;

            var ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0;

            while (true)
            {
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // Stopping at >= keeps equal values in their order.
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
                mid = lo + ((hi - lo) / inc / 2) * inc;

                pvt = vec[lo];
                med = vec[mid];
                last = vec[hi];
                vec[mid] = vec[lo + inc];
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
                    vec[lo + inc] = med;
                }

                i = lo + inc;
                j = hi;

                pvt = vec[lo + inc];
                while (true)
                {
                    i = i + inc;
                    if (vec[i] > pvt)
                        continue;
                    do
                    {
                        j -= inc;
                    } while (vec[j] < pvt);
                    if (j < i)
                        break;
                    temp = vec[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                }

                vec[lo + inc] = vec[j];
                vec[j] = pvt;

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

        static unsafe void sortAscIDXST<T>(T* vec, long* vecIdx, long lo, long hi, long inc) where T : unmanaged, IComparisonOperators<T, T, bool>
        {
            // Same as sortAscST, but each move in vec is repeated at the same offset in vecIdx, so
            // vecIdx[k] stays the index of vec[k]. vecIdx must therefore use the same layout and
            // inc.
            if (hi - lo < inc) return;
            long i, j, mid;
            T temp;
            long idx_temp;
            T pvt;
            T med, last;
            long idx_lo, idx_mid, idx_hi;

            var ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0;

            while (true)
            {
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        idx_temp = vecIdx[i];
                        for (j = i - inc; j >= lo; j -= inc)
                        {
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
                mid = lo + ((hi - lo) / inc / 2) * inc;

                pvt = vec[lo];
                med = vec[mid];
                last = vec[hi];
                idx_lo = vecIdx[lo];
                idx_mid = vecIdx[mid];
                idx_hi = vecIdx[hi];
                vec[mid] = vec[lo + inc];
                vecIdx[mid] = vecIdx[lo + inc];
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
                i = lo + inc;
                j = hi;

                pvt = vec[lo + inc];
                // idx_lo is reused for the pivot's index, since its value from the median step is
                // no longer needed.
                idx_lo = vecIdx[lo + inc];

                while (true)
                {
                    i = i + inc;
                    if (vec[i] < pvt)
                        continue;
                    do
                    {
                        j -= inc;
                    } while (vec[j] > pvt);
                    if (j < i)
                        break;
                    temp = vec[i];
                    idx_temp = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = idx_temp;
                }

                vec[lo + inc] = vec[j];
                vec[j] = pvt;
                vecIdx[lo + inc] = vecIdx[j];
                vecIdx[j] = idx_lo;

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

        static unsafe void sortDescIDXST<T>(T* vec, long* vecIdx, long lo, long hi, long inc) where T : unmanaged, IComparisonOperators<T, T, bool>
        {
            // Mirror of sortAscIDXST for descending order, with the same pairing of vec and
            // vecIdx.
            if (hi - lo < inc) return;
            long i, j, mid;
            T temp;
            long idx_temp;
            T pvt;
            T med, last;
            long idx_lo, idx_mid, idx_hi;

            var ctx = QuickSortThreadingContext.Local;
            ctx.QuickSortChunksCount = 0;

            while (true)
            {
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        pvt = vec[i];
                        idx_temp = vecIdx[i];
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
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                mid = lo + ((hi - lo) / inc / 2) * inc;

                pvt = vec[lo];
                med = vec[mid];
                last = vec[hi];
                idx_lo = vecIdx[lo];
                idx_mid = vecIdx[mid];
                idx_hi = vecIdx[hi];
                vec[mid] = vec[lo + inc];
                vecIdx[mid] = vecIdx[lo + inc];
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
                i = lo + inc;
                j = hi;

                pvt = vec[lo + inc];
                // As in sortAscIDXST, idx_lo now carries the pivot's index until it is written to
                // j.
                idx_lo = vecIdx[lo + inc];

                while (true)
                {
                    i = i + inc;
                    if (vec[i] > pvt)
                        continue;
                    do
                    {
                        j -= inc;
                    } while (vec[j] < pvt);
                    if (j < i)
                        break;
                    temp = vec[i];
                    idx_temp = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = temp;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = idx_temp;
                }

                vec[lo + inc] = vec[j];
                vec[j] = pvt;
                vecIdx[lo + inc] = vecIdx[j];
                vecIdx[j] = idx_lo;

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
        #endregion
    }
}
