/*
 * Computes, for each slice along the last dimension of a strided descriptor, the largest complex
 * element, and in one variant also its position. Both methods decode the same descriptor layout
 * and convert the linear start into per-dimension offsets for the outer dimensions. They then
 * alternate between scanning one slice and taking an odometer step to the next slice. Elements for
 * which complex.IsNaN is true are skipped, and a slice made only of such elements yields
 * complex.NaN and position -1.
 */
using System;
using ILNumerics.Core.Functions.Builtin.Specialized;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Max {
    internal class Complex : ReduceSameTypeBaseIndices<ILNumerics.complex, ILNumerics.Array<global::ILNumerics.complex>, ILNumerics.InArray<global::ILNumerics.complex>, ILNumerics.OutArray<global::ILNumerics.complex>, ILNumerics.RetArray<global::ILNumerics.complex>, ILNumerics.Core.StorageLayer.Storage<global::ILNumerics.complex>> {
        /// <summary>
        /// Shared instance. The methods shown keep all working state in their arguments and stack
        /// memory.
        /// </summary>
        internal static Complex Instance = new Complex ();

        public override unsafe void Strided64Indices (byte* pSrc, byte* pDest, byte* pIndices, long start, long len,
            long* bsdIn, long* bsdOut) {
            // Layout as read here: element 0 is the dimension count and element 2 is a byte offset
            // to the first element. Dimension entries (length minus one) start at 3, followed by
            // byte strides. The index array's strides sit at 6 + 3*ndim in the output descriptor.
            var ndim = (uint) * bsdIn;
            var dimsIn = bsdIn + (1 + 2);
            var stridesIn = bsdIn + (1 + 2 + ndim);
            var stridesOut = bsdOut + (1 + 2 + ndim);
            var stridesInds = bsdOut + (1 + 2 + 3 + 3 * ndim);

            // The last dimension is the one reduced. Its stored value is length minus one, so a
            // 5-element slice gives last = 5.
            long last = dimsIn [ndim - 1] + 1;
            long stride_last = stridesIn [ndim - 1];

            // From here on, ndim counts only the outer dimensions walked by the odometer. The
            // allocation keeps at least one slot so that offs[0] is writable for one-dimensional
            // input.
            ndim--;
            var offs = stackalloc long[Math.Max((int) ndim, 1)];
            // index map indicating current offsets:  moved by 1 dim less!

            pSrc = pSrc + bsdIn [2];
            pDest = pDest + bsdOut [2];

            long rem = offs [0] = start;

            int d = 0;
            // Splits start into mixed-radix digits. With outer lengths 3 and 4, start 7 gives
            // offs[0] = 1 and rem 2, then offs[1] = 2, so the pointers move by 1*stride0 +
            // 2*stride1.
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
                // Leading NaNs are stepped over so that the first non-NaN value seeds both the
                // maximum and its position.
                while (j < last && complex.IsNaN (*(ILNumerics.complex*)src)) {
                    src += stride_last; ++j;
                }
                if (j < last) {
                    complex max = *(ILNumerics.complex*)src;
                    jind = j++;
                    src += stride_last;
                    for (; j < last; ++j) {
                        // The strict comparison keeps the first of equal maxima. For NaN, 3, 5, 5
                        // the result is 5 at position 2.
                        if (*(ILNumerics.complex*)src > max) {
                            max = *(ILNumerics.complex*)src; jind = j;
                        }
                        src += stride_last;
                    }
                    *((ILNumerics.complex*)pDest) = max;
                    *ind = jind;
                } else {
                    *((ILNumerics.complex*)pDest) = complex.NaN;
                    *ind = -1;
                }

                // This is a post-decrement, so a len of 0 on entry still writes one slice before
                // returning.
                if (len-- == 0)
                    return;
                // outer loops
                for (d = 0; d < ndim; ++d) {
                    // Odometer step: advance the lowest dimension not yet at its end and stop. A
                    // finished dimension is rewound to index 0 by stride times (length minus one),
                    // and the step carries into the next dimension.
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

        public override unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len,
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
                complex n;
                // j counts the elements left to read. After skipping NaNs, the loop below starts
                // at the seeding element, which compares against itself without effect.
                while (j > 0 && complex.IsNaN (*(ILNumerics.complex*)src)) {
                    src += stride_last; --j;
                }
                if (j > 0) {
                    complex max = *(ILNumerics.complex*)src;
                    while (j-- > 0) {
                        n = *(ILNumerics.complex*)src;
                        if (n > max) {
                            max = n;
                        }
                        src += stride_last;
                    }
                    *((ILNumerics.complex*)pDest) = max;
                } else {
                    *(ILNumerics.complex*)pDest = complex.NaN;
                }

                // This is a pre-decrement, so here len is the number of slices written.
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
