using System;
using System.Runtime.CompilerServices;
using ILNumerics.Core.Arrays;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;

namespace ILNumerics.Core.StorageLayer
{
    /// <summary>
    /// The elements of an array: its memory handles (one per device) and its size.
    /// </summary>
    public abstract partial class BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>
        where LocalT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where InT : Immutable<T, LocalT, InT, OutT, RetT, StorageT>
        where OutT : Mutable<T, LocalT, InT, OutT, RetT, StorageT>
        where RetT : ConcreteRetArray<T, LocalT, InT, OutT, RetT, StorageT>
        where StorageT : BaseStorage<T, LocalT, InT, OutT, RetT, StorageT>, new()
    {
        /// <summary>Size of one element in bytes.</summary>
        public static readonly uint SizeOfT = (uint)Unsafe.SizeOf<T>();

        internal CountableArray m_handles;
        internal Size m_size;

        public Size S => m_size;
        public Size Size => m_size;
        public CountableArray Handles => m_handles;

        /// <summary>A new storage of the given size on the host, its elements zero.</summary>
        public static StorageT Create(Size size)
        {
            var handles = new CountableArray();
            handles[0] = DeviceManager.GetDevice().New<T>((ulong)(size.BaseOffset + extent(size)), clear: true);
            return Create(handles, size);
        }

        /// <summary>A new storage over the given handles.</summary>
        public static StorageT Create(CountableArray handles, Size size)
        {
            return new StorageT { m_handles = handles, m_size = size };
        }

        /// <summary>Number of elements between the first and the last element, both included.</summary>
        static long extent(Size size)
        {
            if (size.NumberOfElements == 0) return 0;
            long last = 0;
            for (int d = 0; d < size.NumberOfDimensions; d++)
                last += (size[d] - 1) * Math.Abs(size.GetStride(d));
            return last + 1;
        }

        /// <summary>Offset in elements of the element at sequential (column-major) index <paramref name="idx"/>.</summary>
        internal long SeqOffset(long idx) => m_size.BaseOffset + Indexing.SeqOffset(m_size, idx);

        /// <summary>The element at sequential (column-major) index <paramref name="idx"/>.</summary>
        public T GetValue(long idx) => ReadAt(SeqOffset(idx));

        /// <summary>Sets the element at sequential (column-major) index <paramref name="idx"/>.</summary>
        public void SetValueSeq(T value, long idx = 0) => WriteAt(SeqOffset(idx), value);

        /// <summary>A new return array over this storage.</summary>
        public RetT RetArray => CreateArray<RetT>();

        /// <summary>A new local array over this storage.</summary>
        public LocalT GetLocalArray() => CreateArray<LocalT>();

        /// <summary>A new array of type A (one of this family's array types) over this storage.</summary>
        internal A CreateArray<A>() where A : ConcreteArray<T, LocalT, InT, OutT, RetT, StorageT>
        {
            var array = (A)Activator.CreateInstance(typeof(A), nonPublic: true);
            array.m_storage = (StorageT)this;
            return array;
        }

        /// <summary>Sets the first element and returns this storage.</summary>
        public StorageT SetValue(T value)
        {
            SetValueSeq(value);
            return (StorageT)this;
        }

        /// <summary>Makes this storage hold the buffers and size of <paramref name="source"/>. The flags are
        /// the callers' form; a storage assigned to itself is left as it is.</summary>
        public void Assign(StorageT source, bool release = true, bool detach = false, bool ensureOrder = false)
        {
            if (ReferenceEquals(source, this)) return;
            m_handles = source.m_handles;
            m_size = source.m_size;
        }
    }

    /// <summary>
    /// Storage of numeric arrays.
    /// </summary>
    public partial class Storage<T> : BaseStorage<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>>
    {
        public Storage() { }
    }

    /// <summary>
    /// Storage of logical arrays (one byte per element, 0 or 1).
    /// </summary>
    public partial class LogicalStorage : BaseStorage<bool, Logical, InLogical, OutLogical, RetLogical, LogicalStorage>
    {
        public LogicalStorage() { }
    }

    /// <summary>
    /// The memory handles of one storage, one slot per device.
    /// </summary>
    public sealed partial class CountableArray
    {
        readonly MemoryHandle[] m_handles = new MemoryHandle[DeviceManager.GetDeviceCount()];

        public MemoryHandle this[int device]
        {
            get => m_handles[device];
            set => m_handles[device] = value;
        }

        public MemoryHandle this[uint device] => m_handles[device];

        public MemoryHandle this[Locations location] => m_handles[(int)location];
    }

    /// <summary>
    /// Slots of <see cref="CountableArray"/>.
    /// </summary>
    public enum Locations
    {
        /// <summary>Host memory.</summary>
        Native = 0
    }
}
