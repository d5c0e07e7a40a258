using System;
using System.Numerics;

namespace ILNumerics.Core.InnerLoops.GetLimits {

    /// <summary>
    /// The argument block that the thread-pool entry points (the *Action delegates) unpack from a pointer.
    /// </summary>
    internal unsafe struct Args {
        internal byte* pIn;
        internal byte* pOut;
        /// <summary>Element count for the contiguous kernels, first linear index for the strided ones.</summary>
        internal uint cnt;
        /// <summary>Number of elements that the strided kernels scan.</summary>
        internal uint len;
        /// <summary>Rank at [0], lengths from [3], then byte strides.</summary>
        internal uint* ordered_bsd_stride;

        /// <summary>
        /// Copies the Args stored at ptr. Nothing checks the pointer, so the caller must pass the
        /// address of a live Args.
        /// </summary>
        internal static Args Unmarshal(IntPtr ptr) {
            return *(Args*)ptr;
        }
    }

    /// <summary>
    /// Strided min/max with 64 bit offsets, for every element type: the same descriptor layout as
    /// Strided32 (rank at [0], lengths from [3], then byte strides); pOut[0] receives the minimum and
    /// pOut[1] the maximum of len elements, beginning at linear index start.
    /// </summary>
    internal static class Strided64Limits {
        internal static unsafe void Strided64<T>(byte* pSrc, T* pOut, uint start, uint len, uint* ordered_bytestrided_bsd)
            where T : unmanaged, INumber<T>, IMinMaxValue<T> {
            // Descriptor entries [1] and [2] are not read here. Lengths begin at [3], and the
            // strides follow the rank lengths.
            int rank = (int)*ordered_bytestrided_bsd;
            uint* lengths = ordered_bytestrided_bsd + 3;
            uint* strides = lengths + rank;
            // At least one slot, even for rank 0.
            long* idx = stackalloc long[Math.Max(rank, 1)];
            long offset = 0, run = start;
            // Splits start into per-dimension indices, with the first dimension fastest. Example:
            // lengths {3, 4}, byte strides {8, 24} and start 7 give idx {1, 2} and offset 1*8 +
            // 2*24 = 56. Offsets are long, so they may pass 4 GB.
            for (int d = 0; d < rank; d++) {
                idx[d] = run % lengths[d];
                run /= lengths[d];
                offset += idx[d] * strides[d];
            }
            // With len 0 the output stays MaxValue, MinValue. Otherwise the first element replaces
            // both, which is why the two tests below are not else-linked.
            T smallest = T.MaxValue, largest = T.MinValue;
            for (uint n = 0; n < len; n++) {
                T val = *(T*)(pSrc + offset);
                if (val < smallest) smallest = val;
                if (val > largest) largest = val;
                // Odometer step: move one along dimension d. On a wrap, go back over the
                // lengths[d] - 1 strides just walked and carry into d + 1. Example: length 3 with
                // stride 8 wraps by subtracting 16. The product is formed in long.
                for (int d = 0; d < rank; d++) {
                    if (++idx[d] < lengths[d]) { offset += strides[d]; break; }
                    offset -= (lengths[d] - 1L) * strides[d];
                    idx[d] = 0;
                }
            }
            pOut[0] = smallest;
            pOut[1] = largest;
        }
    }

    internal static partial class Byte {
        /// <summary>
        /// Each element type forwards to the one generic kernel, so the results follow T's own
        /// comparison operators.
        /// </summary>
        internal unsafe static void Strided64(byte* pSrc, byte* pOut, uint start, uint len, uint* bsd) => Strided64Limits.Strided64(pSrc, pOut, start, len, bsd);
        static unsafe void Continous64OOPProcess(nint ptr) { var args = Args.Unmarshal(ptr); Continous64OOP(args.pIn, (byte*)args.pOut, args.cnt); }
        static unsafe void Strided32Process(nint ptr) { var args = Args.Unmarshal(ptr); Strided32(args.pIn, (byte*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
        static unsafe void Strided64Process(nint ptr) { var args = Args.Unmarshal(ptr); Strided64(args.pIn, (byte*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
    }

    internal static partial class Int16 {
        internal unsafe static void Strided64(byte* pSrc, short* pOut, uint start, uint len, uint* bsd) => Strided64Limits.Strided64(pSrc, pOut, start, len, bsd);
        static unsafe void Continous64OOPProcess(nint ptr) { var args = Args.Unmarshal(ptr); Continous64OOP(args.pIn, (short*)args.pOut, args.cnt); }
        static unsafe void Strided32Process(nint ptr) { var args = Args.Unmarshal(ptr); Strided32(args.pIn, (short*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
        static unsafe void Strided64Process(nint ptr) { var args = Args.Unmarshal(ptr); Strided64(args.pIn, (short*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
    }

    internal static partial class Int32 {
        internal unsafe static void Strided64(byte* pSrc, int* pOut, uint start, uint len, uint* bsd) => Strided64Limits.Strided64(pSrc, pOut, start, len, bsd);
        static unsafe void Continous64OOPProcess(nint ptr) { var args = Args.Unmarshal(ptr); Continous64OOP(args.pIn, (int*)args.pOut, args.cnt); }
        static unsafe void Strided32Process(nint ptr) { var args = Args.Unmarshal(ptr); Strided32(args.pIn, (int*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
        static unsafe void Strided64Process(nint ptr) { var args = Args.Unmarshal(ptr); Strided64(args.pIn, (int*)args.pOut, args.cnt, args.len, args.ordered_bsd_stride); }
    }

    internal static partial class Int64 {
        internal unsafe static void Strided64(byte* pSrc, long* pOut, uint start, uint len, uint* bsd) => Strided64Limits.Strided64(pSrc, pOut, start, len, bsd);
    }

    internal static partial class Sbyte {
        internal unsafe static void Strided64(byte* pSrc, sbyte* pOut, uint start, uint len, uint* bsd) => Strided64Limits.Strided64(pSrc, pOut, start, len, bsd);
    }

    internal static partial class UInt16 {
        internal unsafe static void Strided64(byte* pSrc, ushort* pOut, uint start, uint len, uint* bsd) => Strided64Limits.Strided64(pSrc, pOut, start, len, bsd);
    }

    internal static partial class UInt32 {
        internal unsafe static void Strided64(byte* pSrc, uint* pOut, uint start, uint len, uint* bsd) => Strided64Limits.Strided64(pSrc, pOut, start, len, bsd);
    }

    internal static partial class UInt64 {
        internal unsafe static void Strided64(byte* pSrc, ulong* pOut, uint start, uint len, uint* bsd) => Strided64Limits.Strided64(pSrc, pOut, start, len, bsd);
    }
}
