using System;

namespace ILNumerics.Core.Arrays
{
    // What the numpy functions (009) need of the arrays.
    public abstract partial class ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>The number of owners of this array's storage.</summary>
        public int ReferenceCount => m_storage.ReferenceCount;

        /// <summary>The elements, read in <paramref name="order"/>, as a vector of length <paramref name="d0"/>
        /// (-1: all elements) whose elements lie in that order.</summary>
        public RetT Reshape(long d0, StorageOrders order)
        {
            if (d0 == -1) d0 = S.NumberOfElements;
            if (d0 != S.NumberOfElements) throw new ArgumentException("reshape must keep the number of elements");
            return Create<RetT>(m_storage.Copy(new Size(d0), order));
        }
    }

    public abstract partial class ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>Gives back the storage of this returned array once it has been used; buffers that another
        /// array shares stay with it.</summary>
        public void Release()
        {
            m_storage.Release();
        }
    }
}
