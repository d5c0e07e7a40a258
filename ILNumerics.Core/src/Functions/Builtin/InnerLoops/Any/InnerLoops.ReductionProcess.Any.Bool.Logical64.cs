/*
 * Reduces byte input along the last dimension of its descriptor with a logical any, so each output
 * byte is 1 if its run holds a nonzero element. Strided64 splits start into per-dimension
 * counters, scans one run per output and adds each result to nrTrues. It then steps the counters,
 * rewinding a dimension's pointers when that dimension wraps.
 */
using System;
using static ILNumerics.Core.CommonStateData;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Any {

    internal unsafe class Byte : ReduceOtherTypeBase<byte, Array<byte>, InArray<byte>, OutArray<byte>, RetArray<byte>, Storage<byte>, bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage> {
        internal static Byte Instance = new Byte();
        public override void Strided64(byte* pSrc, byte* pDest, long start, long len,
            long* bsdIn, long* bsdOut, long* nrTrues) {
            uint d = (uint)*bsdIn;
            // With no dimensions, a single element is tested and the result also becomes the true
            // count.
            if (d == 0) {
                pDest += bsdOut[2];
                *(ulong*)nrTrues = *pDest = (byte) (pSrc[bsdIn[2]] == 0 ? 0 : 1);
                return;
            }
            long* bsIn = bsdIn + 3;
            long* sIn = bsdIn + 3 + d;
            long* sOut = bsdOut + 3 + d;
            long nb = (bsIn[d - 1]) + 1;
            long ss = sIn[d - 1];
            d--;
            // Needs at least one slot because il[0] receives start even when no outer dimensions
            // are left after the decrement.
            long* il = stackalloc long[Math.Max((int)d, 1)];
            *nrTrues = 0;
            pSrc += bsdIn[2]; pDest += bsdOut[2];
            il[0] = start;
            long i, tmp;
            int dd;
            for (tmp = il[0], dd = 0; (tmp > 0) && (dd < d); dd++) {
                il[dd] = tmp % (bsIn[dd] + 1);
                tmp = tmp / (bsIn[dd] + 1);
                pSrc += il[dd] * sIn[dd];
                pDest += il[dd] * sOut[dd];
            }
            for (; dd < d; il[dd++] = 0) ;
            while (true) {
                byte* p1 = pSrc;
                // Stops at the first nonzero element, leaving i above 0; a run of all zeros, or an
                // nb of 0, ends with i at 0 and yields 0.
                for (i = nb; i > 0; i--) {
                    if (*p1 != 0)
                        break;
                    p1 += ss;
                }
                *pDest = (byte)(i > 0 ? 1 : 0);
                *nrTrues += *pDest;
                if (--len == 0)
                    break;
                for (int index = 0; index < d; index++) {
                    if (il[index] < bsIn[index]) {
                        pSrc += sIn[index];
                        pDest += sOut[index];
                        ++il[index];
                        break;
                    } else {
                        // On wrap, this undoes the dimension's bound steps so the pointers return
                        // to its index 0 before the next dimension advances.
                        pSrc -= sIn[index] * bsIn[index];
                        pDest -= sOut[index] * bsIn[index];
                        il[index] = 0;
                    }
                }
            }
        }
    }
}
