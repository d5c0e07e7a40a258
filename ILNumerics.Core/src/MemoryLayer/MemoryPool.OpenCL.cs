using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Segments.OpenCL;

namespace ILNumerics.Core.MemoryLayer
{
    /// <summary>
    /// Kinds of memory that a <see cref="DeviceMemoryPool"/> allocates.
    /// </summary>
    public enum MemoryTypes
    {
        /// <summary>Memory of the device only (read and written by kernels).</summary>
        Device
    }

    /// <summary>
    /// The pool of an OpenCL device with memory of its own: hands out buffers allocated on the device.
    /// </summary>
    public sealed class DeviceMemoryPool : MemoryPool<MemoryHandle>
    {
        public DeviceMemoryPool(Device device, MemoryTypes type) : base(device)
        {
            Type = type;
        }

        public MemoryTypes Type { get; }

        protected override MemoryHandle CreateHandle(ulong bytes, bool clear)
        {
            var device = (CLDevice)Device;
            var handle = Buffer.Create(device.Context, device, MemoryFlags.READ_WRITE, (long)bytes);
            if (clear) handle.Clear();
            return handle;
        }
    }

    /// <summary>
    /// The pool of an OpenCL device that shares the memory of the host: hands out buffers over host memory
    /// (<see cref="SVMBuffer"/>), which the pool takes from <see cref="HostPool"/>.
    /// </summary>
    public sealed class CLSharedMemoryPool : MemoryPool<MemoryHandle>
    {
        readonly MemoryPool<MemoryHandle> m_hostPool;

        /// <param name="hostPool">The pool of the host memory; null: the pool of the host device.</param>
        public CLSharedMemoryPool(Device device, MemoryPool<MemoryHandle> hostPool) : base(device)
        {
            m_hostPool = hostPool;
        }

        public MemoryPool<MemoryHandle> HostPool => m_hostPool ?? DeviceManager.GetDevice(0).MemoryPool;

        protected override MemoryHandle CreateHandle(ulong bytes, bool clear)
        {
            var device = (CLDevice)Device;
            var host = (NativeHostHandle)HostPool.New(bytes, clear);
            return SVMBuffer.CreateUnowned(device.Context, device, MemoryFlags.READ_WRITE | MemoryFlags.USE_HOST_PTR, (long)bytes, host);
        }
    }
}
