using System;
using System.Collections.Immutable;
using System.Runtime.ConstrainedExecution;
using System.Security;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;

namespace ILNumerics.Core.Segments.OpenCL {
  /// <summary>
  /// Implements an in device memory buffer for OpenCL devices with unmanaged storage layout.
  /// </summary>  
  [System.Diagnostics.DebuggerDisplay("{ShortDisplay()}")]
  [SecurityCritical]
  public partial class Buffer : MemoryHandle {

    /// <summary>
    /// Marks a buffer whose device site has not been assigned yet. ShortDisplay shows this value as
    /// "no site".
    /// </summary>
    protected const long SITE_PENDING = -1;

    Context m_context;
    /// <summary>
    /// Gets the device context.
    /// </summary>
    public Context Context
    {
      [SecuritySafeCritical]
      get { return m_context; }
      protected set { m_context = value; }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
    public Buffer()
      : base() {
    }

    [SecuritySafeCritical]
    public static Buffer Create(Context context, Device device, MemoryFlags flags, long size) {
      int err = 0;
      // Without a host pointer, flags that ask to use or copy host memory make the native call
      // fail with InvalidHostPointer.
      Buffer buf = CL.clCreateBuffer(context.ID, flags, new IntPtr(size), IntPtr.Zero, ref err);
      // Only the listed error codes throw. Any other non-zero code leaves buf without an exception
      // being raised.
      switch (err) {
        case (int)ErrorCode.InvalidContext:
          throw new System.ArgumentException("Error creating buffer object: invalid context.");
        case (int)ErrorCode.InvalidValue:
          throw new System.ArgumentException("Error creating buffer object: invalid flags.");
        case (int)ErrorCode.InvalidBufferSize:
          throw new System.ArgumentException("Error creating buffer object: the specified size was either 0 or too large.");
        case (int)ErrorCode.InvalidHostPointer:
          throw new System.ArgumentException("Error creating buffer object: make sure to specify a pointer to a valid host region and to set one of the flags 'USE_HOST_PTR' or 'COPY_HOST_PTR'.");
        case (int)ErrorCode.MemoryObjectAllocationFailure:
          throw new System.ArgumentException("Error creating buffer object: memory allocation failure.");
        case (int)ErrorCode.OutOfResources:
          throw new System.ArgumentException("Error creating buffer object: failure to allocate resources required by the OpenCL implementation on the device.");
        case (int)ErrorCode.OutOfHostMemory:
          throw new System.ArgumentException("Error creating buffer object: failure to allocate resources required by the OpenCL implementation on the host.");
      }
      // A new buffer has no pending event and starts with a managed reference count of 0. Callers
      // must add their own reference before calling Release.
      buf.State = null;
      buf.m_referenceCount = 0;
      buf.Context = context;
      buf.Device = device;
      buf.Length = new UIntPtr((ulong)size);
      // The pool's byte accounting is increased here and decreased by the same Length in
      // ReleaseResource, so the two must stay paired.
      device.MemoryPool.RegisterAllocatedBytes(size);
      return buf;
    }

    /// <summary>
    /// Returns the openCL reference count of this buffer.
    /// </summary>
    /// <remarks><para>This should be equal to 1.</para>
    /// <para>If this returns anz other value, subsequent library calls
    /// have an unexpected result. To free a device buffer, use <see cref="Release"/> rather than directly calling the
    /// OpenCL API function.</para>
    /// </remarks>
    public uint CLReferenceCount
    {
      [SecuritySafeCritical]
      get { return GetCLReferenceCount(ID); }
    }

    /// <summary>
    /// Provides a shortened display string for the buffer
    /// </summary>
    /// <remarks>
    /// <para>This contains the type of the buffer, it's size, whether it is valid and the reference count.</para>
    /// </remarks>
    public string ShortDisplay () {
      string state = "";
      // The ID is checked in order: zero means the buffer is disposed, -1 means it has no site
      // yet, and any other value means it is ready or still waiting on its event.
      if (ID == IntPtr.Zero) state = "disposed";
      else if (ID == (IntPtr)(-1)) state = "no site";
      else if (State == null || State.Completed) state = "ready: " + ID;
      else state = "pending";
      return string.Format("{0} Size:{1} {2} Ref:{3}/CL:{4} Ctx:{5}", Type, Size, state, m_referenceCount, CLReferenceCount, Context);
    }

    /// <summary>
    /// Indicates that the handle is no longer needed.
    /// </summary>
    /// <remarks><para>If no further references are registered with this handle, <see cref="MemoryHandle.Cache(MemoryPool{MemoryHandle})"/>
    /// will be called on the memory pool of the device.</para></remarks>
    public override void Release() {
      // When the last reference is released, the buffer is returned to the device pool for reuse
      // instead of having its OpenCL memory freed. Releasing it again would drive the count below
      // zero.
      int count = System.Threading.Interlocked.Decrement(ref m_referenceCount);
      if (count == 0) Cache(Device.MemoryPool);
    }

    [SecurityCritical]
    protected override void ReleaseResource(IntPtr handle) {
      // Length is unregistered before the native release, which keeps the pool totals in step with
      // the registration made in Create.
      Device.MemoryPool.UnRegisterAllocatedBytes((long)Length.ToUInt64());
      CL.clReleaseMemObject(handle);
    }

    [SecurityCritical]
    public override MemoryHandle Clone () {
      throw new NotImplementedException(
        "Cloning a buffer on an OpenCL device is not supported. Use other memory management function, like EnsureBuffer, CopyToHost, CopyFromHost, Copy!");
    }

    [SecurityCritical]
    internal override void Cache(MemoryPool<MemoryHandle> pool) {
      // The pending event is dropped before pooling, so a reused buffer is never waiting on a
      // previous owner's event.
      State = null;
      pool.Free(this);
    }

    [SecurityCritical]
    public override void Clear() {
      throw new NotImplementedException();
    }

    public static void ReleaseState(IntPtr evnt) {
      CL.clReleaseEvent(evnt);
    }
  }
}
