using System;
using System.Collections;
using System.Collections.Generic;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics
{
    public abstract partial class BaseArray : IDisposable
    {
        /// <summary>Dimensions of the array.</summary>
        public abstract Size Size { get; }

        /// <summary>Dimensions of the array (short form of <see cref="Size"/>).</summary>
        public Size S => Size;

        public bool IsEmpty => Size.NumberOfElements == 0;

        public bool IsScalar => Size.NumberOfElements == 1;

        /// <summary>True for a matrix with one row or one column (a scalar included).</summary>
        public bool IsVector => Size.NumberOfDimensions == 2 && (Size[0] == 1 || Size[1] == 1) && !IsEmpty;

        public bool IsRowVector => Size.NumberOfDimensions == 2 && Size[0] == 1 && !IsEmpty;

        public bool IsColumnVector => Size.NumberOfDimensions == 2 && Size[1] == 1 && !IsEmpty;

        /// <summary>Length of the longest dimension; 0 for an empty array.</summary>
        public long Length
        {
            get
            {
                if (IsEmpty) return 0;
                long l = 0;
                for (int d = 0; d < Size.NumberOfDimensions; d++) l = Math.Max(l, Size[d]);
                return l;
            }
        }

        public virtual void Dispose() { }
    }

    public abstract partial class BaseArray<T> : BaseArray, IEnumerable<T>
    {
        /// <summary>The element at sequential (column major) index <paramref name="i"/>.</summary>
        internal abstract T GetSeq(long i);

        public IEnumerator<T> GetEnumerator()
        {
            for (long i = 0, n = Size.NumberOfElements; i < n; i++)
                yield return GetSeq(i);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The first element.</summary>
        public static explicit operator T(BaseArray<T> A) => A.GetSeq(0);
    }
}

namespace ILNumerics.Core.Arrays
{
    public abstract partial class ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT>
    {
        public override Size Size => m_storage.S;

        internal override ElementT GetSeq(long i) => m_storage.GetValue(i);

        /// <summary>The storage of this array, with buffers of its own, so that it may be written.</summary>
        internal StorageT WritableStorage()
        {
            m_storage.DetachBufferSetInplace(0);
            return m_storage;
        }

        /// <summary>A new storage for another array, sharing this array's buffers until one of them writes.</summary>
        internal StorageT Share() => BaseStorage<ElementT, LocalT, InT, OutT, RetT, StorageT>.Create(m_storage);

        internal static A Create<A>(StorageT storage) where A : ConcreteArray<ElementT, LocalT, InT, OutT, RetT, StorageT>
        {
            return storage.CreateArray<A>();
        }

        /// <summary>The transpose (dimensions 0 and 1 swapped) of a matrix.</summary>
        public RetT T
        {
            get
            {
                if (S.NumberOfDimensions > 2) throw new InvalidOperationException("transpose is defined for matrices only");
                var swapped = new Size(S.BaseOffset, new[] { S[1], S[0] }, new[] { S.GetStride(1), S.GetStride(0) });
                var view = BaseStorage<ElementT, LocalT, InT, OutT, RetT, StorageT>.Create(m_storage.Handles, swapped);
                return Create<RetT>(view.Copy());
            }
        }

        /// <summary>The dimension lengths, as a row vector.</summary>
        public RetArray<long> shape
        {
            get
            {
                var s = Storage<long>.Create(new Size(1, S.NumberOfDimensions));
                for (int d = 0; d < S.NumberOfDimensions; d++) s.SetValueSeq(S[d], d);
                return s.RetArray;
            }
        }

        /// <summary>A copy of this array.</summary>
        public RetT C => Create<RetT>(m_storage.Copy());

        /// <summary>The element at the given indices (one index per dimension; a last index counts through the trailing dimensions).</summary>
        public ElementT GetValue(params long[] indices) => m_storage.ReadAt(Indexing.Offset(S, indices));

        public void SetValue(ElementT value, params long[] indices)
        {
            WritableStorage().WriteAt(Indexing.Offset(S, indices), value);
        }

        /// <summary>The same elements, in column major order, with the given dimensions.</summary>
        public RetT Reshape(params long[] dims)
        {
            long n = 1;
            foreach (var d in dims) n *= d;
            if (n != S.NumberOfElements) throw new ArgumentException("reshape must keep the number of elements");
            return Create<RetT>(m_storage.Copy(new Size(dims)));
        }

        /// <summary>A pointer to the elements in host memory, dense in the given order, that stays valid while
        /// this array holds its storage. Writing through it changes this array.</summary>
        public IntPtr GetHostPointerForWrite(StorageOrders order = StorageOrders.ColumnMajor)
        {
            if (S.StorageOrder != order || S.BaseOffset != 0)
                m_storage = m_storage.Copy(order: order);
            return WritableStorage().Handles[0].Pointer;
        }

        /// <summary>A pointer to the elements in host memory, dense in the given order.</summary>
        public IntPtr GetHostPointerForRead(StorageOrders order = StorageOrders.ColumnMajor)
        {
            if (S.StorageOrder != order || S.BaseOffset != 0)
                m_storage = m_storage.Copy(order: order);
            return m_storage.Handles[0].Pointer;
        }

        public override string ToString()
            => m_storage.ToString(ILNumerics.Settings.ToStringMaxNumberElementsPerDimension, ILNumerics.Settings.ToStringMaxNumberElements, ILNumerics.Settings.DefaultStorageOrder).ToString();
    }

    public abstract partial class Mutable<T, LocalT, InT, OutT, RetT, StorageT>
    {
        /// <summary>Replaces the content of this array with that of <paramref name="value"/>.</summary>
        public InT a
        {
            set => AssignFrom(value.Share());
        }

        internal virtual void AssignFrom(StorageT storage)
        {
            m_storage = storage;
        }
    }
}
