/*
 * Sorts strided char and byte sequences in place, ascending or descending, and in the IDX variants
 * moves a parallel long index array along with the values. Each method sorts the elements at
 * offsets lo, lo+inc, ..., hi, with every offset counted in elements. Ranges shorter than
 * MinimumQuicksortLength strides are finished by insertion sort. Larger ranges are partitioned
 * around a median-of-three pivot; the method goes on with the smaller part and pushes the larger
 * part onto the pending-range stack in the calling thread's QuickSortThreadingContext. Each method
 * clears that stack when it starts and returns once PopQuickSortChunk yields no more ranges.
 */
using static ILNumerics.Settings;

namespace ILNumerics.Core.Misc {
    public static partial class QuickSort {

        /// <summary>
        /// Serial quicksort. Optimized for strided vectors.
        /// </summary>
        public static unsafe void QuickSortAscST(char* vec, long lo, long hi, long inc) {
            // lo and hi are inclusive element offsets and inc is the stride, so hi - lo < inc
            // means at most one element, as with lo=4, hi=4, inc=3, and there is nothing to sort.
            if (hi - lo < inc) return;
            long ix, ij, ik;
            // The pending ranges live in the thread-local context. Setting its count to zero makes
            // this call start with an empty stack, so the main loop ends once the ranges this call
            // pushed are used up.
            var tctx = QuickSortThreadingContext.Local;
            tctx.QuickSortChunksCount = 0;
            char bv, a, b;
            while (true) {
                // A short range is one with fewer than MinimumQuicksortLength strides between its
                // ends. It is insertion-sorted with step inc: each element b is held, larger
                // predecessors shift one stride up, and b drops into the gap they leave.
                if (hi - lo < MinimumQuicksortLength * inc) {
                    // set i to the first element greater than lo
                    // check if exchanging with current element in proper sort order
                    // if not, search for the position to insert
                    for (ik = lo + inc; ik <= hi; ik = ik + inc) {
                        b = *(vec + ik);
                        for (ij = ik - inc; ij >= lo; ij -= inc) {
                            a = *(vec + ij);
                            // The scan stops at an equal value, so equal keys keep their order
                            // within this pass. If b is smaller than every predecessor, ij ends at
                            // lo - inc and b lands at lo.
                            if (a <= b) break;
                            *(vec + ij + inc) = a;
                        }
                        *(vec + ij + inc) = b;
                    }
                    // This resumes with the next range pushed during partitioning. When the
                    // context reports none, every range is sorted and the method leaves the loop.
                    if (tctx.PopQuickSortChunk(out lo, out hi)) continue;
                    break;
                }
                // The middle element is aligned to the stride by counting strides, halving and
                // scaling back. For example, lo=0, hi=20, inc=2 gives 10 strides, half is 5, so
                // ix=10.
                ix = lo + (int)(((hi - lo) / inc) / 2) * inc;
                // a, b and bv sample the first, middle and last values. The value at lo+inc is
                // copied into the middle slot first, which frees lo+inc to receive the median.
                a = *(vec + lo);
                b = *(vec + ix);
                bv = *(vec + hi);
                *(vec + ix) = *(vec + lo + inc);
                // The branches put the minimum at lo, the median at lo+inc and the maximum at hi,
                // writing only the slots that change. For a=5, b=2, bv=9, a>b holds but a>bv does
                // not, so lo=2, lo+inc=5, and hi keeps 9.
                if (a > b) {
                    if (a > bv) {
                        if (bv > b) {
                            *(vec + hi) = a;
                            *(vec + lo) = b;
                            *(vec + lo + inc) = bv;
                        } else {
                            *(vec + hi) = a;
                            *(vec + lo) = bv;
                            *(vec + lo + inc) = b;
                        }
                    } else {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = a;
                    }
                } else if (b > bv) {
                    *(vec + hi) = b;
                    if (bv > a) {
                        *(vec + lo + inc) = bv;
                    } else {
                        *(vec + lo + inc) = a;
                        *(vec + lo) = bv;
                    }
                } else {
                    *(vec + lo + inc) = b;
                }

                // This partitions the slots from lo+2*inc to hi-inc around the median now held at
                // lo+inc. vec[lo] <= pivot and vec[hi] >= pivot act as sentinels, so both scans
                // stop inside the range without bound checks.
                ij = lo + inc;
                ik = hi;
                bv = *(vec + lo + inc);
                while (true) {
                    do {
                        ij += inc;
                    } while (*(vec + ij) < bv);
                    do {
                        ik -= inc;
                    } while (*(vec + ik) > bv);
                    // Once the scans cross, ik is the last slot of the part that is <= pivot and
                    // ij is the first slot of the part that is >= pivot.
                    if (ik < ij) break;

                    // The out-of-place pair is swapped, and scanning goes on from both sides.
                    b = *(vec + ij);
                    *(vec + ij) = *(vec + ik);
                    *(vec + ik) = b;
                }

                *(vec + lo + inc) = *(vec + ik);
                *(vec + ik) = bv;

                // The pivot has been moved to ik, its final slot. The left part [lo, ik-inc] holds
                // (ik-lo)/inc elements and the right part [ij, hi] holds (hi-ij+inc)/inc. For
                // lo=0, ik=6, ij=8, hi=20, inc=2 that is 3 against 7, so [8,20] is pushed and the
                // loop goes on with [0,4].
                if (hi - ij + inc >= ik - lo) {
                    tctx.PushQuickSortChunk(ij, hi);
                    hi = ik - inc;
                } else {
                    tctx.PushQuickSortChunk(lo, ik - inc);
                    lo = ij;
                }
            }
        }

        /// <summary>
        /// Serial quicksort. Optimized for strided vectors.
        /// </summary>
        public static unsafe void QuickSortDescST(char* vec, long lo, long hi, long inc) {
            // If there is at most one element between lo and hi at stride inc, nothing needs
            // sorting.
            if (hi - lo < inc) return;
            long ix, ij, ik;
            // This call starts with an empty pending-range stack taken from the thread's context.
            var tctx = QuickSortThreadingContext.Local;
            tctx.QuickSortChunksCount = 0;
            char bv, a, b;
            while (true) {
                // This is the same strided insertion sort with the comparison reversed: smaller
                // predecessors shift up, so the range ends up in descending order.
                if (hi - lo < MinimumQuicksortLength * inc) {
                    // set i to the first element greater than lo
                    // check if exchanging with current element in proper sort order
                    // if not, search for the position to insert
                    for (ik = lo + inc; ik <= hi; ik = ik + inc) {
                        b = *(vec + ik);
                        for (ij = ik - inc; ij >= lo; ij -= inc) {
                            a = *(vec + ij);
                            // The scan breaks on values that are greater or equal, so the held
                            // value goes after any equal value and equal keys keep their order.
                            if (a >= b) break;
                            *(vec + ij + inc) = a;
                        }
                        *(vec + ij + inc) = b;
                    }
                    // When no pushed range is left, the whole sequence is sorted in descending
                    // order.
                    if (tctx.PopQuickSortChunk(out lo, out hi)) continue;
                    break;
                }
                // The middle slot is aligned to the stride, as in the ascending variant.
                ix = lo + (int)(((hi - lo) / inc) / 2) * inc;
                a = *(vec + lo);
                b = *(vec + ix);
                bv = *(vec + hi);
                *(vec + ix) = *(vec + lo + inc);
                // The mirrored median-of-three puts the maximum at lo, the median at lo+inc and
                // the minimum at hi. For a=3, b=7, bv=5, a<b holds, b<bv fails and a<bv holds, so
                // lo=7, lo+inc=5, hi=3.
                if (a < b) {
                    if (b < bv) {
                        *(vec + hi) = a;
                        *(vec + lo) = bv;
                        *(vec + lo + inc) = b;
                    } else if (a < bv) {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = bv;
                        *(vec + hi) = a;
                    } else {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = a;
                    }
                } else if (b < bv) {
                    if (a < bv) {
                        *(vec + lo) = bv;
                        *(vec + hi) = b;
                        *(vec + lo + inc) = a;
                    } else {
                        *(vec + hi) = b;
                        *(vec + lo + inc) = bv;
                    }
                } else {
                    *(vec + lo + inc) = b;
                }

                // The sentinels are reversed here: vec[lo] >= pivot and vec[hi] <= pivot stop the
                // scans, which skip values above and below the pivot respectively.
                ij = lo + inc;
                ik = hi;
                bv = *(vec + lo + inc);
                while (true) {
                    do {
                        ij += inc;
                    } while (*(vec + ij) > bv);
                    do {
                        ik -= inc;
                    } while (*(vec + ik) < bv);
                    // Crossed scans end the partition: the larger values sit up to ik and the
                    // smaller values from ij on.
                    if (ik < ij) break;

                    b = *(vec + ij);
                    *(vec + ij) = *(vec + ik);
                    *(vec + ik) = b;
                }

                *(vec + lo + inc) = *(vec + ik);
                *(vec + ik) = bv;

                // The pivot now rests at ik. The larger side is pushed and the loop continues with
                // the smaller side.
                if (hi - ij + inc >= ik - lo) {
                    tctx.PushQuickSortChunk(ij, hi);
                    hi = ik - inc;
                } else {
                    tctx.PushQuickSortChunk(lo, ik - inc);
                    lo = ij;
                }
            }
        }

        /// <summary>
        /// Serial quicksort with indices. Optimized for strided vectors.
        /// </summary>
        public static unsafe void QuickSortAscIDXST(char* vec, long* vecIdx, long lo, long hi, long inc) {
            // vec and vecIdx are read at the same offsets with the same stride, and every move in
            // vec is repeated in vecIdx, so each index stays paired with its value.
            if (hi - lo < inc) return;
            long ix, ij, ik;
            var tctx = QuickSortThreadingContext.Local;
            tctx.QuickSortChunksCount = 0;
            char bv, a, b;
            // ai, bi and bii hold the index values paired with a, b and bv. bii is reused for the
            // held element in the insertion sort and for the pivot during partitioning.
            long bi, ai, bii;
            while (true) {
                if (hi - lo < MinimumQuicksortLength * inc) {
                    // set i to the first element greater than lo
                    // check if exchanging with current element in proper sort order
                    // if not, search for the position to insert
                    for (ik = lo + inc; ik <= hi; ik = ik + inc) {
                        b = *(vec + ik);
                        // The held element's index is kept here so it can be written into the same
                        // gap as b.
                        bii = *(vecIdx + ik);
                        for (ij = ik - inc; ij >= lo; ij -= inc) {
                            a = *(vec + ij);
                            // Only values are compared; indices follow and never decide the order.
                            // On equal values the scan stops, so the earlier index stays first.
                            if (a <= b) break;
                            *(vec + ij + inc) = a;
                            *(vecIdx + ij + inc) = *(vecIdx + ij);
                        }
                        *(vec + ij + inc) = b;
                        *(vecIdx + ij + inc) = bii;
                    }
                    // When no pending range is left, both arrays are fully permuted.
                    if (tctx.PopQuickSortChunk(out lo, out hi)) continue;
                    break;
                }
                ix = lo + (int)(((hi - lo) / inc) / 2) * inc;
                a = *(vec + lo);
                b = *(vec + ix);
                bv = *(vec + hi);
                // The three sample indices are saved before the slot moves below overwrite them.
                ai = *(vecIdx + lo);
                bi = *(vecIdx + ix);
                bii = *(vecIdx + hi);
                *(vec + ix) = *(vec + lo + inc);
                *(vecIdx + ix) = *(vecIdx + lo + inc);
                // This is the same case table as the plain ascending sort, and each value write
                // has a matching index write to the same slot.
                if (a > b) {
                    if (a > bv) {
                        if (bv > b) {
                            *(vec + hi) = a;
                            *(vec + lo) = b;
                            *(vec + lo + inc) = bv;
                            *(vecIdx + hi) = ai;
                            *(vecIdx + lo) = bi;
                            *(vecIdx + lo + inc) = bii;
                        } else {
                            *(vec + hi) = a;
                            *(vec + lo) = bv;
                            *(vec + lo + inc) = b;
                            *(vecIdx + hi) = ai;
                            *(vecIdx + lo) = bii;
                            *(vecIdx + lo + inc) = bi;
                        }
                    } else {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = a;
                        *(vecIdx + lo) = bi;
                        *(vecIdx + lo + inc) = ai;
                    }
                } else if (b > bv) {
                    *(vec + hi) = b;
                    *(vecIdx + hi) = bi;
                    if (bv > a) {
                        *(vec + lo + inc) = bv;
                        *(vecIdx + lo + inc) = bii;
                    } else {
                        *(vec + lo + inc) = a;
                        *(vec + lo) = bv;
                        *(vecIdx + lo + inc) = ai;
                        *(vecIdx + lo) = bii;
                    }
                } else {
                    *(vec + lo + inc) = b;
                    *(vecIdx + lo + inc) = bi;
                }

                ij = lo + inc;
                ik = hi;
                bv = *(vec + lo + inc);
                // The pivot's index is kept so it can be placed at ik together with the pivot
                // value.
                bii = *(vecIdx + lo + inc);
                while (true) {
                    do {
                        ij += inc;
                    } while (*(vec + ij) < bv);
                    do {
                        ik -= inc;
                    } while (*(vec + ik) > bv);
                    if (ik < ij) break;

                    b = *(vec + ij);
                    // The swap moves each value and its index as a pair.
                    bi = *(vecIdx + ij);
                    *(vec + ij) = *(vec + ik);
                    *(vecIdx + ij) = *(vecIdx + ik);
                    *(vec + ik) = b;
                    *(vecIdx + ik) = bi;
                }

                *(vec + lo + inc) = *(vec + ik);
                *(vecIdx + lo + inc) = *(vecIdx + ik);
                *(vec + ik) = bv;
                *(vecIdx + ik) = bii;

                // Range selection works on offsets only, so one pushed range covers both arrays.
                if (hi - ij + inc >= ik - lo) {
                    tctx.PushQuickSortChunk(ij, hi);
                    hi = ik - inc;
                } else {
                    tctx.PushQuickSortChunk(lo, ik - inc);
                    lo = ij;
                }
            }
        }

        /// <summary>
        /// Serial quicksort with indices. Optimized for strided vectors.
        /// </summary>
        public static unsafe void QuickSortDescIDXST(char* vec, long* vecIdx, long lo, long hi, long inc) {
            // vecIdx is permuted in lockstep with vec at the same offsets and stride.
            if (hi - lo < inc) return;
            long ix, ij, ik;
            var tctx = QuickSortThreadingContext.Local;
            tctx.QuickSortChunksCount = 0;
            char bv, a, b;
            // ai, bi and bii carry the indices of the sampled or held values.
            long bi, ai, bii;
            while (true) {
                if (hi - lo < MinimumQuicksortLength * inc) {
                    // set i to the first element greater than lo
                    // check if exchanging with current element in proper sort order
                    // if not, search for the position to insert
                    for (ik = lo + inc; ik <= hi; ik = ik + inc) {
                        b = *(vec + ik);
                        // The held element's index moves with it during the descending insertion.
                        bii = *(vecIdx + ik);
                        for (ij = ik - inc; ij >= lo; ij -= inc) {
                            a = *(vec + ij);
                            // The scan breaks on values that are greater or equal, so equal keys
                            // keep their original index order in this pass.
                            if (a >= b) break;
                            *(vec + ij + inc) = a;
                            *(vecIdx + ij + inc) = *(vecIdx + ij);
                        }
                        *(vec + ij + inc) = b;
                        *(vecIdx + ij + inc) = bii;
                    }
                    // When no pushed range is left, both arrays are sorted descending by value.
                    if (tctx.PopQuickSortChunk(out lo, out hi)) continue;
                    break;
                }
                ix = lo + (int)(((hi - lo) / inc) / 2) * inc;
                a = *(vec + lo);
                b = *(vec + ix);
                bv = *(vec + hi);
                ai = *(vecIdx + lo);
                bi = *(vecIdx + ix);
                // The indices of the first, middle and last slots are captured before any
                // overwrite.
                bii = *(vecIdx + hi);
                *(vec + ix) = *(vec + lo + inc);
                *(vecIdx + ix) = *(vecIdx + lo + inc);
                // The descending median-of-three puts the maximum at lo, the median at lo+inc and
                // the minimum at hi, with each index following its value.
                if (a < b) {
                    if (b < bv) {
                        *(vec + hi) = a;
                        *(vec + lo) = bv;
                        *(vec + lo + inc) = b;

                        *(vecIdx + hi) = ai;
                        *(vecIdx + lo) = bii;
                        *(vecIdx + lo + inc) = bi;
                    } else if (a < bv) {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = bv;
                        *(vec + hi) = a;

                        *(vecIdx + lo) = bi;
                        *(vecIdx + lo + inc) = bii;
                        *(vecIdx + hi) = ai;
                    } else {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = a;

                        *(vecIdx + lo) = bi;
                        *(vecIdx + lo + inc) = ai;
                    }
                } else if (b < bv) {
                    if (a < bv) {
                        *(vec + lo) = bv;
                        *(vec + hi) = b;
                        *(vec + lo + inc) = a;

                        *(vecIdx + lo) = bii;
                        *(vecIdx + hi) = bi;
                        *(vecIdx + lo + inc) = ai;
                    } else {
                        *(vec + hi) = b;
                        *(vec + lo + inc) = bv;

                        *(vecIdx + hi) = bi;
                        *(vecIdx + lo + inc) = bii;
                    }
                } else {
                    *(vec + lo + inc) = b;

                    *(vecIdx + lo + inc) = bi;
                }

                ij = lo + inc;
                ik = hi;
                bv = *(vec + lo + inc);
                // The pivot's index is held for the final placement at ik.
                bii = *(vecIdx + lo + inc);
                while (true) {
                    do {
                        ij += inc;
                    } while (*(vec + ij) > bv);
                    do {
                        ik -= inc;
                    } while (*(vec + ik) < bv);
                    // When ik < ij, the partition is complete.
                    if (ik < ij) break;

                    b = *(vec + ij);
                    // The value and its index are swapped together.
                    bi = *(vecIdx + ij);
                    *(vec + ij) = *(vec + ik);
                    *(vecIdx + ij) = *(vecIdx + ik);
                    *(vec + ik) = b;
                    *(vecIdx + ik) = bi;
                }

                *(vec + lo + inc) = *(vec + ik);
                *(vecIdx + lo + inc) = *(vecIdx + ik);
                *(vec + ik) = bv;
                *(vecIdx + ik) = bii;

                // The larger part is pushed and the smaller part is processed next. The offsets
                // apply to both arrays.
                if (hi - ij + inc >= ik - lo) {
                    tctx.PushQuickSortChunk(ij, hi);
                    hi = ik - inc;
                } else {
                    tctx.PushQuickSortChunk(lo, ik - inc);
                    lo = ij;
                }
            }
        }

        /// <summary>
        /// Serial quicksort. Optimized for strided vectors.
        /// </summary>
        public static unsafe void QuickSortAscST(byte* vec, long lo, long hi, long inc) {
            // This is the same algorithm as the char ascending sort. The elements are bytes,
            // compared as unsigned values from 0 to 255.
            if (hi - lo < inc) return;
            long ix, ij, ik;
            var tctx = QuickSortThreadingContext.Local;
            tctx.QuickSortChunksCount = 0;
            byte bv, a, b;
            while (true) {
                // For short ranges, a strided insertion sort finishes the work, and equal bytes
                // keep their order.
                if (hi - lo < MinimumQuicksortLength * inc) {
                    // set i to the first element greater than lo
                    // check if exchanging with current element in proper sort order
                    // if not, search for the position to insert
                    for (ik = lo + inc; ik <= hi; ik = ik + inc) {
                        b = *(vec + ik);
                        for (ij = ik - inc; ij >= lo; ij -= inc) {
                            a = *(vec + ij);
                            if (a <= b) break;
                            *(vec + ij + inc) = a;
                        }
                        *(vec + ij + inc) = b;
                    }
                    // Pop the next pending range, or stop when the context reports none.
                    if (tctx.PopQuickSortChunk(out lo, out hi)) continue;
                    break;
                }
                // This is the stride-aligned middle offset used as the third median sample.
                ix = lo + (int)(((hi - lo) / inc) / 2) * inc;
                a = *(vec + lo);
                b = *(vec + ix);
                bv = *(vec + hi);
                *(vec + ix) = *(vec + lo + inc);
                // Median-of-three puts the minimum at lo, the median at lo+inc and the maximum at
                // hi, which gives the sentinels the scans below rely on.
                if (a > b) {
                    if (a > bv) {
                        if (bv > b) {
                            *(vec + hi) = a;
                            *(vec + lo) = b;
                            *(vec + lo + inc) = bv;
                        } else {
                            *(vec + hi) = a;
                            *(vec + lo) = bv;
                            *(vec + lo + inc) = b;
                        }
                    } else {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = a;
                    }
                } else if (b > bv) {
                    *(vec + hi) = b;
                    if (bv > a) {
                        *(vec + lo + inc) = bv;
                    } else {
                        *(vec + lo + inc) = a;
                        *(vec + lo) = bv;
                    }
                } else {
                    *(vec + lo + inc) = b;
                }

                // Partitioning runs around the median held at lo+inc. The scans stop at the
                // sentinels at lo and hi, so the pointer offsets stay within [lo, hi].
                ij = lo + inc;
                ik = hi;
                bv = *(vec + lo + inc);
                while (true) {
                    do {
                        ij += inc;
                    } while (*(vec + ij) < bv);
                    do {
                        ik -= inc;
                    } while (*(vec + ik) > bv);
                    if (ik < ij) break;

                    b = *(vec + ij);
                    *(vec + ij) = *(vec + ik);
                    *(vec + ik) = b;
                }

                *(vec + lo + inc) = *(vec + ik);
                *(vec + ik) = bv;

                // The pivot is at its final offset ik. The larger side is pushed and the loop
                // continues with the smaller side.
                if (hi - ij + inc >= ik - lo) {
                    tctx.PushQuickSortChunk(ij, hi);
                    hi = ik - inc;
                } else {
                    tctx.PushQuickSortChunk(lo, ik - inc);
                    lo = ij;
                }
            }
        }

        /// <summary>
        /// Serial quicksort. Optimized for strided vectors.
        /// </summary>
        public static unsafe void QuickSortDescST(byte* vec, long lo, long hi, long inc) {
            // This is the byte version of the descending sort, comparing unsigned values.
            if (hi - lo < inc) return;
            long ix, ij, ik;
            var tctx = QuickSortThreadingContext.Local;
            tctx.QuickSortChunksCount = 0;
            byte bv, a, b;
            while (true) {
                // For short ranges, insertion sort with reversed comparisons leaves the values in
                // descending order.
                if (hi - lo < MinimumQuicksortLength * inc) {
                    // set i to the first element greater than lo
                    // check if exchanging with current element in proper sort order
                    // if not, search for the position to insert
                    for (ik = lo + inc; ik <= hi; ik = ik + inc) {
                        b = *(vec + ik);
                        for (ij = ik - inc; ij >= lo; ij -= inc) {
                            a = *(vec + ij);
                            if (a >= b) break;
                            *(vec + ij + inc) = a;
                        }
                        *(vec + ij + inc) = b;
                    }
                    // When no pending range is left, the sequence is in descending order.
                    if (tctx.PopQuickSortChunk(out lo, out hi)) continue;
                    break;
                }
                ix = lo + (int)(((hi - lo) / inc) / 2) * inc;
                a = *(vec + lo);
                b = *(vec + ix);
                bv = *(vec + hi);
                *(vec + ix) = *(vec + lo + inc);
                // Median-of-three puts the maximum at lo, the median at lo+inc and the minimum at
                // hi. With a=4, b=4, bv=4, no comparison is true, so only lo+inc receives b.
                if (a < b) {
                    if (b < bv) {
                        *(vec + hi) = a;
                        *(vec + lo) = bv;
                        *(vec + lo + inc) = b;
                    } else if (a < bv) {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = bv;
                        *(vec + hi) = a;
                    } else {
                        *(vec + lo) = b;
                        *(vec + lo + inc) = a;
                    }
                } else if (b < bv) {
                    if (a < bv) {
                        *(vec + lo) = bv;
                        *(vec + hi) = b;
                        *(vec + lo + inc) = a;
                    } else {
                        *(vec + hi) = b;
                        *(vec + lo + inc) = bv;
                    }
                } else {
                    *(vec + lo + inc) = b;
                }

                // The scans skip values greater than the pivot from the left and smaller than the
                // pivot from the right, stopping at the sentinels at lo and hi.
                ij = lo + inc;
                ik = hi;
                bv = *(vec + lo + inc);
                while (true) {
                    do {
                        ij += inc;
                    } while (*(vec + ij) > bv);
                    do {
                        ik -= inc;
                    } while (*(vec + ik) < bv);
                    if (ik < ij) break;

                    b = *(vec + ij);
                    *(vec + ij) = *(vec + ik);
                    *(vec + ik) = b;
                }

                *(vec + lo + inc) = *(vec + ik);
                *(vec + ik) = bv;

                // Offsets are compared as stride counts. The larger part is pushed and the smaller
                // part is processed next.
                if (hi - ij + inc >= ik - lo) {
                    tctx.PushQuickSortChunk(ij, hi);
                    hi = ik - inc;
                } else {
                    tctx.PushQuickSortChunk(lo, ik - inc);
                    lo = ij;
                }
            }
        }

    }
}
