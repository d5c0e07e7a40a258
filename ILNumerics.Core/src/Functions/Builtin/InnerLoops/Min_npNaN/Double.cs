/*
 * Reduces each slice of a strided double array along its last dimension to its smallest element,
 * and a NaN wins: the first NaN found ends the scan and becomes that slice's result. Both methods
 * read a layout descriptor and convert the linear start position into counters over the outer
 * dimensions. They then step those counters like an odometer, dimension 0 fastest, writing one
 * result per slice. Strided64Indices also records the chosen element's zero-based position within
 * its slice in a separate index buffer. Only a strictly smaller value replaces the current one, so
 * ties keep the earliest element.
 */
using System;
using ILNumerics.Core;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Min_npNaN
{
    class Double : ReduceSameTypeBaseIndices<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>>
    {
        /// <summary>
        /// Descriptor slots as read here: slot 0 is the rank, slot 2 a byte offset, then rank
        /// extents and rank strides. Strides are added to byte pointers unchanged, so they count
        /// bytes.
        /// </summary>
        public unsafe override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices,
            Int64 start, Int64 len, Int64* bsdIn, Int64* bsdOut)
        {
            UInt32 rank = (UInt32)bsdIn[0]; // dimensionality of inputs
            Int64* idxs = stackalloc Int64[Math.Max((int)rank - 1, 1)];
            Int64* exts = bsdIn + 3;
            Int64* strides_in = bsdIn + 3 + rank;
            Int64* strides_out = bsdOut + 3 + rank;
            Int64* strides_ind = bsdOut + 6 + rank * 3;
            // Extents store each dimension's last index, so a last dimension of 5 elements holds
            // 4; that last dimension is the one reduced.
            Int64 inner = exts[rank - 1] + 1;
            Int64 innerStride = strides_in[rank - 1];

            // After this, rank counts only the outer dimensions that pick a slice.
            rank -= 1;

            for (UInt32 i = 1; i < rank; i++)
            {
                idxs[i] = 0;
            }

            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // convert start index to dimensional indexes
            Int64 rem = *idxs = start; UInt32 j;
            // Mixed-radix decode with dimension 0 least significant: outer sizes 3 and 4 with
            // start 5 yield idxs [2, 1]. The pointers move two steps along dimension 0 and one
            // along dimension 1.
            for (j = 0; (Int64)j < (Int64)rank && rem > 0; j++)
            {
                idxs[j] = rem % (exts[j] + 1);
                rem = rem / (exts[j] + 1);

                pSrc += idxs[j] * strides_in[j];
                pDest += idxs[j] * strides_out[j];
                pIndices += idxs[j] * strides_ind[j];
            }

            // zero remaining dimensions
            for (; j < (Int64)rank; j++) { idxs[j] = 0; }

            while (true)
            {
                Int64 i = 0;
                Int64 idx = 0;
                double val = *(double*)(pSrc + i * innerStride);
                for (; i < inner; i++)
                {
                    double A = *(double*)(pSrc + i * innerStride);
                    // NaN is tested separately because A < val is false whenever A is NaN, so a
                    // NaN would otherwise never be chosen.
                    if (double.IsNaN(A))
                    {
                        val = A;
                        idx = i;
                        break;
                    }
                    else if (A < val)
                    {
                        val = A;
                        idx = i;
                    }
                }
                *((double*)pDest) = val;
                *((Int64*)pIndices) = idx;

                if (len-- == 0) break;

                // Odometer step: the first dimension still below its last index advances and the
                // step ends. A dimension at its end rewinds by extent times stride and carries on,
                // so with exts[0] = 2 counter 0 runs 0, 1, 2 and then resets while dimension 1
                // advances.
                for (UInt32 d = 0; d < rank; d++)
                {
                    if (idxs[d] < exts[d])
                    {
                        pSrc += strides_in[d];
                        pDest += strides_out[d];
                        pIndices += strides_ind[d];
                        idxs[d]++;
                        break;
                    }
                    else
                    {
                        pSrc -= strides_in[d] * exts[d];
                        pDest -= strides_out[d] * exts[d];
                        pIndices -= strides_ind[d] * exts[d];
                        idxs[d] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same reduction without the index output; a pointer moved by innerStride replaces the
        /// position-times-stride product.
        /// </summary>
        public unsafe override void Strided64(byte* pSrc, byte* pDest,
            Int64 start, Int64 len, Int64* bsdIn, Int64* bsdOut)
        {
            UInt32 rank = (UInt32)bsdIn[0]; // dimensionality of inputs
            Int64* idxs = stackalloc Int64[Math.Max((int)rank - 1, 1)];
            Int64* exts = bsdIn + 3;
            Int64* strides_in = bsdIn + 3 + rank;
            Int64* strides_out = bsdOut + 3 + rank;
            Int64 inner = exts[rank - 1] + 1;
            Int64 innerStride = strides_in[rank - 1];

            rank -= 1;

            pSrc += bsdIn[2];
            pDest += bsdOut[2];

            // convert start index to dimensional indexes
            Int64 rem = *idxs = start; UInt32 j;
            for (j = 0; (Int64)j < (Int64)rank && rem > 0; j++)
            {
                idxs[j] = rem % (exts[j] + 1);
                rem = rem / (exts[j] + 1);

                pSrc += idxs[j] * strides_in[j];
                pDest += idxs[j] * strides_out[j];
            }

            // zero remaining dimensions
            for (; j < (Int64)rank; j++) { idxs[j] = 0; }

            while (true)
            {
                Int64 i = inner;
                var src = pSrc;
                double val = *((double*)src);
                double A;
                for (; i-- > 0;)
                {
                    A = *((double*)src);
                    if (double.IsNaN(A))
                    {
                        val = A;
                        break;
                    }
                    else if (A < val)
                    {
                        val = A;
                    }
                    src += innerStride;
                }
                *((double*)pDest) = val;

                // The decrement comes first, so len = 3 writes exactly three results.
                if (--len == 0) break;

                for (UInt32 d = 0; d < rank; d++)
                {
                    if (idxs[d] < exts[d])
                    {
                        pSrc += strides_in[d];
                        pDest += strides_out[d];
                        idxs[d]++;
                        break;
                    }
                    else
                    {
                        pSrc -= strides_in[d] * exts[d];
                        pDest -= strides_out[d] * exts[d];
                        idxs[d] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// All working state lives on each call's stack, so calls can share this one instance.
        /// </summary>
        static internal new Double Instance = new Double();

    }
}
