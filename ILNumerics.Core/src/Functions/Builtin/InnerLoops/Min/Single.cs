/*
 * Computes, for each output position, the minimum of a strided run of float values, and in one
 * variant also the zero-based position of that minimum within the run. The last described
 * dimension is the reduced run. The outer dimensions are walked like an odometer from the linear
 * position start, keeping source, destination and index cursors in step. Leading NaNs are skipped;
 * a run of only NaNs writes float.NaN, with index -1 in the index variant.
 */
using System;
using ILNumerics;
using ILNumerics.Core;
using System.Numerics;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Min
{
    class Single : ReduceSameTypeBaseIndices<float, Array<float>, InArray<float>, OutArray<float>, RetArray<float>, Storage<float>>
    {
        /// <summary>
        /// Reads bsdIn[0] as the dimension count and bsdIn[2] as a byte offset into the source.
        /// These are followed by per-dimension largest indices and byte strides. bsdOut supplies
        /// destination strides at the same position and index strides at offset 6 + 3n.
        /// </summary>
        public unsafe override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices, long start, long len, long* bsdIn, long* bsdOut)
        {
            uint n = (uint)*bsdIn;
            long* bsdIn0 = bsdIn + 3;
            long* bsdIn64 = bsdIn + 3 + n;
            long* bsdOut64 = bsdOut + 3 + n;
            long* IndicesStride = bsdOut + 6 + 3 * n;

            // pz elements spaced dz bytes apart form the reduced run; n then counts only the outer
            // dimensions.
            long pz = bsdIn0[n - 1] + 1;
            long dz = bsdIn64[n - 1];
            n--;

            // At least one slot, so x[0] can be written even when n is zero.
            long* x = stackalloc long[Math.Max((int)n, 1)];
            x[0] = start;

            // initial cursors: 
            int k;
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            k = 0;
            // Mixed-radix split of start. Example: outer sizes 3 and 4 with start = 7 give x[0] =
            // 1 and x[1] = 2, and the cursors are offset accordingly.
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
                float min;
                long MinIndex = -1;
                // Every comparison with NaN is false, so once a non-NaN seed is found, later NaNs
                // never replace min. Example: [NaN, 3, NaN, 1, 1] gives value 1 at index 3, and
                // the tie at index 4 is ignored by the strict test.
                while (l0 < pz && float.IsNaN(*((float*)(pSrc + l0 * dz))))
                    l0++; // skip leading NaNs

                if (l0 < pz)
                {
                    min = *(float*)(pSrc + l0 * dz);
                    MinIndex = l0;
                    l0++;
                    while (l0 < pz)
                    {
                        if (*(float*)(pSrc + l0 * dz) < min)
                        {
                            min = *(float*)(pSrc + l0 * dz);
                            MinIndex = l0;
                        }
                        l0++;
                    }
                    *(float*)pDest = min;
                    *(long*)pIndices = MinIndex;
                }
                else
                {
                    *(float*)pDest = float.NaN;
                    *(long*)pIndices = -1;
                }

                // do nd.increment
                if (len-- == 0) goto exit_loop;
                // Odometer step: the first digit below its largest index is incremented and the
                // next run starts. Digits at their limit are reset to zero, with cursors rewound
                // by stride times largest index. When all digits wrap, execution reaches
                // exit_loop.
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
        /// Value-only variant: same traversal and NaN rule, without index output.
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
                    float min;
                    while (l0 < pz && float.IsNaN(*((float*)(pSrc + l0 * dz)))) l0++;
                    if (l0 < pz) {
                        min = *(float*)(pSrc + l0 * dz);
                        // The seed is revisited on the first pass; comparing it with itself leaves
                        // min as is.
                        while (l0 < pz) {
                            float val = *(float*)(pSrc + l0 * dz);
                            if (val < min)
                                min = val;
                            l0 += 1;
                        };
                        *(float*)pDest = min;
                    } else {
                        *(float*)pDest = float.NaN;
                    }

                    // do nd.increment
                    if (--len == 0)
                        goto exit_loop;
                    // Since len is pre-decremented, len = 1 yields exactly one output.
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
        /// The methods shown keep all per-call state in locals and the stack buffer, not in this
        /// shared instance.
        /// </summary>
        internal static Single Instance = new Single();

    }
}
