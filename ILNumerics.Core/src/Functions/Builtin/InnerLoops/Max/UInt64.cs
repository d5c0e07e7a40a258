/*
 * Finds the largest ulong in each slice along the last descriptor dimension, optionally also
 * writing its 0-based position as a long. The outer dimensions are positioned from a linear start,
 * and each slice is then scanned with unsigned ordering. An odometer moves the pointers between
 * slices. The first element always seeds the maximum, as there are no special values to skip.
 */
using System;
using ILNumerics.Core.Functions.Builtin.Specialized;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Max {
    internal class UInt64 : ReduceSameTypeBaseIndices<ulong, ILNumerics.Array<global::System.UInt64>, ILNumerics.InArray<global::System.UInt64>, ILNumerics.OutArray<global::System.UInt64>, ILNumerics.RetArray<global::System.UInt64>, ILNumerics.Core.StorageLayer.Storage<global::System.UInt64>> {
        /// <summary>
        /// Shared instance. The methods keep no state beyond their parameters and the stack.
        /// </summary>
        internal static UInt64 Instance = new UInt64 ();

        public override unsafe void Strided64Indices (byte* pSrc, byte* pDest, byte* pIndices, long start, long len,
            long* bsdIn, long* bsdOut) {
            // Element 0 is the dimension count and element 2 the starting byte offset. From 3 come
            // dimension entries (length minus one), then byte strides. Index strides are read at 6
            // + 3*ndim of the output descriptor.
            var ndim = (uint) * bsdIn;
            var dimsIn = bsdIn + (1 + 2);
            var stridesIn = bsdIn + (1 + 2 + ndim);
            var stridesOut = bsdOut + (1 + 2 + ndim);
            var stridesInds = bsdOut + (1 + 2 + 3 + 3 * ndim);

            // Slice length is the stored last entry plus one.
            long last = dimsIn [ndim - 1] + 1;
            long stride_last = stridesIn [ndim - 1];

            // Only outer dimensions remain in ndim. The buffer keeps one slot minimum so that
            // offs[0] is valid for 1-D input.
            ndim--;
            var offs = stackalloc long[Math.Max((int) ndim, 1)];
            // index map indicating current offsets:  moved by 1 dim less!

            pSrc = pSrc + bsdIn [2];
            pDest = pDest + bsdOut [2];

            long rem = offs [0] = start;

            int d = 0;
            // With outer lengths 3 and 3 and start 4, offs[0] = 1 and rem 1, then offs[1] = 1,
            // giving one stride step in each dimension.
            for (; d < ndim && rem > 0; ++d) {
                offs [d] = rem % (dimsIn [d] + 1);
                rem = rem / (dimsIn [d] + 1);
                pSrc = pSrc + (offs [d] * stridesIn [d]);
                pDest = pDest + (offs [d] * stridesOut [d]);
                pIndices = pIndices + (offs [d] * stridesInds [d]);
            }
            // all other indexes are initialized with zero
            for (; d < ndim; ++d) {
                offs [d] = 0;
            }

            do {
                // inner loop: last dim
                long j = 0;
                long jind = -1;
                var src = pSrc;
                var ind = (long*)pIndices;
                // Seeds max and position 0 from the first element, which always exists because the
                // length is at least one.
                ulong max = *(ulong*)src;
                jind = j++;
                src += stride_last;
                for (; j < last; ++j) {
                    // The unsigned comparison ranks values with the top bit set above all others.
                    // Ties keep the earliest position.
                    if (*(ulong*)src > max) {
                        max = *(ulong*)src; jind = j;
                    }
                    src += stride_last;
                }
                *((ulong*)pDest) = max;
                *ind = jind;

                // Post-decrement: len 0 on entry still produces one slice.
                if (len-- == 0)
                    return;
                // outer loops
                for (d = 0; d < ndim; ++d) {
                    // Odometer: advance the first dimension below its end, or rewind a completed
                    // dimension to 0 by stride times (length minus one) and carry on.
                    if (offs [d] < dimsIn [d]) {
                        pSrc += stridesIn [d];
                        pDest += stridesOut [d];
                        pIndices += stridesInds [d];
                        offs [d] += 1;
                        break;
                    } else {
                        pSrc -= stridesIn [d] * dimsIn [d];
                        pDest -= stridesOut [d] * dimsIn [d];
                        pIndices -= stridesInds [d] * dimsIn[d];
                        offs [d] = 0;
                    }
                }
            } while (true);
        }

        public override unsafe void Strided64 (byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            var ndim = (uint) * bsdIn;
            var dimsIn = bsdIn + (1 + 2);
            var stridesIn = bsdIn + (1 + 2 + ndim);
            var stridesOut = bsdOut + (1 + 2 + ndim);

            long last = dimsIn [ndim - 1] + 1;
            long stride_last = stridesIn [ndim - 1];

            ndim--;
            var offs = stackalloc long[Math.Max((int) ndim, 1)];
            // index map indicating current offsets:  moved by 1 dim less!

            pSrc = pSrc + bsdIn [2];
            pDest = pDest + bsdOut [2];

            long rem = offs [0] = start;

            int d = 0;
            for (; d < ndim && rem > 0; ++d) {
                offs [d] = rem % (dimsIn [d] + 1);
                rem = rem / (dimsIn [d] + 1);
                pSrc = pSrc + (offs [d] * stridesIn [d]);
                pDest = pDest + (offs [d] * stridesOut [d]);
            }
            // all other indexes are initialized with zero
            for (; d < ndim; ++d) {
                offs [d] = 0;
            }

            do {
                // inner loop: last dim
                var j = last;
                var src = pSrc;
                ulong n;
                // Reads go through long* and are cast to ulong, which keeps the 64-bit pattern, so
                // the ordering is unsigned. The write below casts back the same bits.
                ulong max = (ulong)*(long*)src;
                while (j-- > 0) {
                    n = (ulong)*(long*)src;
                    if (n > max) {
                        max = n;
                    }
                    src += stride_last;
                }
                *((long*)pDest) = (long)max;

                // Pre-decrement: len slices are produced in this variant.
                if (--len == 0)
                    return;
                // outer loops
                for (d = 0; d < ndim; ++d) {
                    if (offs [d] < dimsIn [d]) {
                        pSrc += stridesIn [d];
                        pDest += stridesOut [d];
                        offs [d] += 1;
                        break;
                    } else {
                        pSrc -= stridesIn [d] * dimsIn [d];
                        pDest -= stridesOut [d] * dimsIn [d];
                        offs [d] = 0;
                    }
                }
            } while (true);
        }
    }
}
