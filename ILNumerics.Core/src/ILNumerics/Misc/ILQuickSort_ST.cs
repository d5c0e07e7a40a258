using System;
using System.Collections.Generic;
using System.Threading;

namespace ILNumerics.Misc {
    public partial class ILQuickSort {

        /// <summary>
        /// Sorts vec[lo], vec[lo + inc], ..., vec[hi] ascending in place, with lo and hi inclusive
        /// offsets and inc &gt; 0. Every move is repeated on vecIdx at the same offset, so
        /// vecIdx[k] keeps naming the element now at vec[k]. hi - lo must be a multiple of inc,
        /// since vec[hi] serves as a sentinel and the insertion pass only visits lo + k * inc. The
        /// loop replaces recursion: each pass either insertion-sorts a short range and pops the
        /// next one, or partitions and keeps one part.
        /// </summary>
        static unsafe void QuickSortAscIDX_ITMT_noNaN(fcomplex* vec, int* vecIdx, int lo, int hi, int inc) {
            while (true)
            {
                // only few elements left to sort. do quadratic sort (insertion)
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    // hi - lo is (count - 1) * inc, so this branch takes ranges of at most
                    // MinimumQuicksortLength elements. For example lo = 0, hi = 8, inc = 2 is 5
                    // elements.
                    for (int i = lo + inc; i <= hi; i += inc)
                    {
                        fcomplex comp = vec[i];
                        int idx = vecIdx[i];
                        int j;
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // Breaking on <= means equal elements are never moved past each other,
                            // so this pass is stable, though the partition step is not. When j
                            // runs down to lo - inc, comp lands at lo.
                            if (vec[j] <= comp)
                                break;
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        vec[j + inc] = comp;
                        vecIdx[j + inc] = idx;
                    }
                    // A null stack means no range has ever been deferred, so this range finishes
                    // the call; break and return both end the method. Otherwise deferred ranges
                    // are popped until the stack is empty. s_quickSortStackMT is static, so every
                    // thread running these methods pushes to and pops from the same stack.
                    if (s_quickSortStackMT == null)
                        break;    // the thread which initially called the quick sort method will return after sorting 
                    else if (s_quickSortStackMT.Count == 0)
                        return; //MT case   

                    // The popped range goes back to the top of the loop, so a large one is
                    // partitioned again rather than insertion-sorted.
                    ILQuickSortQueueItemData newData = s_quickSortStackMT.Pop();
                    lo = newData.lo;
                    hi = newData.hi;
                }
                else
                {
                    //mid is the middle element of the current data range.
                    int mid = lo + ((hi - lo) / inc / 2) * inc;

                    //continue determination of median element of the set. Result: lo<mid<hi
                    fcomplex x = vec[lo];
                    // mid stays on the stride grid. For example lo = 2, hi = 20, inc = 3 gives (18
                    // / 3) / 2 = 3 steps, so mid = 11.
                    fcomplex y = vec[mid];
                    fcomplex z = vec[hi];

                    // All three indices are saved before any of the slots lo, mid, hi or lo + inc
                    // is overwritten.
                    int ny = vecIdx[mid];
                    int nx = vecIdx[lo];
                    int nz = vecIdx[hi];
                    // The element at lo + inc is parked in mid so that lo + inc can receive the
                    // median; without this it would be overwritten and lost. With three elements
                    // mid equals lo + inc and this moves nothing.
                    vec[mid] = vec[lo + inc]; 
                    vecIdx[mid] = vecIdx[lo + inc]; // start swap process 

                    // The branches leave the smallest of x, y, z at lo, the median at lo + inc and
                    // the largest at hi, each with its index. vec[lo] <= median and vec[hi] >=
                    // median are the sentinels that let the scans below run unchecked. This needs
                    // lo, lo + inc and hi to be distinct slots, i.e. at least three elements.
                    if (x > y)
                    {
                        if (x > z)
                        {
                            //      x
                            //  y       z
                            if (z > y)
                            {
                                vec[hi] = x;
                                vec[lo] = y;
                                vec[lo + inc] = z;
                                vecIdx[hi] = nx;
                                vecIdx[lo] = ny;
                                vecIdx[lo + inc] = nz;
                            }
                            else
                            {
                                //      x
                                //  z       y
                                vec[hi] = x;
                                vec[lo] = z;
                                vec[lo + inc] = y;
                                vecIdx[hi] = nx;
                                vecIdx[lo] = nz;
                                vecIdx[lo + inc] = ny;

                            }
                        }
                        else
                        {
                            //      z
                            //  y       x
                            vec[lo] = y;
                            vec[lo + inc] = x;
                            vecIdx[lo] = ny;
                            vecIdx[lo + inc] = nx;
                        }
                    }
                    else if (y > z)
                    {
                        //      y
                        //  x       z
                        vec[hi] = y;
                        vecIdx[hi] = ny;
                        // x is already the smallest of the three and stays at lo together with its
                        // index.
                        if (z > x)
                        {
                            vec[lo + inc] = z;
                            vecIdx[lo + inc] = nz;
                        }
                        else
                        {
                            //      y
                            //  z       x
                            vec[lo + inc] = x;
                            vec[lo] = z;
                            vecIdx[lo + inc] = nx;
                            vecIdx[lo] = nz;
                        }
                    }
                    else
                    {
                        //      y
                        //  x       z 
                        vec[lo + inc] = y;
                        vecIdx[lo + inc] = ny;
                        // no change in vec[hi], vec[lo]
                    }

                    //start actual work on daten subset: lo<mid<hi
                    int n = lo + inc; int m = hi;
                    // y and ny now hold the median and its index. Slot lo + inc keeps y throughout
                    // the scan, because n is advanced before it is read and m never goes below lo
                    // + inc.
                    y = vec[n]; ny = vecIdx[n];

                    while (true)
                    {
                        n += inc;
                        // n needs no bounds check. Every slot above the current m holds a value >=
                        // y, and vec[hi] is such a value from the start. Both scans rely on <, >
                        // and <= of the element type forming a consistent ordering.
                        if (vec[n] < y)
                            continue;        // n has to climb up as long as current n data is less than median
                        // m stops at lo + inc at the latest, because that slot holds y during the
                        // whole scan and y > y is false.
                        do
                            m -= inc;
                        while (vec[m] > y);  //  m decreases as long as data is greater than median
                        // At the break m is always n - inc. The slot just below n holds a value <=
                        // y, either passed by n or swapped there, so m cannot get past it. Values
                        // equal to y stop both scans and get swapped, which keeps the parts
                        // balanced on long runs of equal values.
                        if (m < n)
                            break;    // found all data which belongs to lower half
                        x = vec[n]; // otherwise: swap m and n data
                        nz = vecIdx[n];
                        vec[n] = vec[m];
                        vec[m] = x;
                        vecIdx[n] = vecIdx[m];
                        vecIdx[m] = nz;
                    }

                    // The value at m is <= y and moves down to lo + inc. The median then takes
                    // slot m, which is its final position. The parts handed on are lo..m-inc and
                    // n..hi, and since n == m + inc they cover everything except slot m.
                    vec[lo + inc] = vec[m];
                    vec[m] = y;  // bring median the middle of the data
                    vecIdx[lo + inc] = vecIdx[m];
                    vecIdx[m] = ny;
                    // all elements < y are to the left: lo...m-inc; all elements > y are to the right: n+inc...hi

                    //try to use multiple processor cores if available and there is non triviat amount of data to be sorted
                    if (hi - n + inc < m - lo)
                    {
                        // hi - n + inc and m - lo are the element counts of the right and left
                        // part, times inc. For example inc = 1, lo = 0, hi = 9, m = 6, n = 7 gives
                        // 3 against 6. In this branch the right part is smaller, and the size test
                        // is made on the larger left part.
                        if (s_threadCount < 100 &&  ((m - lo) / inc) > Settings.MinParallelElement2Count)
                        { 
                            // The counter rises before queuing and falls only after the worker's
                            // whole sort returns, so it counts queued plus running workers. This
                            // method never waits for them.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = n;
                            item.hi = hi;
                            // item is a struct and is boxed as the state argument, so each worker
                            // gets its own copy of lo and hi. vec, vecIdx and inc are captured,
                            // and the worker's range does not overlap the range kept by this
                            // thread.
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };      
                            ThreadPool.QueueUserWorkItem(method, item);
                            // The smaller right part went to the pool; this thread continues with
                            // the larger left part.
                            hi = m - inc;
                        }
                        else
                        {
                            // MaxSafeQuicksortRecursionDepth is only the initial capacity;
                            // Stack<T> grows past it when needed.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = m - inc;
                            item.lo = lo;
                            // The larger part is deferred and the loop continues with the smaller
                            // one. Each range handled from then on is at most half the size of the
                            // one it came from, which keeps the pushes made along one descent to
                            // about log2 of the element count.
                            s_quickSortStackMT.Push(item);
                            lo = n;
                        }
                    }
                    else
                    {
                        // The right part is at least as large as the left. The test counts the
                        // right part, the smaller left part goes to the pool, and this thread
                        // continues with the right.
                        if (s_threadCount < 100 && ((hi - n + inc) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = m - inc;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };      
                            ThreadPool.QueueUserWorkItem(method, item);
                            lo = n;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = n;
                            item.hi = hi;
                            // The larger right part is deferred and the loop continues with the
                            // smaller left one.
                            s_quickSortStackMT.Push(item);
                            hi = m - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Descending counterpart of the fcomplex QuickSortAscIDX_ITMT_noNaN, with every comparison
        /// mirrored. The largest of three lands at lo and the smallest at hi. Values &gt;= median
        /// end up left and values &lt;= median right. The same rules on lo, hi and inc apply, and
        /// vecIdx moves in lockstep as before.
        /// </summary>
        static unsafe void QuickSortDescIDX_ITMT_noNaN(fcomplex* vec, int* vecIdx, int lo, int hi, int inc)
        {
            while (true)
            {
                // only few elements left to sort. do quadratic sort (insertion)
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    for (int i = lo + inc; i <= hi; i += inc)
                    {
                        fcomplex comp = vec[i];
                        int idx = vecIdx[i];
                        int j;
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            // Breaking on >= keeps equal elements in their order within this pass.
                            if (vec[j] >= comp)
                                break;
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        vec[j + inc] = comp;
                        vecIdx[j + inc] = idx;
                    }
                    if (s_quickSortStackMT == null)
                        break;    // the thread which initially called the quick sort method will return after sorting 
                    else if (s_quickSortStackMT.Count == 0)
                        return; //MT case   

                    ILQuickSortQueueItemData newData = s_quickSortStackMT.Pop();
                    lo = newData.lo;
                    hi = newData.hi;
                }
                else
                {
                    //mid is the middle element of the current data range.
                    int mid = lo + ((hi - lo) / inc / 2) * inc;

                    //continue determination of median element of the set. Result: lo<mid<hi
                    fcomplex x = vec[lo];
                    fcomplex y = vec[mid];
                    fcomplex z = vec[hi];
                    int ny = vecIdx[mid];
                    int nx = vecIdx[lo];
                    int nz = vecIdx[hi];
                    vec[mid] = vec[lo + inc];
                    vecIdx[mid] = vecIdx[lo + inc]; // start swap process 

                    // Largest of x, y, z goes to lo, the median to lo + inc and the smallest to
                    // hi. These act as the sentinels for the scans below.
                    if (x < y)
                    {
                        if (x < z)
                        {
                            //      x
                            //  y       z
                            if (z < y)
                            {
                                vec[hi] = x;
                                vec[lo] = y;
                                vec[lo + inc] = z;
                                vecIdx[hi] = nx;
                                vecIdx[lo] = ny;
                                vecIdx[lo + inc] = nz;
                            }
                            else
                            {
                                //      x
                                //  z       y
                                vec[hi] = x;
                                vec[lo] = z;
                                vec[lo + inc] = y;
                                vecIdx[hi] = nx;
                                vecIdx[lo] = nz;
                                vecIdx[lo + inc] = ny;

                            }
                        }
                        else
                        {
                            //      z
                            //  y       x
                            vec[lo] = y;
                            vec[lo + inc] = x;
                            vecIdx[lo] = ny;
                            vecIdx[lo + inc] = nx;
                        }
                    }
                    else if (y < z)
                    {
                        //      y
                        //  x       z
                        vec[hi] = y;
                        vecIdx[hi] = ny;
                        if (z < x)
                        {
                            vec[lo + inc] = z;
                            vecIdx[lo + inc] = nz;
                        }
                        else
                        {
                            //      y
                            //  z       x
                            vec[lo + inc] = x;
                            vec[lo] = z;
                            vecIdx[lo + inc] = nx;
                            vecIdx[lo] = nz;
                        }
                    }
                    else
                    {
                        //      y
                        //  x       z 
                        vec[lo + inc] = y;
                        vecIdx[lo + inc] = ny;
                        // no change in vec[hi], vec[lo]
                    }

                    //start actual work on daten subset: lo<mid<hi
                    int n = lo + inc; int m = hi;
                    y = vec[n]; ny = vecIdx[n];

                    while (true)
                    {
                        n += inc;
                        // n stops at hi at the latest since vec[hi] <= y, and m stops at lo + inc
                        // at the latest, where the value equals y.
                        if (vec[n] > y)
                            continue;        // n has to climb up as long as current n data is greater than median
                        do
                            m -= inc;
                        while (vec[m] < y);  //  m decreases as long as data is less than median
                        if (m < n)
                            break;    // found all data which belongs to lower half
                        x = vec[n]; // otherwise: swap m and n data
                        nz = vecIdx[n];
                        vec[n] = vec[m];
                        vec[m] = x;
                        vecIdx[n] = vecIdx[m];
                        vecIdx[m] = nz;
                    }

                    // As in the ascending version, n == m + inc here and y lands at m, its final
                    // slot.
                    vec[lo + inc] = vec[m];
                    vec[m] = y;  // bring median the middle of the data
                    vecIdx[lo + inc] = vecIdx[m];
                    vecIdx[m] = ny;
                    // all elements > y are to the left: lo...m-inc; all elements < y are to the right: n+inc...hi

                    if (hi - n + inc < m - lo)
                    {

                        // Same split as in the ascending version. The smaller part is queued when
                        // the larger one exceeds MinParallelElement2Count and fewer than 100
                        // workers are counted. Otherwise the larger part is pushed and this thread
                        // keeps the smaller.
                        if (s_threadCount < 100 && ((m - lo) / inc) > Settings.MinParallelElement2Count)
                        { 
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = n;
                            item.hi = hi;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };      
                            ThreadPool.QueueUserWorkItem(method, item);
                            hi = m - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = m - inc;
                            item.lo = lo;
                            s_quickSortStackMT.Push(item);
                            lo = n;
                        }
                    }
                    else
                    {
                        if (s_threadCount < 100 &&  ((hi - n + inc) / inc) > Settings.MinParallelElement2Count)
                        { 
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;                            
                            item.hi = m - inc;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };      
                            ThreadPool.QueueUserWorkItem(method, item);
                            lo = n;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = n;
                            item.hi = hi;
                            s_quickSortStackMT.Push(item);
                            hi = m - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ascending sort of the strided range of complex values without an index array. The scheme
        /// is the same as in the indexed versions, but the partition walks raw pointers and
        /// converts back to offsets before splitting. Here a Settings.MaxNumberThreads of 1 or less
        /// also sends every part to the stack.
        /// </summary>
        static unsafe void QuickSortAsc_ITMT_noNaN(complex* vec, int lo, int hi, int inc)
        {
            while (true)
            {
                // only few elements left to sort. do quadratic sort (insertion)
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    for (int i = lo + inc; i <= hi; i += inc)
                    {
                        complex comp = vec[i];
                        int j;
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            if (vec[j] <= comp)
                                break;
                            vec[j + inc] = vec[j];
                        }
                        vec[j + inc] = comp;
                    }
                    if (s_quickSortStackMT == null)
                        break;    // the thread which initially called the quick sort method will return after sorting 
                    else if (s_quickSortStackMT.Count == 0)
                        return; //MT case   

                    ILQuickSortQueueItemData newData = s_quickSortStackMT.Pop();
                    lo = newData.lo;
                    hi = newData.hi;
                }
                else
                {
                    //mid is the middle element of the current data range.
                    int mid = lo + ((hi - lo) / inc / 2) * inc;

                    //continue determination of median element of the set. Result: lo<mid<hi
                    complex x = vec[lo];
                    complex y = vec[mid];
                    complex z = vec[hi];
                    vec[mid] = vec[lo + inc]; // start swap process 

                    if (x > y)
                    {
                        if (x > z)
                        {
                            //      x
                            //  y       z
                            if (z > y)
                            {
                                vec[hi] = x;
                                vec[lo] = y;
                                vec[lo + inc] = z;
                            }
                            else
                            {

                                //      x
                                //  z       y
                                vec[hi] = x;
                                vec[lo] = z;
                                vec[lo + inc] = y;
                            }
                        }
                        else
                        {
                            //      z
                            //  y       x
                            vec[lo] = y;
                            vec[lo + inc] = x;
                        }
                    }
                    else if (y > z)
                    {
                        //      y
                        //  x       z
                        vec[hi] = y;
                        if (z > x)
                        {
                            vec[lo + inc] = z;
                        }
                        else
                        {
                            //      y
                            //  z       x
                            vec[lo + inc] = x;
                            vec[lo] = z;
                        }
                    }
                    else
                    {
                        //      y
                        //  x       z 
                        vec[lo + inc] = y;
                        // no change in vec[hi], vec[lo]
                    }

                    // partition the range using pointers.
                    complex* n = vec + lo + inc; // obtained from loop initialization
                    // Adding inc to a complex* advances by inc elements, matching the offset
                    // arithmetic of the indexed versions.
                    complex* m = vec + hi; // subtracted post check for less-then loop
                    y = *n; // median element
                    while (true)
                    {
                        n += inc;
                        if (*n < y)
                            continue;        // n has to climb up as long as current n data is less than median
                        do
                            m -= inc;
                        while (*m > y);  //  m decreases as long as data is greater than median
                        if (m < n)
                            break;    // found all data which belongs to lower half
                        x = *n; // otherwise: swap m and n data
                        *n = *m;
                        *m = x;
                    }

                    vec[lo + inc] = *m;
                    *m = y;  // bring median the middle of the data
                    
                    // convert to indices.
                    int nn = (int)(n - vec);
                    // Pointer differences count elements, so nn and mm are offsets comparable with
                    // lo and hi; the int cast holds wherever hi itself fits in an int.
                    int mm = (int)(m - vec);

                    // all elements < y are to the left: lo...m-inc; all elements > y are to the right: n+inc...hi
                    if (hi - nn + inc < mm - lo)
                    { 
                        // Besides the worker limit and the size test, threading also requires
                        // Settings.MaxNumberThreads > 1.
                        if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((mm - lo) / inc) > Settings.MinParallelElement2Count)
                        {
                            //using threads has a large overhead. This is relatively small when sorting large vectors or matrices
                            //one has to check if the number of threads is exceeded. Otherwise, there 
                            //might be trouble with too many threads queued to the thread pool. 
                            //
                            //if a thread has been started the current arguments, i.e. new range 
                            //boarders are passed along.
                            //The current thread has to continue with the rest.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = nn;
                            item.hi = hi;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };
                            ThreadPool.QueueUserWorkItem(method, item);
                            hi = mm - inc;
                        }
                        else
                        {
                            //since sorted data groups are dependent on each other, 
                            //there is no way to avoid the use of a stack for passing
                            //the data.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = mm - inc;
                            item.lo = lo;
                            s_quickSortStackMT.Push(item);
                            lo = nn;
                        }

                    }
                    else
                    {
                        if (s_threadCount < 100 && Settings.MaxNumberThreads > 1 && ((hi - nn + inc) / inc) > Settings.MinParallelElement2Count)
                        {                             
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = mm - inc;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };
                            ThreadPool.QueueUserWorkItem(method, item);
                            lo = nn;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = nn;
                            item.hi = hi;
                            s_quickSortStackMT.Push(item);
                            hi = mm - inc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Descending counterpart of QuickSortAsc_ITMT_noNaN for complex values, with every
        /// comparison mirrored. It has the same pointer-based partition and the same rules on lo,
        /// hi and inc.
        /// </summary>
        static unsafe void QuickSortDesc_ITMT_noNaN(complex* vec, int lo, int hi, int inc)
        {
            while (true)
            {
                // only few elements left to sort. do quadratic sort (insertion)
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    for (int i = lo + inc; i <= hi; i += inc)
                    {
                        complex comp = vec[i];
                        int j;
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            if (vec[j] >= comp)
                                break;
                            vec[j + inc] = vec[j];
                        }
                        vec[j + inc] = comp;
                    }
                    if (s_quickSortStackMT == null)
                        break;    // the thread which initially called the quick sort method will return after sorting 
                    else if (s_quickSortStackMT.Count == 0)
                        return; //MT case   

                    ILQuickSortQueueItemData newData = s_quickSortStackMT.Pop();
                    lo = newData.lo;
                    hi = newData.hi;
                }
                else
                {
                    //mid is the middle element of the current data range.
                    int mid = lo + ((hi - lo) / inc / 2) * inc;

                    //continue determination of median element of the set. Result: lo<mid<hi
                    complex x = vec[lo];
                    complex y = vec[mid];
                    complex z = vec[hi];
                    vec[mid] = vec[lo + inc]; // start swap process 

                    if (x < y)
                    {
                        if (x < z)
                        {
                            //      x
                            //  y       z
                            if (z < y)
                            {
                                vec[hi] = x;
                                vec[lo] = y;
                                vec[lo + inc] = z;
                            }
                            else
                            {

                                //      x
                                //  z       y
                                vec[hi] = x;
                                vec[lo] = z;
                                vec[lo + inc] = y;
                            }
                        }
                        else
                        {
                            //      z
                            //  y       x
                            vec[lo] = y;
                            vec[lo + inc] = x;
                        }
                    }
                    else if (y < z)
                    {
                        //      y
                        //  x       z
                        vec[hi] = y;
                        if (z < x)
                        {
                            vec[lo + inc] = z;
                        }
                        else
                        {
                            //      y
                            //  z       x
                            vec[lo + inc] = x;
                            vec[lo] = z;
                        }
                    }
                    else
                    {
                        //      y
                        //  x       z 
                        vec[lo + inc] = y;
                        // no change in vec[hi], vec[lo]
                    }

                    // partition the range using pointers.
                    complex* n = vec + lo + inc; // obtained from loop initialization
                    complex* m = vec + hi; // subtracted post check for less-then loop
                    y = *n; // median element
                    while (true)
                    {
                        n += inc;
                        // n stops at hi at the latest because vec[hi] holds the smallest of the
                        // three samples.
                        if (*n > y)
                            continue;        // n has to climb up as long as current n data is greater than median
                        do
                            m -= inc;
                        while (*m < y);  //  m decreases as long as data is less than median
                        if (m < n)
                            break;    // found all data which belongs to lower half
                        x = *n; // otherwise: swap m and n data
                        *n = *m;
                        *m = x;
                    }

                    vec[lo + inc] = *m;
                    *m = y;  // bring median the middle of the data

                    // convert to indices.
                    int nn = (int)(n - vec);
                    // At this point mm == nn - inc, as in the other versions.
                    int mm = (int)(m - vec);

                    // all elements > y are to the left: lo...m-inc; all elements < y are to the right: n+inc...hi
                    if (hi - nn + inc < mm - lo)
                    {
                        if (s_threadCount < 100 && ((mm - lo) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = nn;
                            item.hi = hi;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };
                            ThreadPool.QueueUserWorkItem(method, item);
                            hi = mm - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = mm - inc;
                            item.lo = lo;
                            s_quickSortStackMT.Push(item);
                            lo = nn;
                        }
                    }
                    else
                    {
                        if (s_threadCount < 100 && ((hi - nn + inc) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = mm - inc;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };
                            ThreadPool.QueueUserWorkItem(method, item);
                            lo = nn;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = nn;
                            item.hi = hi;
                            s_quickSortStackMT.Push(item);
                            hi = mm - inc;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Overload of QuickSortAscIDX_ITMT_noNaN for complex elements. It follows the fcomplex
        /// version step for step, including moving vecIdx in lockstep with vec.
        /// </summary>
        static unsafe void QuickSortAscIDX_ITMT_noNaN(complex* vec, int* vecIdx, int lo, int hi, int inc) {
            while (true)
            {
                // only few elements left to sort. do quadratic sort (insertion)
                if (hi - lo < Settings.MinimumQuicksortLength * inc)
                {
                    for (int i = lo + inc; i <= hi; i += inc)
                    {
                        complex comp = vec[i];
                        int idx = vecIdx[i];
                        int j;
                        for (j = i - inc; j >= lo; j -= inc)
                        {
                            if (vec[j] <= comp)
                                break;
                            vec[j + inc] = vec[j];
                            vecIdx[j + inc] = vecIdx[j];
                        }
                        vec[j + inc] = comp;
                        vecIdx[j + inc] = idx;
                    }
                    if (s_quickSortStackMT == null)
                        break;    // the thread which initially called the quick sort method will return after sorting 
                    else if (s_quickSortStackMT.Count == 0)
                        return; //MT case   

                    ILQuickSortQueueItemData newData = s_quickSortStackMT.Pop();
                    lo = newData.lo;
                    hi = newData.hi;
                }
                else
                {
                    //mid is the middle element of the current data range.
                    int mid = lo + ((hi - lo) / inc / 2) * inc;

                    //continue determination of median element of the set. Result: lo<mid<hi
                    complex x = vec[lo];
                    complex y = vec[mid];
                    complex z = vec[hi];
                    int ny = vecIdx[mid];
                    int nx = vecIdx[lo];
                    int nz = vecIdx[hi];
                    vec[mid] = vec[lo + inc];
                    vecIdx[mid] = vecIdx[lo + inc]; // start swap process 

                    if (x > y)
                    {
                        if (x > z)
                        {
                            //      x
                            //  y       z
                            if (z > y)
                            {
                                vec[hi] = x;
                                vec[lo] = y;
                                vec[lo + inc] = z;
                                vecIdx[hi] = nx;
                                vecIdx[lo] = ny;
                                vecIdx[lo + inc] = nz;
                            }
                            else
                            {
                                //      x
                                //  z       y
                                vec[hi] = x;
                                vec[lo] = z;
                                vec[lo + inc] = y;
                                vecIdx[hi] = nx;
                                vecIdx[lo] = nz;
                                vecIdx[lo + inc] = ny;

                            }
                        }
                        else
                        {
                            //      z
                            //  y       x
                            vec[lo] = y;
                            vec[lo + inc] = x;
                            vecIdx[lo] = ny;
                            vecIdx[lo + inc] = nx;
                        }
                    }
                    else if (y > z)
                    {
                        //      y
                        //  x       z
                        vec[hi] = y;
                        vecIdx[hi] = ny;
                        if (z > x)
                        {
                            vec[lo + inc] = z;
                            vecIdx[lo + inc] = nz;
                        }
                        else
                        {
                            //      y
                            //  z       x
                            vec[lo + inc] = x;
                            vec[lo] = z;
                            vecIdx[lo + inc] = nx;
                            vecIdx[lo] = nz;
                        }
                    }
                    else
                    {
                        //      y
                        //  x       z 
                        vec[lo + inc] = y;
                        vecIdx[lo + inc] = ny;
                        // no change in vec[hi], vec[lo]
                    }

                    //start actual work on daten subset: lo<mid<hi
                    int n = lo + inc; int m = hi;
                    y = vec[n]; ny = vecIdx[n];

                    while (true)
                    {
                        n += inc;
                        // The scan relies on the same sentinels: vec[hi] >= y bounds n, and vec[lo
                        // + inc] == y bounds m.
                        if (vec[n] < y)
                            continue;        // n has to climb up as long as current n data is less than median
                        do
                            m -= inc;
                        while (vec[m] > y);  //  m decreases as long as data is greater than median
                        if (m < n)
                            break;    // found all data which belongs to lower half
                        x = vec[n]; // otherwise: swap m and n data
                        nz = vecIdx[n];
                        vec[n] = vec[m];
                        vec[m] = x;
                        vecIdx[n] = vecIdx[m];
                        vecIdx[m] = nz;
                    }

                    // n == m + inc here, so the median moves to m and the parts handed on are
                    // lo..m-inc and n..hi.
                    vec[lo + inc] = vec[m];
                    vec[m] = y;  // bring median the middle of the data
                    vecIdx[lo + inc] = vecIdx[m];
                    vecIdx[m] = ny;
                    // all elements < y are to the left: lo...m-inc; all elements > y are to the right: n+inc...hi

                    //try to use multiple processor cores if available and there is non triviat amount of data to be sorted
                    if (hi - n + inc < m - lo)
                    {
                        if (s_threadCount < 100 && ((m - lo) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = n;
                            item.hi = hi;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };
                            ThreadPool.QueueUserWorkItem(method, item);
                            hi = m - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.hi = m - inc;
                            item.lo = lo;
                            s_quickSortStackMT.Push(item);
                            lo = n;
                        }
                    }
                    else
                    {
                        if (s_threadCount < 100 && ((hi - n + inc) / inc) > Settings.MinParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData item;
                            item.lo = lo;
                            item.hi = m - inc;
                            WaitCallback method = delegate(Object o) {
                                ILQuickSortQueueItemData qs = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, qs.lo, qs.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            };
                            ThreadPool.QueueUserWorkItem(method, item);
                            lo = n;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new Stack<ILQuickSortQueueItemData>(Settings.MaxSafeQuicksortRecursionDepth);
                            ILQuickSortQueueItemData item;
                            item.lo = n;
                            item.hi = hi;
                            s_quickSortStackMT.Push(item);
                            hi = m - inc;
                        }
                    }
                }
            }
        }

    }
}
