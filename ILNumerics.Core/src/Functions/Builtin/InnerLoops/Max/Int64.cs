/*
 * Reduces each slice along the last descriptor dimension to its largest long value, with a variant
 * that also stores the winning 0-based position. The outer dimensions are first positioned from a
 * linear start index. Slices are then processed one at a time, with an odometer advancing the
 * data, result and index pointers between them. Comparison is plain signed ordering, with no
 * special values.
 */
using System;
using ILNumerics.Core.Functions.Builtin.Specialized;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Max {
    internal class Int64 : ReduceSameTypeBaseIndices<long, ILNumerics.Array<global::System.Int64>, ILNumerics.InArray<global::System.Int64>, ILNumerics.OutArray<global::System.Int64>, ILNumerics.RetArray<global::System.Int64>, ILNumerics.Core.StorageLayer.Storage<global::System.Int64>> {
        /// <summary>
        /// Shared instance. The methods use only their parameters and stack memory.
        /// </summary>
        internal static Int64 Instance = new Int64 ();

        public override unsafe void Strided64Indices (byte* pSrc, byte* pDest, byte* pIndices, long start, long len,
            long* bsdIn, long* bsdOut) {
            // Entry 0 is the rank and entry 2 a byte offset. Entries from 3 are dimension values
            // (length minus one), followed by byte strides. Index strides are taken from 6 +
            // 3*ndim in the output descriptor.
            var ndim = (uint) * bsdIn;
            var dimsIn = bsdIn + (1 + 2);
            var stridesIn = bsdIn + (1 + 2 + ndim);
            var stridesOut = bsdOut + (1 + 2 + ndim);
            var stridesInds = bsdOut + (1 + 2 + 3 + 3 * ndim);

            // Length of the reduced dimension, rebuilt from its stored length-minus-one value.
            long last = dimsIn [ndim - 1] + 1;
            long stride_last = stridesIn [ndim - 1];

            // After this, ndim covers only outer dimensions. The allocation is at least one long
            // wide so that offs[0] = start stays in bounds for 1-D data.
            ndim--;
            var offs = stackalloc long[Math.Max((int) ndim, 1)];
            // index map indicating current offsets:  moved by 1 dim less!

            pSrc = pSrc + bsdIn [2];
            pDest = pDest + bsdOut [2];

            long rem = offs [0] = start;

            int d = 0;
            // With outer lengths 2 and 5 and start 6, offs[0] = 0 and rem 3, then offs[1] = 3, so
            // only the second stride is applied three times.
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
                // The first element seeds max and position 0. The slice always has at least one
                // element because its length is the stored value plus one.
                long max = *(long*)src;
                jind = j++;
                src += stride_last;
                for (; j < last; ++j) {
                    // Strict greater-than keeps the earliest maximum. For -1, 4, 4 the position
                    // stays 1.
                    if (*(long*)src > max) {
                        max = *(long*)src; jind = j;
                    }
                    src += stride_last;
                }
                *((long*)pDest) = max;
                *ind = jind;

                // Post-decrement: with len 0 on entry, exactly one slice is written.
                if (len-- == 0)
                    return;
                // outer loops
                for (d = 0; d < ndim; ++d) {
                    // Odometer carry: with outer lengths 2 and 5 at offsets (1,0), dimension 0
                    // rewinds by one stride and dimension 1 advances, giving (0,1).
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
                long n;
                long max = *(long*)src;
                // Loops last times starting at the seed element, which is compared against itself
                // first.
                while (j-- > 0) {
                    n = *(long*)src;
                    if (n > max) {
                        max = n;
                    }
                    src += stride_last;
                }
                *((long*)pDest) = max;

                // Pre-decrement: the count of slices written equals len.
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
