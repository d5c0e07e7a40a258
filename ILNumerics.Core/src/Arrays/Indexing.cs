using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    public abstract partial class BaseArray
    {
        // Indices are given as arrays; numbers and strings convert to them.
        public static implicit operator BaseArray(int index) => new IndexMarker(index);
        public static implicit operator BaseArray(long index) => new IndexMarker(index);
        public static implicit operator BaseArray(double index) => new IndexMarker(checked((long)index));
        public static implicit operator BaseArray(string index) => new IndexMarker(index);
    }

    /// <summary>
    /// An index that is not an array of numbers: a single position (which may count from <see cref="Globals.end"/>),
    /// a range, all positions of a dimension (<see cref="Globals.full"/>), the rest of the dimensions
    /// (<see cref="Globals.ellipsis"/>) or a string such as ":", "0:4", "end" or ":;end" (';' separates dimensions).
    /// </summary>
    internal sealed class IndexMarker : BaseArray
    {
        internal enum Kinds { Position, Range, Full, Ellipsis, Text }
        internal readonly Kinds Kind;
        internal readonly long Start, End;
        internal readonly BaseArray StartArray, EndArray;
        internal readonly string Text;

        internal IndexMarker(long position) { Kind = Kinds.Position; Start = End = position; }
        internal IndexMarker(Kinds kind) { Kind = kind; }
        internal IndexMarker(string text) { Kind = Kinds.Text; Text = text; }
        internal IndexMarker(long start, long end) { Kind = Kinds.Range; Start = start; End = end; }
        internal IndexMarker(BaseArray start, BaseArray end) { Kind = Kinds.Range; StartArray = start; EndArray = end; }

        public override Size Size => new Size(1, 1);

        public override Core.StorageLayer.IStorage GetIStorage() => null;
    }

    public static partial class Globals
    {
        /// <summary>All positions of a dimension.</summary>
        public static readonly BaseArray full = new IndexMarker(IndexMarker.Kinds.Full);

        /// <summary>All remaining dimensions.</summary>
        public static readonly BaseArray ellipsis = new IndexMarker(IndexMarker.Kinds.Ellipsis);

        /// <summary>The last position of a dimension in an index; end - k counts back from it.</summary>
        public const long end = Indexing.EndMarker;

        /// <summary>The positions start to end, both included.</summary>
        public static BaseArray r(long start, long end) => new IndexMarker(start, end);

        /// <summary>The positions start to end, both included, given as (scalar) arrays.</summary>
        public static BaseArray r(BaseArray start, BaseArray end) => new IndexMarker(start, end);
    }

    /// <summary>
    /// Turns the indices of an indexing expression into positions per dimension.
    /// </summary>
    internal static class Indexing
    {
        internal const long EndMarker = long.MinValue / 2;

        /// <summary>Resolves a position that may count from end.</summary>
        static long Position(long p, long length)
        {
            return p < EndMarker / 2 ? length - 1 + (p - EndMarker) : p;
        }

        /// <summary>Offset (in elements, base offset included) of the element at the given indices.</summary>
        internal static long Offset(Size s, long[] idx)
        {
            var dims = Dims(s, idx.Length);
            long seq = 0, f = 1;
            for (int d = 0; d < idx.Length; d++)
            {
                if (idx[d] < 0 || idx[d] >= dims[d]) throw new IndexOutOfRangeException($"index {idx[d]} is out of range for dimension {d} of length {dims[d]}");
                seq += idx[d] * f;
                f *= dims[d];
            }
            return s.BaseOffset + SeqOffset(s, seq);
        }

        /// <summary>Offset relative to the base offset of the element at sequential (column major) index <paramref name="seq"/>.</summary>
        internal static long SeqOffset(Size s, long seq)
        {
            long offset = 0;
            for (int d = 0; d < s.NumberOfDimensions; d++)
            {
                offset += (seq % s[d]) * s.GetStride(d);
                seq /= s[d];
            }
            return offset;
        }

        /// <summary>The dimension lengths as seen through <paramref name="n"/> indices: the last one spans the trailing dimensions.</summary>
        internal static long[] Dims(Size s, int n)
        {
            var dims = new long[Math.Max(n, 1)];
            for (int d = 0; d < dims.Length; d++) dims[d] = s[d];
            for (int d = dims.Length; d < s.NumberOfDimensions; d++) dims[dims.Length - 1] *= s[d];
            return dims;
        }

        /// <summary>Expands string indices with ';' and the ellipsis into one index per dimension.</summary>
        internal static List<BaseArray> Expand(BaseArray[] indices, uint nDims)
        {
            var list = new List<BaseArray>();
            foreach (var index in indices)
            {
                if (index is IndexMarker m && m.Kind == IndexMarker.Kinds.Text && m.Text.Contains(';'))
                    foreach (var part in m.Text.Split(';')) list.Add(new IndexMarker(part));
                else
                    list.Add(index);
            }
            int e = list.FindIndex(i => i is IndexMarker m && m.Kind == IndexMarker.Kinds.Ellipsis);
            if (e >= 0)
            {
                list.RemoveAt(e);
                while (list.Count < nDims) list.Insert(e, Globals.full);
            }
            return list;
        }

        /// <summary>The positions that <paramref name="index"/> selects in a dimension of the given length.</summary>
        internal static long[] Positions(BaseArray index, long length)
        {
            switch (index)
            {
                case null:
                    throw new ArgumentNullException(nameof(index));
                case IndexMarker m:
                    switch (m.Kind)
                    {
                        case IndexMarker.Kinds.Full:
                            return Range(0, length - 1);
                        case IndexMarker.Kinds.Position:
                            return new[] { Position(m.Start, length) };
                        case IndexMarker.Kinds.Range:
                            if (m.StartArray != null)
                                return Range(Position(Scalar(m.StartArray), length), Position(Scalar(m.EndArray), length));
                            return Range(Position(m.Start, length), Position(m.End, length));
                        case IndexMarker.Kinds.Text:
                            return Text(m.Text.Trim(), length);
                    }
                    break;
                case BaseArray<bool> mask:
                    {
                        var list = new List<long>();
                        long i = 0;
                        foreach (var b in mask) { if (b) list.Add(i); i++; }
                        return list.ToArray();
                    }
            }
            var result = new List<long>();
            foreach (var v in (IEnumerable)index)
                result.Add(Position(Convert.ToInt64(v, CultureInfo.InvariantCulture), length));
            return result.ToArray();
        }

        static long Scalar(BaseArray a)
        {
            var p = Positions(a, 0);
            if (p.Length != 1) throw new ArgumentException("a range needs scalar limits");
            return p[0];
        }

        static long[] Range(long start, long end)
        {
            var r = new long[Math.Max(end - start + 1, 0)];
            for (long i = 0; i < r.Length; i++) r[i] = start + i;
            return r;
        }

        static long[] Text(string text, long length)
        {
            if (text == ":") return Range(0, length - 1);
            var parts = text.Split(':');
            long Pos(string p) => p.Trim() == "end" ? length - 1
                : p.Trim().StartsWith("end") ? length - 1 + long.Parse(p.Trim().Substring(3).Replace(" ", ""), CultureInfo.InvariantCulture)
                : long.Parse(p, CultureInfo.InvariantCulture);
            if (parts.Length == 1) return new[] { Pos(parts[0]) };
            if (parts.Length == 2) return Range(Pos(parts[0]), Pos(parts[1]));
            long step = long.Parse(parts[1], CultureInfo.InvariantCulture);
            var list = new List<long>();
            for (long i = Pos(parts[0]), e = Pos(parts[2]); step > 0 ? i <= e : i >= e; i += step) list.Add(i);
            return list.ToArray();
        }
    }
}
