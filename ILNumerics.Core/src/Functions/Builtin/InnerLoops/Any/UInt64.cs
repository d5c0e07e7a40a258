/*
 * Computes, for ulong data, whether any element along the last dimension is nonzero, writing one
 * byte (1 or 0) per output and the count of 1s into nrTrues. Strided64 reads index limits and byte
 * strides from bsdIn and bsdOut, moves both pointers to linear output index start, then fills len
 * outputs while stepping over the other dimensions.
 */
using ILNumerics;
using System;
using System.Runtime.CompilerServices;
using ILNumerics.Core;
using ILNumerics.Core.MemoryManagement;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Any {
    unsafe class UInt64 : ReduceOtherTypeBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        public override void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut, long* nrTrues) {
            uint nrBsdDims = (uint)*bsdIn;
            // With no dimensions there is one element at byte offset bsdIn[2], and its result goes
            // to both the destination and nrTrues.
            if (nrBsdDims == 0) {
                pDest += bsdOut[2];
                *(ulong*) nrTrues = *pDest = *(long*) (pSrc + bsdIn[2]) != 0x00 ? (byte) 1 : (byte) 0x00;
                return;
            }
            long* sizes = bsdIn + 3;
            long* bsdInIdcs = bsdIn + 3 + nrBsdDims;
            long* bsdOutIdcs = bsdOut + 3 + nrBsdDims;
            // sizes hold each dimension's highest index, so the extent is size+1; the last
            // dimension is the one scanned per output and is then dropped from the count.
            long diagCount = sizes[nrBsdDims - 1] + 1;
            long bsdSrcLast = bsdInIdcs[nrBsdDims - 1];
            nrBsdDims--;
            // index tuple represents the current multi-dimensional 
            // index to source
            long* idcs = stackalloc long[(int)Math.Max(nrBsdDims, 1)];
            *nrTrues = 0;
            pSrc += +bsdIn[2];
            pDest += +bsdOut[2];
            long i = (*idcs = start);
            int bsd;
            // Splits start into indices, lowest dimension first: with extents 3 and 4 and start 7,
            // the indices become 1 and 2.
            for (bsd = 0; (i > 0x00) && (bsd < nrBsdDims); bsd++) {
                idcs[bsd] = i % (sizes[bsd] + 1);
                i /= (sizes[bsd] + 1);
                pSrc += idcs[bsd] * bsdInIdcs[bsd];
                pDest += idcs[bsd] * bsdOutIdcs[bsd];
            }
            for (; (bsd < nrBsdDims); idcs[bsd++] = 0) ;
            // Run over each dimension...
            while (true) {
                // run over diagonal ...
                long count = diagCount;
                byte* src = pSrc;
                // count stays above zero only on an early break: with 4 elements and the third one
                // nonzero, count is 2 and the output is 1.
                for (; count > 0; --count) {
                    if (*(long*) src != 0x00) break;
                    src += bsdSrcLast;
                }
                *pDest = (byte) (count > 0 ? 1 : 0);
                *nrTrues += *pDest;
                if (--len == 0) break;
                for (int rd = 0;
                     rd < nrBsdDims;
                     ++rd) {
                    // Each exhausted dimension is rewound by stride times size and reset, and the
                    // step carries into the next dimension.
                    if (idcs[rd] < sizes[rd]) {
                        pSrc += bsdInIdcs[rd];
                        pDest += bsdOutIdcs[rd];
                        ++idcs[rd];
                        break;
                    }
                    pSrc -= bsdInIdcs[rd] * sizes[rd];
                    pDest -= bsdOutIdcs[rd] * sizes[rd];
                    idcs[rd] = 0;
                }
            }
        }
        internal static UInt64 Instance = new UInt64();
    }
}
