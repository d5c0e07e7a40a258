/*
 * Reorders every line of an array in place so that its values descend, with one class per element
 * type and no index output. Each class derives from UnaryInplaceAxisBase and overrides only
 * Strided64. The base class supplies a byte pointer to one line, its length and its stride. The
 * override casts the pointer to the element type and passes the inclusive offsets 0 to (len - 1) *
 * inc to QuickSort.QuickSortDescST. The code matches the ascending classes call for call except
 * for that target, so the two sets stay interchangeable per element type.
 */
using ILNumerics.Core.Misc;
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace ILNumerics.Core.Functions.Builtin.InnerLoops.SortDesc
{
    /// <summary>
    /// In-place descending sort along a dimension for double, without index output. The base class
    /// walks the lines; QuickSort sorts each one.
    /// </summary>
    internal class Double : UnaryInplaceAxisBase<double, ILNumerics.Array<double>, ILNumerics.InArray<double>, ILNumerics.OutArray<double>, ILNumerics.RetArray<double>, ILNumerics.Core.StorageLayer.Storage<double>>
    {
        /// <summary>
        /// Shared singleton used as the entry point for this element type.
        /// </summary>
        internal static Double Instance = new Double();
        /// <summary>
        /// hi is the offset of the last element of the line. With len 3 and inc 2, the range is 0
        /// to 4, covering offsets 0, 2 and 4. If those hold 2, 7 and 5, they become 7, 5 and 2 in
        /// the same slots. Elements between the strided offsets are not part of the range.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((double*)pLine, 0, (len - 1) * inc, inc);
    }

    /// <summary>
    /// The fcomplex variant. Complex values are ordered by magnitude, then angle.
    /// </summary>
    internal class FComplex : UnaryInplaceAxisBase<fcomplex, ILNumerics.Array<fcomplex>, ILNumerics.InArray<fcomplex>, ILNumerics.OutArray<fcomplex>, ILNumerics.RetArray<fcomplex>, ILNumerics.Core.StorageLayer.Storage<fcomplex>>
    {
        internal static FComplex Instance = new FComplex();
        /// <summary>
        /// The cast to fcomplex* requires pLine to address fcomplex storage; the stride is counted
        /// in fcomplex elements, not bytes.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((fcomplex*)pLine, 0, (len - 1) * inc, inc);
    }
    /// <summary>
    /// The double-precision complex variant; only the type arguments and the cast differ from
    /// FComplex.
    /// </summary>
    internal class Complex : UnaryInplaceAxisBase<ILNumerics.complex, ILNumerics.Array<ILNumerics.complex>, ILNumerics.InArray<ILNumerics.complex>, ILNumerics.OutArray<ILNumerics.complex>, ILNumerics.RetArray<ILNumerics.complex>, ILNumerics.Core.StorageLayer.Storage<ILNumerics.complex>>
    {
        internal static Complex Instance = new Complex();
        /// <summary>
        /// With len 0 the upper bound is -inc, below the lower bound of 0; for len 1 it is 0.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((complex*)pLine, 0, (len - 1) * inc, inc);
    }
    /// <summary>
    /// The single-precision real variant with the same structure as Double.
    /// </summary>
    internal class Single : UnaryInplaceAxisBase<float, ILNumerics.Array<float>, ILNumerics.InArray<float>, ILNumerics.OutArray<float>, ILNumerics.RetArray<float>, ILNumerics.Core.StorageLayer.Storage<float>>
    {
        internal static Single Instance = new Single();
        /// <summary>
        /// The float* argument selects which QuickSortDescST is invoked.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((float*)pLine, 0, (len - 1) * inc, inc);
    }
    /// <summary>
    /// Integer variants follow. Each one differs only in its type arguments.
    /// </summary>
    internal class Int64 : UnaryInplaceAxisBase<long, ILNumerics.Array<long>, ILNumerics.InArray<long>, ILNumerics.OutArray<long>, ILNumerics.RetArray<long>, ILNumerics.Core.StorageLayer.Storage<long>>
    {
        internal static Int64 Instance = new Int64();
        /// <summary>
        /// Offsets are computed in long arithmetic, so lines longer than the int range can still be
        /// addressed.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((long*)pLine, 0, (len - 1) * inc, inc);
    }

    internal class UInt64 : UnaryInplaceAxisBase<ulong, ILNumerics.Array<ulong>, ILNumerics.InArray<ulong>, ILNumerics.OutArray<ulong>, ILNumerics.RetArray<ulong>, ILNumerics.Core.StorageLayer.Storage<ulong>>
    {
        internal static UInt64 Instance = new UInt64();
        /// <summary>
        /// lo is fixed at 0 because pLine already marks the first element of the line.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((ulong*)pLine, 0, (len - 1) * inc, inc);
    }

    internal class Int32 : UnaryInplaceAxisBase<int, ILNumerics.Array<int>, ILNumerics.InArray<int>, ILNumerics.OutArray<int>, ILNumerics.RetArray<int>, ILNumerics.Core.StorageLayer.Storage<int>>
    {
        internal static Int32 Instance = new Int32();
        /// <summary>
        /// This sorts 32-bit signed values; the bound arithmetic is still 64-bit because len and
        /// inc are long.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((int*)pLine, 0, (len - 1) * inc, inc);
    }

    internal class UInt32 : UnaryInplaceAxisBase<uint, ILNumerics.Array<uint>, ILNumerics.InArray<uint>, ILNumerics.OutArray<uint>, ILNumerics.RetArray<uint>, ILNumerics.Core.StorageLayer.Storage<uint>>
    {
        internal static UInt32 Instance = new UInt32();
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((uint*)pLine, 0, (len - 1) * inc, inc);
    }

    internal class Int16 : UnaryInplaceAxisBase<short, ILNumerics.Array<short>, ILNumerics.InArray<short>, ILNumerics.OutArray<short>, ILNumerics.RetArray<short>, ILNumerics.Core.StorageLayer.Storage<short>>
    {
        internal static Int16 Instance = new Int16();
        /// <summary>
        /// After the cast to short*, offsets count 2-byte elements, so inc 1 means adjacent values.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((short*)pLine, 0, (len - 1) * inc, inc);
    }

    internal class UInt16 : UnaryInplaceAxisBase<ushort, ILNumerics.Array<ushort>, ILNumerics.InArray<ushort>, ILNumerics.OutArray<ushort>, ILNumerics.RetArray<ushort>, ILNumerics.Core.StorageLayer.Storage<ushort>>
    {
        internal static UInt16 Instance = new UInt16();
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((ushort*)pLine, 0, (len - 1) * inc, inc);
    }

    internal class SByte : UnaryInplaceAxisBase<sbyte, ILNumerics.Array<sbyte>, ILNumerics.InArray<sbyte>, ILNumerics.OutArray<sbyte>, ILNumerics.RetArray<sbyte>, ILNumerics.Core.StorageLayer.Storage<sbyte>>
    {
        internal static SByte Instance = new SByte();
        /// <summary>
        /// The signed 8-bit variant; it differs from Byte only in the sbyte* cast.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((sbyte*)pLine, 0, (len - 1) * inc, inc);
    }

    internal class Byte : UnaryInplaceAxisBase<byte, ILNumerics.Array<byte>, ILNumerics.InArray<byte>, ILNumerics.OutArray<byte>, ILNumerics.RetArray<byte>, ILNumerics.Core.StorageLayer.Storage<byte>>
    {
        internal static Byte Instance = new Byte();
        /// <summary>
        /// The byte* cast changes nothing, since pLine already has that type, so the raw bytes are
        /// ordered as unsigned values.
        /// </summary>
        public override unsafe void Strided64(byte* pLine, long len, long inc) => QuickSort.QuickSortDescST((byte*)pLine, 0, (len - 1) * inc, inc);
    }
}
