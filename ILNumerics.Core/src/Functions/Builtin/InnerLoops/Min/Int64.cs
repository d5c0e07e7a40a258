/*
 * Computes, for each output position, the minimum of a strided run of long values, and in one
 * variant also the zero-based position of that minimum within the run. The last described
 * dimension is reduced. The other dimensions are traversed as an odometer from the linear position
 * start, with source and destination cursors, and index cursors where used, moving together. There
 * is no NaN handling; each run's first element seeds the minimum.
 */
using System;
using ILNumerics;
using ILNumerics.Core;
using System.Numerics;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Min
{
    class Int64 : ReduceSameTypeBaseIndices<long, Array<long>, InArray<long>, OutArray<long>, RetArray<long>, Storage<long>>
    {
        /// <summary>
        /// bsdIn[0] is the dimension count and bsdIn[2] a byte offset into the source. These are
        /// followed by per-dimension largest indices and byte strides. Index strides come from
        /// bsdOut at offset 6 + 3n.
        /// </summary>
        public unsafe override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint n = (uint)*bsdIn;
            long* bsdIn0 = bsdIn + 3;
            long* bsdIn64 = bsdIn + 3 + n;
            long* bsdOut64 = bsdOut + 3 + n;
            long* IndicesStride = bsdOut + 6 + 3 * n;

            // pz and dz describe the reduced run; after n-- the remaining n dimensions are the
            // ones walked.
            long pz = bsdIn0[n - 1] + 1;
            long dz = bsdIn64[n - 1];
            n--;

            // One slot minimum keeps x[0] valid when n is zero after the decrement.
            long* x = stackalloc long[Math.Max((int)n, 1)];
            x[0] = start;

            // initial cursors: 
            int k;
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            k = 0;
            // Converts start into mixed-radix digits. For outer sizes 3 and 4 and start = 7 this
            // gives x[0] = 1 and x[1] = 2, and every cursor is moved by digit times stride.
            while (start > 0 && k < n)
            {
                // calc current dim index:
                x[k] = start % (bsdIn0[k] + 1);
                start /= (bsdIn0[k] + 1);
                pSrc += x[k] * bsdIn64[k];
                pDest += x[k] * bsdOut64[k];
                pIndices += x[k] * IndicesStride[k];
                k++;
            }
            while (k < n)
            {
                // higher dims all zero
                x[k++] = 0;
            }

        outer_loop:
            {
                long l0 = 0;
                long min;
                long MinIndex = -1;
                // The seed is read from element 0 without checking pz, so each run is expected to
                // hold at least one element.
                min = *(long*)(pSrc + l0 * dz);
                MinIndex = l0;
                l0++;
                while (l0 < pz)
                {
                    // Strict comparison keeps the first position on ties: [5, 2, 2] gives value 2
                    // at index 1.
                    if (*(long*)(pSrc + l0 * dz) < min)
                    {
                        min = *(long*)(pSrc + l0 * dz);
                        MinIndex = l0;
                    }
                    l0++;
                }
                *(long*)pDest = min;
                *(long*)pIndices = MinIndex;

                // do nd.increment
                if (len-- == 0) goto exit_loop;
                // The lowest outer digit below its limit is incremented and the next run begins.
                // Exhausted digits are zeroed and their cursors rewound by stride times largest
                // index. If all wrap, control leaves the block and returns.
                for (k = 0; k < n; k++)
                {
                    if (x[k] < bsdIn0[k])
                    {
                        pSrc += bsdIn64[k];
                        pDest += bsdOut64[k];
                        pIndices += IndicesStride[k];
                        x[k]++;
                        goto outer_loop;
                    }
                    else
                    {
                        pSrc -= bsdIn64[k] * bsdIn0[k];
                        pDest -= bsdOut64[k] * bsdIn0[k];
                        pIndices -= IndicesStride[k] * bsdIn0[k];
                        x[k] = 0;
                    }
                }
            }
        exit_loop:
            return;
        }

        /// <summary>
        /// Writes only the minimum per run, traversing outer positions the same way as
        /// Strided64Indices.
        /// </summary>
        public unsafe override void Strided64(byte* pSrc, byte* pDest,
                                     long start, long len,
                                     long* bsdIn, long* bsdOut) {
            uint n = (uint)*bsdIn;
            long* bsdIn0 = bsdIn + 3;
            long* bsdIn64 = bsdIn + 3 + n;
            long* bsdOut64 = bsdOut + 3 + n;

            long pz = bsdIn0[n - 1] + 1;
            long dz = bsdIn64[n - 1];
            n--;

            long* x = stackalloc long[Math.Max((int)n, 1)];
            x[0] = start;

            // initial cursors: 
            int k;
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            k = 0;
            while (start > 0 && k < n) {
                // calc current dim index:
                x[k] = start % (bsdIn0[k] + 1);
                start /= (bsdIn0[k] + 1);
                pSrc += x[k] * bsdIn64[k];
                pDest += x[k] * bsdOut64[k];
                k++;
            }
            while (k < n) {
                // higher dims all zero
                x[k++] = 0;
            }

            outer_loop:
                {
                    long l0;
                    long min;
                    l0 = 0;
                    min = *(long*)(pSrc + l0 * dz);
                    // The loop starts at element 0 again, so the seed is compared with itself,
                    // which does not change min.
                    while (l0 < pz) {
                        long val = *(long*)(pSrc + l0 * dz);
                        if (val < min)
                            min = val;
                        l0 += 1;
                    };
                    *(long*)pDest = min;

                    // do nd.increment
                    if (--len == 0)
                        goto exit_loop;
                    // Pre-decrementing len means len = 1 stops after the first output.
                    for (k = 0; k < n; k++) {
                        if (x[k] < bsdIn0[k]) {
                            pSrc += bsdIn64[k];
                            pDest += bsdOut64[k];
                            x[k]++;
                            goto outer_loop;
                        } else {
                            pSrc -= bsdIn64[k] * bsdIn0[k];
                            pDest -= bsdOut64[k] * bsdIn0[k];
                            x[k] = 0;
                        }
                    }
                }
            exit_loop:
            return;
        }

        /// <summary>
        /// The methods shown keep their working state in locals and the stack buffer, not in this
        /// shared instance.
        /// </summary>
        internal static Int64 Instance = new Int64();

    }
}
