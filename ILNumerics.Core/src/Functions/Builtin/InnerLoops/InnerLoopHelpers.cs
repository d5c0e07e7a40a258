using System;
using System.Numerics;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops {

    /// <summary>
    /// The argument block of a worker: source and destination buffers, the range [startIdx, endIdx) of
    /// the contiguous kernels, and for the strided kernels the first iteration (nextStartIdx), the
    /// number of elements (endIdx) and the descriptor block (startIdx_div_step).
    /// </summary>
    internal struct JobStruct {
        internal IntPtr A_Adr;
        internal IntPtr Out_Adr;
        internal uint startIdx;
        internal uint endIdx;
        internal uint nextStartIdx;
        internal IntPtr startIdx_div_step;
    }

    internal static class PrivateHelper {
        internal static T squared<T>(T x) where T : INumber<T> => x * x;
        internal static byte squared(byte x) => (byte)(x * x);
        internal static sbyte squared(sbyte x) => (sbyte)(x * x);
        internal static ushort squared(ushort x) => (ushort)(x * x);
        internal static short squared(short x) => (short)(x * x);
        internal static fcomplex squared(fcomplex x) => x * x;
        internal static complex squared(complex x) => x * x;
    }
}

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Not {
    internal static unsafe partial class Bool {
        /// <summary>
        /// The 64 bit counterpart of Strided32: negates len bytes, beginning at iteration start, from the
        /// strided buffer pSrc into the contiguous pDest + start. The descriptor holds the number of
        /// dimensions at [0], their lengths from [3], then their byte steps.
        /// </summary>
        internal static unsafe void Strided64(byte* pSrc, byte* pDest, ulong start, ulong len, ulong* bsd) {
            int dims = (int)*bsd;
            ulong* lengths = bsd + 3;
            ulong* steps = lengths + dims;
            ulong* idx = stackalloc ulong[Math.Max(dims, 1)];
            ulong offset = 0, run = start;
            for (int d = 0; d < dims; d++) {
                idx[d] = run % lengths[d];
                run /= lengths[d];
                offset += idx[d] * steps[d];
            }
            byte* pout = pDest + start;
            for (ulong n = 0; n < len; n++) {
                *(pout++) = (byte)(1 ^ *(pSrc + offset));
                for (int d = 0; d < dims; d++) {
                    if (++idx[d] < lengths[d]) { offset += steps[d]; break; }
                    offset -= (lengths[d] - 1) * steps[d];
                    idx[d] = 0;
                }
            }
        }
    }
}
