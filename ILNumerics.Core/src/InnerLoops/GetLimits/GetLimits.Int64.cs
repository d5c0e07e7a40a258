/*
 * Finds the smallest and largest long in a range of memory and stores them as a pair, smallest
 * first and then largest. Continous64OOP scans densely packed 8-byte elements. Strided32 scans an
 * n-dimensional strided layout described by a uint header, starting at a linear element position.
 * The Action delegates unpack a GetLimits.Args block from a pointer and call the matching kernel,
 * so each kernel can be started from a single IntPtr.
 */
using System;
using ILNumerics.Core.Threading;
using _system_ = System;
using _msc_ = Microsoft.CSharp;
namespace ILNumerics.Core.InnerLoops.GetLimits
{
    static internal partial class Int64
    {
        /// <summary>
        /// len counts elements, while pIn moves in bytes, 8 per element. The first element seeds
        /// both extremes before len is looked at, so at least one element must be present.
        /// </summary>
        unsafe internal static void Continous64OOP(byte* pIn, long* pOut, long len)
        {
            long val;
            long largest = *((long*)pIn), smallest = largest;
            // Eight elements per pass: len 19 takes two passes (16 elements) and leaves 3 for the
            // tail loop below.
            while (len >= 8)
            {
                val = *((long*)pIn);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((long*)(pIn + 8));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((long*)(pIn + 16));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((long*)(pIn + 24));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((long*)(pIn + 32));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((long*)(pIn + 40));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((long*)(pIn + 48));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((long*)(pIn + 56));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 64; len -= 8;
            }
            while (len-- > 0)
            {
                val = *((long*)pIn);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 8;
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }

        /// <summary>
        /// start is a linear element index into the layout, and len is the number of elements to
        /// scan from it. The header is read like this: element 0 holds the rank, the dimension
        /// lengths start at element 3, and rank byte strides follow them.
        /// </summary>
        unsafe internal static void Strided32(byte* pSrc, long* pOut, uint start, uint len, uint* ordered_bytestrided_bsd)
        {
            int         rank = (int)(*ordered_bytestrided_bsd);
            uint*      lengths = ordered_bytestrided_bsd + 3;
            uint*      strides = lengths + rank;
            uint        stride = *strides;
            // Per-dimension indices kept on the stack; the byte offset of dimension 0 is kept out
            // of offset and added for each run.
            uint*      idx = stackalloc uint[rank];
            *idx = start % *lengths;
            // Turns start into indices. With lengths {3,4} and start 7: idx[0] = 1 and run = 2,
            // then idx[1] = 2 and offset = 2 * strides[1]. The loop stops once run reaches 0, and
            // the loop after it zeroes the remaining indices.
            uint         run = start / *lengths;
            uint         offset = 0;
            int 			i = 1;
            for (; run > 0 && i < rank; ++i)
            { 
                idx[i] = run % lengths[i]; 
                run /= lengths[i];
                offset += idx[i] * strides[i];
            }
            for (; i < rank; ++i) 
                idx[i] = 0;   
            long val;
            // The seeds are the opposite extremes, so len 0 stores long.MaxValue as smallest and
            // long.MinValue as largest.
            long smallest = long.MaxValue, largest = long.MinValue;
            while (true)
            {
                byte* cur =  pSrc + offset + *idx * stride;
                // A run ends at the end of dimension 0 or when len runs out; in the example above
                // it covers 3 - 1 = 2 elements.
                uint        run2 = Math.Min (len, *lengths - *idx);
                len -= run2;
                // The tests are strict: a run of exactly 8 takes one 4-wide pass and then four
                // single steps, and a run of 9 takes one 8-wide pass and one single step.
                while (run2 > 8)  
                {
                    val = *((long*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + 2 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + 3 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + 4 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + 5 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + 6 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + 7 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 8 * stride; 
                    run2 -= 8;
                }
                while (run2 > 4)  
                {
                    val = *((long*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + 2 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((long*)(cur + 3 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 4 * stride; 
                    run2 -= 4;
                }
                while (run2-- > 0) 
                {
                    val = *((long*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += stride;
                }
                // Only an empty len ends the scan; the indices are not bounded, so len must not
                // exceed the number of elements that follow start.
                if (len == 0) break;
                *idx = 0;
                // Carry step: the first higher dimension that is below its last index advances by
                // one stride, and that ends the search.
                for (i = 1; i < rank; ++i)
                {
                    if (idx[i] < lengths[i] - 1)
                    { 
                        offset += strides[i];
                        ++idx[i];
                        break;
                    }
                    else
                    {
                        // A dimension at its last index wraps to 0. Subtracting strides[i] *
                        // (lengths[i] - 1) removes exactly what it had added, so offset stays
                        // equal to the sum of idx[i] * strides[i].
                        idx[i] = 0;
                        offset -= strides[i] * (lengths[i]-1);
                    }
                }
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }


        /// <summary>
        /// Mutable settings, each starting at 10; nothing in this class reads them.
        /// </summary>
        internal static int s_threading_overhead_Cont64 = 10;
        internal static int s_threading_overhead_Strided32 = 10;
        internal static int s_threading_overhead_Strided64 = 10;

        /// <summary>
        /// Unpacks the Args behind ptr and runs the dense scan, with args.cnt as the element count.
        /// </summary>
        internal static _system_.Action<IntPtr> Continous64OOPAction = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr); 
unsafe { Continous64OOP(args.pIn, (long*)args.pOut, args.cnt); }
};

        /// <summary>
        /// Here args.cnt is the starting linear index and args.len is the count; both are passed
        /// along with the layout header.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided32Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided32(args.pIn, (long*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};

        /// <summary>
        /// Same argument mapping as Strided32Action, handed to Strided64.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided64Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided64(args.pIn, (long*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};
    }
}
