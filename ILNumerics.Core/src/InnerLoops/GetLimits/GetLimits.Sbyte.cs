/*
 * Finds the minimum and maximum sbyte of a memory range and writes them to pOut[0] and pOut[1].
 * Continous64OOP reads one byte per element from a dense block. Strided32 begins at a linear
 * element position inside a strided n-dimensional layout and follows it run by run, each run along
 * dimension 0. The three delegates unpack a GetLimits.Args block behind an IntPtr and dispatch to
 * the matching kernel.
 */
using System;
using ILNumerics.Core.Threading;
using _system_ = System;
using _msc_ = Microsoft.CSharp;
namespace ILNumerics.Core.InnerLoops.GetLimits
{
    static internal partial class Sbyte
    {
        /// <summary>
        /// Each element is a single byte, so pIn advances by 1. The first value is read
        /// unconditionally to seed both extremes, so len must be at least 1.
        /// </summary>
        unsafe internal static void Continous64OOP(byte* pIn, sbyte* pOut, long len)
        {
            sbyte val;
            sbyte largest = *((sbyte*)pIn), smallest = largest;
            // With len 8 this loop runs once and the tail loop does nothing; with len 11 the tail
            // handles 3.
            while (len >= 8)
            {
                val = *((sbyte*)pIn);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((sbyte*)(pIn + 1));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((sbyte*)(pIn + 2));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((sbyte*)(pIn + 3));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((sbyte*)(pIn + 4));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((sbyte*)(pIn + 5));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((sbyte*)(pIn + 6));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((sbyte*)(pIn + 7));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 8; len -= 8;
            }
            while (len-- > 0)
            {
                val = *((sbyte*)pIn);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 1;
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }

        /// <summary>
        /// start is the linear element position to begin at, and len is how many elements to visit.
        /// The header holds the rank in element 0, the lengths from element 3, and then one byte
        /// stride per dimension.
        /// </summary>
        unsafe internal static void Strided32(byte* pSrc, sbyte* pOut, uint start, uint len, uint* ordered_bytestrided_bsd)
        {
            int         rank = (int)(*ordered_bytestrided_bsd);
            uint*      lengths = ordered_bytestrided_bsd + 3;
            uint*      strides = lengths + rank;
            uint        stride = *strides;
            // An odometer of indices, one per dimension; offset tracks only dimensions 1 and up.
            uint*      idx = stackalloc uint[rank];
            *idx = start % *lengths;
            // Decomposes start. With lengths {5,2} and start 6: idx[0] = 6 % 5 = 1 and run = 1,
            // then idx[1] = 1 and offset = strides[1]. Dimensions not reached before run hits 0
            // are zeroed below.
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
            sbyte val;
            // The seeds are the ends of the sbyte range, so len 0 leaves 127 as smallest and -128
            // as largest.
            sbyte smallest = 127, largest = -128;
            while (true)
            {
                byte* cur =  pSrc + offset + *idx * stride;
                // The run is capped by both the rest of dimension 0 and the remaining len; in the
                // example above it is 5 - 1 = 4.
                uint        run2 = Math.Min (len, *lengths - *idx);
                len -= run2;
                // Because the tests are strict, a run of 12 does one 8-wide pass, and the
                // remaining 4 fall through to single steps.
                while (run2 > 8)  
                {
                    val = *((sbyte*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + 2 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + 3 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + 4 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + 5 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + 6 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + 7 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 8 * stride; 
                    run2 -= 8;
                }
                while (run2 > 4)  
                {
                    val = *((sbyte*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + 2 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((sbyte*)(cur + 3 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 4 * stride; 
                    run2 -= 4;
                }
                while (run2-- > 0) 
                {
                    val = *((sbyte*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += stride;
                }
                // Termination depends on len alone; nothing bounds the indices, so the caller must
                // not ask for more elements than follow start.
                if (len == 0) break;
                *idx = 0;
                // Advances the first higher dimension that still has room, by one stride, after
                // dimension 0 has been reset.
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
                        // A full dimension wraps to 0, and its whole contribution strides[i] *
                        // (lengths[i] - 1) is taken back out of offset.
                        idx[i] = 0;
                        offset -= strides[i] * (lengths[i]-1);
                    }
                }
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }


        /// <summary>
        /// Mutable values, all set to 10 here and not read inside this class.
        /// </summary>
        internal static int s_threading_overhead_Cont64 = 10;
        internal static int s_threading_overhead_Strided32 = 10;
        internal static int s_threading_overhead_Strided64 = 10;

        /// <summary>
        /// Unpacks the Args from ptr and runs the dense scan over args.cnt elements.
        /// </summary>
        internal static _system_.Action<IntPtr> Continous64OOPAction = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr); 
unsafe { Continous64OOP(args.pIn, (sbyte*)args.pOut, args.cnt); }
};

        /// <summary>
        /// Maps args.cnt to start and args.len to len for the strided scan.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided32Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided32(args.pIn, (sbyte*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};

        /// <summary>
        /// Same mapping as Strided32Action, forwarded to Strided64.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided64Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided64(args.pIn, (sbyte*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};
    }
}
