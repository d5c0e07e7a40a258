/*
 * Computes the minimum and maximum of ushort values in memory and writes them, smallest first,
 * into a two-slot output. Continous64OOP handles contiguous 2-byte elements with an eight-way
 * unrolled loop and a tail. Strided32 handles a layout described by a rank, dimension lengths and
 * byte strides, starting at a linear element index and stepping through the dimensions like an
 * odometer. The Action delegates let each kernel run from one IntPtr that points to a
 * GetLimits.Args block.
 */
using System;
using ILNumerics.Core.Threading;
using _system_ = System;
using _msc_ = Microsoft.CSharp;
namespace ILNumerics.Core.InnerLoops.GetLimits
{
    static internal partial class UInt16
    {
        /// <summary>
        /// pIn steps 2 bytes per element, and len is an element count. The first element is read
        /// before any length check to seed both extremes, so an empty range must not be passed.
        /// </summary>
        unsafe internal static void Continous64OOP(byte* pIn, ushort* pOut, long len)
        {
            ushort val;
            ushort largest = *((ushort*)pIn), smallest = largest;
            // len 10 gives one 8-element pass and a 2-element tail.
            while (len >= 8)
            {
                val = *((ushort*)pIn);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((ushort*)(pIn + 2));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((ushort*)(pIn + 4));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((ushort*)(pIn + 6));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((ushort*)(pIn + 8));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((ushort*)(pIn + 10));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((ushort*)(pIn + 12));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                val = *((ushort*)(pIn + 14));
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 16; len -= 8;
            }
            while (len-- > 0)
            {
                val = *((ushort*)pIn);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                pIn += 2;
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }

        /// <summary>
        /// start is a linear element index and len the number of elements to read. Header: rank at
        /// element 0, lengths from element 3, then a byte stride for each dimension.
        /// </summary>
        unsafe internal static void Strided32(byte* pSrc, ushort* pOut, uint start, uint len, uint* ordered_bytestrided_bsd)
        {
            int         rank = (int)(*ordered_bytestrided_bsd);
            uint*      lengths = ordered_bytestrided_bsd + 3;
            uint*      strides = lengths + rank;
            uint        stride = *strides;
            // Current index per dimension; offset excludes dimension 0, whose position is applied
            // per run as *idx * stride.
            uint*      idx = stackalloc uint[rank];
            *idx = start % *lengths;
            // Example with lengths {4,3,2} and start 13: idx[0] = 1 and run = 3, then idx[1] = 0
            // and run = 1, then idx[2] = 1, giving offset = strides[2]; indeed 1 + 4 * (0 + 3 * 1)
            // = 13.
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
            ushort val;
            // Seeding with 65535 and 0 means len 0 stores 65535 as smallest and 0 as largest.
            ushort smallest = 65535, largest = 0;
            while (true)
            {
                byte* cur =  pSrc + offset + *idx * stride;
                // Each run goes to the end of dimension 0 or to the end of len; in the example
                // above it covers 4 - 1 = 3 elements.
                uint        run2 = Math.Min (len, *lengths - *idx);
                len -= run2;
                // With strict tests, a run of 5 skips this loop, does one 4-wide pass and then one
                // single step.
                while (run2 > 8)  
                {
                    val = *((ushort*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + 2 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + 3 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + 4 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + 5 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + 6 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + 7 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 8 * stride; 
                    run2 -= 8;
                }
                while (run2 > 4)  
                {
                    val = *((ushort*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + 2 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    val = *((ushort*)(cur + 3 * stride));
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += 4 * stride; 
                    run2 -= 4;
                }
                while (run2-- > 0) 
                {
                    val = *((ushort*)cur);
                    if (val < smallest) smallest = val;
                    if (val > largest) largest = val;
                    cur += stride;
                }
                // len is the only exit condition, so len must stay within the elements that follow
                // start in the layout.
                if (len == 0) break;
                *idx = 0;
                // The carry finds the first higher dimension below its last index, adds its stride
                // to offset and stops there.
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
                        // Dimensions already at their end reset to 0, and offset loses their full
                        // strides[i] * (lengths[i] - 1) share, so it stays the sum of idx[i] *
                        // strides[i].
                        idx[i] = 0;
                        offset -= strides[i] * (lengths[i]-1);
                    }
                }
            }
            *pOut = smallest; *(pOut + 1) = largest;
        }


        /// <summary>
        /// Mutable values starting at 10; no code in this class reads them.
        /// </summary>
        internal static int s_threading_overhead_Cont64 = 10;
        internal static int s_threading_overhead_Strided32 = 10;
        internal static int s_threading_overhead_Strided64 = 10;

        /// <summary>
        /// Unpacks Args from ptr; args.cnt becomes the element count of the dense scan.
        /// </summary>
        internal static _system_.Action<IntPtr> Continous64OOPAction = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr); 
unsafe { Continous64OOP(args.pIn, (ushort*)args.pOut, args.cnt); }
};

        /// <summary>
        /// For the strided kernel, args.cnt is the start index and args.len the element count.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided32Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided32(args.pIn, (ushort*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};

        /// <summary>
        /// Same argument mapping, calling Strided64.
        /// </summary>
        internal static _system_.Action<IntPtr> Strided64Action = (ptr) =>
        {
GetLimits.Args args = GetLimits.Args.Unmarshal(ptr);
unsafe { Strided64(args.pIn, (ushort*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
};
    }
}
