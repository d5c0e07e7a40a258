using System;
using System.Runtime.InteropServices;

namespace ILNumerics.Core.Segments.OpenCL {

    public abstract partial class CLDevice {

        /// <summary>
        /// A new device object for the OpenCL device <paramref name="id"/> in <paramref name="context"/> (may be null):
        /// a <see cref="CLCPUDevice"/> for CPU devices, a <see cref="CLGPUDevice"/> for all others.
        /// </summary>
        /// <param name="queueFlags">Flags of the command queues created for the device.</param>
        internal static unsafe CLDevice Create(IntPtr id, Context context, CommandQueueProperties queueFlags) {
            ulong type = 0;
            IntPtr size = IntPtr.Zero;
            int err = CL.clGetDeviceInfo(id, (uint)DeviceInfos.TYPE, (IntPtr)sizeof(ulong), (IntPtr)(&type), ref size);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error retrieving the type of an OpenCL device.");
            }
            if ((type & (ulong)DeviceTypes.CPU) != 0) {
                return new CLCPUDevice(id, context, queueFlags);
            }
            return new CLGPUDevice(id, context, queueFlags);
        }

        /// <summary>
        /// True, if the bit field property <paramref name="info"/> of this device has any of the bits of <paramref name="value"/> set.
        /// </summary>
        public bool SupportsDeviceProperty(ulong value, DeviceInfos info) {
            ulong prop = GetDeviceInfo<ulong>(info, (p, i) => (ulong)Marshal.ReadInt64(p));
            return (prop & value) != 0;
        }
    }
}
