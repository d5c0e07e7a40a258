/*
 * Sums ulong elements along the dimension the input descriptor lists last, writing one ulong total
 * for each outer position. Strided64 reads each descriptor as dimension count at slot 0, byte
 * offset at slot 2, then per-dimension last indices and byte strides. The output range is start
 * through start plus len minus one in first-outer-dimension-fastest order, reached first by
 * decomposing start and then by odometer steps that move both pointers in bytes.
 */
using System;
using ctypes = ILNumerics.Core;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Memory;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Sum
{ 
    internal class UInt64 : ReduceSameTypeBase<ulong, Array<ulong>, InArray<ulong>, OutArray<ulong>, RetArray<ulong>, Storage<ulong>>
    {
        #region loops declaration

        public unsafe override void Strided64(byte* pSrc, byte* pDest, 
                                            long start, long len, 
                                            long* bsdIn, long* bsdOut) 
        {            
            uint dimCount = (uint)(*bsdIn);
            long* lastIdx = bsdIn + 3;
            long* stridesIn = bsdIn + 3 + dimCount, 
                  stridesOut = bsdOut + 3 + dimCount;    
            // Reduced-dimension length and stride, read while dimCount still includes that
            // dimension.
            long remainStepsInRow = lastIdx[dimCount-1] + 1, 
                    remainStepsInRowAStride = stridesIn[dimCount-1];
            dimCount--;            
            long* index = stackalloc long[Math.Max((int)dimCount, 1)];
            
            
            pSrc += bsdIn[2];
            pDest += bsdOut[2];
                                    
            long pos;
            index[0] = pos = start;            
            int k = 0;
            
            // Example with outer sizes 4 and 2 and start 5: index 1, then 1, pos 0; both pointers
            // move one stride of each dimension.
            while (pos > 0 && k < dimCount) 
            {
                index[k] = pos % (lastIdx[k] + 1);
                pos = pos / (lastIdx[k] + 1);
                                
                pSrc += index[k] * stridesIn[k];
                pDest += index[k] * stridesOut[k];
                k++;
            }
            while (k < dimCount) index[k++] = 0;
            
            while (true) 
            {                                
                long remain = remainStepsInRow;                
                
                ulong acc = 0; 
                void* call = pSrc;                                
                while (remain-- > 0) 
                {
                    acc += (System.UInt64)(*((long*)call));
                    call = (void*)((byte*)call + remainStepsInRowAStride);
                }
                *((ulong*)pDest) = acc;

                if ((--len) == 0)
                    break;
                
                int i=0; 
                while (i < dimCount) 
                {
                    if (index[i] < lastIdx[i]) 
                    {
                        // Advance the lowest outer dimension not yet at its last index and stop;
                        // lower dimensions were reset to 0 by earlier passes.
                        pSrc += stridesIn[i];
                        pDest += stridesOut[i];
                        index[i]++;
                        break;	
                    } 
                    else 
                    {
                        pSrc -= stridesIn[i] * lastIdx[i];
                        pDest -= stridesOut[i] * lastIdx[i]; 
                        index[i] = 0;                        
                    }
                    i++;
                }            
            }
            return;
        }

        #endregion
        public UInt64() { }
        
        internal static UInt64 Instance = new UInt64();
    }
}
