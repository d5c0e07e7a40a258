using System;
using System.Runtime.CompilerServices;
using ILNumerics;

using fcomplex = ILNumerics.fcomplex;
using complex = ILNumerics.complex;

namespace ILNumerics.Core.Misc
{
    public static partial class QuickSort
    {
        #region SByte sorting (descending)


        /// <summary>
        /// Sorts the strided range vec[lo], vec[lo+inc], ..., vec[hi] in place in descending order
        /// and applies every move to vecIdx at the same offset, so each index stays with its value.
        /// lo and hi are element offsets, not counts, and hi - lo is expected to be a multiple of
        /// inc. Recursion is replaced by an explicit chunk stack on the thread's
        /// QuickSortThreadingContext.
        /// </summary>
        public unsafe static void QuickSortDescIDXST(sbyte* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // A gap smaller than one stride means zero or one element, which is already sorted.
            // This also keeps lo + inc and hi valid for the median-of-three step below.
            if (hi - lo < inc) return;
            long i = 0, j = 0, middle = 0;
            QuickSortThreadingContext ct = QuickSortThreadingContext.Local;
            // The chunk stack is per thread and shared between calls. Resetting the count makes
            // sure chunks left over from an earlier call are never popped into this range.
            ct.QuickSortChunksCount = 0;
            do
            {
                // The threshold is scaled by inc because hi - lo is measured in offsets. With a
                // minimum length of 10 and inc 3, any gap under 30 (at most 10 elements) is sorted
                // by insertion.
                if ((hi - lo) < ILNumerics.Settings.MinimumQuicksortLength * inc)
                {
                    //Insertion sort on smallest arrays
                    for (i = lo + inc; i <= hi; i += inc)
                    {
                        sbyte val = vec[i];
                        long valIdx = vecIdx[i];
                        // Elements are shifted one stride to the right until a value at least as
                        // large as val is found. Stopping on equal values keeps equal elements in
                        // their original order within this small run.
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            sbyte cv = vec[j];
                            // java does not support writing into original array -> manually exchange
                            if (cv >= val) break;
                            vec[j + inc] = cv;
                            vecIdx[j + inc] = vecIdx[j]; // exchange indices
                        }
                        // j has stepped one stride past the insertion point, either below lo or
                        // onto the first element that is not smaller. So j + inc is the free slot.
                        vec[j + inc] = val;
                        vecIdx[j + inc] = valIdx;
                    }
                    // When a small range is finished, work continues with the next pending chunk.
                    // Returning is only correct once the stack is empty, because the larger
                    // partitions were deferred there.
                    if (ct.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else return;
                }

                // The midpoint is rounded down to a whole number of strides so it lands on an
                // element of this range. For example, lo = 0, hi = 9, inc = 3 gives 9 / 3 / 2 = 1,
                // so middle = 3.
                middle = lo + (int)((hi - lo) / inc / 2) * inc;
                // Bubble sort the 3 elements
                sbyte valLo = vec[lo], valMid = vec[middle], valHi = vec[hi];
                // All three values and their indices are read before anything is written, because
                // the branches below overwrite lo, lo+inc and hi in varying order.
                long valIdxLo = vecIdx[lo], valIdxHi = vecIdx[hi], valIdxMid = vecIdx[middle];
                // The median will be placed at lo + inc, so the value that was there moves into
                // the middle slot first. Every branch then writes lo + inc, and nothing is lost.
                vec[middle] = vec[lo + inc];
                vecIdx[middle] = vecIdx[lo + inc];
                // After this case analysis, vec[lo] holds the largest of the three values,
                // vec[lo+inc] holds the median, and vec[hi] holds the smallest. The outer two act
                // as sentinels: the i scan cannot run past hi, and the j scan cannot run below lo.
                if (valLo < valMid)
                {
                    if (valMid < valHi)
                    {
                        vec[hi] = valLo;
                        vec[lo] = valHi;
                        vec[lo + inc] = valMid;
                        vecIdx[hi] = valIdxLo;
                        vecIdx[lo] = valIdxHi;
                        vecIdx[lo + inc] = valIdxMid;
                    }
                    else if (valLo < valHi)
                    {
                        vec[lo] = valMid;
                        vec[lo + inc] = valHi;
                        vec[hi] = valLo;
                        vecIdx[lo] = valIdxMid;
                        vecIdx[lo + inc] = valIdxHi;
                        vecIdx[hi] = valIdxLo;
                    }
                    else
                    {
                        vec[lo] = valMid;
                        vec[lo + inc] = valLo;
                        vecIdx[lo] = valIdxMid;
                        vecIdx[lo + inc] = valIdxLo;
                    }
                }
                else if (valMid < valHi)
                {
                    if (valLo < valHi)
                    {
                        vec[lo] = valHi;
                        vec[hi] = valMid;
                        vec[lo + inc] = valLo;
                        vecIdx[lo] = valIdxHi;
                        vecIdx[hi] = valIdxMid;
                        vecIdx[lo + inc] = valIdxLo;
                    }
                    else
                    {
                        vec[hi] = valMid;
                        vec[lo + inc] = valHi;
                        vecIdx[hi] = valIdxMid;
                        vecIdx[lo + inc] = valIdxHi;
                    }
                }
                else
                {
                    // This is the case valLo >= valMid >= valHi. lo and hi are already in
                    // descending order, so only the median needs to move to the pivot slot.
                    vec[lo + inc] = valMid;
                    vecIdx[lo + inc] = valIdxMid;
                }
                // Scanning starts just inside the sentinels. Both loops below pre-increment, so lo
                // + inc (the pivot) and hi are never compared in the first step.
                i = lo + inc;
                j = hi;
                sbyte piv = vec[lo + inc];
                long pivIdx = vecIdx[lo + inc];
                while (true)
                {
                    // In descending order, elements greater than the pivot belong on the left.
                    // Both scans stop on elements equal to the pivot, which keeps partitions
                    // balanced when there are many duplicates.
                    do i += inc; while (vec[i] > piv);
                    do j -= inc; while (vec[j] < piv);
                    // Once the scans have crossed, every element at or before j is >= piv and
                    // every element from i on is <= piv.
                    if (j < i) break;
                    sbyte val = vec[i];
                    long valIdx = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = val;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = valIdx;
                }
                // j is the last slot of the left part. Swapping the pivot from lo + inc into j
                // puts it at its final sorted position, and it is excluded from both sub-ranges.
                vec[lo + inc] = vec[j];
                vec[j] = piv;
                vecIdx[lo + inc] = vecIdx[j];
                vecIdx[j] = pivIdx;
                // The larger side is pushed and the loop continues with the smaller one. This
                // keeps the pending chunk stack at a depth that grows only logarithmically with
                // the range length.
                if (hi - i + inc >= j - lo)
                {
                    ct.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    ct.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            } while (true);
        }
        #endregion
        #region NaN handling
        /// <summary>
        /// Moves every NaN in the strided range [lo, hi] behind the non-NaN values, carrying vecIdx
        /// along, and lowers hi to the last non-NaN position. If every element is NaN, hi ends at
        /// lo - inc, one stride below lo, which marks an empty range. Returns whether the non-NaN
        /// part is already ascending.
        /// </summary>
        private unsafe static bool checkNaNIDXAsc(long lo, ref long hi, long inc, long* vecIdx, double* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            long idxSwp;
            // Single element: it counts as sorted, and if it is NaN the range is cut to empty.
            if (hi == lo)
            {
                if (double.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            // prev may start out as NaN. That is harmless, because a NaN at lo is replaced in the
            // first iteration before the comparison, and any comparison against NaN is false.
            double prev = vec[i];
            for (; i <= hi; i += inc)
            {
                double curr = vec[i];
                if (double.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    // swp only ever moves forward, so the total search stays linear. Every
                    // position between i and swp is NaN at this point, so taking the next non-NaN
                    // keeps the non-NaN values in their original relative order.
                    for (; swp <= hi && double.IsNaN(vec[swp]); swp += inc) ;
                    // No non-NaN value is left after i, so everything from i onward is NaN.
                    if (swp > hi)
                    {
                        hi = i - inc; // vec is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        // The NaN and the non-NaN value trade places. The NaN lands at swp, which
                        // the forward search has already passed.
                        vec[i] = vec[swp];
                        vec[swp] = double.NaN;
                        idxSwp = vecIdx[i];
                        vecIdx[i] = vecIdx[swp];
                        vecIdx[swp] = idxSwp;
                    }
                }
                // This checks vec[i] after any swap, so the sortedness test sees the compacted
                // NaN-free sequence in its final order.
                if (isSorted && vec[i] < prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// Same as the ascending index version, but the returned flag reports whether the non-NaN
        /// part is already in descending order.
        /// </summary>
        private unsafe static bool checkNaNIDXDesc(long lo, ref long hi, long inc, long* vecIdx, double* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            long idxSwp;
            if (hi == lo)
            {
                if (double.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            double prev = vec[i];
            for (; i <= hi; i += inc)
            {
                double curr = vec[i];
                if (double.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    for (; swp <= hi && double.IsNaN(vec[swp]); swp += inc) ;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = double.NaN;
                        idxSwp = vecIdx[i];
                        vecIdx[i] = vecIdx[swp];
                        vecIdx[swp] = idxSwp;
                    }
                }
                if (isSorted && vec[i] > prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// Same NaN compaction as checkNaNIDXAsc, without an index array. hi is lowered to the last
        /// non-NaN position, or to lo - inc if every element is NaN. Returns whether the remaining
        /// values are ascending.
        /// </summary>
        internal unsafe static bool checkNaNAsc(long lo, ref long hi, long inc, double* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            if (hi == lo)
            {
                if (double.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            double prev = vec[i];
            for (; i <= hi; i += inc)
            {
                double curr = vec[i];
                if (double.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    for (; swp <= hi && double.IsNaN(vec[swp]); swp += inc) ;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = double.NaN;
                    }
                }
                if (isSorted && vec[i] < prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// Same NaN compaction without an index array. Returns whether the remaining values are in
        /// descending order.
        /// </summary>
        private unsafe static bool checkNaNDesc(long lo, ref long hi, long inc, double* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            if (hi == lo)
            {
                if (double.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            double prev = vec[i];
            for (; i <= hi; i += inc)
            {
                double curr = vec[i];
                if (double.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    for (; swp <= hi && double.IsNaN(vec[swp]); swp += inc) ;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = double.NaN;
                    }
                }
                if (isSorted && vec[i] > prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        #endregion
        #region Float sorting 
        #region NaN handling
        // copy of double version up, type adjusted to 'float'
        private unsafe static bool checkNaNIDXAsc(long lo, ref long hi, long inc, long* vecIdx, float* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            long idxSwp;
            if (hi == lo)
            {
                if (float.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            float prev = vec[i];
            for (; i <= hi; i += inc)
            {
                float curr = vec[i];
                if (float.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    // Every position between i and swp is NaN here, so the order of the non-NaN
                    // values is preserved.
                    for (; swp <= hi && float.IsNaN(vec[swp]); swp += inc) ;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (also NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = float.NaN;
                        idxSwp = vecIdx[i];
                        vecIdx[i] = vecIdx[swp];
                        vecIdx[swp] = idxSwp;
                    }
                }
                if (isSorted && vec[i] < prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// Same as the float ascending index version, but checks for descending order.
        /// </summary>
        private unsafe static bool checkNaNIDXDesc(long lo, ref long hi, long inc, long* vecIdx, float* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            long idxSwp;
            if (hi == lo)
            {
                if (float.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            float prev = vec[i];
            for (; i <= hi; i += inc)
            {
                float curr = vec[i];
                if (float.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    for (; swp <= hi && float.IsNaN(vec[swp]); swp += inc) ;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = float.NaN;
                        idxSwp = vecIdx[i];
                        vecIdx[i] = vecIdx[swp];
                        vecIdx[swp] = idxSwp;
                    }
                }
                if (isSorted && vec[i] > prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// Float NaN compaction without indices. hi is lowered to the last non-NaN position, or to
        /// lo - inc if every element is NaN.
        /// </summary>
        internal unsafe static bool checkNaNAsc(long lo, ref long hi, long inc, float* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            if (hi == lo)
            {
                if (float.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            float prev = vec[i];
            for (; i <= hi; i += inc)
            {
                float curr = vec[i];
                if (float.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    for (; swp <= hi && float.IsNaN(vec[swp]); swp += inc) ;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = float.NaN;
                    }
                }
                if (isSorted && vec[i] < prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// Float NaN compaction without indices. Returns whether the non-NaN part is in descending
        /// order.
        /// </summary>
        private unsafe static bool checkNaNDesc(long lo, ref long hi, long inc, float* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            if (hi == lo)
            {
                if (float.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            float prev = vec[i];
            for (; i <= hi; i += inc)
            {
                float curr = vec[i];
                if (float.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    for (; swp <= hi && float.IsNaN(vec[swp]); swp += inc) ;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = float.NaN;
                    }
                }
                if (isSorted && vec[i] > prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        #endregion
        #endregion
        #region Complex.Float sorting

        #region NaN handling
        // copy of double version up, type adjusted to 'fcomplex'
        private unsafe static bool checkNaNIDXAsc(long lo, ref long hi, long inc, long* vecIdx, fcomplex* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            long idxSwp;
            if (hi == lo)
            {
                if (fcomplex.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            fcomplex prev = vec[i];
            for (; i <= hi; i += inc)
            {
                fcomplex curr = vec[i];
                if (fcomplex.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    // The search loop reads a local copy of hi. hi is written back unchanged, so
                    // only the assignment below actually lowers it.
                    long hi1 = hi; // workaroung pointer sizes
                    for (; swp <= hi1 && fcomplex.IsNaN(vec[swp]); swp += inc) ;
                    hi = hi1;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (also NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = fcomplex.NaN;
                        idxSwp = vecIdx[i];
                        vecIdx[i] = vecIdx[swp];
                        vecIdx[swp] = idxSwp;
                    }
                }
                if (isSorted && vec[i] < prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// Same as the fcomplex ascending index version, but checks with the type's &gt; operator
        /// for descending order.
        /// </summary>
        private unsafe static bool checkNaNIDXDesc(long lo, ref long hi, long inc, long* vecIdx, fcomplex* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            long idxSwp;
            if (hi == lo)
            {
                if (fcomplex.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            fcomplex prev = vec[i];
            for (; i <= hi; i += inc)
            {
                fcomplex curr = vec[i];
                if (fcomplex.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    long hi1 = hi; // workaroung pointer sizes
                    for (; swp <= hi1 && fcomplex.IsNaN(vec[swp]); swp += inc) ;
                    hi = hi1;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = fcomplex.NaN;
                        idxSwp = vecIdx[i];
                        vecIdx[i] = vecIdx[swp];
                        vecIdx[swp] = idxSwp;
                    }
                }
                if (isSorted && vec[i] > prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// fcomplex NaN compaction without indices. hi is lowered to the last non-NaN position, or
        /// to lo - inc if every element is NaN.
        /// </summary>
        internal unsafe static bool checkNaNAsc(long lo, ref long hi, long inc, fcomplex* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            if (hi == lo)
            {
                if (fcomplex.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            fcomplex prev = vec[i];
            for (; i <= hi; i += inc)
            {
                fcomplex curr = vec[i];
                if (fcomplex.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    long hi1 = hi; // workaroung pointer sizes
                    for (; swp <= hi1 && fcomplex.IsNaN(vec[swp]); swp += inc) ;
                    hi = hi1;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = fcomplex.NaN;
                    }
                }
                if (isSorted && vec[i] < prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// fcomplex NaN compaction without indices. Returns whether the non-NaN part is in
        /// descending order.
        /// </summary>
        private unsafe static bool checkNaNDesc(long lo, ref long hi, long inc, fcomplex* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            if (hi == lo)
            {
                if (fcomplex.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            fcomplex prev = vec[i];
            for (; i <= hi; i += inc)
            {
                fcomplex curr = vec[i];
                if (fcomplex.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    long hi1 = hi; // workaroung pointer sizes
                    for (; swp <= hi1 && fcomplex.IsNaN(vec[swp]); swp += inc) ;
                    hi = hi1;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = fcomplex.NaN;
                    }
                }
                if (isSorted && vec[i] > prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        #endregion

        #endregion
        #region Complex.Double sorting
        // nan handling from fcomplex
        #region NaN handling
        // copy of fcomplex IDX version, type adjusted to 'complex'
        private unsafe static bool checkNaNIDXAsc(long lo, ref long hi, long inc, long* vecIdx, complex* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            long idxSwp;
            if (hi == lo)
            {
                if (complex.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            complex prev = vec[i];
            for (; i <= hi; i += inc)
            {
                complex curr = vec[i];
                if (complex.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    long hi1 = hi; // workaroung pointer sizes
                    for (; swp <= hi1 && complex.IsNaN(vec[swp]); swp += inc) ;
                    hi = hi1;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = complex.NaN;
                        idxSwp = vecIdx[i];
                        vecIdx[i] = vecIdx[swp];
                        vecIdx[swp] = idxSwp;
                    }
                }
                if (isSorted && vec[i] < prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        /// <summary>
        /// Same as the complex ascending index version, but checks for descending order.
        /// </summary>
        private unsafe static bool checkNaNIDXDesc(long lo, ref long hi, long inc, long* vecIdx, complex* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            long idxSwp;
            if (hi == lo)
            {
                if (complex.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            complex prev = vec[i];
            for (; i <= hi; i += inc)
            {
                complex curr = vec[i];
                if (complex.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    long hi1 = hi; // workaroung pointer sizes
                    for (; swp <= hi1 && complex.IsNaN(vec[swp]); swp += inc) ;
                    hi = hi1;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = complex.NaN;
                        idxSwp = vecIdx[i];
                        vecIdx[i] = vecIdx[swp];
                        vecIdx[swp] = idxSwp;
                    }
                }
                if (isSorted && vec[i] > prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        // copy of fcomplex version, type adjusted to 'complex'
        internal unsafe static bool checkNaNAsc(long lo, ref long hi, long inc, complex* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            if (hi == lo)
            {
                if (complex.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            complex prev = vec[i];
            for (; i <= hi; i += inc)
            {
                complex curr = vec[i];
                if (complex.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    long hi1 = hi; // workaroung pointer sizes
                    for (; swp <= hi1 && complex.IsNaN(vec[swp]); swp += inc) ;
                    hi = hi1;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = complex.NaN;
                    }
                }
                if (isSorted && vec[i] < prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        // copy of fcomplex version, type adjusted to 'complex'
        private unsafe static bool checkNaNDesc(long lo, ref long hi, long inc, complex* vec)
        {
            bool isSorted = true;
            long i = lo, swp = lo;
            if (hi == lo)
            {
                if (complex.IsNaN(vec[lo]))
                    hi = lo - inc;
                return true;
            }
            complex prev = vec[i];
            for (; i <= hi; i += inc)
            {
                complex curr = vec[i];
                if (complex.IsNaN(curr))
                {
                    // careful: actual search start can be 
                    // beyond the currently processed element
                    // we are just swapping along the track here. 
                    // Consider vec = [1, 2]: 2 is not followed by NaNs
                    swp = Math.Max(swp, i + inc);
                    long hi1 = hi; // workaroung pointer sizes
                    for (; swp <= hi1 && complex.IsNaN(vec[swp]); swp += inc) ;
                    hi = hi1;
                    if (swp > hi)
                    {
                        hi = i - inc; // vec[] is left sorted until i-inc (alo NaN free!)
                        // we are DONE: 
                        break;
                    }
                    else
                    {
                        vec[i] = vec[swp];
                        vec[swp] = complex.NaN;
                    }
                }
                if (isSorted && vec[i] > prev)
                {
                    isSorted = false;
                }
                prev = vec[i];
            }
            return isSorted;
        }
        #endregion
        #endregion
    }
}
