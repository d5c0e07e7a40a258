/*
 * Reduces complex input along the last dimension of its descriptor with a logical all, so each
 * output byte is 1 only when every element of its run is nonzero. Strided64 writes len outputs
 * starting at linear output index start. It walks both buffers by byte strides read from bsdIn and
 * bsdOut and stores the count of true outputs in nrTrues.
 */
using System;
using static ILNumerics.Core.CommonStateData;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.All {

    internal unsafe class Complex : ReduceOtherTypeBase<ILNumerics.complex, Array<ILNumerics.complex>, InArray<ILNumerics.complex>, OutArray<ILNumerics.complex>, RetArray<ILNumerics.complex>, Storage<ILNumerics.complex>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        internal static Complex Instance = new Complex();
        public override void Strided64(byte* pSrc, byte* pDest, Int64 start, Int64 len,
            Int64* bsdIn, Int64* bsdOut, Int64* nrTrues) {
            uint d = (uint)*bsdIn;
            if (d == 0) {
                pDest += bsdOut[2];
                *(UInt64*)nrTrues = *pDest = (byte) (*(ILNumerics.complex*)(pSrc + bsdIn[2]) != default(ILNumerics.complex) ? 1 : 0);
                return;
            }
            Int64* bsIn = bsdIn + 3;
            Int64* sIn = bsdIn + 3 + d;
            Int64* sOut = bsdOut + 3 + d;
            // The last descriptor dimension is the one reduced, with nb elements spaced ss bytes
            // apart; the remaining d dimensions select output positions.
            Int64 nb = (bsIn[d - 1]) + 1;
            Int64 ss = sIn[d - 1];
            d--;
            Int64* il = stackalloc Int64[Math.Max((int)d, 1)];
            *nrTrues = 0;
            pSrc += bsdIn[2]; pDest += bsdOut[2];
            il[0] = start;
            Int64 i, tmp;
            int dd;
            // Splits start into per-dimension counters and moves both pointers there; for example,
            // bounds 2 and 3 with start 7 give il = {1, 2}.
            for (tmp = il[0], dd = 0; (tmp > 0) && (dd < d); dd++) {
                il[dd] = tmp % (bsIn[dd] + 1);
                tmp = tmp / (bsIn[dd] + 1);
                pSrc += il[dd] * sIn[dd];
                pDest += il[dd] * sOut[dd];
            }
            for (; dd < d; il[dd++] = 0) ;
            while (true) {
                byte* p1 = pSrc;
                for (i = nb; i > 0; i--) {
                    // The scan stops at the first zero, so i reaches 0 only when all nb elements
                    // are nonzero or nb is 0.
                    if (*(ILNumerics.complex*)p1 == default(ILNumerics.complex))
                        break;
                    p1 += ss;
                }
                *pDest = (byte)(i == 0 ? 1 : 0);
                *nrTrues += *pDest;
                if (--len == 0)
                    break;
                // Steps the counters like an odometer: the first dimension below its bound
                // advances, and each full one rewinds by stride times bound.
                for (Int32 index = 0; index < d; index++) {
                    if (il[index] < bsIn[index]) {
                        pSrc += sIn[index];
                        pDest += sOut[index];
                        ++il[index];
                        break;
                    } else {
                        pSrc -= sIn[index] * bsIn[index];
                        pDest -= sOut[index] * bsIn[index];
                        il[index] = 0;
                    }
                }
            }
        }
    }

}
