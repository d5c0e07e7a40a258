using System;

using ILNumerics.Exceptions;
namespace ILNumerics.Core.Misc {
    /// <summary>
    /// Provides quick sort algorithms applying pointwise compare functions.
    /// </summary>
    public static partial class QuickSort {
        /// <summary>
        /// Sorts value arrays which pointwise support comparisson (visible complex numbers exept.)
        /// </summary>
        /// <param name="vec">Pointer to the first element of the array to sort</param>
        /// <param name="lo">Index of the first element to sort</param>
        /// <param name="hi">Index of the last element to sort</param>
        /// <param name="inc">Increment indices step-wise by this amout (e.g.: arrays containing compound values)</param>
        public unsafe static void QuickSortAscST(fcomplex* vec, Int64 lo, Int64 hi, Int64 inc) {
            // Ranges shorter than one stride hold at most one element and are already sorted. The
            // same check also returns when hi < lo.
            if (hi - lo < inc)
                return;
            // a: pivot, default: middle element.
            // initial pivot, will be adjusted later on
            Int64 a; Int64 b, c;
            // d is reused: it holds the insertion-sort key and also serves as the swap temporary
            // in partitioning.
            fcomplex tmp_vec_idx, d;

            // retrieve chunk context
            var ctx = QuickSortThreadingContext.Local;
            // Chunks left on the per-thread stack by an earlier call would otherwise be popped and
            // sorted as part of this one.
            ctx.QuickSortChunksCount = 0;

            // test if all elements are NaN - in this case we would run into endless loop below
            if (checkNaNAsc(lo, ref hi, inc, vec))
                return;

            // Each pass either runs insertion sort on a small range and pops the next chunk, or
            // partitions the range, pushes one side and keeps the other in lo/hi.
            do {
                // store pivot element before starting recursing over left and right sub arrays
                // recursion is implemented manually (using a stack)
                // hence -> LOOP

                // shortcut: recurse for parts which are not so big any more.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc) {
                    // for this, we use insertion sort
                    for (c = lo + inc; c <= hi; c += inc) {
                        // The element at c is saved so that larger elements can shift up one
                        // stride into its slot.
                        d = vec[c];
                        // `!(vec[b] <= d)` shifts only elements strictly greater than d, so equal
                        // elements keep their order. Because of b >= lo, the loop can stop with b
                        // = lo - inc, and the store below then lands at lo.
                        for (b = c - inc; b >= lo && !(vec[b] <= d); b -= inc)
                            vec[b + inc] = vec[b];
                        vec[b + inc] = d;
                    }
                    // get next chunk to sort, if any
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    // The stack is empty, so every chunk has been sorted.
                    break;
                }
                // get the middle of the 3 values left, right, middle (median) and choose this as new pivot
                a = lo + (int)((hi - lo) / inc / 2) * inc;

                // read the three values for lo, a, and hi
                fcomplex vec_a_prev = vec[lo];
                // The names are crossed: vec_a_prev holds vec[lo], vec_lo_prev holds the middle
                // element vec[a], and vec_hi_prev holds vec[hi]. The branches below rely on this
                // mapping.
                fcomplex vec_lo_prev = vec[a];
                fcomplex vec_hi_prev = vec[hi];
                // sort those and store at original places
                vec[a] = vec[lo + inc];
                // Median of three: the smallest goes to lo and the largest to hi, so each acts as
                // a sentinel for the scans below. The median goes to lo + inc, and the old vec[lo
                // + inc] has already moved into the middle slot a.
                if (vec_a_prev > vec_lo_prev) {
                    if (vec_a_prev > vec_hi_prev) {
                        if (vec_hi_prev > vec_lo_prev) {
                            // The middle value is the largest, hi holds the median and lo holds
                            // the smallest.
                            vec[hi] = vec_a_prev;
                            vec[lo] = vec_lo_prev;
                            vec[lo + inc] = vec_hi_prev;
                        } else {
                            vec[hi] = vec_a_prev;
                            vec[lo] = vec_hi_prev;
                            vec[lo + inc] = vec_lo_prev;
                        }
                    } else {
                        // The middle value is the smallest and lo is the median; vec[hi] is the
                        // largest and stays where it is.
                        vec[lo] = vec_lo_prev;
                        vec[lo + inc] = vec_a_prev;
                    }
                } else {
                    // Here vec[lo] <= middle; the two sub-branches handle a hi value that is
                    // smaller than one or both of them.
                    if (vec_lo_prev > vec_hi_prev) {
                        vec[hi] = vec_lo_prev;
                        if (vec_hi_prev > vec_a_prev) {
                            vec[lo + inc] = vec_hi_prev;
                        } else {
                            vec[lo + inc] = vec_a_prev;
                            vec[lo] = vec_hi_prev;
                        }
                    } else {
                        // The order lo <= middle <= hi is already sorted, so only the median has
                        // to move into lo + inc.
                        vec[lo + inc] = vec_lo_prev;
                    }
                }

                // The scans start next to the pivot at lo + inc and next to hi. They need no
                // bounds checks because vec[hi] >= pivot stops b, and vec[lo] <= pivot stops c.
                b = lo + inc; c = hi;
                // This is the median-of-three pivot. It stays at lo + inc during partitioning and
                // is swapped into its final slot c afterwards.
                tmp_vec_idx = vec[lo + inc];
                do {
                    // find the first element from the left, bigger than pivot
                    do b = b + inc; while (vec[b] < tmp_vec_idx);

                    // find first element from the right, smaller than pivot
                    do c = c - inc; while (vec[c] > tmp_vec_idx);

                    // if we traveled too far, finish inner loop
                    if (c < b) break;

                    // if not, swap those elements
                    d = vec[b]; vec[b] = vec[c]; vec[c] = d;
                } while (true);

                // swap pivot element and the one found on the right (or pivot with itself)
                vec[lo + inc] = vec[c]; vec[c] = tmp_vec_idx;

                // push the larger chunk to continue processing onto ctx stack, continue inside loop afterwards
                if (hi - b + inc >= c - lo) {
                    // The larger part is pushed and the smaller part is kept in lo/hi, which keeps
                    // the stack small. Example: with inc = 1, lo = 0, hi = 99 and c = 10, the
                    // range 11..99 is pushed and the loop goes on with 0..9.
                    ctx.PushQuickSortChunk(b, hi);
                    hi = c - inc;
                } else {
                    ctx.PushQuickSortChunk(lo, c - inc);
                    lo = b;
                }
                // finish: when all chunks are sorted, we are done.
            } while (true);
        }
        /// <summary>
        /// Sorts value arrays which pointwise support comparisson (visible complex numbers exept.) Sorting in descending order.
        /// </summary>
        /// <param name="vec">Pointer to the first element of the array to sort</param>
        /// <param name="lo">Index of the first element to sort</param>
        /// <param name="hi">Index of the last element to sort</param>
        /// <param name="inc">Increment indices step-wise by this amout (e.g.: arrays containing compound values)</param>
        public unsafe static void QuickSortDescST(fcomplex* vec, Int64 lo, Int64 hi, Int64 inc) {
            // Same early exit as the ascending version: fewer than two strided elements means
            // there is nothing to do.
            if (hi - lo < inc)
                return;
            // a: pivot, default: middle element.
            // initial pivot, will be adjusted later on
            Int64 a; Int64 b, c;
            fcomplex tmp_vec_idx, d;

            // retrieve chunk context
            var ctx = QuickSortThreadingContext.Local;
            // The stack is shared per thread, so it must be emptied before this sort uses it.
            ctx.QuickSortChunksCount = 0;

            // test if all elements are NaN - in this case we would run into endless loop below
            if (checkNaNDesc(lo, ref hi, inc, vec))
                return;

            do {
                // store pivot element before starting recursing over left and right sub arrays
                // recursion is implemented manually (using a stack)
                // hence -> LOOP

                // shortcut: recurse for parts which are not so big any more.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc) {
                    // for this, we use insertion sort
                    for (c = lo + inc; c <= hi; c += inc) {
                        d = vec[c];
                        // `!(vec[b] >= d)` shifts only strictly smaller elements, so equal
                        // elements keep their order in descending runs.
                        for (b = c - inc; b >= lo && !(vec[b] >= d); b -= inc)
                            vec[b + inc] = vec[b];
                        vec[b + inc] = d;
                    }
                    // get next chunk to sort, if any
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    // No chunks are left on the stack, so the descending sort is done.
                    break;
                }
                // get the middle of the 3 values left, right, middle (median) and choose this as new pivot
                a = lo + (int)((hi - lo) / inc / 2) * inc;

                // read the three values for lo, a, and hi
                fcomplex vec_a_prev = vec[lo];
                // The names are crossed here too: vec_a_prev is vec[lo] and vec_lo_prev is the
                // middle element vec[a].
                fcomplex vec_lo_prev = vec[a];
                fcomplex vec_hi_prev = vec[hi];
                // sort those and store at original places
                vec[a] = vec[lo + inc];
                // The descending median of three puts the largest value at lo and the smallest at
                // hi, mirroring the sentinels of the ascending sort.
                if (vec_a_prev < vec_lo_prev) {
                    if (vec_lo_prev < vec_hi_prev) {
                        vec[hi] = vec_a_prev;
                        vec[lo] = vec_hi_prev;
                        vec[lo + inc] = vec_lo_prev;
                    } else if (vec_a_prev < vec_hi_prev) {
                        vec[lo] = vec_lo_prev;
                        vec[lo + inc] = vec_hi_prev;
                        vec[hi] = vec_a_prev;
                    } else {
                        vec[lo] = vec_lo_prev;
                        vec[lo + inc] = vec_a_prev;
                    }
                } else {
                    if (vec_lo_prev < vec_hi_prev) {
                        if (vec_a_prev < vec_hi_prev) {
                            vec[lo] = vec_hi_prev;
                            vec[hi] = vec_lo_prev;
                            vec[lo + inc] = vec_a_prev;
                        } else {
                            vec[hi] = vec_lo_prev;
                            vec[lo + inc] = vec_hi_prev;
                        }
                    } else {
                        vec[lo + inc] = vec_lo_prev;
                    }
                }

                // Because vec[lo] >= pivot >= vec[hi], the b and c scans stop inside [lo, hi]
                // without bounds checks.
                b = lo + inc; c = hi;
                tmp_vec_idx = vec[lo + inc];
                do {
                    // find the first element from the left, smaller than pivot
                    do b = b + inc; while (vec[b] > tmp_vec_idx);

                    // find first element from the right, bigger than pivot
                    do c = c - inc; while (vec[c] < tmp_vec_idx);

                    // if we traveled too far, finish inner loop
                    if (c < b) break;

                    // if not, swap those elements
                    d = vec[b]; vec[b] = vec[c]; vec[c] = d;
                } while (true);

                // swap pivot element and the one found on the right (or pivot with itself)
                vec[lo + inc] = vec[c]; vec[c] = tmp_vec_idx;

                // push the larger chunk to continue processing onto ctx stack, continue inside loop afterwards
                if (hi - b + inc >= c - lo) {
                    // Pushing the larger side limits stack growth when partitions are uneven.
                    ctx.PushQuickSortChunk(b, hi);
                    hi = c - inc;
                } else {
                    ctx.PushQuickSortChunk(lo, c - inc);
                    lo = b;
                }
                // finish: when all chunks are sorted, we are done.
            } while (true);
        }
        /// <summary>
        /// Sorts value arrays which pointwise support comparisson (visible complex numbers exept.). Index arrays will be sorted simultaneously.
        /// </summary>
        /// <param name="vec">Pointer to the first element of the value array to sort</param>
        /// <param name="vecIdx">Pointer to int64 array holding indexes in vec</param>
        /// <param name="lo">Index of the first element to sort</param>
        /// <param name="hi">Index of the last element to sort</param>
        /// <param name="inc">Increment indices step-wise by this amout (e.g.: arrays containing compound values)</param>
        public unsafe static void QuickSortAscIDXST(fcomplex* vec, Int64* vecIdx, Int64 lo, Int64 hi, Int64 inc) {
            // Same early exit as the sorts that take values only.
            if (hi - lo < inc)
                return;
            // a: pivot, default: middle element.
            // initial pivot, will be adjusted later on
            Int64 a; Int64 b, c;
            fcomplex tmp_vec_idx, d;
            // tmp_index travels with d, and indx_a with the swap temporary, so vecIdx stays
            // aligned with vec.
            Int64 indx_a, tmp_index;

            // retrieve chunk context
            var ctx = QuickSortThreadingContext.Local;
            // Leftover stack entries from a previous call on this thread would corrupt this sort.
            ctx.QuickSortChunksCount = 0;

            // test if all elements are NaN - in this case we would run into endless loop below
            if (checkNaNIDXAsc(lo, ref hi, inc, vecIdx, vec))
                return;

            do {
                // store pivot element before starting recursing over left and right sub arrays
                // recursion is implemented manually (using a stack)
                // hence -> LOOP

                // shortcut: recurse for parts which are not so big any more.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc) {
                    // for this, we use insertion sort
                    for (c = lo + inc; c <= hi; c += inc) {
                        // The index is carried with its value; every move of vec below is mirrored
                        // in vecIdx.
                        d = vec[c]; tmp_index = vecIdx[c];
                        for (b = c - inc; b >= lo && !(vec[b] <= d); b -= inc) {
                            vec[b + inc] = vec[b];
                            vecIdx[b + inc] = vecIdx[b];
                        }
                        vec[b + inc] = d;
                        vecIdx[b + inc] = tmp_index;
                    }
                    // get next chunk to sort, if any
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    break;
                }
                // get the middle of the 3 values left, right, middle (median) and choose this as new pivot
                a = lo + (int)((hi - lo) / inc / 2) * inc;

                // read the three values for lo, a, and hi
                fcomplex vec_a_prev = vec[lo];
                fcomplex vec_lo_prev = vec[a];
                fcomplex vec_hi_prev = vec[hi];
                // The indices are captured under the same crossed names as the values, so each one
                // follows its value into lo, lo + inc or hi.
                Int64 index_a_prev = vecIdx[lo];
                Int64 index_lo_prev = vecIdx[a];
                Int64 index_hi_prev = vecIdx[hi];
                // sort those and store at original places
                vec[a] = vec[lo + inc];
                // The displaced element at lo + inc moves to the middle slot together with its
                // index.
                vecIdx[a] = vecIdx[lo + inc];
                if (vec_a_prev > vec_lo_prev) {
                    if (vec_a_prev > vec_hi_prev) {
                        if (vec_hi_prev > vec_lo_prev) {
                            vec[hi] = vec_a_prev; vecIdx[hi] = index_a_prev;
                            vec[lo] = vec_lo_prev; vecIdx[lo] = index_lo_prev;
                            vec[lo + inc] = vec_hi_prev; vecIdx[lo + inc] = index_hi_prev;
                        } else {
                            vec[hi] = vec_a_prev; vecIdx[hi] = index_a_prev;
                            vec[lo] = vec_hi_prev; vecIdx[lo] = index_hi_prev;
                            vec[lo + inc] = vec_lo_prev; vecIdx[lo + inc] = index_lo_prev;
                        }
                    } else {
                        vec[lo] = vec_lo_prev; vecIdx[lo] = index_lo_prev;
                        vec[lo + inc] = vec_a_prev; vecIdx[lo + inc] = index_a_prev;
                    }
                } else {
                    if (vec_lo_prev > vec_hi_prev) {
                        vec[hi] = vec_lo_prev; vecIdx[hi] = index_lo_prev;
                        if (vec_hi_prev > vec_a_prev) {
                            vec[lo + inc] = vec_hi_prev;vecIdx[lo + inc] = index_hi_prev;
                        } else {
                            vec[lo + inc] = vec_a_prev; vecIdx[lo + inc] = index_a_prev;
                            vec[lo] = vec_hi_prev; vecIdx[lo] = index_hi_prev;
                        }
                    } else {
                        vec[lo + inc] = vec_lo_prev; vecIdx[lo + inc] = index_lo_prev;
                    }
                }

                b = lo + inc; c = hi;
                tmp_vec_idx = vec[lo + inc];
                // The pivot's index is held next to the pivot value, because the slot lo + inc is
                // overwritten during the final swap.
                tmp_index = vecIdx[lo + inc];
                do {
                    // find the first element from the left, bigger than pivot
                    do b = b + inc; while (vec[b] < tmp_vec_idx);

                    // find first element from the right, smaller than pivot
                    do c = c - inc; while (vec[c] > tmp_vec_idx);

                    // if we traveled too far, finish inner loop
                    if (c < b) break;

                    // if not, swap those elements
                    d = vec[b]; vec[b] = vec[c]; vec[c] = d;
                    // Swapping the index with the value keeps vecIdx[k] describing vec[k].
                    indx_a = vecIdx[b]; vecIdx[b] = vecIdx[c]; vecIdx[c] = indx_a;
                } while (true);

                // swap pivot element and the one found on the right (or pivot with itself)
                vec[lo + inc] = vec[c]; vec[c] = tmp_vec_idx;
                // The pivot's index is restored together with the pivot value.
                vecIdx[lo + inc] = vecIdx[c]; vecIdx[c] = tmp_index;

                // push the larger chunk to continue processing onto ctx stack, continue inside loop afterwards
                if (hi - b + inc >= c - lo) {
                    ctx.PushQuickSortChunk(b, hi);
                    hi = c - inc;
                } else {
                    ctx.PushQuickSortChunk(lo, c - inc);
                    lo = b;
                }
                // finish: when all chunks are sorted, we are done.
            } while (true);
        }
        /// <summary>
        /// Sorts value arrays which pointwise support comparisson (visible complex numbers exept.). Index arrays will be sorted simultaneously. Sorting in dscending order.
        /// </summary>
        /// <param name="vec">Pointer to the first element of the value array to sort</param>
        /// <param name="vecIdx">Pointer to int64 array holding indexes in vec</param>
        /// <param name="lo">Index of the first element to sort</param>
        /// <param name="hi">Index of the last element to sort</param>
        /// <param name="inc">Increment indices step-wise by this amout (e.g.: arrays containing compound values)</param>
        public unsafe static void QuickSortDescIDXST(fcomplex* vec, Int64* vecIdx, Int64 lo, Int64 hi, Int64 inc) {
            // Same early exit as the other variants.
            if (hi - lo < inc)
                return;
            // a: pivot, default: middle element.
            // initial pivot, will be adjusted later on
            Int64 a; Int64 b, c;
            fcomplex tmp_vec_idx, d;
            Int64 indx_a, tmp_index;

            // retrieve chunk context
            var ctx = QuickSortThreadingContext.Local;
            // The per-thread chunk stack is reset before use.
            ctx.QuickSortChunksCount = 0;

            // test if all elements are NaN - in this case we would run into endless loop below
            if (checkNaNIDXDesc(lo, ref hi, inc, vecIdx, vec))
                return;

            do {
                // store pivot element before starting recursing over left and right sub arrays
                // recursion is implemented manually (using a stack)
                // hence -> LOOP

                // shortcut: recurse for parts which are not so big any more.
                if (hi - lo < ILNumerics.Settings.MinimumQuicksortLength * inc) {
                    // for this, we use insertion sort
                    for (c = lo + inc; c <= hi; c += inc) {
                        d = vec[c]; tmp_index = vecIdx[c];
                        // Insertion sort for descending order: values and indices shift up
                        // together as long as the earlier value is strictly smaller.
                        for (b = c - inc; b >= lo && !(vec[b] >= d); b -= inc) {
                            vec[b + inc] = vec[b];
                            vecIdx[b + inc] = vecIdx[b];
                        }
                        vec[b + inc] = d;
                        vecIdx[b + inc] = tmp_index;
                    }
                    // get next chunk to sort, if any
                    if (ctx.PopQuickSortChunk(out lo, out hi))
                        continue;
                    break;
                }
                // get the middle of the 3 values left, right, middle (median) and choose this as new pivot
                a = lo + (int)((hi - lo) / inc / 2) * inc;

                // read the three values for lo, a, and hi
                fcomplex vec_a_prev = vec[lo];
                fcomplex vec_lo_prev = vec[a];
                fcomplex vec_hi_prev = vec[hi];
                // As in the ascending version that takes an index array, each saved index pairs
                // with the value of the same name.
                Int64 index_a_prev = vecIdx[lo];
                Int64 index_lo_prev = vecIdx[a];
                Int64 index_hi_prev = vecIdx[hi];
                // sort those and store at original places
                vec[a] = vec[lo + inc];
                // Index counterpart of moving vec[lo + inc] into the middle slot.
                vecIdx[a] = vecIdx[lo + inc];
                if (vec_a_prev < vec_lo_prev) {
                    if (vec_lo_prev < vec_hi_prev) {
                        // a < l < h   --> h l a
                        vec[hi] = vec_a_prev; vecIdx[hi] = index_a_prev;
                        vec[lo] = vec_hi_prev; vecIdx[lo] = index_hi_prev;
                        vec[lo + inc] = vec_lo_prev; vecIdx[lo + inc] = index_lo_prev;
                    } else if (vec_a_prev < vec_hi_prev) {
                        // a < h < l --> l h a
                        vec[lo] = vec_lo_prev;  vecIdx[lo] = index_lo_prev;
                        vec[lo + inc] = vec_hi_prev; vecIdx[lo + inc] = index_hi_prev;
                        vec[hi] = vec_a_prev; vecIdx[hi] = index_a_prev;
                    } else {
                        // h < a < l --> l a h
                        vec[lo] = vec_lo_prev; vecIdx[lo] = index_lo_prev;
                        vec[lo + inc] = vec_a_prev; vecIdx[lo + inc] = index_a_prev;
                    }
                } else { // l < a
                    if (vec_lo_prev < vec_hi_prev) {
                        if (vec_a_prev < vec_hi_prev) {
                            // l < a < h --> h a l
                            vec[lo] = vec_hi_prev; vecIdx[lo] = index_hi_prev;
                            vec[hi] = vec_lo_prev; vecIdx[hi] = index_lo_prev;
                            vec[lo + inc] = vec_a_prev; vecIdx[lo + inc] = index_a_prev;
                        } else {
                            // l < h < a  --> a h l
                            vec[hi] = vec_lo_prev; vecIdx[hi] = index_lo_prev;
                            vec[lo + inc] = vec_hi_prev; vecIdx[lo + inc] = index_hi_prev;
                        }
                    } else {
                        vec[lo + inc] = vec_lo_prev; vecIdx[lo + inc] = index_lo_prev;
                    }
                }

                b = lo + inc; c = hi;
                tmp_vec_idx = vec[lo + inc];
                tmp_index = vecIdx[lo + inc];
                do {
                    // find the first element from the left, smaller than pivot
                    do { b = b + inc; } while (vec[b] > tmp_vec_idx);

                    // find first element from the right, bigger than pivot
                    do c = c - inc; while(vec[c] < tmp_vec_idx);

                    // if we traveled too far, finish inner loop
                    if (c < b) break;

                    // if not, swap those elements
                    d = vec[b]; vec[b] = vec[c]; vec[c] = d;
                    indx_a = vecIdx[b]; vecIdx[b] = vecIdx[c]; vecIdx[c] = indx_a;
                } while (true);

                // swap pivot element and the one found on the right (or pivot with itself)
                vec[lo + inc] = vec[c]; vec[c] = tmp_vec_idx;
                // The pivot value and its index land together at c, their final position.
                vecIdx[lo + inc] = vecIdx[c]; vecIdx[c] = tmp_index;

                // push the larger chunk to continue processing onto ctx stack, continue inside loop afterwards
                if (hi - b + inc >= c - lo) {
                    // The larger side is pushed; the loop goes on with the smaller side.
                    ctx.PushQuickSortChunk(b, hi);
                    hi = c - inc;
                } else {
                    ctx.PushQuickSortChunk(lo, c - inc);
                    lo = b;
                }
                // finish: when all chunks are sorted, we are done.
            } while (true);
        }
    }
}
