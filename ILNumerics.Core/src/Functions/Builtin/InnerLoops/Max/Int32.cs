/*
 * Finds the largest int in each slice along the last dimension of a strided descriptor, optionally
 * also recording the 0-based position as a long. The start position is decomposed into
 * outer-dimension offsets. Each slice is then scanned, and an odometer over the remaining
 * dimensions moves the source, destination and index pointers to the next slice. There is no NaN
 * handling: the first element always seeds the maximum.
 */
using System;
using ILNumerics.Core.Functions.Builtin.Specialized;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Max {
    internal class Int32 : ReduceSameTypeBaseIndices<int, ILNumerics.Array<global::System.Int32>, ILNumerics.InArray<global::System.Int32>, ILNumerics.OutArray<global::System.Int32>, ILNumerics.RetArray<global::System.Int32>, ILNumerics.Core.StorageLayer.Storage<global::System.Int32>> {
        /// <summary>
        /// Single shared instance. The methods hold no state outside their arguments and the stack.
        /// </summary>
        internal static Int32 Instance = new Int32 ();

        public override unsafe void Strided64Indices (byte* pSrc, byte* pDest, byte* pIndices, long start, long len,
            long* bsdIn, long* bsdOut) {
            // The count is at element 0, the byte offset at 2, and dimension entries (length minus
            // one) from 3, followed by byte strides. The index strides are read at 6 + 3*ndim of
            // the output descriptor.
            var ndim = (uint) * bsdIn;
            var dimsIn = bsdIn + (1 + 2);
            var stridesIn = bsdIn + (1 + 2 + ndim);
            var stridesOut = bsdOut + (1 + 2 + ndim);
            var stridesInds = bsdOut + (1 + 2 + 3 + 3 * ndim);

            // The stored entry is length minus one, so a dimension of 4 gives last = 4.
            long last = dimsIn [ndim - 1] + 1;
            long stride_last = stridesIn [ndim - 1];

            // The remaining ndim dimensions are the outer ones. The buffer has at least one slot
            // so that offs[0] can hold start even for 1-D input.
            ndim--;
            var offs = stackalloc long[Math.Max((int) ndim, 1)];
            // index map indicating current offsets:  moved by 1 dim less!

            pSrc = pSrc + bsdIn [2];
            pDest = pDest + bsdOut [2];

            long rem = offs [0] = start;

            int d = 0;
            // With outer lengths 3 and 4, start 7 becomes offs[0] = 7 % 3 = 1 and rem 2, then
            // offs[1] = 2. The pointers advance by those multiples of each stride.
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
                // The slice length is the stored entry plus one, so the first element is always
                // present and seeds max at position 0.
                int max = *(int*)src;
                jind = j++;
                src += stride_last;
                for (; j < last; ++j) {
                    // Only a strictly larger value moves the position, so for 2, 9, 9 the result
                    // is 9 at position 1.
                    if (*(int*)src > max) {
                        max = *(int*)src; jind = j;
                    }
                    src += stride_last;
                }
                *((int*)pDest) = max;
                *ind = jind;

                // With a post-decrement, len 0 on entry returns after one slice.
                if (len-- == 0)
                    return;
                // outer loops
                for (d = 0; d < ndim; ++d) {
                    // Moves to the next slice: bump the first dimension below its end, or reset a
                    // full dimension to 0 by subtracting stride times (length minus one) and
                    // continue with the next.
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
                int n;
                int max = *(int*)src;
                // Reads exactly last elements from the seed onward. The first comparison is the
                // seed against itself.
                while (j-- > 0) {
                    n = *(int*)src;
                    if (n > max) {
                        max = n;
                    }
                    src += stride_last;
                }
                *((int*)pDest) = max;

                // With a pre-decrement, len slices are written here.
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
