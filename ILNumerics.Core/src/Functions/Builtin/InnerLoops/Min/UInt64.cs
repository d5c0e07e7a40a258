/*
 * Reduces ulong data to its minimum along the last dimension of a strided array, writing one value
 * per position of the other dimensions, plus the minimum's zero-based position as a long in
 * Strided64Indices. The long descriptors give the dimension count at [0], a byte offset at [2],
 * and from [3] each dimension's maximum index (size minus one) followed by byte strides, with
 * bsdOut laid out alike. Work starts at the output position whose Fortran-order linear number is
 * start and moves on by odometer steps over the non-reduced dimensions, so separate calls can
 * process separate ranges.
 */
using System;
using System.Runtime.CompilerServices;
using ILNumerics.Core.StorageLayer;
namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Min
{
    internal unsafe class UInt64 : ReduceSameTypeBaseIndices<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
#pragma warning disable 1591
        override unsafe public void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices, long start, long len, long* bsdIn, long* bsdOut)
        {
            // Dimensions
            uint nd = (uint)(*bsdIn);
            long* dims = bsdIn + 3;
            long* pSS = (long*)((byte*)(bsdIn + 3) + nd * sizeof(long));
            // Output byte strides sit after the output dims entries.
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
            // The offsets at index 2 of each descriptor are added once.
            pDest += bsdOut[2];
            // initial index and data offsets
            long tmp = *idx = start;
            int d = 0;
            // Turns start into indices, first dimension fastest: sizes 5 and 2 (stored 4 and 1)
            // with start 8 give idx[0] = 3, tmp = 1, idx[1] = 1.
            for (; tmp > 0 && d < nd; d++)
            {
                idx[d] = tmp % (dims[d] + 1);
                tmp /= dims[d] + 1;
                // increment data pointer
                pSrc += idx[d] * pSS[d];
                pDest += idx[d] * pSD[d];
                // pIndices moves by index strides, keeping it aligned with the current output
                // slot.
                pIndices += idx[d] * pSI[d];
            }
            // set the rest to zero
            for (; d < nd; d++)
            {
                // Dimensions beyond what start reached begin at zero.
                idx[d] = 0;
            }
            // now execute
            while (true)
            {
                

                // AND THE ACTUAL INNER LOOP 
                byte* pSrc__ = pSrc;
                long _i = 0;
                long ridx = -1;
                
                // Position 0 seeds the running minimum and ridx.
                ulong v = *(ulong*)(pSrc__ + _i * pS__);

                ridx = _i++;
                for (; _i < rl; _i++)
                {
                    // 64-bit unsigned compare with strict less-than keeps the earliest minimum: 8,
                    // 6, 6 gives 6 at position 1.
                    if(*(ulong*)(pSrc__ + _i * pS__) < v)
                    {
                        v = *(ulong*)(pSrc__ + _i * pS__);
                        ridx = _i;
                    }
                }
                *(ulong*)(pDest) = v;
                *(long*)(pIndices) = ridx;
                // The test reads len before decrementing, so len + 1 results are written.
                if (len-- == 0) break;

                // increment on last dimension fortran style
                for (d = 0; d < nd; d++) {
                    // Increment the lowest dimension with room and stop; otherwise wrap it and
                    // carry.
                    if (idx[d] < dims[d])
                    {
                        pSrc += pSS[d];
                        pDest += pSD[d];
                        pIndices += pSI[d];
                        idx[d]++;
                        break;
                    } else
                    {
                        // Stride times maximum index moves a wrapped dimension back to index 0.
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
            // Input byte strides follow the dims; the last is the reduced-dimension step.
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
            // Without index output only source and destination are offset.
            pDest += bsdOut[2];
            // initial index and data offsets
            long tmp = *idx = start;
            int d = 0;
            // Same Fortran-order split of start as in the index variant.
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
                ulong inv;
                byte* pTS = pSrc;
                ulong value = (ulong)(*(ulong*)pTS);
                // rl iterations, the first comparing the seed with itself.
                while (i-- > 0)
                {
                    inv = (ulong)(*(ulong*)pTS);
                    if (inv < value)
                    {
                        value = inv;
                    }
                    // Advances by the byte stride of the reduced dimension.
                    pTS += pS__;
                }
                *(ulong*)(pDest) = value;

                // Ends after exactly len results when len is at least one.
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
        /// Shared instance; all working state lives on the stack of each call.
        /// </summary>
        internal static UInt64 Instance = new UInt64();
        #pragma warning restore 1591
    }
}
