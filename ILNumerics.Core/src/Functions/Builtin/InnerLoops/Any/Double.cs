/*
 * Reduces a strided double array along one dimension with logical any, writing 1 or 0 bytes into a
 * logical output and counting the 1s in nrTrues. An element counts as true when it compares
 * unequal to 0.0, so NaN counts and -0.0 does not. bsdIn and bsdOut hold the dimension count, a
 * byte offset, maximum indices and byte increments per dimension. The last dimension is scanned,
 * and the other dimensions advance odometer-style from linear position start for len outputs.
 */
using System;
using System.Runtime.CompilerServices;
using Apred = ILNumerics.Storage.TransparentStorageBase.ArrayParameterReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;
using ILNumerics.Core.StorageLayer;
using System.Diagnostics.Contracts;
using Extractor = ILNumerics.Storage.StorageHelper.IndexReductionDelegate;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.Utils;
using static ILNumerics.Core.Functions.Builtin.InnerLoops.BuiltinFunctions;

//![CodeContractsIgnoreClass]

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Any
{
    class Double : ReduceOtherTypeBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>,
        bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>
    {
        #region singleton instance
        internal static Double Instance = new Double();
        #endregion

        /// <summary>
        /// Implements access based on length 64 bit in computer register of strided memory areas.
        /// </summary>
        unsafe public override void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut, long* nrTrues)
        {
            uint ndims = (uint)*bsdIn;
            if (ndims == 0)
            { // scalar requires no ivs: 
                // Zero dimensions: a single element is read at the byte offset in bsdIn[2] and
                // written at bsdOut[2], with nrTrues set to that same 0 or 1.
                pDest += bsdOut[ndims + 1 + 1];
                *(ulong*)nrTrues = *(byte*)pDest = (byte)(*(double*)(pSrc + *(bsdIn + ndims + 1 + 1)) != 0 ? 1 : 0);
                return;
            }
            long* maxiv = bsdIn + 3;
            long* incrIn = maxiv + ndims;
            long* incrOut = bsdOut + 3 + ndims;
            long maxD0 = *(maxiv + ndims - 1) + 1;
            long incrD0 = *(incrIn + ndims - 1);
            ndims--;
            // At least one slot: iv[0] takes start even when no outer dimension is left.
            long* iv = stackalloc long[(int)Math.Max(ndims, 1)];
            *nrTrues = 0;
            pSrc += *(bsdIn + 2);
            pDest += *(bsdOut + 2);
            long lin_iv = *iv = start;
            int uv = 0; // reset loop vars
            while (lin_iv > 0 && uv < ndims) { // determine start address
                // Example: outer maxima {1, 2} (sizes 2 and 3) and start 5 give iv {1, 2} with
                // remainder 0.
                iv[uv] = lin_iv % (*(maxiv + uv) + 1);
                lin_iv /= *(maxiv + uv) + 1;
                pSrc += iv[uv] * *(incrIn + uv);
                pDest += iv[uv] * *(incrOut + uv);
                uv++;
            }
            while (uv < ndims) iv[uv++] = 0;     // set remaining dims to zero
            #region loop_outerdim
            do {
                // reduce along dim0
                long tmpD0 = maxD0;
                byte* pSrcD0 = pSrc;
                #region loop_core
                // Post-decrement: an all-zero line of 4 ends with tmpD0 = -1 and stores 0; a
                // nonzero first element breaks with tmpD0 = 3.
                while (tmpD0-- != 0)
                { // <- CORE
                    if (*(double*)pSrcD0 != 0) break;   // <- CORE
                    pSrcD0 += incrD0;
                }                        //    CORE
                // store the result: 
                *(byte*)pDest = (byte)(tmpD0 >= 0 ? 1 : 0);  // <- CORE
                *nrTrues += *pDest;
                #endregion

                if ((len -= 1) == 0)
                {
                    break;
                }
                // compute next address
                #region loop_incr
                for (int d = 0; d < ndims; d++)
                {
                    if (iv[d] < *(maxiv + d))
                    {
                        pSrc += *(incrIn + d);
                        pDest += *(incrOut + d);
                        iv[d]++;
                        break; // break ndims loop, go back to while
                    }
                    else
                    {
                        // Carry: a dimension already at its maximum is rewound by max × increment
                        // bytes to index 0, and the loop moves on to advance the next dimension.
                        pSrc -= *(incrIn + d) * *(maxiv + d);
                        pDest -= *(incrOut + d) * *(maxiv + d);
                        iv[d] = 0;
                    }
                }
                #endregion
            } while (true);
            #endregion
        }
    }
}
