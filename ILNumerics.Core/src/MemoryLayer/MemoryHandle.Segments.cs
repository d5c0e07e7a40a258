using System;
using System.Collections.Concurrent;
using System.Threading;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Segments;

namespace ILNumerics.Core.MemoryLayer
{
    public abstract partial class MemoryHandle : IStateful
    {
        /// <summary>Number of owners; the last <see cref="Release"/> gives the buffer back to the pool of its device.</summary>
        protected int m_referenceCount;
        AwaiterBase m_state;

        /// <summary>The awaiter that still writes into this buffer, or null.</summary>
        public AwaiterBase State { get => m_state; set => m_state = value; }

        /// <summary>The device that holds this buffer.</summary>
        public Device Device { get; protected internal set; }

        /// <summary>The identifier of the buffer on its device (host buffers: their address).</summary>
        public virtual IntPtr ID => Pointer;

        /// <summary>True, if the buffer does not exist (any more).</summary>
        public virtual bool IsInvalid => ID == IntPtr.Zero;

        /// <summary>Name of the kind of buffer, for display.</summary>
        public virtual string Type => GetType().Name;

        /// <summary>Length in bytes.</summary>
        public ulong Size => Length.ToUInt64();

        public int ReferenceCount => Volatile.Read(ref m_referenceCount);

        /// <summary>Adds an owner; <paramref name="writing"/> tells whether the owner writes into the buffer.</summary>
        public void Retain(bool writing = false)
        {
            Interlocked.Increment(ref m_referenceCount);
        }

        /// <summary>Drops an owner; the last one gives the buffer back to its device's pool (or frees it).</summary>
        public virtual void Release()
        {
            if (Interlocked.Decrement(ref m_referenceCount) == 0)
            {
                var pool = Device?.MemoryPool;
                if (pool != null) Cache(pool);
                else ReleaseResource(ID);
            }
        }

        /// <summary>Frees the buffer.</summary>
        protected virtual void ReleaseResource(IntPtr handle)
        {
            Dispose();
        }

        internal void Free()
        {
            ReleaseResource(ID);
        }

        /// <summary>Gives this buffer back to <paramref name="pool"/>.</summary>
        internal virtual void Cache(MemoryPool<MemoryHandle> pool)
        {
            State = null;
            pool.Free(this);
        }

        /// <summary>A new buffer of the same length and content.</summary>
        public abstract MemoryHandle Clone();

        public AwaiterBase GetStateRetained() => AwaiterBase.GetStateRetained(ref m_state);

        public AwaiterBase SetEvent(AwaiterBase newValue, AwaiterBase expected) => AwaiterBase.SetEvent(newValue, expected, ref m_state);
    }

    public sealed unsafe partial class NativeHostHandle
    {
        /// <summary>Address of the buffer, without waiting for pending writers.</summary>
        public IntPtr GetPointerUnsafe() => Pointer;

        public string ShortDisplay()
        {
            string state = Pointer == IntPtr.Zero ? "disposed" : (State == null || State.Completed) ? "ready" : "pending";
            return $"{Type} Size:{Size} {state} Ref:{m_referenceCount} @{Pointer}";
        }

        public override MemoryHandle Clone()
        {
            var ret = new NativeHostHandle(Size, false) { Device = Device };
            System.Buffer.MemoryCopy((void*)Pointer, (void*)ret.Pointer, Size, Size);
            return ret;
        }
    }

    public sealed partial class ManagedHostHandle<T>
    {
        public override MemoryHandle Clone()
        {
            var ret = new ManagedHostHandle<T>((ulong)Data.LongLength) { Device = Device };
            System.Array.Copy(Data, ret.Data, Data.LongLength);
            return ret;
        }
    }

    /// <summary>
    /// The buffers of a device: hands out buffers of a given length in bytes, reusing buffers of that
    /// length given back before.
    /// </summary>
    public abstract class MemoryPool<T> where T : MemoryHandle
    {
        /// <summary>Most free buffers kept per length.</summary>
        const int MaxFreePerLength = 16;

        readonly ConcurrentDictionary<ulong, ConcurrentBag<T>> m_free = new ConcurrentDictionary<ulong, ConcurrentBag<T>>();
        long m_allocatedBytes;

        protected MemoryPool(Device device)
        {
            Device = device;
        }

        public Device Device { get; }

        /// <summary>Bytes allocated on the device through this pool and not freed.</summary>
        public long AllocatedBytes => Interlocked.Read(ref m_allocatedBytes);

        /// <summary>Allocates a new buffer of <paramref name="bytes"/> bytes on the device.</summary>
        protected abstract T CreateHandle(ulong bytes, bool clear);

        /// <summary>A buffer of <paramref name="bytes"/> bytes without owner, its bytes zero if <paramref name="clear"/> is true.</summary>
        public T New(ulong bytes, bool clear = false, PoolSizePolicy policy = PoolSizePolicy.Regular)
        {
            if (m_free.TryGetValue(bytes, out var bag) && bag.TryTake(out var handle))
            {
                if (clear) handle.Clear();
            }
            else
            {
                handle = CreateHandle(bytes, clear);
                handle.Device = Device;
            }
            handle.State = null;
            return handle;
        }

        /// <summary>Takes back a buffer that has no owner any more.</summary>
        public void Free(T handle)
        {
            var bag = m_free.GetOrAdd(handle.Size, l => new ConcurrentBag<T>());
            if (bag.Count < MaxFreePerLength)
                bag.Add(handle);
            else
                handle.Free();
        }

        public void RegisterAllocatedBytes(long bytes) => Interlocked.Add(ref m_allocatedBytes, bytes);

        public void UnRegisterAllocatedBytes(long bytes) => Interlocked.Add(ref m_allocatedBytes, -bytes);
    }

    /// <summary>
    /// The pool of the host: unmanaged memory of the process.
    /// </summary>
    public sealed class HostMemoryPool : MemoryPool<MemoryHandle>
    {
        public HostMemoryPool(Device device) : base(device) { }

        protected override MemoryHandle CreateHandle(ulong bytes, bool clear)
        {
            return new NativeHostHandle(bytes, clear);
        }
    }
}
