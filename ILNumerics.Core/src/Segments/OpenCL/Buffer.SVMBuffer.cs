using System;
using System.Security;
using ILNumerics.Core.MemoryLayer;

namespace ILNumerics.Core.Segments.OpenCL {

    public partial class Buffer {

        /// <summary>The OpenCL memory object.</summary>
        IntPtr m_id;

        /// <summary>The OpenCL memory object (cl_mem) of this buffer.</summary>
        public override IntPtr ID => m_id;

        internal void SetID(IntPtr id) {
            m_id = id;
        }

        /// <summary>The reference count that OpenCL keeps for the memory object <paramref name="id"/>.</summary>
        [SecuritySafeCritical]
        public static unsafe uint GetCLReferenceCount(IntPtr id) {
            uint count = 0;
            IntPtr size = IntPtr.Zero;
            CL.clGetMemObjectInfo(id, (uint)MemoryInfoNames.REFERENCE_COUNT, (IntPtr)sizeof(uint), (IntPtr)(&count), ref size);
            return count;
        }
    }

    /// <summary>
    /// A buffer of an OpenCL device over memory of the host (CL_MEM_USE_HOST_PTR): device and host share the
    /// memory of a <see cref="NativeHostHandle"/>, which the buffer holds (retains) while it lives.
    /// </summary>
    [SecurityCritical]
    public sealed class SVMBuffer : Buffer {

        NativeHostHandle m_hostHandle;

        /// <summary>The host memory that the buffer uses.</summary>
        public NativeHostHandle HostHandle => m_hostHandle;

        /// <summary>
        /// A buffer of <paramref name="size"/> bytes on <paramref name="device"/> over the memory of <paramref name="hostHandle"/>,
        /// with one reference, the caller's.
        /// </summary>
        [SecuritySafeCritical]
        public static SVMBuffer Create(Context context, CLDevice device, MemoryFlags flags, long size, NativeHostHandle hostHandle) {
            var ret = CreateUnowned(context, device, flags, size, hostHandle);
            ret.Retain();
            return ret;
        }

        /// <summary>As <see cref="Create"/>, without references (as memory pools hand out new buffers).</summary>
        [SecuritySafeCritical]
        internal static SVMBuffer CreateUnowned(Context context, CLDevice device, MemoryFlags flags, long size, NativeHostHandle hostHandle) {
            int err = 0;
            IntPtr id = CL.clCreateBufferNative(context.ID, flags, new IntPtr(size), hostHandle.Pointer, ref err);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error creating a buffer over host memory ({(ErrorCode)err}).");
            }
            var buf = new SVMBuffer();
            buf.SetID(id);
            buf.Context = context;
            buf.Device = device;
            buf.Length = new UIntPtr((ulong)size);
            buf.Pointer = hostHandle.Pointer;
            hostHandle.Retain();
            buf.m_hostHandle = hostHandle;
            device.MemoryPool.RegisterAllocatedBytes(size);
            return buf;
        }

        [SecurityCritical]
        protected override void ReleaseResource(IntPtr handle) {
            base.ReleaseResource(handle);
            m_hostHandle?.Release();
            m_hostHandle = null;
        }

        /// <summary>
        /// A buffer over host memory is freed, not pooled: its host memory belongs to its storage.
        /// </summary>
        [SecurityCritical]
        internal override void Cache(MemoryPool<MemoryHandle> pool) {
            State = null;
            ReleaseResource(ID);
        }
    }
}
