/*
 * Reduces int data to its minimum along the last dimension of a strided array, one result per
 * combination of the other dimensions. Strided64Indices also stores where along that dimension the
 * minimum was found, as a long. Both methods decode the same descriptors: element 0 gives the
 * dimension count, element 2 a byte offset, then maximum indices (size minus one) and byte strides
 * follow from element 3. start names the first output position in Fortran order, and later
 * positions are reached by stepping an index counter over the non-reduced dimensions.
 */
using System;
using System.Runtime.CompilerServices;
using ILNumerics.Core.StorageLayer;
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Min
{
    internal unsafe class Int32 : ReduceSameTypeBaseIndices<int, Array<int>, InArray<int>, OutArray<int>, RetArray<int>, Storage<int>>
    {
#pragma warning disable 1591
        override unsafe public void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices, long start, long len, long* bsdIn, long* bsdOut)
        {
            // Dimensions
            uint nd = (uint)(*bsdIn);
            long* dims = bsdIn + 3;
            long* pSS = (long*)((byte*)(bsdIn + 3) + nd * sizeof(long));
            // The output byte strides come right after the output's nd dims entries.
            long* pSD = (long*)((byte*)(bsdOut + 3) + nd * sizeof(long));
            // note: indices are Int64
            long* pSI = (long*)((byte*)(bsdOut + 6) + nd * 3 * sizeof(long));
            // length of the reduced dimension
            long rl = (dims[nd - 1] + 1);
            // stride on reeuced dimension
            long pS__ = *((long*)((byte*)pSS + (nd - 1) * sizeof(long)));
            // number of non-reduced dimensions
            nd--;
            // array of size of final dims
            long* idx = stackalloc long[System.Math.Max((int)nd, 1)];
            // setup pointers
            pSrc += bsdIn[2];
            // The descriptors' byte offsets are added once, before any stepping.
            pDest += bsdOut[2];
            // initial index and data offsets
            long tmp = *idx = start;
            int d = 0;
            // Decomposes start Fortran-style: sizes 2 and 5 (stored 1 and 4) with start 3 give
            // idx[0] = 1, tmp = 1, idx[1] = 1.
            for (; tmp > 0 && d < nd; d++)
            {
                idx[d] = tmp % (dims[d] + 1);
                tmp /= dims[d] + 1;
                // increment data pointer
                pSrc += idx[d] * pSS[d];
                pDest += idx[d] * pSD[d];
                // Moving pIndices with its own strides keeps it on the slot that belongs to the
                // current pDest.
                pIndices += idx[d] * pSI[d];
            }
            // set the rest to zero
            for (; d < nd; d++)
            {
                // Dimensions the decomposition did not reach start at index zero.
                idx[d] = 0;
            }
            // now execute
            while (true)
            {


                // AND THE ACTUAL INNER LOOP 
                byte* pSrc__ = pSrc;
                long _i = 0;
                long ridx = -1;

                // The first element is the starting minimum at position 0, so every later element
                // only needs one comparison.
                int v = *(int*)(pSrc__ + _i * pS__);

                ridx = _i++;
                for (; _i < rl; _i++)
                {
                    // A new value is taken only when strictly smaller, so the first of equal
                    // minima wins: 4, 1, 1 gives 1 at position 1.
                    if (*(int*)(pSrc__ + _i * pS__) < v)
                    {
                        v = *(int*)(pSrc__ + _i * pS__);
                        ridx = _i;
                    }
                }
                *(int*)(pDest) = v;
                *(long*)(pIndices) = ridx;
                // len is compared before it is decremented, so len = 0 still writes one result and
                // len = 2 writes three.
                if (len-- == 0) break;

                // increment on last dimension fortran style
                for (d = 0; d < nd; d++)
                {
                    // Advances the lowest dimension not yet at its maximum index and stops; full
                    // dimensions wrap and carry upward.
                    if (idx[d] < dims[d])
                    {
                        pSrc += pSS[d];
                        pDest += pSD[d];
                        pIndices += pSI[d];
                        idx[d]++;
                        break;
                    }
                    else
                    {
                        // Rewinds by stride times maximum index, back to index 0 of dimension d.
                        pSrc -= pSS[d] * dims[d];
                        pDest -= pSD[d] * dims[d];
                        pIndices -= pSI[d] * dims[d];
                        idx[d] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// strided
        /// </summary>
        override unsafe public void Strided64(byte * pSrc, byte * pDest, long start, long len, long* bsdIn, long* bsdOut)
        {
            // Dimensions
            uint nd = (uint)(*bsdIn);
            long* dims = bsdIn + 3;
            // Input byte strides start after the nd dims entries; the last of them is the step
            // along the reduced dimension.
            long* pSS = (long*)((byte*)(bsdIn + 3) + nd * sizeof(long));
            long* pSD = (long*)((byte*)(bsdOut + 3) + nd * sizeof(long));
            // length of the reduced dimension
            long rl = (dims[nd - 1] + 1);
            // stride on reeuced dimension
            long pS__ = *((long *)((byte*)pSS + (nd - 1) * sizeof(long)));
            // number of non-reduced dimensions
            nd--;
            // array of size of final dims
            long* idx = stackalloc long[System.Math.Max((int)nd, 1)];
            // setup pointers
            pSrc += bsdIn[2];
            // This variant keeps no index pointer; only data positions move.
            pDest += bsdOut[2];
            // initial index and data offsets
            long tmp = *idx = start;
            int d = 0;
            // Same Fortran-order decomposition of start, applied to source and destination only.
            for (; tmp > 0 && d < nd; d++)
            {
                idx[d] = tmp % (dims[d] + 1);
                tmp /= dims[d] + 1;
                // increment data pointer
                pSrc += idx[d] * pSS[d];
                pDest += idx[d] * pSD[d];
            }
            // set the rest to zero
            for (; d < nd; d++)
            {
                idx[d] = 0;
            }
            // now execute
            while (true)
            {

                // AND THE ACTUAL INNER LOOP 
                // start value and 
                long i = rl;
                int inv;
                byte* pTS = pSrc;
                int value = (int)(*(int*)pTS);
                // Visits all rl elements, including the seed, which cannot lower value.
                while (i-- > 0)
                {
                    inv = (int)(*(int*)pTS);
                    if (inv < value)
                    {
                        value = inv;
                    }
                    // Steps by the reduced dimension's byte stride rather than by element size.
                    pTS += pS__;
                }
                *(int*)(pDest) = value;

                // Stops when len reaches zero after the write, so len = 2 writes two results.
                if ((--len) == 0) break;

                // increment on last dimension
                for (d = 0; d < nd; d++)
                {
                    if (idx[d] < dims[d])
                    {
                        pSrc += pSS[d];
                        pDest += pSD[d];
                        idx[d]++;
                        break;
                    }
                    else
                    {
                        pSrc -= pSS[d] * dims[d];
                        pDest -= pSD[d] * dims[d];
                        idx[d] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Shared, stateless instance for reuse across calls.
        /// </summary>
        internal static Int32 Instance = new Int32();
        #pragma warning restore 1591
    }
}
