/*
 * Scans uint values in memory for their minimum and maximum and writes them to pOut[0] and
 * pOut[1]. The dense kernel reads 4-byte elements back to back in blocks of eight, then finishes
 * the rest one at a time. The strided kernel converts a linear start index into per-dimension
 * indices, scans runs along dimension 0 and carries into the higher dimensions between runs. The
 * delegates take an IntPtr to a GetLimits.Args block and call the kernel that matches their name.
 */
using System;
using ILNumerics.Core.Threading;
using _system_ = System;
using _msc_ = Microsoft.CSharp;
namespace ILNumerics.Core.InnerLoops.GetLimits
{
    static internal partial class UInt32
    {
        /// <summary>
        /// len counts 4-byte elements. Both extremes start from the first element, which is read
        /// before len is tested, so len must be at least 1.
        /// </summary>
        unsafe internal static void Continous64OOP(byte* pIn, uint* pOut, long len)
        {
            uint val;
            uint largest = *((uint*)pIn), smallest = largest;
            // len 7 never enters this loop, and all seven go through the tail.
            while (len >= 8)
            {
                val = *((uint*)pIn);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((uint*)(pIn + 4));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((uint*)(pIn + 8));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((uint*)(pIn + 12));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((uint*)(pIn + 16));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((uint*)(pIn + 20));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((uint*)(pIn + 24));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((uint*)(pIn + 28));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 32; len -= 8;
            }
            while (len-- > 0)
            {
                val = *((uint*)pIn);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 4;
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }

        /// <summary>
        /// start is where in the linear element order to begin, and len how many elements to take.
        /// Header: rank first, lengths from element 3, then rank byte strides.
        /// </summary>
        unsafe internal static void Strided32(byte* pSrc, uint* pOut, uint start, uint len, uint* ordered_bytestrided_bsd)
        {
            int         rank = (int)(*ordered_bytestrided_bsd);
            uint*      lengths = ordered_bytestrided_bsd + 3;
            uint*      strides = lengths + rank;
            uint        stride = *strides;
            // Per-dimension index vector; dimension 0's index is applied separately through
            // stride.
            uint*      idx = stackalloc uint[rank];
            *idx = start % *lengths;
            // With lengths {2,5} and start 9: idx[0] = 1 and run = 4, then idx[1] = 4 and offset =
            // 4 * strides[1].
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
            uint val;
            // len 0 skips every read and stores uint.MaxValue as smallest and 0 as largest.
            uint smallest = uint.MaxValue, largest = 0;
            while (true)
            {
                byte* cur =  pSrc + offset + *idx * stride;
                // In the example above the first run is only 2 - 1 = 1 element, because idx[0]
                // already sits at 1.
                uint        run2 = Math.Min (len, *lengths - *idx);
                len -= run2;
                // A run of 16 makes one 8-wide pass, then one 4-wide pass (since 8 > 4), and the
                // last 4 go one at a time.
                while (run2 > 8)  
                {
                    val = *((uint*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + 2 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + 3 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + 4 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + 5 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + 6 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + 7 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 8 * stride; 
                    run2 -= 8;
                }
                while (run2 > 4)  
                {
                    val = *((uint*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + 2 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((uint*)(cur + 3 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 4 * stride; 
                    run2 -= 4;
                }
                while (run2-- > 0) 
                {
                    val = *((uint*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += stride;
                }
                // The scan ends only when len is used up; the caller must keep len within the
                // layout, because the carry below has no end check.
                if (len == 0) break;
                *idx = 0;
                // Increments the first higher dimension that is not at its last index, adding that
                // dimension's stride.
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
                        // In the example, idx[1] = 4 is the last index, so it wraps to 0 and
                        // offset drops by 4 * strides[1], back to 0.
                        idx[i] = 0;
                        offset -= strides[i] * (lengths[i]-1);
                    }
                }
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }


        /// <summary>
        /// Settable values initialised to 10; unused within this class.
        /// </summary>
        internal static int s_threading_overhead_Cont64 = 10;
        internal static int s_threading_overhead_Strided32 = 10;
        internal static int s_threading_overhead_Strided64 = 10;

        /// <summary>
        /// Unpacks Args behind ptr and runs the dense kernel over args.cnt elements.
        /// </summary>
        internal static _system_.Action<IntPtr> Continous64OOPAction = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr); 
unsafe { Continous64OOP(args.pIn, (uint*)args.pOut, args.cnt); }
};

        /// <summary>
        /// Passes args.cnt as the start index and args.len as the count to the strided kernel.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided32Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided32(args.pIn, (uint*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};

        /// <summary>
        /// Identical mapping, forwarded to Strided64.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided64Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided64(args.pIn, (uint*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};
    }
}
