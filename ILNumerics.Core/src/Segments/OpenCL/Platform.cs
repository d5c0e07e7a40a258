using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ILNumerics.Core.Segments.OpenCL {

    /// <summary>
    /// An OpenCL platform (an installed OpenCL implementation), found through the ICD loader.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public sealed class Platform {

        public Platform(IntPtr id) {
            ID = id;
        }

        /// <summary>The platform id of OpenCL.</summary>
        public IntPtr ID { get; }

        /// <summary>The name reported by the platform.</summary>
        public string Name {
            get {
                IntPtr size = IntPtr.Zero;
                int err = CL.clGetPlatformInfo(ID, CL.CL_PLATFORM_NAME, IntPtr.Zero, IntPtr.Zero, ref size);
                if (err != CL.CL_SUCCESS) {
                    throw new ArgumentException($"{err}: Error retrieving the platform name.");
                }
                IntPtr name = Marshal.AllocHGlobal(size);
                try {
                    err = CL.clGetPlatformInfo(ID, CL.CL_PLATFORM_NAME, size, name, ref size);
                    if (err != CL.CL_SUCCESS) {
                        throw new ArgumentException($"{err}: Error retrieving the platform name.");
                    }
                    return Marshal.PtrToStringAnsi(name);
                } finally {
                    Marshal.FreeHGlobal(name);
                }
            }
        }

        /// <summary>
        /// All platforms that the ICD loader knows; none if it knows none.
        /// </summary>
        /// <exception cref="DllNotFoundException">No OpenCL library is installed.</exception>
        public static unsafe Platform[] GetPlatforms() {
            int err = CL.clGetPlatformIDs(0, null, out uint count);
            if (err == CL.CL_PLATFORM_NOT_FOUND_KHR || count == 0) {
                return new Platform[0];
            }
            if (err != CL.CL_SUCCESS) {
                throw new InvalidOperationException($"{err}: Error retrieving the OpenCL platforms.");
            }
            IntPtr* ids = stackalloc IntPtr[(int)count];
            err = CL.clGetPlatformIDs(count, ids, out count);
            if (err != CL.CL_SUCCESS) {
                throw new InvalidOperationException($"{err}: Error retrieving the OpenCL platforms.");
            }
            var ret = new Platform[count];
            for (int i = 0; i < count; i++) {
                ret[i] = new Platform(ids[i]);
            }
            return ret;
        }

        /// <summary>
        /// New device objects for the devices of this platform that are of the kind <paramref name="type"/>
        /// (not yet in a context).
        /// </summary>
        public unsafe IEnumerable<CLDevice> GetDevices(DeviceTypes type) {
            int err = CL.clGetDeviceIDs(ID, type, 0, null, out uint count);
            if (err == CL.CL_DEVICE_NOT_FOUND || count == 0) {
                return new CLDevice[0];
            }
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error retrieving the devices of platform '{Name}'.");
            }
            IntPtr* ids = stackalloc IntPtr[(int)count];
            err = CL.clGetDeviceIDs(ID, type, count, ids, out count);
            if (err != CL.CL_SUCCESS) {
                throw new ArgumentException($"{err}: Error retrieving the devices of platform '{Name}'.");
            }
            var ret = new CLDevice[count];
            for (int i = 0; i < count; i++) {
                ret[i] = CLDevice.Create(ids[i], null, 0);
            }
            return ret;
        }
    }
}
