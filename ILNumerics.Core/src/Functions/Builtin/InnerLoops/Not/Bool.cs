using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ILNumerics.Core.StorageLayer;
using static ILNumerics.ExtensionMethods;


namespace ILNumerics.Core.Functions.Builtin.InnerLoops.Not {
    internal static unsafe partial class Bool {

        /// <summary>
        /// Tuning values for the threading decision, one per kernel variant.
        /// </summary>
        public static int s_threading_overheadC64OOP = 1000; // maximum speed
        public static int s_threading_overheadC64IP = 1000; // maximum speed
        public static int s_threading_overheadS64 = 1000; // maximum speed
        public static int s_threading_overheadS32 = 1000; // maximum speed
        /// <summary>
        /// Assumes each input byte is 0 or 1. XOR with 1 flips only the lowest bit, so any other
        /// value, such as 2, would become 3 rather than 0.
        /// </summary>
        internal static unsafe void Continous64OOP(byte* pIn, byte* pOut, Int64 len) {
            
            // Unrolled by 8 to cut loop overhead. The tail loop handles the remaining 0 to 7
            // bytes. A length of zero or less writes nothing.
            while (len >= 8) {// do 8 at once
                *(pOut)     = (byte)(1 ^ *(pIn));
                *(pOut + 1) = (byte)(1 ^ *(pIn + 1));
                *(pOut + 2) = (byte)(1 ^ *(pIn + 2));
                *(pOut + 3) = (byte)(1 ^ *(pIn + 3));
                *(pOut + 4) = (byte)(1 ^ *(pIn + 4));
                *(pOut + 5) = (byte)(1 ^ *(pIn + 5));
                *(pOut + 6) = (byte)(1 ^ *(pIn + 6));
                *(pOut + 7) = (byte)(1 ^ *(pIn + 7));
                pIn += 8; pOut += 8; len -= 8;
            }
            while (len-- > 0) {
                *(pOut++) = (byte)(1 ^ *(pIn++));
            }
        }

        /// <summary>
        /// Worker entry point. The IntPtr addresses a JobStruct, and the worker negates bytes
        /// [startIdx, endIdx) of both buffers. Disjoint ranges per thread need no locking.
        /// </summary>
        static internal Action<IntPtr> Continous64OOPAction = (jobstruct) => {
            unsafe { // dereference JobStruct
                JobStruct jobData = *(JobStruct*)jobstruct;
                Continous64OOP((Byte*)jobData.A_Adr + jobData.startIdx, (Byte*)jobData.Out_Adr + jobData.startIdx, jobData.endIdx - jobData.startIdx); }};

        /// <summary>
        /// Same bit flip, written back into the source buffer. The same 0/1 assumption holds.
        /// </summary>
        internal static unsafe void Continous64Inplace(byte* pIn, Int64 len) {

            while (len >= 8) {// do 8 at once
                *(pIn)     = (byte)(1 ^ *(pIn));
                *(pIn + 1) = (byte)(1 ^ *(pIn + 1));
                *(pIn + 2) = (byte)(1 ^ *(pIn + 2));
                *(pIn + 3) = (byte)(1 ^ *(pIn + 3));
                *(pIn + 4) = (byte)(1 ^ *(pIn + 4));
                *(pIn + 5) = (byte)(1 ^ *(pIn + 5));
                *(pIn + 6) = (byte)(1 ^ *(pIn + 6));
                *(pIn + 7) = (byte)(1 ^ *(pIn + 7));
                pIn += 8; len -= 8;
            }
            while (len-- > 0) {
                *(pIn) = (byte)(1 ^ *(pIn)); pIn++;
            }
        }

        /// <summary>
        /// Function performing the calculation of the logical negation for the complete memory buffer in one step. 
        /// Memory in A must be C-order contiguous.
        /// </summary>
        /// <param name="A">the memory buffer</param>
        static internal Action<IntPtr> Continous64InplaceAction = (jobstruct) => {
            // Each worker flips only its own [startIdx, endIdx) slice, so concurrent workers do
            // not overlap.
            unsafe {
                JobStruct jobData = *(JobStruct*)jobstruct;
		        Continous64Inplace((byte*)jobData.A_Adr + jobData.startIdx, jobData.endIdx - jobData.startIdx);
            }
        };

        /// <summary>
        /// bsd layout: [0] holds dimsc-1 (the number of tracked dimensions). From [3] come dimsc-1
        /// dimension lengths, followed by dimsc-1 step sizes. Index 0 is the innermost dimension.
        /// </summary>
        internal static unsafe void Strided32(byte* pSrc, byte* pDest, UInt32 start, UInt32 len, UInt32* bsd) {

            Int32 dimsc_minus_1 = (Int32)(*bsd);
            UInt32* start_idx_div = bsd + 3;
            UInt32* step_sizes = start_idx_div + dimsc_minus_1;
            UInt32 step_this_dim = (*step_sizes);
            //
            UInt32* idx = stackalloc UInt32[dimsc_minus_1];
            //
            *(idx) = start % *start_idx_div;
            // The linear iteration index is split into per-dimension indices. Example: with
            // dimension lengths {4,3} and start=9, idx0=1 and i=2, so idx1=2.
            UInt32 i = start / (*start_idx_div);
            UInt32 A_adr = 0;
            // The loop stops early once the remaining quotient is 0. Higher idx entries are left
            // uninitialised from stackalloc, and the carry loop later reads them.
            for (int dim = 1; (i > 0) && (dim < dimsc_minus_1); dim++) {
                *(idx + dim) = i % *(start_idx_div + dim);
                i /= *(start_idx_div + dim);
                // A_adr holds the source offset of the outer dimensions only. The innermost offset
                // is added per chunk through *idx.
                A_adr += *(idx + dim) * *(step_sizes + dim);
            }
            // Output is indexed by iteration number, so each thread writes to pDest+start
            // independently of the others.
            byte* pout = (byte*)pDest + start;      // every thread has its own output iterator position
            UInt32 maxiter;
            while (true) {
                byte* da = pSrc + A_adr + *idx * step_this_dim;
                // A chunk runs to the end of the current innermost row or to the end of len,
                // whichever comes first. The first chunk may start mid-row.
                maxiter = Math.Min(len, *start_idx_div - *idx);
                len -= maxiter;

                // The condition is > 8, not >= 8, so exactly 8 remaining elements go through the
                // scalar tail. The result is still correct.
                while (maxiter > 8) {
                    *(pout) = (byte)(1 ^ *(da));
                    *(pout + 1) = (byte)(1 ^ *(da + step_this_dim));
                    *(pout + 2) = (byte)(1 ^ *(da + 2 * step_this_dim));
                    *(pout + 3) = (byte)(1 ^ *(da + 3 * step_this_dim));
                    *(pout + 4) = (byte)(1 ^ *(da + 4 * step_this_dim));
                    *(pout + 5) = (byte)(1 ^ *(da + 5 * step_this_dim));
                    *(pout + 6) = (byte)(1 ^ *(da + 6 * step_this_dim));
                    *(pout + 7) = (byte)(1 ^ *(da + 7 * step_this_dim));
                    pout += 8; da += 8 * step_this_dim; maxiter -= 8;
                }
                while (maxiter-- > 0) {
                    *(pout++) = (byte)(1 ^ *(da));
                    da += step_this_dim;
                }
                // end of chunk. exit condition: end of iterations
                if (len == 0) return;

                // idx and da need to be adjusted for the next chunk
                *idx = 0;
                // Odometer carry. Each full dimension is reset and the next outer one is advanced.
                // A_adr is adjusted by the matching step so it stays consistent with idx.
                for (int dim = 1; dim < dimsc_minus_1; dim++) {
                    if (*(idx + dim) < *(start_idx_div + dim) - 1) {
                        A_adr += *(step_sizes + dim);
                        *(idx + dim) += 1;
                        break;    // continue the loop outside
                    } else {
                        *(idx + dim) = 0;
                        // This rewinds the offset of a dimension that wrapped from length-1 back
                        // to 0.
                        A_adr -= *(step_sizes + dim) * (*(start_idx_div + dim) - 1);
                    }
                }
            }
        }

        /// <summary> Performs one chunk. Used to calculate the logical negation in a strided buffer. -> Not() to output buffer. </summary>
        /// <remarks>
        /// This function is intended to be used for thread safety. Multiple threads can execute this function with the 
        /// same parameters. Every thread calculates (based on the start index provided) its own iterator start index. 
        /// Each chunk processed is also determined based on it's start index. Thus, cores synchronization is not needed.
        /// </remarks>
        /// <param name="A_adr">
        /// Pointer to the start of the strided buffer to be read. Data are expected to be in Byte format.
        /// </param>
        /// <param name="Out_adr">
        /// Pointer to the output buffer. Memory needs to be continous and have the exact right size.
        /// Where the Calculation is performed in multiple threads, it is expected to share the same output address.
        /// No protection against multiple thread writes into the same output location is provided!
        /// (Indexing in this method is done 'locally', i.e. Out-Adr will be incremented relative to Out_adr!)
        /// </param>
        /// <param name="all_startIdx_div_starsSize">
        /// Pointer to a block of UInt32. Data are expected to be in the following order:
        /// dimsc-1, DimSizes[0].SubBlockLen[0], DimSizes[1].SliceLen[1], ..., DimSizes[dimsc-1].Step[dimsc-1],
        /// DimSizes_adr, DimSize1.SliceLen_adr, stepSizes 
        /// DimSizes[]
        /// SliceLen[]
        /// StepSizes[] = c_order_cumprod
        /// The last three arrays have to be allocated as part of the Storage object. They need to provide dimsC-1 elements each 
        /// (dimsC = number of iterators to create in the 'outer' loop).
        /// </param>
        /// <param name="start">
        /// Index to the start of the current chunk. Index is based on the number of iterations,
        /// *not* on the the physical storage address in the strided buffer.
        /// </param>
        /// <param name="len">
        /// Number of elements to process in the current chunk.
        /// </param>
        static unsafe internal Action<IntPtr> Strided32Action = (jobstruct) => {
            JobStruct jobData = *(JobStruct*)jobstruct;
            // Here endIdx is passed as the length argument, not as an end position. The job
            // builder must therefore store the chunk length in endIdx for this path.
            Strided32((byte*)jobData.A_Adr, (byte*)jobData.Out_Adr, jobData.nextStartIdx, jobData.endIdx, (uint*)jobData.startIdx_div_step);
        };

        /// <summary> Performs one chunk. Used to calculate the logical negation in a strided buffer. -> Not() to  output buffer. </summary>
        /// <remarks>
        /// This function is intended to be used for thread safety. Multiple threads can execute this function with the 
        /// same parameters. Every thread calculates (based on the start index provided) its own iterator start index. 
        /// Each chunk processed is also determined based on it's start index. Thus, cores synchronization is not needed.
        /// </remarks>
        /// <param name="A_adr">
        /// Pointer to the start of the strided buffer to be read. Data are expected to be in Byte format.
        /// </param>
        /// <param name="Out_adr">
        /// Pointer to the output buffer. Memory needs to be continous and have the exact right size.
        /// Where the Calculation is performed in multiple threads, it is expected to share the same output address.
        /// No protection against multiple thread writes into the same output location is provided!
        /// (Indexing in this method is done 'locally', i.e. Out-Adr will be incremented relative to Out_adr!)
        /// </param>
        /// <param name="all_startIdx_div_starsSize">
        /// Pointer to a block of UInt64. Data are expected to be in the following order:
        /// dimsc-1, DimSizes[0].SubBlockLen[0], DimSizes[1].SliceLen[1], ..., DimSizes[dimsc-1].Step[dimsc-1],
        /// DimSizes_adr, DimSize1.SliceLen_adr, stepSizes 
        /// DimSizes[]
        /// SliceLen[]
        /// StepSizes[] = c_order_cumprod
        /// The last three arrays have to be allocated as part of the Storage object. They need to provide dimsC-1 elements each 
        /// (dimsC = number of iterators to create in the 'outer' loop).
        /// </param>
        /// <param name="start">
        /// Index to the start of the current chunk. Index is based on the number of iterations,
        /// *not* on the the physical storage address in the strided buffer.
        /// </param>
        /// <param name="len">
        /// Number of elements to process in the current chunk.
        /// </param>
        static unsafe internal Action<IntPtr> Strided64Action = (jobstruct) => {
            JobStruct jobData = *(JobStruct*)jobstruct;
            // This is the 64-bit counterpart. Its descriptor block holds ulong entries instead of
            // uint.
            Strided64((byte*)jobData.A_Adr, (byte*)jobData.Out_Adr, jobData.nextStartIdx, jobData.endIdx, (ulong*)jobData.startIdx_div_step); };
    }
}
