using System;
using System.Linq;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    // What the numpy functions (009) need of a size: sequential indices from indices per dimension, and
    // changes of the dimensions in place (resize, squeeze).
    public sealed partial class Size
    {
        /// <summary>The sequential (column major) index of the element at the given indices, one per dimension;
        /// the last index counts through the trailing dimensions.</summary>
        public long GetSeqIndex(params long[] indices)
        {
            var dims = Indexing.Dims(this, indices.Length);
            long seq = 0, f = 1;
            for (int d = 0; d < indices.Length; d++)
            {
                if (indices[d] < 0 || indices[d] >= dims[d]) throw new IndexOutOfRangeException($"index {indices[d]} is out of range for dimension {d} of length {dims[d]}");
                seq += indices[d] * f;
                f *= dims[d];
            }
            return seq;
        }

        /// <summary>The sequential index <paramref name="index"/> as numpy takes it: a negative one counts from the end.</summary>
        public long GetSeqIndex_NP(long index)
        {
            long n = NumberOfElements;
            if (index < 0) index += n;
            if (index < 0 || index >= n) throw new IndexOutOfRangeException($"index {index} is out of range for {n} elements");
            return index;
        }

        /// <summary>Makes this a scalar size with <paramref name="numberOfDimensions"/> dimensions of length 1.</summary>
        public void SetScalar(long baseOffset, uint numberOfDimensions)
        {
            set(new Size(baseOffset, Enumerable.Repeat(1L, (int)numberOfDimensions).ToArray(), null));
        }

        /// <summary>Gives this size the dimension lengths <paramref name="dims"/>, dense in the given order; the base offset stays.</summary>
        public void SetAll(InArray<long> dims, StorageOrders order)
        {
            var dense = Dense(dims.ToArray(), order);
            set(new Size(BaseOffset, dense.m_dims, dense.m_strides));
        }

        /// <summary>Removes dimension <paramref name="dim"/>, which must have length 1; a dimension past the last one is left as it is.</summary>
        public void RemoveDimension(uint dim)
        {
            if (dim >= NumberOfDimensions) return;
            if (m_dims[dim] != 1) throw new ArgumentException($"dimension {dim} has length {m_dims[dim]}; only dimensions of length 1 can be removed");
            set(new Size(BaseOffset, m_dims.Where((_, d) => d != dim).ToArray(), m_strides.Where((_, d) => d != dim).ToArray()));
        }

        void set(Size s)
        {
            m_dims = s.m_dims;
            m_strides = s.m_strides;
            BaseOffset = s.BaseOffset;
            m_bsd = null;
        }
    }
}
