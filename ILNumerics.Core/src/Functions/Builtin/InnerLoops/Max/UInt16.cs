/*
 * Reduces a strided ushort input to its maxima along the last descriptor dimension, producing one
 * value per position of the other dimensions. Strided64Indices additionally stores the zero-based
 * position of each maximum as a long in a separate index output; Strided64 stores values only.
 * Both methods read sizes and strides from the descriptors, move the pointers to linear position
 * start, then repeat a scan along the reduced dimension and an odometer step over the kept
 * dimensions. Values compare as unsigned, so 65535 is the largest.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Max {
    internal unsafe class UInt16 : ReduceSameTypeBaseIndices<ushort, Array<ushort>, InArray<ushort>, OutArray<ushort>, RetArray<ushort>, Storage<ushort>> {
        /// <summary>
        /// the static instance of this inner loop (singleton)
        /// </summary>
        internal static UInt16 Instance = new UInt16();
        
        /// <summary>
        /// bsdOut must hold the result descriptor and then the index descriptor, both with the
        /// input's ndims. For 3 dimensions the index strides start at word 6 + 9 = 15.
        /// </summary>
        public override void Strided64Indices(byte* pSrc, byte* pDest, byte* pIndices, 
                                              long start, long len, long* bsdIn, long* bsdOut) {
            uint ndims = (uint)*bsdIn;       // Background.Storage.ndims
            long* _dims = bsdIn + 3;         // Background.Storage.Dims
            long* _strides = bsdIn + 3 + ndims;     // Background.Storage.Strides
            long* _dims_out = bsdOut + 3 + ndims;   // BackgroundOut.Storage.Strides
            // x3: we have 3 output Backgrounds in case of indices!
            long* _idx_stride = bsdOut + 6 + ndims * 3;           // BackgroundIndices.Storage.Strides


            // Scan length and step for the reduced last dimension. An entry of 0 means one value,
            // which becomes the result directly with index 0.
            long sourceDim = _dims[ndims - 1] + 1;
            long sourceStride = _strides[ndims - 1];
            // banch plane along dimension
            ndims--;

            // ndims now refers to the kept dimensions only. The buffer keeps at least one slot for
            // idx[0].
            long* idx = stackalloc long[Math.Max((int)ndims, 1)];
            pSrc += bsdIn[2]; // skip to first element in the buffer
            pDest += bsdOut[2];
            // divide and conquer
            long _start = start;
            idx[0] = _start;
            int d = 0;
            for (; 
                 _start > 0 && 
                   d < (int)ndims; 
                 _start /= _dims[d] + 1, d++) {
                // Example with kept entries [3,1] and start 6: idx[0] = 6%4 = 2, then 1%2 = 1, so
                // output position (2,1) with matching byte offsets.
                idx[d] = _start % (_dims[d] + 1);
                pSrc += idx[d] * _strides[d];
                pDest += idx[d] * _dims_out[d];
                pIndices += idx[d] * _idx_stride[d];
            }
            // Dimensions not reached by the split are set to 0.
            for (; d < (int)ndims; d++) idx[d] = 0;

            while (true) {
                long max_i = 0;
                ushort* pS = (ushort*)pSrc;
                ushort max = *pS;
                // Only strictly larger values replace the running maximum, so ties keep the
                // smaller index. For example, 9,9,1 gives index 0.
                for (long i = 1; i < sourceDim; i++) {
                    pS = (ushort*)(pSrc + i * sourceStride);
                    if (*pS > max) {
                        max = *pS;
                        max_i = i;
                    }
                }
                *(ushort*)pDest = (ushort)max;
                *(long*)pIndices = max_i;

                if (len-- == 0) break;
                // increment position pointer
                for (int i = 0; i < ndims; i++) {
                    // Advance the first kept dimension that has room. Each full dimension is moved
                    // back to index 0 by entry times stride on all three pointers.
                    if (idx[i] < _dims[i]) {
                        pSrc += _strides[i];
                        pDest += _dims_out[i];
                        pIndices += _idx_stride[i];
                        idx[i]++;
                        break;
                    } else {
                        pSrc -= _strides[i] * _dims[i];
                        pDest -= _dims_out[i] * _dims[i];
                        pIndices -= _idx_stride[i] * _dims[i];
                        idx[i] = 0;
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Same reduction without indices. One output pointer is moved by the output strides read
        /// from bsdOut.
        /// </summary>
        public override void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsdIn, long* bsdOut) {
            uint ndims = (uint)*bsdIn;       // Background.Storage.ndims
            long* _dims = bsdIn + 3;         // Background.Storage.Dims
            long* _strides = bsdIn + 3 + ndims;     // Background.Storage.Strides
            long* _dims_out = bsdOut + 3 + ndims;   // BackgroundOut.Storage.Strides

            long sourceDim = _dims[ndims - 1] + 1;
            long sourceStride = _strides[ndims - 1];
            // banch plane along dimension
            ndims--;

            long* idx = stackalloc long[Math.Max((int)ndims, 1)];
            pSrc += bsdIn[2]; // skip to first element in the buffer
            pDest += bsdOut[2];
            // divide and conquer
            long _start = start;
            idx[0] = _start;
            int d = 0;
            for (; 
                 _start > 0 && 
                   d < (int)ndims; 
                 _start /= _dims[d] + 1, d++) {
                idx[d] = _start % (_dims[d] + 1);
                pSrc += idx[d] * _strides[d];
                pDest += idx[d] * _dims_out[d];
            }
            for (; d < (int)ndims; d++) idx[d] = 0;

            while (true) {
                long s = sourceDim;
                ushort tmp; 
                byte* pCurrSrc = pSrc;
                ushort max = *(ushort*)pCurrSrc;
                // All sourceDim values are visited, starting from the one that initialised max.
                while (s-- > 0) {
                    tmp = *(ushort*)pCurrSrc;
                    if (tmp > max) max = tmp;
                    pCurrSrc += sourceStride;
                }
                *(ushort*)pDest = (ushort)max;
                // The result is stored before this test, so len equals the number of maxima
                // written by the call.
                if (--len == 0) break;
                // increment position pointer
                for (int i = 0; i < ndims; i++) {
                    if (idx[i] < _dims[i]) {
                        pSrc += _strides[i];
                        pDest += _dims_out[i];
                        idx[i]++;
                        break;
                    } else {
                        pSrc -= _strides[i] * _dims[i];
                        pDest -= _dims_out[i] * _dims[i];
                        idx[i] = 0;
                    }
                }
            }
        }        
    }
}
