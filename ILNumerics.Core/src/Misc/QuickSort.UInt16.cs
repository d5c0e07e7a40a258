using System.Runtime.CompilerServices;

namespace ILNumerics.Core.Misc
{
    /// <summary>
    /// implements the Quicksort algorithm for value types.
    /// </summary>
    /// <remarks>
    /// <para>See: http://en.wikipedia.org/wiki/Quicksort for the general Quicksort algorithm</para> 
    /// <para>This variant makes use of an explicit stack organization and supports multithreaded sorting.
    /// The algorithm for non-recursive sorting was originally introduced by Sedgewick [1]. 
    /// The implementation here is based on a routine by Bentley and McIlroy [2] (see: http://www.cs.princeton.edu/~rs/talks/QuicksortIsOptimal.pdf)
    /// </para>
    /// <para>
    /// <list type="number">
    /// <item>
    /// <term>
    /// [1]: Sedgewick (RAPID § 2.3)
    /// </term>
    /// <description>
    /// Robert Sedgewick. Algorithms, Addison-Wesley, 1983.
    /// </description>
    /// </item>
    /// <item>
    /// <term>[2]: Sedgewick (PF § 11.2), C implementation of non-recursive Quicksort</term>
    /// <description>Robert Sedgewick. Permutation generation methods. Computing Surveys, 9(2), 137-164 (June 1977), §4.4, pages 154-156</description>
    /// </item>
    /// <item>
    /// <term>[3]: Bentley & McIlorys Quicksort</term>
    /// <description>Jon L. Bentley and M. Douglas McIlroy. Engineering a sort function. Software–Practice and Experience, 23(11):1249–1265 (November 1993).</description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public static partial class QuickSort
    {
        /// <summary>
        /// Descending sort of unsigned integer
        /// </summary>
        /// <param name="vec">Pointer to the first element to sort of the array to be sorted</param>
        /// <param name="vecIdx">Permutation of indexes: if an element in vec is replaced, the 
        /// element with the highest corresponding position in vecIdx will be replaced.</param>
        /// <param name="lo">Lower value of vec's index to start Quicksort processing</param>
        /// <param name="hi">Upper value of vec's index to process</param>
        /// <param name="inc">Increment of processing dimension.</param>
        [MethodImpl(ILNumerics.Settings.MethodOptimizationOptions)]
        public unsafe static void QuickSortDescIDXST(uint* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Returns when the run holds fewer than two elements. Offsets lo and hi are inclusive
            // and both lie on the stride grid, so lo = 0, hi = 0, inc = 1 gives 0 < 1 and nothing
            // is touched.
            if ((hi - lo) < inc)
                return;
            long i, j, iup;
            // The chunk stack is per thread, so concurrent sorts on different threads do not share
            // pending ranges. Resetting the count drops anything left from an earlier call on this
            // thread.
            QuickSortThreadingContext sc = QuickSortThreadingContext.Local;
            sc.QuickSortChunksCount = 0;
            do
            {
                // Ranges holding at most MinimumQuicksortLength elements are insertion sorted. The
                // element count is (hi - lo) / inc + 1, so lo = 0, hi = 6, inc = 2 is 4 elements.
                if ((hi - lo) < (ILNumerics.Settings.MinimumQuicksortLength * inc))
                {
                    // Insertion sort over the strided run. Each element moves down past every
                    // predecessor smaller than it, so larger values end up first.
                    for (iup = lo + inc; iup <= hi; iup += inc)
                    {
                        uint vecTemp = *(vec + iup), vecSwap;
                        long vecIdxTemp = *(vecIdx + iup);
                        // When the loop runs past lo, i ends at lo - inc and the element is stored
                        // at lo.
                        for (i = iup - inc; i >= lo; i -= inc)
                        {
                            vecSwap = *(vec + i);
                            // Breaking on equality leaves equal values in their current order
                            // within this short range.
                            if (vecSwap >= vecTemp)
                                break;
                            *(vec + i + inc) = vecSwap;
                            *(vecIdx + i + inc) = *(vecIdx + i);
                        }
                        *(vec + i + inc) = vecTemp;
                        *(vecIdx + i + inc) = vecIdxTemp;
                    }
                    // A sorted short range ends this chunk. The next pending range is taken from
                    // the stack, and an empty stack means the whole run is sorted.
                    if (sc.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                else
                {
                    // Mid is the element halfway between lo and hi, kept on the stride grid. For
                    // lo = 10, hi = 30, inc = 2: 20 / 2 / 2 = 5, so mid = 10 + 5 * 2 = 20.
                    long mid = lo + ((int)((hi - lo) / inc / 2) * inc);
                    // The three samples are read before any slot is written, because the writes
                    // below overwrite lo, mid, hi and lo + inc.
                    uint vl = *(vec + lo), vm = *(vec + mid), vr = *(vec + hi);
                    // Index values are captured alongside so each index keeps travelling with its
                    // value.
                    long vl1 = *(vecIdx + lo), vm1 = *(vecIdx + mid), vr1 = *(vecIdx + hi);
                    // Median value selection taken from GLIBC:
                    *(vec + mid) = *(vec + lo + inc);
                    *(vecIdx + mid) = *(vecIdx + lo + inc);
                    // VL = *(lo), VM = *(mid), VR = *(hi)
                    if (vl < vm)
                    {
                        // Each branch stores the largest sample at lo, the smallest at hi and the
                        // median at lo + inc. Lo and hi then bound the partition scans, so the
                        // inner loops need no range checks.
                        if (vm < vr)                 // *(lo), *(mid), *(hi)                     (l m h)
                        {
                            *(vec + hi) = vl; *(vec + lo) = vr; *(vec + lo + inc) = vm;
                            *(vecIdx + hi) = vl1; *(vecIdx + lo) = vr1; *(vecIdx + lo + inc) = vm1;
                        }
                        else if (vl < vr)            // *(lo), *(hi), *(mid)                     (l h m)
                        {
                            *(vec + lo) = vm; *(vec + lo + inc) = vr; *(vec + hi) = vl;
                            *(vecIdx + lo) = vm1; *(vecIdx + lo + inc) = vr1; *(vecIdx + hi) = vl1;
                        }
                        else                         // *(hi), *(lo), *(mid)                     (h l m)
                        {
                            *(vec + lo) = vm; *(vec + lo + inc) = vl;
                            *(vecIdx + lo) = vm1; *(vecIdx + lo + inc) = vl1;
                        }
                    }
                    else if (vm < vr)              // *(mid), *(lo), *(hi)                     (m l h)
                    {
                        // Here vm is the largest of the three samples. The larger of vl and vr
                        // becomes the pivot, and the smaller goes to hi.
                        if (vl < vr)                 // *(mid), *(lo), *(hi)                     (m l h)
                        {
                            *(vec + lo) = vr; *(vec + hi) = vm; *(vec + lo + inc) = vl;
                            *(vecIdx + lo) = vr1; *(vecIdx + hi) = vm1; *(vecIdx + lo + inc) = vl1;
                        }
                        else                         // *(mid), *(hi), *(lo)                     (m h l)
                        {
                            *(vec + hi) = vm; *(vec + lo + inc) = vr;
                            *(vecIdx + hi) = vm1; *(vecIdx + lo + inc) = vr1;
                        }
                    }
                    else
                    {                                                // *(mid), *(hi), *(lo)                     (m h l)
                        *(vec + lo + inc) = vm;
                        *(vecIdx + lo + inc) = vm1;
                    }
                }
                // Lo, lo + inc and hi are already placed relative to the pivot. Scanning starts
                // just inside them because i and j are moved before their first read.
                i = lo + inc; j = hi;
                // The pivot is the median of three, now held at lo + inc.
                uint v = *(vec + lo + inc), w;
                long v1 = *(vecIdx + lo + inc), w1;

                while (true)
                {
                    // Stops on any element not greater than the pivot. The smallest sample at hi
                    // guarantees a stop.
                    do i += inc; while (*(vec + i) > v);
                    // Stops on any element not smaller than the pivot. The largest sample at lo
                    // guarantees a stop. Both scans stop on values equal to the pivot, which
                    // splits runs of equal values evenly.
                    do j -= inc; while (*(vec + j) < v);
                    // Once the scans cross, every slot up to j is >= pivot and every slot from i
                    // on is <= pivot.
                    if (j < i)
                        break;
                    w = *(vec + i);
                    w1 = *(vecIdx + i);
                    *(vec + i) = *(vec + j);
                    *(vec + j) = w;
                    *(vecIdx + i) = *(vecIdx + j);
                    *(vecIdx + j) = w1;
                }
                *(vec + lo + inc) = *(vec + j);
                *(vec + j) = v;
                *(vecIdx + lo + inc) = *(vecIdx + j);
                *(vecIdx + j) = v1;
                // chose longer interval to continue inline and push the other one
                if (hi - i + inc >= j - lo)
                {
                    // The upper part [i, hi] is at least as long as the lower part, so it is
                    // deferred. The loop continues on [lo, j - inc], which keeps the stack depth
                    // near logarithmic in the run length.
                    sc.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    // The lower part is longer, so [lo, j - inc] is deferred and the loop
                    // continues on [i, hi]. The pivot at j is already in its final slot and
                    // belongs to neither part.
                    sc.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            } while (true);
        }
        /// <summary>
        /// Ascending sort of unsigned integer
        /// </summary>
        /// <param name="vec">Pointer to the first element of the array to sort</param>
        /// <param name="lo">Lower value of vec's index to start Quicksort processing</param>
        /// <param name="hi">Upper value of vec's index to process</param>
        /// <param name="inc">Increment of processing dimension.</param>
        [MethodImpl(ILNumerics.Settings.MethodOptimizationOptions)]
        public unsafe static void QuickSortAscST(ushort* vec, long lo, long hi, long inc)
        {
            // Returns when the run holds fewer than two elements. Lo and hi are inclusive offsets
            // from vec and advance in steps of inc.
            if ((hi - lo) < inc)
                return;
            long i, j, iup;
            // The thread-local stack holds pending ranges. The count is zeroed so only ranges from
            // this call are processed.
            QuickSortThreadingContext sc = QuickSortThreadingContext.Local;
            sc.QuickSortChunksCount = 0;
            do
            {
                // Short ranges, of at most MinimumQuicksortLength elements, are finished by
                // insertion sort.
                if ((hi - lo) < (ILNumerics.Settings.MinimumQuicksortLength * inc))
                {
                    for (iup = lo + inc; iup <= hi; iup += inc)
                    {
                        ushort vecTemp = *(vec + iup), vecSwap;
                        for (i = iup - inc; i >= lo; i -= inc)
                        {
                            vecSwap = *(vec + i);
                            // Smaller values shift up until an element not greater than vecTemp is
                            // found. Equal values keep their order.
                            if (vecSwap <= vecTemp)
                                break;
                            *(vec + i + inc) = vecSwap;
                        }
                        *(vec + i + inc) = vecTemp;
                    }
                    // The next deferred range is taken. An empty stack ends the sort.
                    if (sc.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                else
                {
                    // Mid is halfway between lo and hi and a multiple of inc away from lo. For lo
                    // = 0, hi = 9, inc = 1: 9 / 1 / 2 = 4, so mid = 4.
                    long mid = lo + ((int)((hi - lo) / inc / 2) * inc);
                    // The samples are captured first, because the branch writes below reuse their
                    // slots. The old lo + inc value is moved into mid so it is not lost.
                    ushort vl = *(vec + lo), vm = *(vec + mid), vr = *(vec + hi);
                    *(vec + mid) = *(vec + lo + inc);
                    // Median value selection taken from GLIBC:
                    // VL = *(lo), VM = *(mid), VR = *(hi)
                    if (vl > vm)
                    {
                        // Each branch leaves the smallest sample at lo, the largest at hi and the
                        // median at lo + inc. These act as sentinels for the partition scans.
                        if (vl > vr)
                        {
                            if (vr > vm)             // *(hi) > *(lo) > *(mid)                   (h l m)
                            {                                            
                                *(vec + hi) = vl; *(vec + lo) = vm; *(vec + lo + inc) = vr;
                            }
                            else                     // *(lo) > *(hi) > *(mid)                   (l h m)
                            { 
                                *(vec + hi) = vl; *(vec + lo) = vr; *(vec + lo + inc) = vm;
                            }
                        }
                        else                         // *(lo) > *(mid),  *(lo) < *(hi)           (l m h)
                        {
                            *(vec + lo) = vm; *(vec + lo + inc) = vl;
                        }
                    }
                    else if (vm > vr)                // *(mid) > *(hi) => *(mid) > *(lo)
                    {
                        *(vec + hi) = vm;
                        // Vm is the maximum and goes to hi. The larger of vr and vl is the median.
                        if (vr > vl)                 // *(mid) > *(hi) > *(lo)                   (m h l)
                        {
                            *(vec + lo + inc) = vr;
                        }
                        else                         // *(mid) > *(lo) > *(hi)                   (m l h)
                        {
                            *(vec + lo + inc) = vl; *(vec + lo) = vr;
                        }
                    }
                    else                             // *(hi) > *(mid) > *(lo)                   (l m h)
                    {                                
                        *(vec + lo + inc) = vm;
                    }
                }
                // Lo, lo + inc and hi are already ordered around the pivot. Both indices are moved
                // before they are first read.
                i = lo + inc; j = hi;
                ushort v = *(vec + lo + inc);

                while (true)
                {
                    // Stops at the first element not below the pivot. It stops at the latest at
                    // hi, which holds a value >= pivot.
                    do i += inc; while (*(vec + i) < v);
                    // Stops at the first element not above the pivot. It stops at the latest at
                    // lo, which holds a value <= pivot. Equal values stop both scans, keeping
                    // partitions balanced on duplicates.
                    do j -= inc; while (*(vec + j) > v);
                    // After the crossing, the slots up to j are <= pivot and the slots from i on
                    // are >= pivot. The pivot is then moved to j.
                    if (j < i)
                        break;
                    ushort w = *(vec + i);
                    *(vec + i) = *(vec + j);
                    *(vec + j) = w;
                }
                *(vec + lo + inc) = *(vec + j);
                *(vec + j) = v;
                // chose longer interval to continue inline and push the other one
                if (hi - i + inc >= j - lo)
                {
                    // The longer or equal upper part is pushed, and the loop carries on with the
                    // lower part.
                    sc.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    // The longer lower part is pushed, and the loop carries on with [i, hi].
                    sc.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            } while (true);
        }
        /// <summary>
        /// Descending sort of unsigned integer
        /// </summary>
        /// <param name="vec">Pointer to the first element of the array to sort</param>
        /// <param name="lo">Lower value of vec's index to start Quicksort processing</param>
        /// <param name="hi">Upper value of vec's index to process</param>
        /// <param name="inc">Increment of processing dimension.</param>
        [MethodImpl(ILNumerics.Settings.MethodOptimizationOptions)]
        public unsafe static void QuickSortDescST(ushort* vec, long lo, long hi, long inc)
        {
            // With fewer than two elements in the inclusive range there is nothing to order.
            if ((hi - lo) < inc)
                return;
            long i, j, iup;
            // This stack is per thread and is reset, so ranges left from an earlier call on this
            // thread are ignored.
            QuickSortThreadingContext sc = QuickSortThreadingContext.Local;
            sc.QuickSortChunksCount = 0;
            do
            {
                // Ranges of at most MinimumQuicksortLength elements use insertion sort.
                if ((hi - lo) < (ILNumerics.Settings.MinimumQuicksortLength * inc))
                {
                    for (iup = lo + inc; iup <= hi; iup += inc)
                    {
                        ushort vecTemp = *(vec + iup), vecSwap;
                        for (i = iup - inc; i >= lo; i -= inc)
                        {
                            vecSwap = *(vec + i);
                            // Shifting stops at the first predecessor >= vecTemp, so larger values
                            // stay in front and equal values stay in order.
                            if (vecSwap >= vecTemp)
                                break;
                            *(vec + i + inc) = vecSwap;
                        }
                        *(vec + i + inc) = vecTemp;
                    }
                    // The next pending range is popped, or the method returns when none are left.
                    if (sc.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                else
                {
                    // Mid is the middle element on the stride grid, for example lo = 4, hi = 16,
                    // inc = 4 gives 12 / 4 / 2 = 1, mid = 8.
                    long mid = lo + ((int)((hi - lo) / inc / 2) * inc);
                    // The samples are read before the lo + inc value is copied into mid and the
                    // three sample slots are rewritten.
                    ushort vl = *(vec + lo), vm = *(vec + mid), vr = *(vec + hi);
                    // Median value selection taken from GLIBC:
                    *(vec + mid) = *(vec + lo + inc);
                    // VL = *(lo), VM = *(mid), VR = *(hi)
                    if (vl < vm)
                    {
                        // Every branch puts the largest sample at lo, the smallest at hi and the
                        // median at lo + inc as the pivot.
                        if (vm < vr)                 // *(lo), *(mid), *(hi)                     (l m h)
                        {                                              
                            *(vec + hi) = vl; *(vec + lo) = vr; *(vec + lo + inc) = vm;
                        }
                        else if (vl < vr)            // *(lo), *(hi), *(mid)                     (l h m)
                        {
                            *(vec + lo) = vm; *(vec + lo + inc) = vr; *(vec + hi) = vl;
                        }
                        else                         // *(hi), *(lo), *(mid)                     (h l m)
                        {
                            *(vec + lo) = vm; *(vec + lo + inc) = vl;
                        }
                    }
                    else if (vm < vr)              // *(mid), *(lo), *(hi)                     (m l h)
                    {
                        // Vm is the largest sample. The larger of vl and vr becomes the pivot, and
                        // the other goes to hi.
                        if (vl < vr)                 // *(mid), *(lo), *(hi)                     (m l h)
                        {
                            *(vec + lo) = vr; *(vec + hi) = vm; *(vec + lo + inc) = vl;
                        }
                        else                         // *(mid), *(hi), *(lo)                     (m h l)
                        {
                            *(vec + hi) = vm; *(vec + lo + inc) = vr;
                        }
                    }
                    else                           // *(mid), *(hi), *(lo)                     (m h l)
                    {  
                        *(vec + lo + inc) = vm;
                    }
                }
                // The scan starts inside the already placed slots lo + inc and hi.
                i = lo + inc; j = hi;
                // The median of three serves as the pivot.
                ushort v = *(vec + lo + inc);

                while (true)
                {
                    // Moves past values greater than the pivot. The minimum at hi bounds the scan.
                    do i += inc; while (*(vec + i) > v);
                    // Moves past values smaller than the pivot. The maximum at lo bounds the scan.
                    do j -= inc; while (*(vec + j) < v);
                    // The scans have crossed, and j marks the last slot of the upper-valued part.
                    if (j < i)
                        break;
                    ushort w = *(vec + i);
                    *(vec + i) = *(vec + j);
                    *(vec + j) = w;
                }
                *(vec + lo + inc) = *(vec + j);
                *(vec + j) = v;
                // chose longer interval to continue inline and push the other one
                if (hi - i + inc >= j - lo)
                {
                    // The upper part is deferred when it is not shorter. The loop keeps working on
                    // [lo, j - inc].
                    sc.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    // The lower part is deferred, and the loop continues on [i, hi].
                    sc.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            } while (true);
        }
        /// <summary>
        /// Ascending sort of unsigned integer
        /// </summary>
        /// <param name="vec">Pointer to the first element of the array to sort</param>
        /// <param name="vecIdx">Permutation of indexes: if an element in vec is replaced, the 
        /// element with the highest corresponding position in vecIdx will be replaced.</param>
        /// <param name="lo">Lower value of vec's index to start Quicksort processing</param>
        /// <param name="hi">Upper value of vec's index to process</param>
        /// <param name="inc">Increment of processing dimension.</param>
        [MethodImpl(ILNumerics.Settings.MethodOptimizationOptions)]
        public unsafe static void QuickSortAscIDXST(ushort* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // Nothing is sorted and vecIdx is untouched when the inclusive range has fewer than
            // two elements.
            if ((hi - lo) < inc)
                return;
            long i, j, iup;
            // The thread-local chunk stack is reused for this call and emptied first.
            QuickSortThreadingContext sc = QuickSortThreadingContext.Local;
            sc.QuickSortChunksCount = 0;
            do
            {
                // Ranges of at most MinimumQuicksortLength elements are insertion sorted, and the
                // index moves with each value.
                if ((hi - lo) < (ILNumerics.Settings.MinimumQuicksortLength * inc))
                {
                    for (iup = lo + inc; iup <= hi; iup += inc)
                    {
                        ushort vecTemp = *(vec + iup), vecSwap;
                        // The index of the element being inserted is saved, since its slot may be
                        // overwritten by the shift.
                        long vecIdxTemp = *(vecIdx + iup);
                        for (i = iup - inc; i >= lo; i -= inc)
                        {
                            vecSwap = *(vec + i);
                            // Only strictly larger values are shifted, so equal values keep their
                            // relative order, together with their indices.
                            if (vecSwap <= vecTemp)
                                break;
                            *(vec + i + inc) = vecSwap;
                            *(vecIdx + i + inc) = *(vecIdx + i);
                        }
                        *(vec + i + inc) = vecTemp;
                        *(vecIdx + i + inc) = vecIdxTemp;
                    }
                    // The next deferred range is popped. An empty stack finishes the sort.
                    if (sc.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                else
                {
                    // Mid lies on the stride grid halfway through the range. For lo = 2, hi = 14,
                    // inc = 3: 12 / 3 / 2 = 2, mid = 8.
                    long mid = lo + ((int)((hi - lo) / inc / 2) * inc);
                    // The three samples and their indices are read before any of their slots are
                    // rewritten.
                    ushort vl = *(vec + lo), vm = *(vec + mid), vr = *(vec + hi);
                    // Every write below to vec has a matching write to vecIdx, which keeps each
                    // value paired with its index.
                    long vl1 = *(vecIdx + lo), vm1 = *(vecIdx + mid), vr1 = *(vecIdx + hi);
                    // Median value selection taken from GLIBC:
                    *(vec + mid) = *(vec + lo + inc);
                    *(vecIdx + mid) = *(vecIdx + lo + inc);
                    // VL = *(lo), VM = *(mid), VR = *(hi)
                    if (vl > vm)
                    {
                        // Each branch leaves the smallest sample at lo, the largest at hi and the
                        // median at lo + inc.
                        if (vl > vr)
                        {
                            // The same placement rule holds here: smallest at lo, largest at hi,
                            // median at lo + inc.
                            if (vr > vm)             // *(hi) > *(lo) > *(mid)                   (h l m)
                            {
                                *(vec + hi) = vl; *(vec + lo) = vm; *(vec + lo + inc) = vr;
                                *(vecIdx + hi) = vl1; *(vecIdx + lo) = vm1; *(vecIdx + lo + inc) = vr1;
                            }
                            else                     // *(lo) > *(hi) > *(mid)                   (l h m)
                            { 
                                *(vec + hi) = vl; *(vec + lo) = vr; *(vec + lo + inc) = vm;
                                *(vecIdx + hi) = vl1; *(vecIdx + lo) = vr1; *(vecIdx + lo + inc) = vm1;
                            }
                        }
                        else                         // *(lo) > *(mid),  *(lo) < *(hi)           (l m h)
                        {
                            *(vec + lo) = vm; *(vec + lo + inc) = vl;
                            *(vecIdx + lo) = vm1; *(vecIdx + lo + inc) = vl1;
                        }
                    }
                    else if (vm > vr)              // *(mid) > *(hi) => *(mid) > *(lo)
                    {
                        *(vec + hi) = vm;
                        *(vecIdx + hi) = vm1;
                        // Vm is the largest and goes to hi. The larger of vr and vl becomes the
                        // pivot.
                        if (vr > vl)                 // *(mid) > *(hi) > *(lo)                   (m h l)
                        {
                            *(vec + lo + inc) = vr;
                            *(vecIdx + lo + inc) = vr1;
                        }
                        else                         // *(mid) > *(lo) > *(hi)                   (m l h)
                        {
                            *(vec + lo + inc) = vl; *(vec + lo) = vr;
                            *(vecIdx + lo + inc) = vl1; *(vecIdx + lo) = vr1;
                        }
                    }
                    else                             // *(hi) > *(mid) > *(lo)                   (l m h)
                    {                                
                        *(vec + lo + inc) = vm;
                        *(vecIdx + lo + inc) = vm1;
                    }
                }
                // Pivot and bounds are in place, so partitioning covers lo + 2 * inc up to hi -
                // inc.
                i = lo + inc; j = hi;
                // The pivot value and its index are held aside so they can be written to their
                // final slot j.
                ushort v = *(vec + lo + inc), w;
                // The pivot index is held here until it is written to slot j.
                long v1 = *(vecIdx + lo + inc), w1;

                while (true)
                {
                    // Moves past values below the pivot. The sentinel at hi ends the scan.
                    do i += inc; while (*(vec + i) < v);
                    // Moves past values above the pivot. The sentinel at lo ends the scan.
                    do j -= inc; while (*(vec + j) > v);
                    // Crossed scans end the partition. Until then, out-of-place pairs are swapped
                    // together with their indices.
                    if (j < i)
                        break;
                    // The value and its index are swapped as a pair.
                    w = *(vec + i);
                    // The index is saved before its slot at i is overwritten.
                    w1 = *(vecIdx + i);
                    *(vec + i) = *(vec + j);
                    *(vec + j) = w;
                    *(vecIdx + i) = *(vecIdx + j);
                    *(vecIdx + j) = w1;
                }
                *(vec + lo + inc) = *(vec + j);
                *(vec + j) = v;
                *(vecIdx + lo + inc) = *(vecIdx + j);
                *(vecIdx + j) = v1;
                // chose longer interval to continue inline and push the other one
                if (hi - i + inc >= j - lo)
                {
                    // The longer or equal upper part is deferred.
                    sc.PushQuickSortChunk(i, hi);
                    // The loop continues on the lower part.
                    hi = j - inc;
                }
                else
                {
                    // The longer lower part is deferred.
                    sc.PushQuickSortChunk(lo, j - inc);
                    // The loop continues on the upper part.
                    lo = i;
                }
            } while (true);
        }
        /// <summary>
        /// Descending sort of unsigned integer
        /// </summary>
        /// <param name="vec">Pointer to the first element of the array to sort</param>
        /// <param name="vecIdx">Permutation of indexes: if an element in vec is replaced, the 
        /// element with the highest corresponding position in vecIdx will be replaced.</param>
        /// <param name="lo">Lower value of vec's index to start Quicksort processing</param>
        /// <param name="hi">Upper value of vec's index to process</param>
        /// <param name="inc">Increment of processing dimension.</param>
        [MethodImpl(ILNumerics.Settings.MethodOptimizationOptions)]
        public unsafe static void QuickSortDescIDXST(ushort* vec, long* vecIdx, long lo, long hi, long inc)
        {
            // A range of fewer than two elements is left as is, together with its indices.
            if ((hi - lo) < inc)
                return;
            long i, j, iup;
            // The thread-local chunk stack is reset so only ranges from this call are pending.
            QuickSortThreadingContext sc = QuickSortThreadingContext.Local;
            sc.QuickSortChunksCount = 0;
            do
            {
                // Ranges of at most MinimumQuicksortLength elements are insertion sorted, moving
                // indices in step with the values.
                if ((hi - lo) < (ILNumerics.Settings.MinimumQuicksortLength * inc))
                {
                    for (iup = lo + inc; iup <= hi; iup += inc)
                    {
                        ushort vecTemp = *(vec + iup), vecSwap;
                        // The index of the element being inserted is saved before shifting
                        // overwrites its slot.
                        long vecIdxTemp = *(vecIdx + iup);
                        for (i = iup - inc; i >= lo; i -= inc)
                        {
                            vecSwap = *(vec + i);
                            // Shifting ends at the first predecessor >= vecTemp, so equal values
                            // and their indices keep their order.
                            if (vecSwap >= vecTemp)
                                break;
                            *(vec + i + inc) = vecSwap;
                            *(vecIdx + i + inc) = *(vecIdx + i);
                        }
                        *(vec + i + inc) = vecTemp;
                        *(vecIdx + i + inc) = vecIdxTemp;
                    }
                    // The next range is popped, or the method returns once the stack is empty.
                    if (sc.PopQuickSortChunk(out lo, out hi))
                        continue;
                    else
                        return;
                }
                else
                {
                    // Mid is the midpoint aligned to inc, for example lo = 0, hi = 20, inc = 5
                    // gives 20 / 5 / 2 = 2, mid = 10.
                    long mid = lo + ((int)((hi - lo) / inc / 2) * inc);
                    // The samples are read before the slot at mid receives the lo + inc element.
                    ushort vl = *(vec + lo), vm = *(vec + mid), vr = *(vec + hi);
                    // The indices of the samples are kept so every value placement below has a
                    // matching index placement.
                    long vl1 = *(vecIdx + lo), vm1 = *(vecIdx + mid), vr1 = *(vecIdx + hi);
                    // Median value selection taken from GLIBC:
                    *(vec + mid) = *(vec + lo + inc);
                    *(vecIdx + mid) = *(vecIdx + lo + inc);
                    // VL = *(lo), VM = *(mid), VR = *(hi)
                    if (vl < vm)
                    {
                        // Every branch stores the largest sample at lo, the smallest at hi and the
                        // median pivot at lo + inc.
                        if (vm < vr)                 // *(lo), *(mid), *(hi)                     (l m h)
                        {
                            *(vec + hi) = vl; *(vec + lo) = vr; *(vec + lo + inc) = vm;
                            *(vecIdx + hi) = vl1; *(vecIdx + lo) = vr1; *(vecIdx + lo + inc) = vm1;
                        }
                        else if (vl < vr)            // *(lo), *(hi), *(mid)                     (l h m)
                        {
                            *(vec + lo) = vm; *(vec + lo + inc) = vr; *(vec + hi) = vl;
                            *(vecIdx + lo) = vm1; *(vecIdx + lo + inc) = vr1; *(vecIdx + hi) = vl1;
                        }
                        else                         // *(hi), *(lo), *(mid)                     (h l m)
                        {
                            *(vec + lo) = vm; *(vec + lo + inc) = vl;
                            *(vecIdx + lo) = vm1; *(vecIdx + lo + inc) = vl1;
                        }
                    }
                    else if (vm < vr)              // *(mid), *(lo), *(hi)                     (m l h)
                    {
                        // Vm is the largest. The larger of vl and vr becomes the pivot.
                        if (vl < vr)                 // *(mid), *(lo), *(hi)                     (m l h)
                        {
                            *(vec + lo) = vr; *(vec + hi) = vm; *(vec + lo + inc) = vl;
                            *(vecIdx + lo) = vr1; *(vecIdx + hi) = vm1; *(vecIdx + lo + inc) = vl1;
                        }
                        else                         // *(mid), *(hi), *(lo)                     (m h l)
                        {
                            *(vec + hi) = vm; *(vec + lo + inc) = vr;
                            *(vecIdx + hi) = vm1; *(vecIdx + lo + inc) = vr1;
                        }
                    }
                    else                           // *(mid), *(hi), *(lo)                     (m h l)
                    {  
                        *(vec + lo + inc) = vm;
                        *(vecIdx + lo + inc) = vm1;
                    }
                }
                // The partition runs strictly between the placed sentinels.
                i = lo + inc; j = hi;
                // The pivot value is held aside until it is written to slot j.
                ushort v = *(vec + lo + inc), w;
                // The pivot index is held aside until it is written to slot j.
                long v1 = *(vecIdx + lo + inc), w1;

                while (true)
                {
                    // Stops on values not above the pivot. The minimum at hi bounds the scan.
                    do i += inc; while (*(vec + i) > v);
                    // Stops on values not below the pivot. The maximum at lo bounds the scan.
                    do j -= inc; while (*(vec + j) < v);
                    // Crossing ends the partition, and j becomes the pivot's final slot.
                    if (j < i)
                        break;
                    // The value and its index are exchanged together.
                    w = *(vec + i);
                    // The index at i is saved before its slot is overwritten.
                    w1 = *(vecIdx + i);
                    *(vec + i) = *(vec + j);
                    *(vec + j) = w;
                    *(vecIdx + i) = *(vecIdx + j);
                    *(vecIdx + j) = w1;
                }
                *(vec + lo + inc) = *(vec + j);
                *(vec + j) = v;
                *(vecIdx + lo + inc) = *(vecIdx + j);
                *(vecIdx + j) = v1;
                // chose longer interval to continue inline and push the other one
                if (hi - i + inc >= j - lo)
                {
                    // The longer or equal upper part is deferred, and the loop continues on [lo, j
                    // - inc].
                    sc.PushQuickSortChunk(i, hi);
                    hi = j - inc;
                }
                else
                {
                    // The longer lower part is deferred, and the loop continues on [i, hi].
                    sc.PushQuickSortChunk(lo, j - inc);
                    lo = i;
                }
            } while (true);
        }



    }
}
