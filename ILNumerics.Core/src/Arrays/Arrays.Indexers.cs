/*
 * Reads and writes the subarrays that indices select. Both paths turn the indices into one index
 * per dimension (Indexing.Expand) and view the size through that many dimensions (Indexing.Dims,
 * which folds the trailing dimensions into the last). Each index becomes a list of positions, and
 * Combinations walks every combination of them, first dimension fastest; SeqOffset maps each
 * combination to a storage offset. Reading copies the elements into new storage. Writing checks
 * the number of values, may first swap m_storage for a grown copy (Grow), and then writes through
 * WritableStorage.
 */
using System;
using System.Collections.Generic;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.Arrays
{
    public abstract partial class ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>The subarray that the indices select: one index per dimension, or one sequential index.</summary>
        public RetT this[params BaseArray[] indices] => Create<RetT>(Subarray(indices));

        /// <summary>
        /// All positions are checked before any element is read. Example: for a 3x4 array, indices
        /// (r(0,1), 2) give positions [0,1] and [2], a 2x1 result, and sequential indices 6 and 7.
        /// </summary>
        StorageT Subarray(BaseArray[] indices)
        {
            var list = Indexing.Expand(indices, S.NumberOfDimensions);
            var dims = Indexing.Dims(S, list.Count);
            var positions = new long[list.Count][];
            for (int d = 0; d < list.Count; d++)
            {
                positions[d] = Indexing.Positions(list[d], dims[d]);
                foreach (var p in positions[d])
                    if (p < 0 || p >= dims[d]) throw new IndexOutOfRangeException($"index {p} is out of range for dimension {d} of length {dims[d]}");
            }
            long[] outDims;
            // A single sequential index gives a vector shaped like the source: 1xN for a row
            // vector, Nx1 otherwise, so a 2x3 matrix indexed by [0,4] gives a 2x1 column.
            if (list.Count == 1)
                outDims = IsRowVector ? new long[] { 1, positions[0].Length } : new long[] { positions[0].Length, 1 };
            else
                outDims = Array.ConvertAll(positions, p => (long)p.Length);
            var result = BaseStorage<ElementT, LocalT, InT, OutT, RetT, StorageT>.Create(new Size(outDims));
            long k = 0;
            foreach (var seq in Combinations(positions, dims))
                result.SetValueSeq(m_storage.ReadAt(S.BaseOffset + Indexing.SeqOffset(S, seq)), k++);
            return result;
        }

        /// <summary>Writes <paramref name="value"/> (one element for all, or one per position) to the positions that
        /// the indices select; positions past the end grow the array.</summary>
        internal void SetRange(ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT> value, BaseArray[] indices)
        {
            var list = Indexing.Expand(indices, S.NumberOfDimensions);
            var dims = Indexing.Dims(S, list.Count);
            var positions = new long[list.Count][];
            // This is a copy, so dims keeps the current lengths for the comparison below.
            var newDims = (long[])dims.Clone();
            for (int d = 0; d < list.Count; d++)
            {
                positions[d] = Indexing.Positions(list[d], dims[d]);
                foreach (var p in positions[d])
                {
                    if (p < 0) throw new IndexOutOfRangeException($"index {p} is out of range for dimension {d}");
                    // A position past the end raises the length to p + 1: index 5 in a dimension
                    // of length 3 gives 6.
                    newDims[d] = Math.Max(newDims[d], p + 1);
                }
            }
            long count = 1;
            foreach (var p in positions) count *= p.Length;
            long n = value.S.NumberOfElements;
            // One value is written to every position; otherwise the counts must match. When any
            // index selects nothing, count is 0.
            if (n != 1 && n != count) throw new ArgumentException($"{n} values cannot be assigned to {count} positions");
            if (!Equal(newDims, dims))
            {
                if (list.Count == 1)
                {
                    // A sequential index grows a vector along its length, and an empty or scalar array into a column.
                    if (!(IsEmpty || IsVector)) throw new IndexOutOfRangeException("a sequential index can grow vectors only");
                    // A scalar is excluded from the row case, so 1x1 indexed at 4 becomes 5x1,
                    // while a 1x3 row indexed at 5 becomes 1x6.
                    newDims = IsRowVector && !IsScalar ? new long[] { 1, newDims[0] } : new long[] { newDims[0], 1 };
                }
                else if (list.Count < S.NumberOfDimensions)
                    throw new IndexOutOfRangeException("an index past the end of merged dimensions cannot grow the array");
                Grow(newDims);
                // Grow replaced m_storage, so the lengths must be read again; the offsets below
                // need the grown dimensions.
                dims = Indexing.Dims(S, list.Count);
            }
            var storage = WritableStorage();
            long k = 0;
            foreach (var seq in Combinations(positions, dims))
                storage.WriteAt(S.BaseOffset + Indexing.SeqOffset(S, seq), value.GetSeq(n == 1 ? 0 : k++));
        }

        /// <summary>
        /// Expects a and b to have the same length.
        /// </summary>
        static bool Equal(long[] a, long[] b)
        {
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }

        /// <summary>Moves the elements into a larger array of the given dimensions, the new elements zero.</summary>
        void Grow(long[] newDims)
        {
            var old = m_storage;
            var grown = BaseStorage<ElementT, LocalT, InT, OutT, RetT, StorageT>.Create(new Size(newDims));
            // Views the old size through as many dimensions as the new one, so that the digits
            // line up.
            var oldDims = Indexing.Dims(old.S, newDims.Length);
            long n = old.S.NumberOfElements;
            for (long seq = 0; seq < n; seq++)
            {
                long rest = seq, target = 0, f = 1;
                for (int d = 0; d < newDims.Length; d++)
                {
                    // Splits seq into old indices and rebuilds it with the new lengths. Example:
                    // 2x2 grown to 3x2 takes seq 2, which is (0,1), to target 3.
                    target += (rest % oldDims[d]) * f;
                    rest /= oldDims[d];
                    f *= newDims[d];
                }
                grown.SetValueSeq(old.GetValue(seq), target);
            }
            m_storage = grown;
        }

        /// <summary>Sequential indices (in dimensions <paramref name="dims"/>) of all combinations of the positions, the first dimension fastest.</summary>
        static IEnumerable<long> Combinations(long[][] positions, long[] dims)
        {
            // If any dimension selects nothing, there are no combinations at all.
            foreach (var p in positions) if (p.Length == 0) yield break;
            var idx = new int[positions.Length];
            while (true)
            {
                long seq = 0, f = 1;
                for (int d = 0; d < positions.Length; d++) { seq += positions[d][idx[d]] * f; f *= dims[d]; }
                yield return seq;
                int k = 0;
                while (k < positions.Length && ++idx[k] == positions[k].Length) idx[k++] = 0;
                // A carry past the last dimension means every combination has been produced.
                if (k == positions.Length) yield break;
            }
        }
    }

    public abstract partial class Mutable<T, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>The subarray that the indices select; assigning to it writes the positions, growing the array where they lie past its end.</summary>
        public new RetT this[params BaseArray[] indices]
        {
            get => base[indices];
            // Assignment goes through SetRange, so it checks the value count and may grow the
            // array.
            set => SetRange(value, indices);
        }
    }
}
