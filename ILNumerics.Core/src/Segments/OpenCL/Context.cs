using Context = ILNumerics.Core.Segments.OpenCL.Context; 

namespace ILNumerics.Core.Segments.OpenCL {
    using ILNumerics.Core;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Holds an unique OpenCL Context, associating resources (memory, queue, ...) to anonymous hardware devices. 
    /// </summary>
    /// <remarks>
    /// <para>
    /// OpenCL Contexts can be used for sharing resources and synchronizing commands executed on a specific device (<see cref="Devices"/> or for a set of anonymous devices. The list of devices (<see cref="Devices"/>, <see cref="DevicesCount"/>) is associated with when the context is created.
    /// </para>
    /// <para>
    /// An OpenCL context is created with one or more devices. OpenCL resources created (for example, command queues, memory, program and kernel objects) are created (<see cref="CommandQueue"/>objects) against a context. Contexts are not thread-safe. An application must perform synchronization using calls to OpenCL APIs.
    /// </para>
    /// <para>
    /// If a single thread is being used to access OpenCL objects created from different contexts, you may experience better performance because you will not have to flush command-queues (for example, command queues to different devices) as frequently. This is due to the fact that flushing a command queue requires informing the OS kernel driver that work is available to process that is very costly in terms of overhead. As a small amount of work accumulates in each command queue, this overhead starts to become an issue.
    /// </para>
    /// </remarks>
    [DebuggerDisplay("{ToString()}")]
    public sealed partial class Context : CLObject {

        /// <summary>
        /// The pinning handle for userData; it is freed at the end of the constructor, after the
        /// native context has been created.
        /// </summary>
        GCHandle m_userDataHandle = default;
        private byte[] m_userData = null;
        private ContextNotify m_callback = null;

        /// <summary>
        /// keeps a reference to the delegate, invoked by OpenCL to notify 
        /// occurances during execution on the platform.
        /// </summary>
        [SecuritySafeCritical]
        clCreateContextCallback m_notifyInternalImplementationDelegate = null;

        /// <summary>
        /// Devices in this context
        /// </summary>
        private CLDevice[] m_devices = null;

        /// <summary>
        /// The number of devices in this context.
        /// </summary>
        public uint DevicesCount {
            get {
                // Devices are fetched from the native context on first use and cached, so later
                // changes to the device set are not seen.
                if(m_devices == null) m_devices = retrieveDevicesFromContext().ToArray();
                return (uint)m_devices.Length;
            }
        }

        /// <summary>
        /// The devices supplied to this context, upon creation.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        public IEnumerable<CLDevice> Devices {
            get {
                // Only Devices checks for disposal; DevicesCount returns the cached count even
                // after the context has been disposed.
                if(m_id == IntPtr.Zero) {
                    throw new ObjectDisposedException("This context has already been disposed.");
                }
                if(m_devices == null) m_devices = retrieveDevicesFromContext().ToArray();
                return m_devices;
            }
        }

        /// <summary>
        /// The platform in which this context was defined
        /// </summary>
        public Platform Platform {
            [SecuritySafeCritical]
            get {
                IntPtr[] properties = getPropertiesInfo();
                // The property list holds key/value pairs, so index 1 is the value of the first
                // key, the platform, matching the list built in the constructor.
                if(properties != null && properties.Length > 1)
                    return new Platform(properties[1]);  // PLATFORM property is expected second. If the list is not empty, this is the index of the platform.
                // If no property list is available, the platform of the first device is used
                // instead; without devices the result is null.
                if(DevicesCount > 0)
                    return Devices.First().Platform;
                return null;
            }
        }

        /// <summary>
        /// A ReadOnly property which returns always false.
        /// </summary>
        /// <remarks>
        /// The OpenCL specification provides a CL_CONTEXT_INTEROP_USER_SYNC property to specify whether the application can guarantee synchronization between different OpenCL commands across different devices that may share memory objects. The specification does not mandate that all OpenCL devices must support interop_user_sync set to CL_TRUE. Most current hardware do not support back to back enqueuing of commands that read or write memory objects across multiple devices without any kind of synchronization in between. Therefore, this property is always false.
        /// </remarks>
        public bool InteropUserSync {
            get {
                throw new NotSupportedException("The flag InteropUserSync is currently not supported.");
            }
        }

        /// <summary>
        /// Holds user data provided on context creation
        /// </summary>
        public byte[] UserData => m_userData;

        /// <summary>
        /// Allow to register event handles to be notified on sever
        /// error conditions during runtime
        /// </summary>
        public event EventHandler<ContextNotificationEventArgs> Notify;
        /// <summary>
        /// Notify event implementation
        /// </summary>
        /// <param name="errorInfo"></param>
        /// <param name="privateInfo"></param>
        /// <param name="userData"></param>
        private void OnNotify(string errorInfo, byte[] privateInfo, IntPtr userData) {
            if(Notify != null) {
                Notify.Invoke(this, new ContextNotificationEventArgs { ErrorInfo = errorInfo, PrivateInfo = privateInfo, UserData = userData });
            }
        }

        /// <summary>
        /// Create a new context.
        /// </summary>
        /// <param name="devices">A collection containing CLDevices which shall be part of this context.</param>
        /// <param name="platform">The platform where the devices are located in. Will be extracted from the 1st device, if not provided.</param>
        /// <param name="interopUserSync">Flag specifying whether the application will guarantee synchronization between different OpenCL commands across different devices that may share memory objects.</param>
        /// <param name="callback">An event handler for receiving error notifications. Might be null.</param>
        /// <param name="userData">A pointer to user supplied data. Will be passed as the user_data argument when <paramref name="callback"/> is called.</param>
        /// <remarks>
        /// <para>
        /// If <paramref name="platform"/> is null, the platform is extracted from the first device.
        /// </para>
        /// <para>
        /// The OpenCL specification provides a <see cref="CL.CL_CONTEXT_INTEROP_USER_SYNC"/> property to specify whether the application can guarantee synchronization between different OpenCL commands across different devices that may share memory objects. The specification does not mandate that all OpenCL devices must support interop_user_sync set to CL_TRUE. Most current hardware do not support back to back enqueuing of commands that read or write memory objects across multiple devices without any kind of synchronization in between. We therefore recommend that you always specify interop_user_sync as CL_FALSE. 
        /// </para>
        /// <para>
        /// In case property CL_CONTEXT_INTEROP_USER_SYNC is not specified, interop_user_sync is assumed to be CL_FALSE.
        /// </para>
        /// </remarks>
        [SecuritySafeCritical]
        public unsafe Context(IEnumerable<CLDevice> devices, Platform platform = null, bool interopUserSync = false, ContextNotify callback = null, byte[] userData = null) {
            // create a new delegate
            m_notifyInternalImplementationDelegate = new clCreateContextCallback(NotifyInternalImplementation);
            // devices is enumerated several times (Count, First, foreach, ToArray), so a lazily
            // evaluated sequence must yield the same items each time.
            if(devices == null || devices.Count() == 0) {
                throw new ArgumentException("The devices argument must not be null or empty! Make sure devices are available!", "devices");
            }
            int deviceCount = devices.Count();
            try {
                if(platform == null) {
                    platform = devices.First().Platform;
                    // Checked only when the platform is derived from a device; an explicitly
                    // passed platform is used as it is.
                    if(platform.ID == IntPtr.Zero) {
                        throw new ArgumentException("Invalid platform found for the specified CLDevice. Please specify the platform for the context explicitly!", "platform");
                    }
                }
                // pinned, win32 guaranteed.
                IntPtr* cprops = stackalloc IntPtr[3];
                int pos = 0;
                cprops[pos++] = (IntPtr)4228; // CL_CONTEXT_PLATFORM
                cprops[pos++] = platform.ID;
                // The property list ends with a zero entry, giving two slots for the platform pair
                // plus a terminator.
                cprops[pos] = IntPtr.Zero;

                // pinned, win32 guaranteed.
                IntPtr* devIds = stackalloc IntPtr[deviceCount];
                pos = 0;
                foreach(var d in devices) {
                    devIds[pos++] = d.ID;
                }

                if(userData != null) {
                    m_userData = userData;
                    // userData is stored before this check, so the field stays set even when the
                    // constructor throws.
                    if(callback == null) {
                        throw new ArgumentException("It is obligatory to specify a 'callback' method when 'userdata' was specified.");
                    }
                    // The data is pinned so that the native side receives a stable address for
                    // user_data.
                    m_userDataHandle = GCHandle.Alloc(userData, GCHandleType.Pinned);
                }
                if(callback != null) {
                    // m_callback is only stored here; native notifications go through
                    // m_notifyInternalImplementationDelegate.
                    m_callback = callback;
                } else {
                    // warn: the delegate is not guaranteed to hang around. Keep a reference!
                    m_callback = DefaultContextCallback;
                }

                m_devices = devices.ToArray();
                int errorCode = 0;
                // call OpenCL: create the context
                m_id = CL.clCreateContext((IntPtr)cprops, (uint)deviceCount, (IntPtr)devIds, m_notifyInternalImplementationDelegate, m_userDataHandle.IsAllocated ? m_userDataHandle.AddrOfPinnedObject() : IntPtr.Zero, ref errorCode);
                switch(errorCode) {
                    case -64: // CL_INVALID_PROPERTY
                        throw new ArgumentException("Invalid 'properties' parameter specified for context creation.");
                    case CL.CL_INVALID_DEVICE:
                        throw new ArgumentException("At least one of the devices specified for context creation is invalid.");
                    case CL.CL_INVALID_PLATFORM:
                        throw new ArgumentException("Invalid PLATFORM context property specified for context creation or no valid platform available.");
                    case CL.CL_DEVICE_NOT_AVAILABLE:
                        throw new DeviceNotAvailableException("At least one of the devices specified for context creation is valid but unavailable.");
                    case CL.CL_OUT_OF_RESOURCES:
                        throw new OutOfMemoryException("Failure to allocate resources required by the OpenCL implementation on the CLDevice.");
                    case CL.CL_OUT_OF_HOST_MEMORY:
                        throw new OutOfMemoryException("Failure to allocate resources required by the OpenCL implementation on the host.");
                    case CL.CL_INVALID_OPERATION:
                        throw new ArgumentException("");
                    case CL.CL_INVALID_VALUE:
                        throw new ArgumentException("It is obligatory to specify a 'callback' method when 'userdata' is specified.");
                    default:
                        break;
                }
                // Each device records this context as its owner only after creation has succeeded.
                foreach(CLDevice d in m_devices) {
                    d.Context = this;
                }
            } finally {
                // The native side hands the user_data address to every later notification, so the
                // pin is released here only when no context was created, and else on Dispose.
                if(m_userDataHandle.IsAllocated && m_id == IntPtr.Zero) {
                    m_userDataHandle.Free();
                }
            }
        }

        /// <summary>
        /// Create a new context from a specific list of devices.
        /// </summary>
        /// <param name="devicetype">Assignes device type mask to static context. Overwritten by devicetype property of tensor.</param>
        /// <param name="platform">The platform hosting the devices supplied with to the context.</param>
        /// <param name="interopUserSync">Flag specifying whether the application will guarantee synchronization between different OpenCL commands across different devices that may share memory objects.</param>
        /// <param name="callback">An event handler for receiving error notifications. Might be null.</param>
        /// <param name="userData">A pointer to user supplied data. Will be passed as the user_data argument when <paramref name="callback"/> is called.</param>
        /// <returns>A newly allocated OpenCL context.</returns>
        /// <remarks>
        /// <para>
        /// If <paramref name="platform"/> is null, the platform is extracted from the first device.
        /// </para>
        /// <para>
        /// The OpenCL specification provides a <see cref="CL.CL_CONTEXT_INTEROP_USER_SYNC"/> property to specify whether the application can guarantee synchronization between different OpenCL commands across different devices that may share memory objects. The specification does not mandate that all OpenCL devices must support interop_user_sync set to CL_TRUE. Most current hardware do not support back to back enqueuing of commands that read or write memory objects across multiple devices without any kind of synchronization in between. We therefore recommend that you always specify interop_user_sync as CL_FALSE. 
        /// </para>
        /// <para>
        /// In case property CL_CONTEXT_INTEROP_USER_SYNC is not specified, interop_user_sync is assumed to be CL_FALSE.
        /// </para>
        /// </remarks>
        [SecuritySafeCritical]
        public static Context Create(DeviceTypes devicetype, Platform platform, bool interopUserSync = false, ContextNotify callback = null, byte[] userData = null) {
            Context ctx = new Context(platform.GetDevices(devicetype), platform, interopUserSync, callback, userData);
            return ctx;
        }

        /// <summary>
        /// Creates a context for each accepted device individually
        /// by applying a device filter and a context filter.
        /// </summary>
        /// <param name="device_filter">indicates which devices to accept. If null (the default), all supported devices are accepted. (Compare <see cref="CLDevice.Supported(CLDevice)"/>.</param>
        /// <param name="context_filter">indicates which contexts to accept. If null (the default) , all contexts providing at least one supported device are accepted.</param>
        public static IEnumerable<Context> Find(Func<CLDevice, bool> device_filter = null, Func<Context, bool> context_filter = null) {
            // Test all devices for contexts individually. 
            IEnumerable<CLDevice> devices = CLDevice.Find(device_filter);
            foreach(CLDevice device in devices) {
                Context ctx = null;
                try {
                    // Each accepted device gets its own single-device context; an
                    // ArgumentException means the device is skipped.
                    ctx = new Context(new CLDevice[] { device }, device.Platform);
                } catch(ArgumentException) {
                    // the device does not actually work with OpenCL
                }
                // Rejected contexts are disposed right away; accepted ones belong to the caller,
                // who must dispose them.
                if(ctx != null) { // o.k., works: return
                    if(context_filter == null || context_filter(ctx)) {
                        yield return ctx;
                        continue;
                    }
                }
                // not the right context or not accepted: dispose
                ctx?.Dispose();
            }
        }

        /// <summary>
        /// Returns all OpenCL contexts which support OpenCL multi device execution, i.e. operations
        /// which are carried out on a collection of devices. Such operations fail if any one of the 
        /// provided devices fails or is incompatible.
        /// The function tries to provide contexts which comprise the maximum number of devices possible.
        /// </summary>
        /// <param name="numDevices">Will receive total number of devices, summed over all contexts.</param>
        /// <param name="device_filter">A function which determines whether the specified device is supported or not. If null (the default), then all devices are considered supported.</param>
        /// <returns>A collection of multi-device OpenCL contexts</returns>
        public static IEnumerable<Context> GetMultiDeviceContexts(out int numDevices, Func<CLDevice, bool> device_filter = null) {
            List<Context> ctxs = new List<Context>();
            numDevices = 0;

            foreach(Platform platform in Platform.GetPlatforms()) {
                Context context = null;
                try { // include all device types in a multi device context, if platform supports that.
                    // The device filter is applied lazily here, so it runs again each time the
                    // constructor enumerates the sequence.
                    context = new Context(platform.GetDevices(DeviceTypes.ALL).Where(
                        d => device_filter == null || device_filter(d)), platform);
                    ctxs.Add(context);
                    Trace.WriteLine(String.Format("New OpenCL context added: platform: {0}, {1} devices ({2})",
                        platform.Name, context.DevicesCount, String.Join(";", context.Devices.Select(d => d.Name + ",vers:" + d.Version))));
                    foreach(var dev in context.Devices) {
                        // Indices are assigned in order across all platforms, so numDevices ends
                        // up as the total number of devices that got a context.
                        dev.Index = numDevices++;
                        dev.Context = context;
                    }
                } catch(DeviceNotAvailableException) {
                    // build context from all single devices, independently. 
                    Trace.WriteLine("Multi-device creation failed for platform '" + platform.Name + "'. Attempting to create single device context(s).");
                    foreach(CLDevice d in platform.GetDevices(DeviceTypes.ALL).Where(
                        d => device_filter == null || device_filter(d))) {
                        try {
                            context = new Context(new CLDevice[] { d }, platform);
                            ctxs.Add(context);
                            d.Index = numDevices++;
                            d.Context = context;
                            // Devices in a single-device fallback context are marked as not using
                            // shared virtual memory.
                            d.IsSVM = false;
                        } catch(ArgumentException aex) {
                            Trace.WriteLine("Warning: unable to create a context for the CLDevice '" +
                                d.Name + "' in platform '" + platform.Name + "'. Reason provided by OpenCL: '" + aex.Message + "'. The CLDevice is skipped.");
                        } catch(DeviceNotAvailableException dex) {
                            Trace.WriteLine("Warning: unable to create a context for the CLDevice '" +
                                d.Name + "' in platform '" + platform.Name + "'. Reason provided by OpenCL: '" + dex.Message + "'. The CLDevice is skipped.");
                        } catch(OutOfMemoryException oex) {
                            Trace.WriteLine("Warning: unable to create a context for the CLDevice '" +
                                d.Name + "' in platform '" + platform.Name + "'. Reason provided by OpenCL: '" + oex.Message + "'. The CLDevice is skipped.");
                        }
                        // This message is also written for devices whose context creation failed
                        // and was skipped.
                        Trace.WriteLine("Single device context added: " + d.Name + ",vers:" + d.Version);
                    }
                } catch(ArgumentException aex) {
                    Trace.WriteLine("Warning: unable to create a context for the platform '" +
                        platform.Name + "'. Reason provided by OpenCL: '" + aex.Message + "'. The platform is skipped.");
                } catch(OutOfMemoryException oex) {
                    Trace.WriteLine("Warning: unable to create a context for the platform '" +
                        platform.Name + "'. Reason provided by OpenCL: '" + oex.Message + "'. The platform is skipped.");
                }
            }

            // The result is a snapshot array, so the contexts are created at once and not lazily
            // on enumeration.
            return ctxs.ToArray();
        }

        /// <summary>
        /// Queries the context specified by context about the information given by param_name (clGetContextInfo) and retrieves a list of devices within context.
        /// </summary>
        /// <returns>A collection of CLDevice objects constituting this context</returns>
        [SecuritySafeCritical]
        unsafe IEnumerable<CLDevice> retrieveDevicesFromContext() {
            IntPtr size = IntPtr.Zero;
            // get the requested size of the devices array first
            int result = CL.clGetContextInfo(m_id, ContextInfoNames.DEVICES, IntPtr.Zero, (void*)0, ref size);
            if(result != CL.CL_SUCCESS) {
                switch(result) {
                    case CL.CL_INVALID_CONTEXT:
                        throw new ArgumentException("Error retrieving devices from context: invalid context / unknown error.");
                    case CL.CL_INVALID_VALUE:
                        throw new ArgumentException("Unknown error retrieving devices from context.");
                    case CL.CL_OUT_OF_HOST_MEMORY:
                    case CL.CL_OUT_OF_RESOURCES:
                        throw new InvalidOperationException("Error retrieving devices from context: not enough memory on host or CLDevice.");
                    default:
                        break;
                }
            }

            // The byte size divided by the pointer size gives the handle count; for example 16
            // bytes on a 64-bit process means 2 devices.
            IntPtr[] devIds = new IntPtr[size.ToInt32() / IntPtr.Size];
            // warning: GCHandle.Alloc() guaranteeses NOT to move this object. However, there are conditions where
            // largeArray objects are placed on the large object heap. In teory this can happen with this array,
            // too (64bit) if devices.Count > 1.5M.
            GCHandle devPtr = GCHandle.Alloc(devIds, GCHandleType.Pinned);
            try {
                result = CL.clGetContextInfo(m_id, ContextInfoNames.DEVICES, size, (void*)devPtr.AddrOfPinnedObject(), ref size);
                if(result != CL.CL_SUCCESS) {
                    throw new InvalidOperationException("Error retrieving devices from context: unknown error.");
                }
            } finally {
                if(devPtr.IsAllocated) {
                    devPtr.Free();
                }
            }
            // The handles are mapped to CLDevice objects lazily; the callers cache the sequence
            // with ToArray so the mapping runs only once.
            return devIds.Select(sm);
        }

        /// <summary>
        /// Perform representable actions, when an error occurs.
        /// </summary>
        /// <param name="errorInfo">The 'errinfo' parameter in 'clCreateContext'</param>
        /// <param name="privateInfo">The array supplied in 'clCreateContext' by parameter 'private_info'.</param>
        /// <param name="userData">The array supplied in 'clCreateContext' by parameter 'user_data'.</param>
        private void DefaultContextCallback(String errorInfo, byte[] privateInfo, IntPtr userData) {
            // Each private info byte is written out as a decimal number, separated by commas.
            string privstr = privateInfo == null ? "--" : String.Join(",", privateInfo.Select(pi => pi.ToString()));
            System.Diagnostics.Trace.WriteLine(String.Format("OpenCL notify: {0}, private info: {1}, user data (ptr): {2}", errorInfo, privstr, userData));
            // raise OnNotify event
            OnNotify(errorInfo, privateInfo, userData);
        }

        [SecuritySafeCritical]
        protected override int Release(IntPtr ptr) {
            return CL.clReleaseContext(ptr);
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if(m_userDataHandle.IsAllocated) {
                m_userDataHandle.Free();
            }
        }

        [SecuritySafeCritical]
        protected override int Retain(IntPtr ptr) {
            return CL.clRetainContext(ptr);
        }

        /// <summary>
        /// Get a string describing the context
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString() {
            // ToString queries the platform and the devices from the native side, so calling it on
            // a disposed context throws.
            return String.Format("Platform: {0}, {1} device(s): {2}", Platform.Name, DevicesCount,
                String.Join(", ", Devices.Select(d => d.Name + " (" + d.Version + ")")));
        }

        private CLDevice sm(IntPtr ptr) {
            return CLDevice.Create(ptr, this, 0);
        }
    }


    /// <summary>
    /// Notification event argument class for the OpenCl context.
    /// </summary>
    public class ContextNotificationEventArgs : EventArgs {
        public string ErrorInfo { get; set; }
        public byte[] PrivateInfo { get; set; }
        public IntPtr UserData { get; set; }
    }
}
