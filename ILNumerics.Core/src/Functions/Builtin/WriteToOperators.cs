/*
 * Copies array elements from a source memory handle into a destination whose layout is given by a
 * block of dimensions and byte strides. WriteTo_BSD checks what kind of handle the source is.
 * Native memory goes to a copy routine chosen by element byte size. Plain managed arrays go to a
 * reference copy. Managed arrays of storages go either to a reference copy that is followed by
 * clearing the source, or to a cell copy. Each nested per-type class has a Strided32 kernel that
 * walks a multi-dimensional index range one element at a time between two byte strides, plus two
 * Action<nint> entry points that unpack their arguments from one packed address.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin {
    internal static partial class WriteToOperators {

      /// <summary>
      /// Only the reference is readonly, so the stopwatch's running state is shared by every caller
      /// and thread of this class.
      /// </summary>
      internal static readonly Stopwatch times_sw = new Stopwatch();
      /// <summary>
      /// Holds one slot per processor plus four, so an 8-processor machine gets 12 entries; the
      /// elements stay writable.
      /// </summary>
      internal static readonly long[] times_main = new long[Environment.ProcessorCount + 4];
      /// <summary>
      /// Holds one slot plus two per processor, for example 17 entries with 8 processors.
      /// </summary>
      internal static readonly long[] times_threads = new long[1 + 2 * Environment.ProcessorCount];

      /// <summary>
      /// dest must be the same kind of handle as src, because each branch casts dest with 'as' to
      /// the type matched for src; outBSD is passed unchanged to whichever routine is chosen.
      /// </summary>
      [System.Security.SecuritySafeCriticalAttribute]
      internal static unsafe void WriteTo_BSD<T>(MemoryHandle src, Size inSize, MemoryHandle dest, long* outBSD,
        uint sizeofT, bool inExpand = false) {
        // An empty size returns before any handle is inspected, so the handle kinds do not matter
        // for an empty copy.
        if (inSize.NumberOfElements == 0)
          return;

        // For native memory only sizeofT picks the routine: 1, 2, 4, 8 and 16 byte elements each
        // have a size-specific copy, and T itself is not consulted.
        if (src is NativeHostHandle nhhSrc) { // pointer copy:
          switch (sizeofT) {
            case 1: // 8 bit
              WriteTo_BSD_ML_1(src.Pointer, inSize, dest.Pointer, outBSD);
              break;
            case 2: // 16 bit
              WriteTo_BSD_ML_2(src.Pointer, inSize, dest.Pointer, outBSD);
              break;
            case 4: // 32 bit
              WriteTo_BSD_ML_4(src.Pointer, inSize, dest.Pointer, outBSD);
              break;
            case 8: // 64 bit
              WriteTo_BSD_ML_8(src.Pointer, inSize, dest.Pointer, outBSD);
              break;
            case 16: // 128 bit
              WriteTo_BSD_ML_16(src.Pointer, inSize, dest.Pointer, outBSD);
              break;
            // Element sizes without a dedicated routine, such as 12 or 24 bytes, reach the generic
            // copy together with sizeofT, with both handles cast to NativeHostHandle.
            default: // copy via pointer (no sse, no vector)
              WriteTo_BSD_Gen(src as NativeHostHandle, inSize, dest as NativeHostHandle, outBSD,
                sizeofT);
              break;
          }
          return;
        } else if (src is ManagedHostHandle<T> && !(src is ManagedHostHandle<IStorage>)) {
          WriteTo_BSD_Ref(src as ManagedHostHandle<T>, inSize, dest as ManagedHostHandle<T>, outBSD);
          return;
        } else if (src is ManagedHostHandle<IStorage> hhcSrc) {
          // Expansion copies the storage references and only then calls Clear on the source;
          // clearing first would leave nothing to copy.
          if (inExpand) {
            WriteTo_BSD_Ref(src as ManagedHostHandle<IStorage>, inSize, dest as ManagedHostHandle<IStorage>,
              outBSD);
            src.Clear();
          } else {
            WriteTo_BSD_Cell(src as ManagedHostHandle<IStorage>, inSize, dest as ManagedHostHandle<IStorage>,
              outBSD);
          }
          // A source handle that matches none of the three kinds reaches the end of the method
          // without any copy.
          return;
        }
      }


      internal static partial class UInt16 {
        /// <summary>
        /// These values are public and not readonly, so the 1000 can be changed at run time; each
        /// nested element-type class keeps its own pair.
        /// </summary>
        public static int s_threading_overhead_strided64 = 1000;
        public static int s_threading_overhead_strided32 = 1000;

        /// <summary>
        /// Stripped down version of Strided::Strided32, because we know that there are always
        /// only two arrays. 
        /// </summary>
        internal static unsafe void Strided32(byte* pSrc, byte* pDest, uint start, uint len, uint* bsd) {
          // bsd is a packed uint block: bsd[0] holds the dimension count nd, the dimension lengths
          // start at bsd[3], and then come two stride blocks of nd entries each. All strides are
          // in bytes, because they are added to byte pointers.
          int nd = (int)*bsd;
          uint* dim = bsd + 3;
          // The stride block stored right after the dimensions (named srcBSD) drives the
          // destination, and the next one (named destBSD) drives the source; entry 0 of each is
          // the byte step between neighbouring elements of dimension 0.
          uint* srcBSD = dim + nd, destBSD = srcBSD + nd;
          var destRecSize = *srcBSD;
          var srcRecSize = *destBSD;

          // idx is the current position in each dimension; it lives on the stack for this call
          // only.
          var idx = stackalloc uint[nd];
          *idx = start % *dim;
          // start is a linear element index: the remainder by dim[0] is the position inside the
          // innermost run, and the quotient is split over the outer dimensions.
          var start2 = (uint)(start / *dim);

          // Offsets are uint, so every byte offset reached must fit in 32 bits. Only len reaching
          // zero ends the copy, so start plus len must not exceed the product of all dimensions.
          uint srcOffset = 0, destOffset = 0;
          int n = 1;
          // Mixed-radix split with byte offsets accumulated per dimension. Example: dims 4,3,2 and
          // start 9 give idx0 = 1 and quotient 2, then idx1 = 2 and quotient 0. The loop stops at
          // element (1,2,0) with offsets of 2 dimension-1 strides.
          while (start2 > 0 && n < nd) {
            idx[n] = start2 % dim[n];
            start2 /= dim[n];
            destOffset += idx[n] * srcBSD[n];
            srcOffset += idx[n] * destBSD[n];
            ++n;
          }
          // Dimensions the quotient never reached start at index 0 and add nothing to the offsets.
          while (n < nd) { idx[n++] = 0; }

          // iterate outer dimensions
          while (true) {
            // Each pass copies one run along dimension 0, starting at the current inner index,
            // while the outer offsets stay fixed.
            byte* pS = pSrc + srcOffset + *idx * srcRecSize;
            byte* pD = pDest + destOffset + *idx * destRecSize;

            // copy inner vector
            uint ni = Math.Min(len, *dim - *idx);
            // A run ends at the end of dimension 0 or when len runs out. With dim[0] 4, idx0 1 and
            // len 10, the first run copies 3 elements and leaves 7; later runs start at index 0.
            len -= ni;
            // assumption: dims are rather small (worst case 3), buffering is NOT used.
            while (ni > 8) {
              // 8 times unrolled
              *((ushort*)pD) = *((ushort*)pS);
              *((ushort*)(pD + destRecSize)) = *((ushort*)(pS + srcRecSize));
              *((ushort*)(pD + 2 * destRecSize)) = *((ushort*)(pS + 2 * srcRecSize));
              *((ushort*)(pD + 3 * destRecSize)) = *((ushort*)(pS + 3 * srcRecSize));
              *((ushort*)(pD + 4 * destRecSize)) = *((ushort*)(pS + 4 * srcRecSize));
              *((ushort*)(pD + 5 * destRecSize)) = *((ushort*)(pS + 5 * srcRecSize));
              *((ushort*)(pD + 6 * destRecSize)) = *((ushort*)(pS + 6 * srcRecSize));
              *((ushort*)(pD + 7 * destRecSize)) = *((ushort*)(pS + 7 * srcRecSize));
              // The unrolled loop runs only while more than eight elements remain, so a run of
              // exactly 8 is copied entirely by the rest loop.
              pD += 8 * destRecSize;
              pS += 8 * srcRecSize;
              ni -= 8;
            }
            // non-unrolled rest
            while (ni-- > 0) {
              *((ushort*)pD) = *((ushort*)pS);
              pS += srcRecSize;
              pD += destRecSize;
            }

            // update indexes
            if (len == 0) // done?
              return;
            // carry
            *idx = 0;
            // Odometer step with dimension 0 set back to 0. The first outer index below its last
            // value is raised by one, adding one stride. Each index before it that was at its last
            // value resets, giving back stride times (dim-1). With dims 4,3,2 at (·,2,0),
            // dimension 1 resets and dimension 2 becomes 1.
            for (int i = 1; i < nd; ++i) {
              if (idx[i] < dim[i] - 1) {
                srcOffset += destBSD[i]; destOffset += srcBSD[i];
                ++idx[i];
                break;
              } else {
                idx[i] = 0;
                srcOffset -= destBSD[i] * (dim[i] - 1);
                destOffset -= srcBSD[i] * (dim[i] - 1);
              }
            }
          }
        }


        /// <summary>
        /// Reads a work item at address t. The arguments sit in the longs 4 to 8 past t, in this
        /// order: source pointer, destination pointer, start, len and layout pointer. start and len
        /// are truncated to uint for the 32-bit kernel.
        /// </summary>
        internal static Action<nint> Strided32Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided32((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), (uint)*(plwsd + 3), (uint)*(plwsd + 4), (uint*)*(plwsd + 5));
          }
        };
        /// <summary>
        /// Uses the same argument slots as the 32-bit action, but passes start, len and the layout
        /// pointer to Strided64 at full 64-bit width.
        /// </summary>
        internal static Action<nint> Strided64Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided64((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), *(plwsd + 3), *(plwsd + 4), (long*)*(plwsd + 5));
          }
        };
      }

      internal static partial class Complex {
        /// <summary>
        /// Same role as the UInt16 pair, kept separately for complex elements.
        /// </summary>
        public static int s_threading_overhead_strided64 = 1000;
        public static int s_threading_overhead_strided32 = 1000;

        /// <summary>
        /// Stripped down version of Strided::Strided32, because we know that there are always
        /// only two arrays. 
        /// </summary>
        internal static unsafe void Strided32(byte* pSrc, byte* pDest, uint start, uint len, uint* bsd) {
          // Reads the layout the same way as the other kernels; each step moves one
          // ILNumerics.complex struct as a whole value.
          int nd = (int)*bsd;
          uint* dim = bsd + 3;
          uint* srcBSD = dim + nd, destBSD = srcBSD + nd;
          var destRecSize = *srcBSD;
          var srcRecSize = *destBSD;

          var idx = stackalloc uint[nd];
          *idx = start % *dim;
          // With start 0 the split loop never runs, so every index and both offsets stay zero and
          // copying begins at the first element.
          var start2 = (uint)(start / *dim);

          uint srcOffset = 0, destOffset = 0;
          int n = 1;
          while (start2 > 0 && n < nd) {
            idx[n] = start2 % dim[n];
            start2 /= dim[n];
            destOffset += idx[n] * srcBSD[n];
            srcOffset += idx[n] * destBSD[n];
            ++n;
          }
          while (n < nd) { idx[n++] = 0; }

          // iterate outer dimensions
          while (true) {
            byte* pS = pSrc + srcOffset + *idx * srcRecSize;
            byte* pD = pDest + destOffset + *idx * destRecSize;

            // copy inner vector
            uint ni = Math.Min(len, *dim - *idx);
            // A len of 0 on entry makes ni 0, copies nothing, and returns at the done check.
            len -= ni;
            // assumption: dims are rather small (worst case 3), buffering is NOT used.
            while (ni > 8) {
              // 8 times unrolled
              *((ILNumerics.complex*)pD) = *((ILNumerics.complex*)pS);
              *((ILNumerics.complex*)(pD + destRecSize)) = *((ILNumerics.complex*)(pS + srcRecSize));
              *((ILNumerics.complex*)(pD + 2 * destRecSize)) = *((ILNumerics.complex*)(pS + 2 * srcRecSize));
              *((ILNumerics.complex*)(pD + 3 * destRecSize)) = *((ILNumerics.complex*)(pS + 3 * srcRecSize));
              *((ILNumerics.complex*)(pD + 4 * destRecSize)) = *((ILNumerics.complex*)(pS + 4 * srcRecSize));
              *((ILNumerics.complex*)(pD + 5 * destRecSize)) = *((ILNumerics.complex*)(pS + 5 * srcRecSize));
              *((ILNumerics.complex*)(pD + 6 * destRecSize)) = *((ILNumerics.complex*)(pS + 6 * srcRecSize));
              *((ILNumerics.complex*)(pD + 7 * destRecSize)) = *((ILNumerics.complex*)(pS + 7 * srcRecSize));
              pD += 8 * destRecSize;
              pS += 8 * srcRecSize;
              ni -= 8;
            }
            // non-unrolled rest
            while (ni-- > 0) {
              *((ILNumerics.complex*)pD) = *((ILNumerics.complex*)pS);
              pS += srcRecSize;
              pD += destRecSize;
            }

            // update indexes
            if (len == 0) // done?
              return;
            // carry
            *idx = 0;
            // With dims 4,3 at (·,1), dimension 1 is below its last value, so it just advances by
            // one stride and the walk continues at (0,2).
            for (int i = 1; i < nd; ++i) {
              if (idx[i] < dim[i] - 1) {
                srcOffset += destBSD[i]; destOffset += srcBSD[i];
                ++idx[i];
                break;
              } else {
                idx[i] = 0;
                srcOffset -= destBSD[i] * (dim[i] - 1);
                destOffset -= srcBSD[i] * (dim[i] - 1);
              }
            }
          }
        }


        /// <summary>
        /// Same packed-argument layout as the other element types, forwarding to the complex
        /// Strided32.
        /// </summary>
        internal static Action<nint> Strided32Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided32((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), (uint)*(plwsd + 3), (uint)*(plwsd + 4), (uint*)*(plwsd + 5));
          }
        };
        /// <summary>
        /// 64-bit counterpart for complex elements, with full-width start, len and layout pointer.
        /// </summary>
        internal static Action<nint> Strided64Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided64((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), *(plwsd + 3), *(plwsd + 4), (long*)*(plwsd + 5));
          }
        };
      }

      internal static partial class UInt64 {
        /// <summary>
        /// Separate copies of the settable values, kept for 64-bit elements.
        /// </summary>
        public static int s_threading_overhead_strided64 = 1000;
        public static int s_threading_overhead_strided32 = 1000;

        /// <summary>
        /// Stripped down version of Strided::Strided32, because we know that there are always
        /// only two arrays. 
        /// </summary>
        internal static unsafe void Strided32(byte* pSrc, byte* pDest, uint start, uint len, uint* bsd) {
          // Elements move as 8-byte long values, so each ulong's bit pattern reaches the
          // destination unchanged.
          int nd = (int)*bsd;
          uint* dim = bsd + 3;
          uint* srcBSD = dim + nd, destBSD = srcBSD + nd;
          var destRecSize = *srcBSD;
          var srcRecSize = *destBSD;

          var idx = stackalloc uint[nd];
          *idx = start % *dim;
          var start2 = (uint)(start / *dim);

          uint srcOffset = 0, destOffset = 0;
          int n = 1;
          while (start2 > 0 && n < nd) {
            idx[n] = start2 % dim[n];
            start2 /= dim[n];
            destOffset += idx[n] * srcBSD[n];
            srcOffset += idx[n] * destBSD[n];
            ++n;
          }
          while (n < nd) { idx[n++] = 0; }

          // iterate outer dimensions
          while (true) {
            byte* pS = pSrc + srcOffset + *idx * srcRecSize;
            byte* pD = pDest + destOffset + *idx * destRecSize;

            // copy inner vector
            uint ni = Math.Min(len, *dim - *idx);
            // len drops by exactly the run length, so after the run either len is zero or the run
            // ended at the last index of dimension 0.
            len -= ni;
            // assumption: dims are rather small (worst case 3), buffering is NOT used.
            while (ni > 8) {
              // 8 times unrolled
              *((long*)pD) = *((long*)pS);
              *((long*)(pD + destRecSize)) = *((long*)(pS + srcRecSize));
              *((long*)(pD + 2 * destRecSize)) = *((long*)(pS + 2 * srcRecSize));
              *((long*)(pD + 3 * destRecSize)) = *((long*)(pS + 3 * srcRecSize));
              *((long*)(pD + 4 * destRecSize)) = *((long*)(pS + 4 * srcRecSize));
              *((long*)(pD + 5 * destRecSize)) = *((long*)(pS + 5 * srcRecSize));
              *((long*)(pD + 6 * destRecSize)) = *((long*)(pS + 6 * srcRecSize));
              *((long*)(pD + 7 * destRecSize)) = *((long*)(pS + 7 * srcRecSize));
              // Pointers advance by eight record strides, which need not equal eight element
              // widths when the layout is strided.
              pD += 8 * destRecSize;
              pS += 8 * srcRecSize;
              ni -= 8;
            }
            // non-unrolled rest
            while (ni-- > 0) {
              *((long*)pD) = *((long*)pS);
              pS += srcRecSize;
              pD += destRecSize;
            }

            // update indexes
            if (len == 0) // done?
              return;
            // carry
            *idx = 0;
            // The loop ends after the first outer index that can still grow; later dimensions keep
            // their index and offset.
            for (int i = 1; i < nd; ++i) {
              if (idx[i] < dim[i] - 1) {
                srcOffset += destBSD[i]; destOffset += srcBSD[i];
                ++idx[i];
                break;
              } else {
                idx[i] = 0;
                srcOffset -= destBSD[i] * (dim[i] - 1);
                destOffset -= srcBSD[i] * (dim[i] - 1);
              }
            }
          }
        }


        /// <summary>
        /// Unpacks the argument slots for the 64-bit-element Strided32 kernel.
        /// </summary>
        internal static Action<nint> Strided32Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided32((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), (uint)*(plwsd + 3), (uint)*(plwsd + 4), (uint*)*(plwsd + 5));
          }
        };
        /// <summary>
        /// Forwards the same slots unchanged to the 64-bit-element Strided64.
        /// </summary>
        internal static Action<nint> Strided64Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided64((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), *(plwsd + 3), *(plwsd + 4), (long*)*(plwsd + 5));
          }
        };
      }

      internal static partial class UInt32 {
        /// <summary>
        /// Settable values for 32-bit elements.
        /// </summary>
        public static int s_threading_overhead_strided64 = 1000;
        public static int s_threading_overhead_strided32 = 1000;

        /// <summary>
        /// Stripped down version of Strided::Strided32, because we know that there are always
        /// only two arrays. 
        /// </summary>
        internal static unsafe void Strided32(byte* pSrc, byte* pDest, uint start, uint len, uint* bsd) {
          // Each element is read through a uint pointer and stored through an int pointer; the
          // cast keeps all 32 bits, so the bytes arrive unchanged.
          int nd = (int)*bsd;
          uint* dim = bsd + 3;
          uint* srcBSD = dim + nd, destBSD = srcBSD + nd;
          var destRecSize = *srcBSD;
          var srcRecSize = *destBSD;

          var idx = stackalloc uint[nd];
          *idx = start % *dim;
          // The quotient is already uint, so this cast only restates its type.
          var start2 = (uint)(start / *dim);

          uint srcOffset = 0, destOffset = 0;
          int n = 1;
          while (start2 > 0 && n < nd) {
            idx[n] = start2 % dim[n];
            start2 /= dim[n];
            destOffset += idx[n] * srcBSD[n];
            srcOffset += idx[n] * destBSD[n];
            ++n;
          }
          while (n < nd) { idx[n++] = 0; }

          // iterate outer dimensions
          while (true) {
            byte* pS = pSrc + srcOffset + *idx * srcRecSize;
            byte* pD = pDest + destOffset + *idx * destRecSize;

            // copy inner vector
            uint ni = Math.Min(len, *dim - *idx);
            len -= ni;
            // assumption: dims are rather small (worst case 3), buffering is NOT used.
            while (ni > 8) {
              // 8 times unrolled
              *((int*)pD) = (int)*((uint*)pS);
              *((int*)(pD + destRecSize)) = (int)*((uint*)(pS + srcRecSize));
              *((int*)(pD + 2 * destRecSize)) = (int)*((uint*)(pS + 2 * srcRecSize));
              *((int*)(pD + 3 * destRecSize)) = (int)*((uint*)(pS + 3 * srcRecSize));
              *((int*)(pD + 4 * destRecSize)) = (int)*((uint*)(pS + 4 * srcRecSize));
              *((int*)(pD + 5 * destRecSize)) = (int)*((uint*)(pS + 5 * srcRecSize));
              *((int*)(pD + 6 * destRecSize)) = (int)*((uint*)(pS + 6 * srcRecSize));
              *((int*)(pD + 7 * destRecSize)) = (int)*((uint*)(pS + 7 * srcRecSize));
              // After eight copies both pointers move eight strides; the remaining count is
              // handled by the plain loop.
              pD += 8 * destRecSize;
              pS += 8 * srcRecSize;
              ni -= 8;
            }
            // non-unrolled rest
            while (ni-- > 0) {
              *((int*)pD) = (int)*((uint*)pS);
              pS += srcRecSize;
              pD += destRecSize;
            }

            // update indexes
            if (len == 0) // done?
              return;
            // carry
            *idx = 0;
            // Each reset subtracts exactly what earlier increments added for that dimension, so
            // the uint offsets return to their values at index 0.
            for (int i = 1; i < nd; ++i) {
              if (idx[i] < dim[i] - 1) {
                srcOffset += destBSD[i]; destOffset += srcBSD[i];
                ++idx[i];
                break;
              } else {
                idx[i] = 0;
                srcOffset -= destBSD[i] * (dim[i] - 1);
                destOffset -= srcBSD[i] * (dim[i] - 1);
              }
            }
          }
        }


        /// <summary>
        /// Unpacks the argument slots for the 32-bit-element Strided32 kernel.
        /// </summary>
        internal static Action<nint> Strided32Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided32((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), (uint)*(plwsd + 3), (uint)*(plwsd + 4), (uint*)*(plwsd + 5));
          }
        };
        /// <summary>
        /// 64-bit-offset entry for 32-bit elements.
        /// </summary>
        internal static Action<nint> Strided64Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided64((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), *(plwsd + 3), *(plwsd + 4), (long*)*(plwsd + 5));
          }
        };
      }

      internal static partial class Byte {
        /// <summary>
        /// Settable values for single-byte elements.
        /// </summary>
        public static int s_threading_overhead_strided64 = 1000;
        public static int s_threading_overhead_strided32 = 1000;

        /// <summary>
        /// Stripped down version of Strided::Strided32, because we know that there are always
        /// only two arrays. 
        /// </summary>
        internal static unsafe void Strided32(byte* pSrc, byte* pDest, uint start, uint len, uint* bsd) {
          // Elements are single bytes, so each unrolled pass moves 8 bytes, each from its own
          // strided address.
          int nd = (int)*bsd;
          uint* dim = bsd + 3;
          uint* srcBSD = dim + nd, destBSD = srcBSD + nd;
          var destRecSize = *srcBSD;
          var srcRecSize = *destBSD;

          var idx = stackalloc uint[nd];
          *idx = start % *dim;
          var start2 = (uint)(start / *dim);

          uint srcOffset = 0, destOffset = 0;
          int n = 1;
          while (start2 > 0 && n < nd) {
            idx[n] = start2 % dim[n];
            start2 /= dim[n];
            destOffset += idx[n] * srcBSD[n];
            srcOffset += idx[n] * destBSD[n];
            ++n;
          }
          while (n < nd) { idx[n++] = 0; }

          // iterate outer dimensions
          while (true) {
            byte* pS = pSrc + srcOffset + *idx * srcRecSize;
            byte* pD = pDest + destOffset + *idx * destRecSize;

            // copy inner vector
            uint ni = Math.Min(len, *dim - *idx);
            // After the run, len holds how many elements still have to be copied in later runs.
            len -= ni;
            // assumption: dims are rather small (worst case 3), buffering is NOT used.
            while (ni > 8) {
              // 8 times unrolled
              *pD = *pS;
              *(pD + destRecSize) = *(pS + srcRecSize);
              *(pD + 2 * destRecSize) = *(pS + 2 * srcRecSize);
              *(pD + 3 * destRecSize) = *(pS + 3 * srcRecSize);
              *(pD + 4 * destRecSize) = *(pS + 4 * srcRecSize);
              *(pD + 5 * destRecSize) = *(pS + 5 * srcRecSize);
              *(pD + 6 * destRecSize) = *(pS + 6 * srcRecSize);
              *(pD + 7 * destRecSize) = *(pS + 7 * srcRecSize);
              // The byte strides apply unchanged here, because each element is exactly one byte
              // wide.
              pD += 8 * destRecSize;
              pS += 8 * srcRecSize;
              ni -= 8;
            }
            // non-unrolled rest
            while (ni-- > 0) {
              *pD = *pS;
              pS += srcRecSize;
              pD += destRecSize;
            }

            // update indexes
            if (len == 0) // done?
              return;
            // carry
            *idx = 0;
            // The carry works as in the other kernels, since dimension and stride handling does
            // not depend on the element width.
            for (int i = 1; i < nd; ++i) {
              if (idx[i] < dim[i] - 1) {
                srcOffset += destBSD[i]; destOffset += srcBSD[i];
                ++idx[i];
                break;
              } else {
                idx[i] = 0;
                srcOffset -= destBSD[i] * (dim[i] - 1);
                destOffset -= srcBSD[i] * (dim[i] - 1);
              }
            }
          }
        }


        /// <summary>
        /// Unpacks the argument slots for the byte Strided32 kernel.
        /// </summary>
        internal static Action<nint> Strided32Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided32((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), (uint)*(plwsd + 3), (uint)*(plwsd + 4), (uint*)*(plwsd + 5));
          }
        };
        /// <summary>
        /// 64-bit-offset entry for byte elements, forwarding full-width start, len and layout
        /// pointer.
        /// </summary>
        internal static Action<nint> Strided64Action = t => {
          unsafe {
            long* plwsd = (long*)(t + (3 * sizeof(long)));
            Strided64((byte*)*(plwsd + 1), (byte*)*(plwsd + 2), *(plwsd + 3), *(plwsd + 4), (long*)*(plwsd + 5));
          }
        };
      }
    }
}
