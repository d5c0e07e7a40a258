using System;
using System.Diagnostics;
using System.Linq;
using ILNumerics.Core.DeviceManagement;

namespace ILNumerics {
    /// <summary>
    /// Specify preferences for the assignment of the currently active device 
    /// for the computation of subsequent operations
    /// </summary>
    public struct DeviceHintAttribute {
        uint m_deviceID;
        double m_intensity;
        DeviceTypes m_kind;

        /// <summary>
        /// Construct a new hint instance.
        /// </summary>
        /// <param name="kind">Optional. Kind of device that should be chosen for the matching operation or operations. 
        /// The constructor searches for the (first) device with the given kind and adopts it's ID.  No default is given.</param>
        /// <param name="deviceID">Optional. The ID of a specific device that should be chosen for the matching operation.  
        /// No default is given.</param>
        public DeviceHintAttribute(DeviceTypes? kind = null, uint? deviceID = null) {
            m_deviceID = 0;
            // Intensity 1 marks a hint that found its device; only the fallback path lowers it.
            m_intensity = 1;
            var devs = DeviceManager.GetDevices();
            // An explicit ID wins over kind, but only when it indexes into the current device
            // list; an out-of-range ID is silently ignored and the kind, if any, is tried next.
            if (deviceID is uint devid && devid < devs.Length) {
                Trace.WriteLine($"DeviceHint, selcted device: {devs[devid].Name}, based on provided device ID: {deviceID}.");
                m_deviceID = devid;
                // Kind is taken from the chosen device, so it always matches the ID even when the
                // caller also passed a different kind.
                m_kind = devs[m_deviceID].DeviceType;
                return;
            } else if (kind.HasValue) {
                // Devices are matched in list order, so the lowest-indexed device of that kind is
                // chosen; its Index, not its position in the filtered sequence, becomes the ID.
                var devices = from d in devs where d.DeviceType == kind.Value select d;
                if (devices.Count() > 0) {
                    var ds = devices.First();
                    m_deviceID = (uint)ds.Index;
                    m_kind = ds.DeviceType;
                    Trace.WriteLine($"DeviceHint, selcted device: {ds.Name}, based on requested device kind: {kind}.");
                    return;
                }
            }
            // Reached when neither ID nor kind yields a device: the hint falls back to device 0 as
            // Host with intensity 0, so callers can tell a failed lookup from a real choice.
            m_deviceID = 0;
            m_kind = DeviceTypes.Host;
            m_intensity = 0;
        }

        /// <summary>
        /// Id of the device, a call to an operation that depends on this attribute should run on. 
        /// Actual device id values depend on configuration and current setup.  Naming and order of 
        /// installed devices can be found at <see cref="DeviceManager"/>.<see cref="DeviceManager.GetDevice(uint)"/> respectively.
        /// </summary>
        public uint DeviceID {
            get { return m_deviceID; }
            // The setters do no validation, so DeviceID, Kind and Intensity can be changed
            // independently and need not agree afterwards.
            set { this.m_deviceID = value; }
        }

        /// <summary>
        /// Intensity level of the hint. A hint being zero will force the current operation to use another device.
        /// </summary>
        public double Intensity {
            get { return m_intensity; }
            set { this.m_intensity = value; }
        }

        /// <summary>
        /// Kind of device an operation should be switched to
        /// </summary>
        public DeviceTypes Kind {
            get { return m_kind; }
            set { this.m_kind = value; }
        }

        /// <summary>
        /// <para>Helper to create a new attribute</para>
        /// </summary>
        /// <param name="kind">Optional. Kind of device that should be chosen for the matching operation or operations. 
        /// The constructor searches for the (first) device with the given kind and adopts it's ID.  No default is given.</param>
        /// <param name="deviceID">Optional. The ID of a specific device that should be chosen for the matching operation.  
        /// No default is given.</param>
        public static DeviceHintAttribute Create(DeviceTypes? kind = null, uint? deviceID = null) {
            return new DeviceHintAttribute(kind, deviceID);
        }
    }
}
