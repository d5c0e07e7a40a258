/*
 * For each slice along the last dimension of a strided descriptor, produces the largest float and
 * optionally its 0-based position. The linear start becomes per-dimension offsets for the outer
 * dimensions. Scans of single slices are interleaved with odometer steps over those dimensions.
 * Leading NaNs are skipped, and any NaN after the seed cannot win because float comparison with
 * NaN is false. An all-NaN slice yields NaN and position -1.
 */
using System;
using ILNumerics.Core.Functions.Builtin.Specialized;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Max {
    internal class Single : ReduceSameTypeBaseIndices<float, ILNumerics.Array<float>, ILNumerics.InArray<float>, ILNumerics.OutArray<float>, ILNumerics.RetArray<float>, ILNumerics.Core.StorageLayer.Storage<float>> {
        /// <summary>
        /// Shared instance. The methods keep their working state in arguments and stack memory
        /// only.
        /// </summary>
        internal static Single Instance = new Single ();

        public override unsafe void Strided64Indices (byte* pSrc, byte* pDest, byte* pIndices, long start, long len,
            long* bsdIn, long* bsdOut) {
            // The rank is read from element 0 and the byte offset from element 2. Dimensions
            // (length minus one) start at 3, with byte strides after them. Index strides lie at 6
            // + 3*ndim in the output descriptor.
            var ndim = (uint) * bsdIn;
            var dimsIn = bsdIn + (1 + 2);
            var stridesIn = bsdIn + (1 + 2 + ndim);
            var stridesOut = bsdOut + (1 + 2 + ndim);
            var stridesInds = bsdOut + (1 + 2 + 3 + 3 * ndim);

            // The reduced dimension is the last one. A stored 2 means three elements per slice.
            long last = dimsIn [ndim - 1] + 1;
            long stride_last = stridesIn [ndim - 1];

            // ndim now counts outer dimensions only. At least one slot is reserved so that offs[0]
            // can be assigned for 1-D input.
            ndim--;
            var offs = stackalloc long[Math.Max((int) ndim, 1)];
            // index map indicating current offsets:  moved by 1 dim less!

            pSrc = pSrc + bsdIn [2];
            pDest = pDest + bsdOut [2];

            long rem = offs [0] = start;

            int d = 0;
            // With outer lengths 4 and 2 and start 5, offs[0] = 1 and rem 1, then offs[1] = 1, so
            // each pointer moves by one stride in both dimensions.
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
                // inner loop: last dim, ignore NaNs
                long j = 0;
                long jind = -1;
                var src = pSrc;
                var ind = (long*)pIndices;
                // j stops at the first non-NaN. If it reaches last, the slice is all NaN.
                while (j < last && float.IsNaN (*(float*)src)) {
                    src += stride_last; ++j;
                }
                if (j < last) {
                    float max = *(float*)src;
                    jind = j++;
                    src += stride_last;
                    for (; j < last; ++j) {
                        // For NaN, 2, NaN, 7, 7 this gives 7 at position 3. Later NaNs and equal
                        // values never replace the current maximum.
                        if (*(float*)src > max) {
                            max = *(float*)src; jind = j;
                        }
                        src += stride_last;
                    }
                    *((float*)pDest) = max;
                    *ind = jind;
                } else {
                    *((float*)pDest) = float.NaN;
                    *ind = -1;
                }

                // Post-decrement: a len of 0 still writes one slice.
                if (len-- == 0)
                    return;
                // outer loops
                for (d = 0; d < ndim; ++d) {
                    // Advance to the next slice: step the lowest unfinished dimension, or rewind a
                    // finished one by stride times (length minus one) and carry.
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

        public override unsafe void Strided64 (byte* pSrc, byte* pDest, long start, long len,
            long* bsdIn, long* bsdOut) {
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
                // inner loop: last dim, ignore NaNs
                var j = last;
                var src = pSrc;
                float n;
                // Counts down the remaining elements while skipping NaNs. The following loop
                // begins at the seed, so it compares the seed against itself first.
                while (j > 0 && float.IsNaN (*(float*)src)) {
                    src += stride_last; --j;
                }
                if (j > 0) {
                    float max = *(float*)src;
                    while (j-- > 0) {
                        n = *(float*)src;
                        if (n > max) {
                            max = n;
                        }
                        src += stride_last;
                    }
                    *((float*)pDest) = max;
                } else {
                    *(float*)pDest = float.NaN;
                }

                // Pre-decrement: exactly len slices are written.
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
