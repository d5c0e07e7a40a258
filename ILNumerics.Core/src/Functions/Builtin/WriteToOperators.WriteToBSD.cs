using System;
using System.Runtime.CompilerServices;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Functions.Builtin {
    internal static partial class WriteToOperators {

      // The destination descriptor outBSD has the layout of the reduction kernels: the number of
      // dimensions d at [0], the byte offset of the first element at [2], the lengths minus one from
      // [3] and the byte strides from [3 + d]. The source elements are taken in column major order
      // of inSize; element k goes to the k-th position of the destination in the same order.

      internal static unsafe void WriteTo_BSD_ML_1(IntPtr src, Size inSize, IntPtr dest, long* outBSD) => WriteTo_BSD_Ptr((byte*)src, inSize, (byte*)dest, outBSD, 1);
      internal static unsafe void WriteTo_BSD_ML_2(IntPtr src, Size inSize, IntPtr dest, long* outBSD) => WriteTo_BSD_Ptr((byte*)src, inSize, (byte*)dest, outBSD, 2);
      internal static unsafe void WriteTo_BSD_ML_4(IntPtr src, Size inSize, IntPtr dest, long* outBSD) => WriteTo_BSD_Ptr((byte*)src, inSize, (byte*)dest, outBSD, 4);
      internal static unsafe void WriteTo_BSD_ML_8(IntPtr src, Size inSize, IntPtr dest, long* outBSD) => WriteTo_BSD_Ptr((byte*)src, inSize, (byte*)dest, outBSD, 8);
      internal static unsafe void WriteTo_BSD_ML_16(IntPtr src, Size inSize, IntPtr dest, long* outBSD) => WriteTo_BSD_Ptr((byte*)src, inSize, (byte*)dest, outBSD, 16);

      internal static unsafe void WriteTo_BSD_Gen(NativeHostHandle src, Size inSize, NativeHostHandle dest, long* outBSD, uint sizeofT) {
        WriteTo_BSD_Ptr((byte*)src.Pointer, inSize, (byte*)dest.Pointer, outBSD, sizeofT);
      }

      internal static unsafe void WriteTo_BSD_Ref<T>(ManagedHostHandle<T> src, Size inSize, ManagedHostHandle<T> dest, long* outBSD) {
        var destPos = DestinationOffsets(outBSD, (uint)Unsafe.SizeOf<IntPtr>()).GetEnumerator();
        foreach (long i in inSize.Iterate(StorageOrders.ColumnMajor)) {
          destPos.MoveNext();
          dest.Data[destPos.Current] = src.Data[i];
        }
      }

      /// <summary>Cells are copied as clones of their storages, so that source and destination don't share them.</summary>
      internal static unsafe void WriteTo_BSD_Cell(ManagedHostHandle<IStorage> src, Size inSize, ManagedHostHandle<IStorage> dest, long* outBSD) {
        var destPos = DestinationOffsets(outBSD, (uint)Unsafe.SizeOf<IntPtr>()).GetEnumerator();
        foreach (long i in inSize.Iterate(StorageOrders.ColumnMajor)) {
          destPos.MoveNext();
          dest.Data[destPos.Current] = src.Data[i]?.Clone();
        }
      }

      static unsafe void WriteTo_BSD_Ptr(byte* src, Size inSize, byte* dest, long* outBSD, uint sizeofT) {
        var destPos = DestinationOffsets(outBSD, sizeofT).GetEnumerator();
        foreach (long i in inSize.Iterate(StorageOrders.ColumnMajor)) {
          destPos.MoveNext();
          Buffer.MemoryCopy(src + i * sizeofT, dest + destPos.Current * sizeofT, sizeofT, sizeofT);
        }
      }

      /// <summary>Element offsets (in units of sizeofT) of the destination positions, in column major order.</summary>
      static unsafe System.Collections.Generic.IEnumerable<long> DestinationOffsets(long* outBSD, uint sizeofT) {
        int d = (int)outBSD[0];
        var lengths = new long[d];
        var strides = new long[d];
        for (int k = 0; k < d; k++) {
          lengths[k] = outBSD[3 + k] + 1;
          strides[k] = outBSD[3 + d + k] / sizeofT;
        }
        long offset = outBSD[2] / sizeofT;
        return new Size(offset, lengths, strides).Iterate(StorageOrders.ColumnMajor);
      }

      /// <summary>
      /// The 64 bit counterpart of the Strided32 copies: copies len elements of T, beginning at
      /// iteration start. The descriptor holds the number of dimensions at [0], their lengths from
      /// [3], then the destination byte strides, then the source byte strides.
      /// </summary>
      static unsafe void StridedCopy64<T>(byte* pSrc, byte* pDest, long start, long len, long* bsd) where T : unmanaged {
        int nd = (int)*bsd;
        long* dim = bsd + 3;
        long* destStrides = dim + nd, srcStrides = destStrides + nd;
        long* idx = stackalloc long[Math.Max(nd, 1)];
        long srcOffset = 0, destOffset = 0, run = start;
        for (int n = 0; n < nd; n++) {
          idx[n] = run % dim[n];
          run /= dim[n];
          srcOffset += idx[n] * srcStrides[n];
          destOffset += idx[n] * destStrides[n];
        }
        for (long k = 0; k < len; k++) {
          *(T*)(pDest + destOffset) = *(T*)(pSrc + srcOffset);
          for (int n = 0; n < nd; n++) {
            if (++idx[n] < dim[n]) { srcOffset += srcStrides[n]; destOffset += destStrides[n]; break; }
            srcOffset -= srcStrides[n] * (dim[n] - 1);
            destOffset -= destStrides[n] * (dim[n] - 1);
            idx[n] = 0;
          }
        }
      }

      internal static partial class UInt16 {
        internal static unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsd) => StridedCopy64<ushort>(pSrc, pDest, start, len, bsd);
      }
      internal static partial class Complex {
        internal static unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsd) => StridedCopy64<complex>(pSrc, pDest, start, len, bsd);
      }
      internal static partial class UInt64 {
        internal static unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsd) => StridedCopy64<ulong>(pSrc, pDest, start, len, bsd);
      }
      internal static partial class UInt32 {
        internal static unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsd) => StridedCopy64<uint>(pSrc, pDest, start, len, bsd);
      }
      internal static partial class Byte {
        internal static unsafe void Strided64(byte* pSrc, byte* pDest, long start, long len, long* bsd) => StridedCopy64<byte>(pSrc, pDest, start, len, bsd);
      }
    }
}
