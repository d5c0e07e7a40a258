/*
 * Computes, for each output position, the minimum of a strided run of fcomplex values, and in one
 * variant also the zero-based position of that minimum within the run. The reduced run is the last
 * described dimension. The outer dimensions are stepped like an odometer from the linear position
 * start, moving source, destination and (for the index variant) index cursors together. Leading
 * values for which fcomplex.IsNaN holds are skipped; an all-NaN run writes fcomplex.NaN, with
 * index -1 in the index variant.
 */
using System;
using ILNumerics;
using System.Numerics;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Min
{
    class FComplex : ReduceSameTypeBaseIndices<fcomplex, Array<fcomplex>, InArray<fcomplex>, OutArray<fcomplex>, RetArray<fcomplex>, Storage<fcomplex>>
    {
        /// <summary>
        /// bsdIn[0] holds the dimension count and bsdIn[2] a byte offset into the source. These are
        /// followed by a block of per-dimension largest indices and a block of per-dimension byte
        /// strides. The same stride block position is read from bsdOut.
        /// </summary>
        public unsafe override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint n = (uint)*bsdIn;
            long* bsdIn0 = bsdIn + 3;
            long* bsdIn64 = bsdIn + 3 + n;
            long* bsdOut64 = bsdOut + 3 + n;
            // The index-output strides are read from bsdOut at offset 6 + 3n with the
            // undecremented n. pIndices receives only these per-dimension steps, never a base
            // offset.
            long* IndicesStride = bsdOut + 6 + 3 * n;

            // The reduced run has pz elements spaced dz bytes apart. After n-- only the outer
            // dimensions remain for the odometer.
            long pz = bsdIn0[n - 1] + 1;
            long dz = bsdIn64[n - 1];
            n--;
            
            // Math.Max keeps one slot for x[0] when no outer dimension remains.
            long* x = stackalloc long[Math.Max((int)n, 1)];
            x[0] = start;

            // initial cursors: 
            int k;
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            k = 0;
            // Mixed-radix split of start into per-dimension digits, moving each cursor by digit
            // times stride. Example: outer sizes 3 and 4 with start = 7 give digits 1 and 2.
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
                fcomplex min;
                long MinIndex = -1;
                // Skipping leading NaNs lets the first non-NaN value seed min and MinIndex.
                // Example: [NaN, 3, 1, 1] yields value 1 at index 2, because the strict comparison
                // keeps the earlier of two equal values.
                while (l0 < pz && fcomplex.IsNaN(*((fcomplex*)(pSrc + l0 * dz))))
                    l0++; // skip leading NaNs

                if (l0 < pz)
                {
                    min = *(fcomplex*)(pSrc + l0 * dz);
                    MinIndex = l0;
                    l0++;
                    while (l0 < pz)
                    {
                        if (*(fcomplex*)(pSrc + l0 * dz) < min)
                        {
                            min = *(fcomplex*)(pSrc + l0 * dz);
                            MinIndex = l0;
                        }
                        l0++;
                    }
                    *(fcomplex*)pDest = min;
                    *(long*)pIndices = MinIndex;
                }
                else
                {
                    *(fcomplex*)pDest = fcomplex.NaN;
                    *(long*)pIndices = -1;
                }

                // do nd.increment
                if (len-- == 0) goto exit_loop;
                // Advances to the next outer position: the first digit below its limit is
                // incremented. Digits at their limit are reset, with cursors rewound by stride
                // times largest index. A full wrap falls out of the loop to exit_loop.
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
        /// Writes only the minimum of each run, with the same NaN handling and traversal as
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
                    long l0 = 0;
                    fcomplex min;
                    while (l0 < pz && fcomplex.IsNaN(*((fcomplex*)(pSrc + l0 * dz)))) l0++;
                    if (l0 < pz) {
                        min = *(fcomplex*)(pSrc + l0 * dz);
                        // The first pass compares the seed with itself, which leaves min
                        // unchanged.
                        while (l0 < pz) {
                            fcomplex val = *(fcomplex*)(pSrc + l0 * dz);
                            if (val < min)
                                min = val;
                            l0 += 1;
                        };
                        *(fcomplex*)pDest = min;
                    } else {
                        *(fcomplex*)pDest = fcomplex.NaN;
                    }

                    // do nd.increment
                    if (--len == 0)
                        goto exit_loop;
                    // With the pre-decrement, a call with len = 1 produces exactly one output.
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
        /// Single shared instance; the methods shown hold their working state only in locals and
        /// the stack buffer.
        /// </summary>
        internal static FComplex Instance = new FComplex();
    }
}
