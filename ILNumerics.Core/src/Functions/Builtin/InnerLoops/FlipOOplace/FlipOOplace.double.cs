/*
 * Copies double values between two strided buffers for the singleton Double inner loop, whose
 * ReversesWorkDim override returns true. It decodes the dimension count, dimension entries and
 * byte strides from the two descriptors, and positions both pointers at linear element index
 * start. It then copies len elements, moving to the next position after each copy with a
 * carry-based counter. Each copy goes to the same position, so the reversal is encoded in the
 * descriptors.
 */
using System;
using ILNumerics;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.FlipOOplace {

    // double version
    internal unsafe class Double : UnarySameTypeSameSizeBase<double, Array<double>, InArray<double>, OutArray<double>, RetArray<double>, Storage<double>> {

        /// <summary>
        /// the static instance of this elementwise function (singleton)
        /// </summary>
        internal static Double Instance = new Double();        
        protected override bool ReversesWorkDim => true;

#pragma warning disable 169
        
        public override void Strided64(byte* pSrc, byte* pDest, long start, long len, 
                                       long* bsdIn, long* bsdOut)  {
            uint ndims = (uint)*bsdIn;       // Background.Storage.ndims
            long* _dims = bsdIn + 3;         // Background.Storage.Dims
            long* _strides = bsdIn + 3 + ndims;     // Background.Storage.Strides
            long* _strides_out = bsdOut + 3 + ndims;   // BackgroundOut.Storage.Strides
            
            long* idx = stackalloc long[(int)ndims];
            // The first-element byte offset of each descriptor is applied once. After that, all
            // movement comes from the per-dimension strides.
            pSrc += bsdIn[2]; // skip to first element in the buffer
            pDest += bsdOut [2];
            // divide and conquer
            long _start = start;
            idx[0] = _start;
            for (int i = 0; 
                 _start > 0 && 
                   i < (int)ndims; 
                 _start /= _dims[i] + 1, i++) {
                idx[i] = _start % (_dims[i] + 1);
                pSrc += idx[i] * _strides[i];
                pDest += idx[i] * _strides_out[i];
            }
            // Dropping one from the count leaves the last dimension out of the carry loop below,
            // which walks only the lower dimensions.
            ndims--;
            
            while (true) {
                *(double*)pDest = *(double*)pSrc;
                if (--len == 0) break;
                // increment position pointer
                for (int i = 0; i < ndims; i++) {
                    if (idx[i] < _dims[i]) {
                        pSrc += _strides[i];
                        pDest += _strides_out[i];
                        idx[i]++;
                        break;
                    } else {
                        pSrc -= _strides[i] * _dims[i];
                        pDest -= _strides_out[i] * _dims[i];
                        idx[i] = 0;
                    }
                }
            }
        }

#pragma warning restore 169
    }
}
