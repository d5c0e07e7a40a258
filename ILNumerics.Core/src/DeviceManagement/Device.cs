using System;
using System.Runtime.CompilerServices;
using ILNumerics.Core.MemoryLayer;

namespace ILNumerics.Core.DeviceManagement
{
    /// <summary>
    /// How a buffer is taken from a device's memory pool.
    /// </summary>
    public enum PoolSizePolicy
    {
        Regular,
        Segment
    }

    /// <summary>
    /// A device that holds memory and runs kernels.
    /// </summary>
    public abstract partial class Device
    {
        /// <summary>Allocates a buffer for <paramref name="n"/> elements of T.</summary>
        public abstract MemoryHandle New<T>(ulong n, bool clear = false, PoolSizePolicy policy = PoolSizePolicy.Regular);
    }

    /// <summary>
    /// The host: its memory is the process's memory.
    /// </summary>
    public sealed partial class HostDevice : Device
    {
        public override MemoryHandle New<T>(ulong n, bool clear = false, PoolSizePolicy policy = PoolSizePolicy.Regular)
        {
            if (RuntimeHelpers.IsReferenceOrContainsReferences<T>())
                return new ManagedHostHandle<T>(n);
            return new NativeHostHandle(n * (ulong)Unsafe.SizeOf<T>(), clear);
        }
    }

    /// <summary>
    /// The devices of this machine; device 0 is the host.
    /// </summary>
    public static partial class DeviceManager
    {
        static readonly Device[] s_devices = CreateDevices();

        /// <summary>The device whose memory stays put (pinned) while native code works on it.</summary>
        public const uint PinnedDeviceID = 0;

        public static Device GetDevice(uint device = 0)
        {
            return s_devices[device];
        }
    }
}
