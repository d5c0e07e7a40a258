using System;
using System.Collections.Generic;

namespace ILNumerics
{
    /// <summary>
    /// Dimensions, strides (in elements) and base offset (in elements) of an array's storage.
    /// </summary>
    public sealed partial class Size
    {
        long[] m_dims;
        long[] m_strides;

        /// <summary>Dense column-major size of the given dimension lengths (at least two dimensions).</summary>
        public Size(params long[] dims) : this(0, dims, null) { }

        /// <summary>Size with the given base offset and strides; null strides mean dense column-major.</summary>
        public Size(long baseOffset, long[] dims, long[] strides)
        {
            int n = Math.Max(dims.Length, 2);
            m_dims = new long[n];
            m_strides = new long[n];
            long dense = 1;
            for (int d = 0; d < n; d++)
            {
                m_dims[d] = d < dims.Length ? dims[d] : 1;
                m_strides[d] = strides != null && d < strides.Length ? strides[d] : dense;
                dense *= m_dims[d];
            }
            BaseOffset = baseOffset;
        }

        /// <summary>Offset of the first element, in elements.</summary>
        public long BaseOffset { get; internal set; }

        public uint NumberOfDimensions => (uint)m_dims.Length;

        /// <summary>Length of dimension <paramref name="d"/>; trailing dimensions are 1.</summary>
        public long this[int d] => d < m_dims.Length ? m_dims[d] : 1;

        /// <summary>Distance in elements between neighbours along dimension <paramref name="d"/>.</summary>
        public long GetStride(int d) => d < m_strides.Length ? m_strides[d] : NumberOfElements;

        public long NumberOfElements
        {
            get
            {
                long n = 1;
                foreach (var l in m_dims) n *= l;
                return n;
            }
        }

        /// <summary>The order in which the elements lie densely in memory, or Other.</summary>
        public StorageOrders StorageOrder
        {
            get
            {
                if (isDense(0, 1)) return StorageOrders.ColumnMajor;
                if (isDense(m_dims.Length - 1, -1)) return StorageOrders.RowMajor;
                return StorageOrders.Other;
            }
        }

        bool isDense(int first, int step)
        {
            long dense = 1;
            for (int d = first; d >= 0 && d < m_dims.Length; d += step)
            {
                if (m_dims[d] > 1 && m_strides[d] != dense) return false;
                dense *= m_dims[d];
            }
            return true;
        }

        /// <summary>Absolute offsets (base offset included) of all elements, the first dimension running fastest
        /// for column-major order and the last one for row-major order.</summary>
        internal IEnumerable<long> Iterate(StorageOrders order)
        {
            long count = NumberOfElements;
            if (count == 0) yield break;
            int n = m_dims.Length;
            var idx = new long[n];
            long pos = BaseOffset;
            bool rowMajor = order == StorageOrders.RowMajor;
            for (long i = 0; i < count; i++)
            {
                yield return pos;
                for (int k = 0; k < n; k++)
                {
                    int d = rowMajor ? n - 1 - k : k;
                    if (++idx[d] < m_dims[d]) { pos += m_strides[d]; break; }
                    pos -= (m_dims[d] - 1) * m_strides[d];
                    idx[d] = 0;
                }
            }
        }

        public override string ToString() => "[" + string.Join("x", m_dims) + "]";
    }
}
