using System.Linq;

namespace ILNumerics.Core.StorageLayer
{
    // What the numpy functions (009) need of a storage: scalars, element access by sequential index, its
    // reference count, buffers of its own, a storage order and assignment to a range.
    public abstract partial class BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>A new storage holding <paramref name="value"/>, of <paramref name="numberOfDimensions"/> dimensions of length 1.</summary>
        public static StorageT Create(T value, uint numberOfDimensions = 2)
        {
            var s = Create(new Size(Enumerable.Repeat(1L, (int)numberOfDimensions).ToArray()));
            s.SetValueSeq(value);
            return s;
        }

        /// <summary>The element at sequential (column major) index <paramref name="idx"/>.</summary>
        public T GetValueSeq(long idx) => GetValue(idx);

        /// <summary>The number of owners of this storage (see <see cref="Retain"/>).</summary>
        public int ReferenceCount => GetReferenceCount();

        /// <summary>Gives this storage buffers of its own on the device, if it shares them with other storages.</summary>
        public void Detach(uint deviceIdx = 0) => DetachBufferSetInplace(deviceIdx);

        /// <summary>Makes the elements lie densely in <paramref name="order"/> (Other: any order), copying them
        /// if they don't or if <paramref name="forceCopy"/> is true.</summary>
        public void EnsureStorageOrder(StorageOrders order, bool forceCopy)
        {
            if (!forceCopy && (order == StorageOrders.Other || order == m_size.StorageOrder)) return;
            Assign3(Copy(order: order));
        }

        /// <summary>Writes <paramref name="value"/> (one element for all, or one per position) to the positions of this
        /// storage that the indices select, as the indexer of the arrays does.</summary>
        public void SetRange(StorageT value, params BaseArray[] indices)
        {
            // An array over a second storage of the same buffers and size: it writes into these elements.
            var target = Create(m_handles, m_size).GetLocalArray();
            target.SetRange(value.GetLocalArray(), indices);
            if (target.Storage.m_handles != m_handles) Assign3(target.Storage);
        }
    }
}
