/*
 * Sorts every line of an array in descending order in place and passes a per-line long index
 * buffer through the sort. Each class derives from UnaryInplaceAxisIndicesBase and overrides only
 * its Strided64, which takes the line pointer, the index pointer, the length and the stride. The
 * override casts the value pointer to the element type and calls QuickSort.QuickSortDescIDXST over
 * the inclusive offsets 0 to (len - 1) * inc. The index pointer gets the same bounds. Apart from
 * that target, each class matches its ascending-with-indices counterpart line for line.
 */
using ILNumerics.Core.Misc;
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.SortIndDesc
{
    /// <summary>
    /// Descending sort with index output for double. The base class walks the lines; QuickSort
    /// sorts each one.
    /// </summary>
    internal class Double : UnaryInplaceAxisIndicesBase<double, ILNumerics.Array<double>, ILNumerics.InArray<double>, ILNumerics.OutArray<double>, ILNumerics.RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>>
    {
        /// <summary>
        /// Shared singleton used as the entry point for this element type.
        /// </summary>
        internal static Double Instance = new Double();
        /// <summary>
        /// hi is the offset of the last element in the line. With len 3 and inc 5, the range is 0
        /// to 10, covering offsets 0, 5 and 10. If those hold 1, 9 and 4, the values become 9, 4
        /// and 1, and pIndices is passed over the same offsets.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((double*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }

    /// <summary>
    /// The fcomplex variant. Complex values are ordered by magnitude, then angle.
    /// </summary>
    internal class FComplex : UnaryInplaceAxisIndicesBase<fcomplex, ILNumerics.Array<fcomplex>, ILNumerics.InArray<fcomplex>, ILNumerics.OutArray<fcomplex>, ILNumerics.RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplex Instance = new FComplex();
        /// <summary>
        /// Only the value pointer is reinterpreted as fcomplex*; the index pointer is forwarded as
        /// long* unchanged.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((fcomplex*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }
    /// <summary>
    /// The double-precision complex variant with indices; its type arguments and cast are the only
    /// differences from FComplex.
    /// </summary>
    internal class Complex : UnaryInplaceAxisIndicesBase<ILNumerics.complex, ILNumerics.Array<ILNumerics.complex>, ILNumerics.InArray<ILNumerics.complex>, ILNumerics.OutArray<ILNumerics.complex>, ILNumerics.RetArray<ILNumerics.complex>, ILNumerics.Core.StorageLayer.Storage<ILNumerics.complex>>
    {
        internal static Complex Instance = new Complex();
        /// <summary>
        /// With len 0, hi becomes -inc, which is below lo. With len 1, the range holds one value
        /// and one index slot.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((complex*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }
    /// <summary>
    /// The single-precision real variant with index output, shaped like Double.
    /// </summary>
    internal class Single : UnaryInplaceAxisIndicesBase<float, ILNumerics.Array<float>, ILNumerics.InArray<float>, ILNumerics.OutArray<float>, ILNumerics.RetArray<float>, ILNumerics.Core.StorageLayer.Storage<float>>
    {
        internal static Single Instance = new Single();
        /// <summary>
        /// The float* argument picks which QuickSortDescIDXST overload is called.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((float*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }
    /// <summary>
    /// Integer variants follow. Each one differs only in its type arguments.
    /// </summary>
    internal class Int64 : UnaryInplaceAxisIndicesBase<long, ILNumerics.Array<long>, ILNumerics.InArray<long>, ILNumerics.OutArray<long>, ILNumerics.RetArray<long>, ILNumerics.Core.StorageLayer.Storage<long>>
    {
        internal static Int64 Instance = new Int64();
        /// <summary>
        /// Value and index buffers are both 64-bit here, but they stay separate memory behind pLine
        /// and pIndices.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((long*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }

    internal class UInt64 : UnaryInplaceAxisIndicesBase<ulong, ILNumerics.Array<ulong>, ILNumerics.InArray<ulong>, ILNumerics.OutArray<ulong>, ILNumerics.RetArray<ulong>, ILNumerics.Core.StorageLayer.Storage<ulong>>
    {
        internal static UInt64 Instance = new UInt64();
        /// <summary>
        /// lo is 0 because both pointers already address the start of the current line.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((ulong*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }

    internal class Int32 : UnaryInplaceAxisIndicesBase<int, ILNumerics.Array<int>, ILNumerics.InArray<int>, ILNumerics.OutArray<int>, ILNumerics.RetArray<int>, ILNumerics.Core.StorageLayer.Storage<int>>
    {
        internal static Int32 Instance = new Int32();
        /// <summary>
        /// Offsets are computed as long even for 32-bit elements, so the bound formula matches the
        /// 64-bit variants.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((int*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }

    internal class UInt32 : UnaryInplaceAxisIndicesBase<uint, ILNumerics.Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>, ILNumerics.RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>>
    {
        internal static UInt32 Instance = new UInt32();
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((uint*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }

    internal class Int16 : UnaryInplaceAxisIndicesBase<short, ILNumerics.Array<short>, ILNumerics.InArray<short>, ILNumerics.OutArray<short>, ILNumerics.RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>>
    {
        internal static Int16 Instance = new Int16();
        /// <summary>
        /// Value offsets count 2-byte shorts after the cast, while index entries remain 8-byte
        /// longs.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((short*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }

    internal class UInt16 : UnaryInplaceAxisIndicesBase<ushort, ILNumerics.Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>, ILNumerics.RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>>
    {
        internal static UInt16 Instance = new UInt16();
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((ushort*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }

    internal class SByte : UnaryInplaceAxisIndicesBase<sbyte, ILNumerics.Array<sbyte>, ILNumerics.InArray<sbyte>, ILNumerics.OutArray<sbyte>, ILNumerics.RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>>
    {
        internal static SByte Instance = new SByte();
        /// <summary>
        /// The signed 8-bit variant with index output; it differs from Byte only in the sbyte*
        /// cast.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((sbyte*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }

    internal class Byte : UnaryInplaceAxisIndicesBase<byte, ILNumerics.Array<byte>, ILNumerics.InArray<byte>, ILNumerics.OutArray<byte>, ILNumerics.RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>>
    {
        internal static Byte Instance = new Byte();
        /// <summary>
        /// The byte* cast is a no-op for pLine, so the raw bytes are ordered as unsigned values,
        /// with pIndices forwarded alongside.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long* pIndices, long len, long inc) => QuickSort.QuickSortDescIDXST((byte*)pLine, pIndices, 0, (len - 1) * inc, inc);
    }
}
