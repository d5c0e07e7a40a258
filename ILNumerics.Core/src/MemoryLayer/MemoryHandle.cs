using System;
using System.Runtime.InteropServices;

namespace ILNumerics.Core.MemoryLayer
{
    /// <summary>
    /// A buffer of memory on a device.
    /// </summary>
    public abstract partial class MemoryHandle : IDisposable
    {
        /// <summary>Start of the buffer (element 0, not the base offset of a storage).</summary>
        public IntPtr Pointer { get; protected set; }

        /// <summary>Length of the buffer in bytes.</summary>
        public UIntPtr Length { get; protected set; }

        /// <summary>Sets all bytes of the buffer to zero.</summary>
        public abstract void Clear();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>
    /// Unmanaged memory on the host.
    /// </summary>
    public sealed unsafe partial class NativeHostHandle : MemoryHandle
    {
        public NativeHostHandle(ulong lengthBytes, bool clear)
        {
            Length = (UIntPtr)lengthBytes;
            Pointer = (IntPtr)(clear ? NativeMemory.AllocZeroed((nuint)Math.Max(lengthBytes, 1UL)) : NativeMemory.Alloc((nuint)Math.Max(lengthBytes, 1UL)));
        }

        public override void Clear()
        {
            NativeMemory.Clear((void*)Pointer, (nuint)Length);
        }

        protected override void Dispose(bool disposing)
        {
            if (Pointer != IntPtr.Zero)
                NativeMemory.Free((void*)Pointer);
            Pointer = IntPtr.Zero;
        }

        ~NativeHostHandle() { Dispose(false); }
    }

    /// <summary>
    /// Managed memory on the host, for elements that hold references.
    /// </summary>
    public sealed partial class ManagedHostHandle<T> : MemoryHandle
    {
        public ManagedHostHandle(ulong length)
        {
            Data = new T[length];
            Length = (UIntPtr)length;
        }

        public T[] Data { get; }

        public override void Clear()
        {
            System.Array.Clear(Data);
        }
    }
}
