using System;
using System.Collections.Generic;
using ILNumerics.Core.Segments.OpenCL;

namespace ILNumerics.Core.DeviceManagement
{
    public static partial class DeviceManager
    {
        /// <summary>
        /// The host device (index 0), then the OpenCL devices of all platforms, one context per platform, each at
        /// its <see cref="Device.Index"/>. Without an OpenCL library, or without platforms, the host only.
        /// </summary>
        static Device[] CreateDevices()
        {
            var devices = new List<Device> { new HostDevice() };
            try
            {
                foreach (Context context in Context.GetMultiDeviceContexts(out int _))
                {
                    foreach (CLDevice device in context.Devices)
                    {
                        device.Index = devices.Count;
                        devices.Add(device);
                    }
                }
            }
            catch (DllNotFoundException)
            {
                // no OpenCL library installed
            }
            return devices.ToArray();
        }
    }
}
