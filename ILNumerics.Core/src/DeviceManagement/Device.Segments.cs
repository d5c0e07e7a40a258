using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.Segments;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics.Core.DeviceManagement
{
    public abstract partial class Device
    {
        protected readonly Func<Device, MemoryPool<MemoryHandle>> m_poolFactoryFunc;

        /// <summary>The memory pools of all devices.</summary>
        protected static readonly List<MemoryPool<MemoryHandle>> m_memoryPools = new List<MemoryPool<MemoryHandle>>();

        protected uint m_maxComputeUnits;

        /// <summary>A device of the API <paramref name="apiName"/> whose memory pool <paramref name="poolFactory"/> creates.</summary>
        protected Device(string apiName, Func<Device, MemoryPool<MemoryHandle>> poolFactory)
        {
            ApiName = apiName;
            m_poolFactoryFunc = poolFactory;
        }

        /// <summary>The API that runs kernels on this device.</summary>
        public string ApiName { get; }

        /// <summary>Position of this device in <see cref="DeviceManager.GetDevices"/> and in the slots of <see cref="CountableArray"/>.</summary>
        public int Index { get; internal set; }

        /// <summary>Estimated time until the device is free, in milliseconds.</summary>
        public virtual long Eta { get; protected set; }

        public virtual string Name => ApiName;

        public abstract MemoryPool<MemoryHandle> MemoryPool { get; }

        public abstract DeviceTypes DeviceType { get; }

        /// <summary>True, if the device shares the memory of the host.</summary>
        public virtual bool IsSVM { get; internal set; }

        /// <summary>Cost factor of an element of the first parameters (up to the first output).</summary>
        public double LA { get; set; } = 1.0;

        /// <summary>Cost factor of an element of the further parameters.</summary>
        public double SA { get; set; } = 1.0;

        public uint MaxComputeUnits => GetMaxComputeUnits();

        protected virtual uint GetMaxComputeUnits() => m_maxComputeUnits;

        /// <summary>Estimated number of simple operations that the device runs at once.</summary>
        internal virtual long GetMaxOPS<T>() => MaxComputeUnits * GetVectorWidth<T>();

        /// <summary>Number of elements of T that the device processes in one vector operation.</summary>
        public virtual uint GetVectorWidth<T>() => (uint)Math.Max(1, System.Numerics.Vector<byte>.Count / Unsafe.SizeOf<T>());

        /// <summary>
        /// Chooses the execution parameters that <paramref name="context"/> does not fix yet: vectorizing along
        /// the first working dimension with the device's vector width, no unrolling, and work items of
        /// <see cref="Segment.MinThreadingChunkSize"/> elements.
        /// </summary>
        internal virtual void DetermineExecutionParameters<T, ApiT>(Segment<ApiT> segment, ExecutionContext context)
        {
            context.VDim ??= 0;
            context.VLen ??= GetVectorWidth<T>();
            context.UDim ??= 0;
            context.ULen ??= 1;
            context.WDim0ExecChunkLength ??= Segment.MinThreadingChunkSize;
        }

        /// <summary>Makes the kernel of <paramref name="segment"/> ready to run on this device.</summary>
        public abstract PreparedExecutionPath prepareDevice(Segment segment, ExecutionContext context);

        /// <summary>Allocates <paramref name="n"/> elements of T into the slot of this device in <paramref name="handles"/>.</summary>
        public MemoryHandle New<T>(ulong n, CountableArray handles, PoolSizePolicy policy)
        {
            var handle = New<T>(n, false, policy);
            handles.SetOrReplace(Index, handle);
            handles.CurrentDeviceIdx = Index;
            return handle;
        }

        /// <summary>Makes sure that <paramref name="array"/> holds a current buffer on this device.</summary>
        public abstract void EnsureBuffer(CountableArray array);

        public abstract void Copy(MemoryHandle sourceHandle, MemoryHandle destHandle, IntPtr offset, IntPtr length);
        public abstract void CopyToHost(MemoryHandle deviceHandle, MemoryHandle hostHandle, IntPtr offset, IntPtr length);
        public abstract void CopyFromHost(MemoryHandle hostHandle, MemoryHandle deviceHandle, IntPtr offset, IntPtr length);

        internal virtual Enqueuer<T> CreateEnqueuer<T>() => new Enqueuer<T>(this);

        /// <summary>Sets the cost factors <see cref="LA"/> and <see cref="SA"/> of the device.</summary>
        protected abstract void InitializeCosts();
    }

    /// <summary>
    /// Hands work on elements of T to one device.
    /// </summary>
    public class Enqueuer<T>
    {
        public Enqueuer(Device device) { Device = device; }

        public Device Device { get; }
    }

    public sealed partial class HostDevice
    {
        readonly MemoryPool<MemoryHandle> m_memoryPool;

        public HostDevice() : base("CLR", d => new HostMemoryPool(d))
        {
            m_memoryPool = m_poolFactoryFunc(this);
            lock (m_memoryPools) m_memoryPools.Add(m_memoryPool);
            m_maxComputeUnits = (uint)Environment.ProcessorCount;
            IsSVM = true;
            InitializeCosts();
        }

        public override string Name => "Host";

        public override MemoryPool<MemoryHandle> MemoryPool => m_memoryPool;

        public override DeviceTypes DeviceType => DeviceTypes.Host;

        /// <summary>Compiles the CPU kernel of <paramref name="segment"/> (see <see cref="CLRKernelBase{StructT, RunT}"/>).</summary>
        public override PreparedExecutionPath prepareDevice(Segment segment, ExecutionContext context)
        {
            return new CLRExecPath(this, segment, segment.GetCLRKernelInstance(context.BuildKernel, context), context);
        }

        public override void EnsureBuffer(CountableArray array)
        {
            if (!array.IsOnDevice(Index))
            {
                var source = array[(uint)array.CurrentDeviceIdx];
                // a buffer of an OpenCL device over host memory hands over its host memory
                MemoryHandle host = (source as Segments.OpenCL.SVMBuffer)?.HostHandle;
                if (host == null)
                {
                    host = MemoryPool.New(source.Size);
                    DeviceManager.GetDevice((uint)array.CurrentDeviceIdx).CopyToHost(source, host, IntPtr.Zero, (IntPtr)(long)source.Size);
                }
                array.SetOrReplace(Index, host);
            }
            array.CurrentDeviceIdx = Index;
        }

        public override unsafe void Copy(MemoryHandle sourceHandle, MemoryHandle destHandle, IntPtr offset, IntPtr length)
        {
            System.Buffer.MemoryCopy((byte*)sourceHandle.Pointer + (long)offset, (byte*)destHandle.Pointer + (long)offset,
                (long)destHandle.Size - (long)offset, (long)length);
        }

        public override void CopyToHost(MemoryHandle deviceHandle, MemoryHandle hostHandle, IntPtr offset, IntPtr length)
        {
            Copy(deviceHandle, hostHandle, offset, length);
        }

        public override void CopyFromHost(MemoryHandle hostHandle, MemoryHandle deviceHandle, IntPtr offset, IntPtr length)
        {
            Copy(hostHandle, deviceHandle, offset, length);
        }

        protected override void InitializeCosts()
        {
            LA = 1.0;
            SA = 1.0;
        }
    }

    public static partial class DeviceManager
    {
        /// <summary>All devices; device 0 is the host.</summary>
        public static Device[] GetDevices() => s_devices;

        public static int GetDeviceCount() => s_devices.Length;
    }
}

namespace ILNumerics
{
    /// <summary>
    /// Kinds of devices; the OpenCL kinds have OpenCL's bits.
    /// </summary>
    [Flags]
    public enum DeviceTypes : ulong
    {
        DEVICETYPE_CPU = 2,
        DEVICETYPE_GPU = 4,
        DEVICETYPE_ACCELERATOR = 8,
        /// <summary>The host, running CPU kernels of the CLR.</summary>
        Host = 0x20,
        CPU = DEVICETYPE_CPU,
        GPU = DEVICETYPE_GPU,
        ALL = 0xFFFFFFFF
    }
}

namespace ILNumerics.Core.StorageLayer
{
    using System.Threading;
    using ILNumerics.Core.DeviceManagement;

    public sealed partial class CountableArray
    {
        int m_referenceCount = 1;

        /// <summary>A new array of handles with one owner (the caller).</summary>
        public static CountableArray Create() => new CountableArray();

        int? m_currentDeviceIdx;

        /// <summary>Index of the device that holds the current content (by default the first slot holding a buffer), or -1 if none does.</summary>
        public int CurrentDeviceIdx
        {
            get
            {
                if (m_currentDeviceIdx.HasValue) return m_currentDeviceIdx.Value;
                return System.Array.FindIndex(m_handles, h => h != null);
            }
            set => m_currentDeviceIdx = value;
        }

        public int ReferenceCount => Volatile.Read(ref m_referenceCount);

        public bool IsOnDevice(int device) => device < m_handles.Length && m_handles[device] != null;

        /// <summary>True, if a buffer is on <paramref name="device"/> and no awaiter writes into it any more.</summary>
        public bool IsReadyOnDevice(int device)
        {
            if (!IsOnDevice(device)) return false;
            var state = m_handles[device].State;
            return state == null || state.Completed;
        }

        /// <summary>Puts <paramref name="handle"/> (retained) into the slot of <paramref name="device"/>, releasing the one there.</summary>
        public void SetOrReplace(int device, MemoryHandle handle)
        {
            handle?.Retain();
            var old = Interlocked.Exchange(ref m_handles[device], handle);
            old?.Release();
            if (CurrentDeviceIdx < 0) CurrentDeviceIdx = device;
        }

        public void Retain() => Interlocked.Increment(ref m_referenceCount);

        /// <summary>Drops an owner; the last one releases the buffers.</summary>
        public void Release()
        {
            if (Interlocked.Decrement(ref m_referenceCount) == 0)
            {
                for (int i = 0; i < m_handles.Length; i++)
                    Interlocked.Exchange(ref m_handles[i], null)?.Release();
            }
        }
    }
}
