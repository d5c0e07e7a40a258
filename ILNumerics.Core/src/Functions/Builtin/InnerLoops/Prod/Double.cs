/*
 * Multiplies the elements of each strided run of doubles, reducing the last described dimension.
 * Each product is written to its destination while the remaining dimensions are walked as an
 * odometer from the linear position start, using the same descriptor layout as the Min kernels.
 */
using System;
using ILNumerics;
using ILNumerics.Core;
using System.Numerics;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Prod {
    class Double : ReduceSameTypeBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {

            public override unsafe void Strided64(byte* pSrc, byte* pDest,
                                         long start, long len,
                                         long* bsdIn, long* bsdOut) {
            uint n = (uint)*bsdIn;
            long* bsdIn0 = bsdIn + 3;
            long* bsdIn64 = bsdIn + 3 + n;
            long* bsdOut64 = bsdOut + 3 + n;

            // pz and dz give the reduced run's length and byte stride; n then counts only outer
            // dimensions.
            long pz = bsdIn0[n - 1] + 1;
            long dz = bsdIn64[n - 1];
            n--;

            long* x = stackalloc long[Math.Max((int)n, 1)];
            x[0] = start;

            // initial cursors: 
            int k;
            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // Mixed-radix split of start, e.g. outer sizes 3 and 4 with start = 7 give digits 1
            // and 2.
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
                // Starting at 1.0 means a run with pz = 0 writes 1.0.
                double product = 1.0;
                // A separate walker leaves pSrc at the run start, which the odometer step below
                // relies on when adding or rewinding strides.
                byte* pSrcI = pSrc;
                // The post-increment test runs the body exactly pz times.
                while (l0++ < pz) {
                    product = product * *((double*)pSrcI);
                    pSrcI += dz;
                }
                *(double*)pDest = product;

                // do nd.increment
                if (--len == 0) goto exit_loop;
                // Increments the lowest outer digit below its limit, or resets it and rewinds by
                // stride times largest index. A full wrap ends at exit_loop.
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

	internal static Double Instance = new Double();

    }
}
