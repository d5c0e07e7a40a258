/*
 * Computes, for each output position, the minimum of a strided run of complex values, and in one
 * variant also the zero-based position of that minimum within the run. Both methods read a
 * descriptor in which the last described dimension is the run being reduced. The other dimensions
 * are walked like an odometer, starting from the linear position start and advancing source and
 * destination cursors together. Values for which complex.IsNaN holds are skipped at the start of
 * each run, and a run made only of such values yields complex.NaN, with index -1 in the index
 * variant.
 */
using System;
using ILNumerics;
using System.Numerics;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Min
{
    class Complex : ReduceSameTypeBaseIndices<complex, Array<complex>, InArray<complex>, OutArray<complex>, RetArray<complex>, Storage<complex>>
    {
        /// <summary>
        /// Descriptor layout as read here: bsdIn[0] is the dimension count and bsdIn[2] a byte
        /// offset into the source. After that come one block of per-dimension largest indices (size
        /// minus one) and one block of per-dimension byte strides. bsdOut uses the same stride
        /// position for the destination.
        /// </summary>
        unsafe public override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint n = (uint)*bsdIn;
            long* bsdIn0 = bsdIn + 3;
            long* bsdIn64 = bsdIn + 3 + n;
            long* bsdOut64 = bsdOut + 3 + n;
            // The strides for the index output are read from bsdOut at offset 6 + 3n, using n
            // before it is decremented; they move pIndices in step with pDest, and pIndices gets
            // no base offset of its own.
            long* IndicesStride = bsdOut + 6 + 3 * n;

            // pz is the length and dz the byte stride of the reduced run; n is then decremented so
            // it counts only the outer dimensions the odometer walks.
            long pz = bsdIn0[n - 1] + 1;
            long dz = bsdIn64[n - 1];
            n--;

            // At least one slot is allocated so the x[0] store stays in bounds when only the
            // reduced dimension exists and n has dropped to zero.
            long* x = stackalloc long[Math.Max((int)n, 1)];
            x[0] = start;

            // initial cursors: 
            int k;
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            k = 0;
            // Splits start into mixed-radix digits, one per outer dimension, and moves every
            // cursor there. Example: outer sizes 3 and 4 (stored as 2 and 3) with start = 7 give
            // x[0] = 1 and leave start = 2, then x[1] = 2; pSrc moves by one dim-0 stride and two
            // dim-1 strides.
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
                complex min;
                long MinIndex = -1;
                // Example: a run [NaN, 3, 1, 1] seeds min = 3 at index 1, then takes 1 at index 2.
                // The later tie keeps index 2 because the test is strict.
                while (l0 < pz && complex.IsNaN(*((complex*)(pSrc + l0 * dz))))
                    l0++; // skip leading NaNs

                if (l0 < pz)
                {
                    min = *(complex*)(pSrc + l0 * dz);
                    MinIndex = l0;
                    l0++;
                    while (l0 < pz)
                    {
                        if (*(complex*)(pSrc + l0 * dz) < min)
                        {
                            min = *(complex*)(pSrc + l0 * dz);
                            MinIndex = l0;
                        }
                        l0++;
                    }
                    *(complex*)pDest = min;
                    *(long*)pIndices = MinIndex;
                }
                else
                {
                    *(complex*)pDest = complex.NaN;
                    *(long*)pIndices = -1;
                }

                // do nd.increment
                if (len-- == 0) goto exit_loop;
                // Odometer step: the lowest outer digit below its limit is bumped and the next run
                // starts there. Digits already at their limit are rewound to zero by subtracting
                // stride times largest index. If every digit wraps, the loop ends and control
                // falls through to exit_loop.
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
        /// Same walk and NaN rule as Strided64Indices, but only the minimum value is written.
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
                    long l0 = 0;
                    complex min;
                    while (l0 < pz && complex.IsNaN(*((complex*)(pSrc + l0 * dz)))) l0++;
                    if (l0 < pz) {
                        min = *(complex*)(pSrc + l0 * dz);
                        // The scan restarts at the seed itself; comparing it with itself leaves
                        // min unchanged.
                        while (l0 < pz) {
                            complex val = *(complex*)(pSrc + l0 * dz);
                            if (val < min)
                                min = val;
                            l0 += 1;
                        };
                        *(complex*)pDest = min;
                    } else {
                        *(complex*)pDest = complex.NaN;
                    }

                    // do nd.increment
                    if (--len == 0)
                        goto exit_loop;
                    // Because len is pre-decremented, len = 1 writes one output and exits before
                    // any cursor moves.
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
	/// The methods shown keep all their working state in locals and the stack buffer, so this one
	/// instance carries no per-call data of theirs.
	/// </summary>
	internal static Complex Instance = new Complex();

    }
}
