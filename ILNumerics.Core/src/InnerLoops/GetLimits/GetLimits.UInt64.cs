/*
 * Determines the smallest and largest ulong in a memory range and stores them as an ordered pair
 * in pOut. Each value is loaded as a long and cast to ulong; in C#'s default unchecked context
 * this keeps the bit pattern, so the comparisons are unsigned. Continous64OOP scans a contiguous
 * block; Strided32 scans a strided multi-dimensional layout from a linear start index. The Action
 * delegates unpack GetLimits.Args from an IntPtr and invoke the matching kernel.
 */
using System;
using ILNumerics.Core.Threading;
using _system_ = System;
using _msc_ = Microsoft.CSharp;
namespace ILNumerics.Core.InnerLoops.GetLimits
{
    static internal partial class UInt64
    {
        /// <summary>
        /// len counts 8-byte elements. The first element seeds both extremes before len is checked,
        /// so a range with no elements must not be passed.
        /// </summary>
        unsafe internal static void Continous64OOP(byte* pIn, ulong* pOut, long len)
        {
            ulong val;
            // The cast reinterprets the 64 bits: stored bytes that read as long -1 become
            // 18446744073709551615 and therefore count as the largest value.
            ulong largest = (ulong)(*((long*)pIn)), smallest = largest;
            // len 20 gives two unrolled passes and a 4-element tail.
            while (len >= 8)
            {
                val = (ulong)(*((long*)pIn));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = (ulong)(*((long*)(pIn + 8)));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = (ulong)(*((long*)(pIn + 16)));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = (ulong)(*((long*)(pIn + 24)));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = (ulong)(*((long*)(pIn + 32)));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = (ulong)(*((long*)(pIn + 40)));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = (ulong)(*((long*)(pIn + 48)));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = (ulong)(*((long*)(pIn + 56)));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 64; len -= 8;
            }
            while (len-- > 0)
            {
                val = (ulong)(*((long*)pIn));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 8;
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }

        /// <summary>
        /// start is a linear element index, and len is how many elements to scan. Header: rank at
        /// element 0, lengths starting at element 3, byte strides after them.
        /// </summary>
        unsafe internal static void Strided32(byte* pSrc, ulong* pOut, uint start, uint len, uint* ordered_bytestrided_bsd)
        {
            int         rank = (int)(*ordered_bytestrided_bsd);
            uint*      lengths = ordered_bytestrided_bsd + 3;
            uint*      strides = lengths + rank;
            uint        stride = *strides;
            // One index per dimension; offset carries dimensions 1 and up, and dimension 0 is
            // added per run.
            uint*      idx = stackalloc uint[rank];
            *idx = start % *lengths;
            // With lengths {6,2} and start 3: idx[0] = 3 and run = 0, so the loop is skipped and
            // idx[1] is zeroed below, leaving offset 0.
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
            ulong val;
            // Seeds are the ends of the ulong range, so len 0 stores ulong.MaxValue as smallest
            // and 0 as largest.
            ulong smallest = ulong.MaxValue, largest = 0;
            while (true)
            {
                byte* cur =  pSrc + offset + *idx * stride;
                // In the example above, the first run covers 6 - 3 = 3 elements unless len is
                // smaller.
                uint        run2 = Math.Min (len, *lengths - *idx);
                len -= run2;
                // A run of 13 makes one 8-wide pass, one 4-wide pass and one single step.
                while (run2 > 8)  
                {
                    val = (ulong)(*((long*)cur));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + 2 * stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + 3 * stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + 4 * stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + 5 * stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + 6 * stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + 7 * stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 8 * stride; 
                    run2 -= 8;
                }
                while (run2 > 4)  
                {
                    val = (ulong)(*((long*)cur));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + 2 * stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = (ulong)(*((long*)(cur + 3 * stride)));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 4 * stride; 
                    run2 -= 4;
                }
                while (run2-- > 0) 
                {
                    val = (ulong)(*((long*)cur));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += stride;
                }
                // The loop ends only when len reaches 0; len must not ask for more elements than
                // exist after start, because the indices are never bounded.
                if (len == 0) break;
                *idx = 0;
                // Moves on to the next position in the higher dimensions, advancing the first one
                // that has room by its stride.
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
                        // A dimension at its end resets to 0, and offset loses exactly its
                        // strides[i] * (lengths[i] - 1) contribution.
                        idx[i] = 0;
                        offset -= strides[i] * (lengths[i]-1);
                    }
                }
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }


        /// <summary>
        /// Mutable values starting at 10; this class never reads them.
        /// </summary>
        internal static int s_threading_overhead_Cont64 = 10;
        internal static int s_threading_overhead_Strided32 = 10;
        internal static int s_threading_overhead_Strided64 = 10;

        /// <summary>
        /// Unpacks Args from ptr and runs the dense scan over args.cnt elements.
        /// </summary>
        internal static _system_.Action<IntPtr> Continous64OOPAction = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr); 
unsafe { Continous64OOP(args.pIn, (ulong*)args.pOut, args.cnt); }
};

        /// <summary>
        /// args.cnt serves as the start index and args.len as the count here.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided32Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided32(args.pIn, (ulong*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};

        /// <summary>
        /// Same mapping as above, calling Strided64.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided64Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided64(args.pIn, (ulong*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};
    }
}
