using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.StorageLayer;
using System.Collections.Concurrent;

using ILNumerics.Core.Segments.CUDA;
using OpenCL;
using OpenCL.C;
using OpenCL.Tools;
using ILNumerics;
using ILNumerics.Core.MemoryLayer.Internal;
using ILNumerics.Misc;

namespace ILNumerics.Core.Segments.OpenCL {
    using Settings = ILNumerics.Settings;

    /// <summary>
    /// This base type serves CPU and GPU OpenCL devices. Most device properties are read from the
    /// driver on each access. Only version, type, profiling, SVM, warp size and work item sizes are
    /// cached.
    /// </summary>
    [DebuggerDisplay("{Name}, Version: {Version}")]
    [SecuritySafeCritical]
    public abstract partial class CLDevice : Device  {
        #region members
        readonly IntPtr m_id;
        long m_eta;

        ulong[] m_maxWorkItemSizes;
        /// <summary>
        /// All bits are set as a "not yet queried" marker.
        /// </summary>
        ulong m_singleFP_Config = 0xFFFFFFFFFFFFFFFF;
        Context m_context;
        uint m_version;
        bool? m_profilingSupported;
        bool m_enableKernelProfilingIfSupported;
        private static int s_globalDeviceCount;
        /// <summary>
        /// Each instance takes the next process-wide number at construction, starting at 1.
        /// </summary>
        private readonly int m_index = Interlocked.Increment(ref s_globalDeviceCount);
        private bool? m_isSVM;
        uint m_kernelPrefWorkGroupSize;
        private bool? m_requires100WorkGroupSize;
        CommandQueue m_commandQueue;
        CommandQueue m_commandQueueProfile;
        DeviceTypes? m_deviceType;
        int m_warpSize;

        public IntPtr ID { get { return m_id; } }

        /// <summary>
        /// Time since the last kernel launch in milliseconds.
        /// 
        /// This number is just an estimation based on the number of 
        /// elements processed since last a kernel was launched. It is 
        /// used to ensure that even short running kernels are not 
        /// starved by very long running kernel. This would be 
        /// possible on most systems, which rely on user interaction. 
        /// </summary>
        public override long Eta {
            get { return m_eta; }
            protected set { m_eta = value; }
        }
        
        /// <summary>
        /// The OpenCL context, to which this device belongs.
        /// </summary>
        public Context Context { get { return m_context; } internal set { m_context = value; } }

        /// <summary>
        /// Enables or disables profiling of kernel execution times.
        /// 
        /// If supported by the device implementation, profiling can be enabled
        /// and data be obtained through the CLExecutors used for asynchronous
        /// executions of kernels.
        /// </summary>
        public bool EnableKernelProfiling { 
            get { return m_enableKernelProfilingIfSupported; }
            set { m_enableKernelProfilingIfSupported = value; }
        }

        #region device properties

        public Platform Platform {
            get {
                // The platform id is read as a pointer-sized handle from the info result.
                IntPtr pid = GetDeviceInfo<IntPtr> (DeviceInfos.PLATFORM, 
                                                    (p,i) => Marshal.ReadIntPtr(p));
                return new Platform (pid);
            }
        }

        /// <summary>
        /// Version of the OpenCL version supported by this device.
        /// </summary>
        /// <remarks>The version is queried from the device-specific OpenCL implementation
        /// and it is cached.</remarks>
        public uint Version {
            get {
                // A version of zero means it has not been queried yet. Parsing runs once per
                // device.
                if (m_version == 0) {
                    string vstring = GetDeviceInfoString (DeviceInfos.VERSION);
                    m_version = CL.ParseVersionString (vstring);
                }
                return m_version; 
            } 
        }

        /// <summary>
        /// If the device is available, the OpenCL implementation is 
        /// ready to accept commands.
        /// </summary>
        public bool IsAvailable { 
            get { 
                // The flag is read as a 32-bit integer, and any positive value counts as
                // available.
                return GetDeviceInfo<bool> (DeviceInfos.AVAILABLE, 
                                           (ptr, dummy) => Marshal.ReadInt32 (ptr) > 0 );
            } 
        }

        public override string Name { 
            get { return GetDeviceInfoString (DeviceInfos.NAME); }
        }
        /// <summary>
        /// GlobalMemCacheType
        /// </summary>
        public GlobalMemoryCacheType GlobalMemoryCacheType {
            get {
                return (GlobalMemoryCacheType)GetDeviceInfo<uint> (
                    DeviceInfos.GLOBAL_MEM_CACHE_TYPE, 
                    (p,i) => (uint)Marshal.ReadInt32(p));
            }
        }

        /// <summary>
        /// Local memory type
        /// </summary>
        public LocalMemoryType LocalMemoryType {
            get { 
                return (LocalMemoryType)GetDeviceInfo<uint> (
                    DeviceInfos.LOCAL_MEM_TYPE,
                    (p,i) => (uint)Marshal.ReadInt32(p));
            }
        }

       public override MemoryPool<MemoryHandle> MemoryPool {
           [SecuritySafeCritical]
           get { return m_memoryPool; }
       }
        readonly MemoryPool<MemoryHandle> m_memoryPool;

        public bool IsTypeOf (DeviceTypes type) {
            return SupportsDeviceProperty ((ulong)type, DeviceInfos.TYPE);
        }
        
        public bool IsProfilingSupported { 
            get { 
                // This is queried once and then cached for the device's lifetime.
                if(m_profilingSupported == null) {
                    m_profilingSupported = getIsProfilingSupported();
                }
                return (bool)m_profilingSupported; 
            } 
        }
        
        private bool getIsProfilingSupported () {
            CommandQueueProperties queues = GetDeviceInfo<CommandQueueProperties> (
                DeviceInfos.QUEUE_ON_HOST_PROPERTIES, 
                (p,l) => (CommandQueueProperties)Marshal.ReadInt64(p));
            return (queues & CommandQueueProperties.PROFILING_ENABLE) != 0;
        }

        public override DeviceTypes DeviceType { 
            get { 
                if (m_deviceType == null) {
                    DeviceTypes type = GetDeviceInfo<DeviceTypes> (DeviceInfos.TYPE, 
                                                                  (p,i) => (DeviceTypes)Marshal.ReadInt64(p));
                    m_deviceType = type;
                }
                return (DeviceTypes)m_deviceType;
            }
        }

        public CommandQueue CommandQueue { 
            get { 
                // The queue is created lazily on first access.
                if (m_commandQueue == null)
                    m_commandQueue = CommandQueue.GetOrCreate (this, m_context);
                return m_commandQueue;
            }
            set {
                // dispose, if it did already exist
                if (value != m_commandQueue) {
                    if (m_commandQueue != null)
                        m_commandQueue.Dispose();
                    m_commandQueue = value;
                }
            }
        }

        public CommandQueue CommandQueueProfile { 
            get { 
                if (m_commandQueueProfile == null)
                    m_commandQueueProfile = CommandQueue.GetOrCreate (this, m_context, true);
                return m_commandQueueProfile;
            }
            set {
                // dispose, if it did already exist
                if (value != m_commandQueueProfile) {
                    if (m_commandQueueProfile != null)
                        m_commandQueueProfile.Dispose();
                    m_commandQueueProfile = value;
                }
            }
        }
        
        public override bool IsSVM { 
            get {
                if (m_isSVM == null)
                    m_isSVM = SupportsSVM(SVMCapabilities.SVM_FINE_GRAIN_BUFFER);
                return (bool)m_isSVM; 
            }
            internal set { m_isSVM = value; } // set by manual lab settings or tests only
        }

        /// <summary>
        /// indicates, that the runtime does not support the local_work_size parameter and it
        /// needs a value of 100 or greater (due to a limitation of clEnqueueNDRange). ILNumerics
        /// checks the runtime version per device on code generation time and automatically supports
        /// older platforms. This setting is not recommended and can be ignored for platforms with
        /// runtime version 1.1 or later.
        /// </summary>
        public bool Requires100WorkGroupSize {
            get {
                if (m_requires100WorkGroupSize == null)
                    m_requires100WorkGroupSize = Version < 200;
                return (bool)m_requires100WorkGroupSize;
            }
            internal set { m_requires100WorkGroupSize = value; } // set by manual lab settings or tests only
        }

        public bool HasFPCapability (bool doublePrecision, FPCapabilities caps) {
            DeviceInfos info = (doublePrecision ? 
                                DeviceInfos.DOUBLE_FP_CONFIG : 
                                DeviceInfos.SINGLE_FP_CONFIG);
            ulong result = GetDeviceInfo<ulong> (info, (p,i) => (ulong)Marshal.ReadInt64(p));
            // This is true if any of the requested capability bits is set.
            return (result & (ulong)caps) != 0;
        }

        
        /// <summary>
        /// Get an array of the maximum number of abstract work items in each dimension of a work group.
        /// 
        /// OpenCL constraints the total number of work items with this number times 
        /// CL_DEVICE_MAX_WORK_GROUP_SIZE - but still returns this array unmodified.
        /// </summary>
        /// <param name="outSizes">Array of output length. Preferred method: Pass an array of length 
        /// CL_DEVICE_MAX_WORK_ITEM_DIMENSIONS to retrieve all of the available information. 
        /// If the passed array is too short or null it is replaced by a newly allocated array in the 
        /// correct size.</param>
        public bool GetMaxWorkItemSizes (ref ulong[] outSizes) {
            // The sizes are cached on first call. An array that is longer than needed keeps its
            // extra tail values untouched.
            if (m_maxWorkItemSizes == null)
                getMaxWorkItemSizes();
            if (outSizes == null ||
                outSizes.Length < m_maxWorkItemSizes.Length)
                outSizes = new ulong [m_maxWorkItemSizes.Length];
            Array.Copy (m_maxWorkItemSizes, outSizes, m_maxWorkItemSizes.Length);
            return true;
        }

        /// <summary>
        /// Determine the number of parallel computing units on this device.
        /// </summary>
        /// <returns>The number of compute cores.</returns>
        /// <remarks>This number and CL_DEVICE_MAX_WORKGROUP_SIZE are not 
        /// related. Thanks to abstraction in OpenCL the real number of cores is 
        /// not relevant.
        ///
        /// The functions return number stays constant once the device has been 
        /// created.</remarks>
        protected override uint GetMaxComputeUnits () {
            // Zero marks "not queried". After the first call the value is cached.
            if (m_maxComputeUnits == 0) {
                uint ret = GetDeviceInfo<uint> (DeviceInfos.MAX_COMPUTE_UNITS,
                                               (p,l) => (uint)Marshal.ReadInt32(p));
                m_maxComputeUnits = ret;
            }
            return m_maxComputeUnits;
        }

        /// <summary>
        /// A number which determines the abstract unit of cores in this device. On 
        /// the OpenCL abstraction level, this number is called Warp size on GPU devices
        /// and Block size on CPU devices.
        /// </summary>
        /// <remarks>We determine the size here by examining the device properties heuristically. 
        /// </remarks>
        private int WarpSize { 
            get {
                if (m_warpSize == 0) {
                    // The vendor name decides the width: 32 for vendors containing "nvidia", 64
                    // for all others.
                    m_warpSize = GetDeviceInfoString (DeviceInfos.VENDOR)
                                     .Contains ("nvidia", StringComparison.OrdinalIgnoreCase) 
                                    ? 32
                                    : 64;
                }
                    return m_warpSize;
            }
        }
        

        /// <summary>
        /// Denotes the maximum possible OPS on this device when the passed type is used.
        /// 
        /// Used as a base measurement on OP limit calculations on kernels.
        /// </summary>
        /// <typeparam name="T">Specifies the OP type, for which the max OPS should
        /// be determined.</typeparam>
        /// <returns>The abstract estimated count of total OPS of this device, on which 
        /// 1 OP is one simple 64 Bit interger opertion.
        /// 
        /// On GPU devices, the result is adjusted to the number of cores - respectivly 
        /// the number of optimal work items. This should ensure, that kernels may be chosen 
        /// correctly which take the GPU hardware into account optimal.</returns>
        internal override long GetMaxOPS<T> () {
            // This is compute units times warp size. For example, 16 units on a 32-wide device
            // give 512.
            long ret = this.MaxComputeUnits * this.WarpSize;
            return ret;
        }

        void getMaxWorkItemSizes () {
            // The dimension count sizes the array, so each entry matches one pointer-sized value
            // from the driver.
            int dims = (int)GetDeviceInfo<uint> (DeviceInfos.MAX_WORK_ITEM_DIMENSIONS, 
                                                (p,i) => (uint)Marshal.ReadInt32(p));
            IntPtr[] sizes = new IntPtr[dims];
            GetDeviceInfoArray<IntPtr> (DeviceInfos.MAX_WORK_ITEM_SIZES, ref sizes);

            m_maxWorkItemSizes = sizes.Select(p => (ulong)p.ToInt64()).ToArray();
        }

        /// <summary>
        /// Indicates if a given kind of device splitting is supported.
        /// </summary>
        /// <param name="prop">The property, which is to be checked.</param>
        /// <returns>True, if the splitting can be applied; false otherwise.</returns>
        public bool SupportsPartitionProperty (PartitionProperties prop) {
            int[] value = null;
            // A null array is replaced by one sized to the driver's result. An empty result yields
            // false.
            GetDeviceInfoArray<int> (DeviceInfos.PARTITION_PROPERTIES, ref value);
            return value.Contains ((int)prop);
        }

        public bool SupportsSVM (SVMCapabilities capability) {
            // only for 2.0 devices:
            try {
                // Any error except code -30 propagates to the caller.
                SVMCapabilities caps = GetDeviceInfo<SVMCapabilities> (DeviceInfos.SVM_CAPABILITIES, 
                    (p,i) => (SVMCapabilities) Marshal.ReadInt64(p));
                return (caps & capability) != 0;
            }
            catch (ArgumentException ex) when(ex.Message?.StartsWith("-30") ?? false) {
                // legacy 1.1 & 1.2 devices
                // error -30 returned - should be interpreted as 'feature not supported': trye CL_INVALID_VALUE
                return false;
            }
        }
        public string GetDeviceInfoString (DeviceInfos infoName) {
            // The driver returns a null-terminated ANSI string, and the conversion stops at the
            // terminator.
            string ret = GetDeviceInfo<string> (infoName, (p, i) => Marshal.PtrToStringAnsi (p));
            return ret;
        }

        internal int GetDeviceInfo_int32(DeviceInfos info) {
            return GetDeviceInfo<int>(info, (p, i) => Marshal.ReadInt32(p));
        }

        /// <summary>
        /// Convenience function for querying properties in an generic converted way. 
        /// </summary>
        /// <typeparam name="T">type used for converting the value retrieved.</typeparam>
        /// <param name="infoName">Value that is to be retrieved from the device.</param>
        /// <param name="converter">Provide a function step 2 value conversion (or the null function)</param>
        /// <exception cref="System.ArgumentException">If the device property cannot be retrieved, 
        /// because it is not supported by the device.</exception>
        public T GetDeviceInfo<T> (DeviceInfos infoName, Func<IntPtr, int, T> converter) {
            unsafe {
                // determine size of result
                IntPtr retsize = IntPtr.Zero;
                // The first call asks only for the result size. The second call fills a buffer of
                // that size.
                int err = CL.clGetDeviceInfo (m_id, (uint)infoName, IntPtr.Zero, IntPtr.Zero, ref retsize); 
                if (err != CL.CL_SUCCESS) {
                    if (err == CL.CL_INVALID_DEVICE)
                        throw new ArgumentException ("Error retrieving device parameters: invalid device.");
                    if (err == CL.CL_INVALID_VALUE)
                        throw new ArgumentException (String.Format("{0}: Error retrieving device parameter: '{1}'.", err, infoName), "infoName");
                    if (err == CL.CL_OUT_OF_RESOURCES || err == CL.CL_OUT_OF_HOST_MEMORY )
                        throw new InvalidOperationException ("Error retrieving device parameters: not enough memory on host or device.");                    
                }
                // The buffer lives on the stack and is only valid until this method returns, so
                // the converter must copy out whatever it needs.
                int size = retsize.ToInt32();
                // retrieve result value
                byte* result = stackalloc byte[size + 1];
                void* pret = (void*)result;
                err = CL.clGetDeviceInfo (m_id, (uint)infoName, retsize, (IntPtr)pret, ref retsize); 
                if (err != CL.CL_SUCCESS) {
                    throw new InvalidOperationException ("Error retrieving device parameters: unknown error.");
                }
                return converter((IntPtr)pret, size);
            }
        }

        public int GetDeviceInfoArray<T> (DeviceInfos infoName, ref T[] outArray) where T : struct {
            unsafe {
                // determine size of result
                IntPtr retsize = IntPtr.Zero;
                int err = CL.clGetDeviceInfo (m_id, (uint)infoName, IntPtr.Zero, IntPtr.Zero, ref retsize); 
                if (err != CL.CL_SUCCESS) {
                    if (err == CL.CL_INVALID_DEVICE)
                        throw new ArgumentException ("Error retrieving device parameters: invalid device.");
                    if (err == CL.CL_INVALID_VALUE)
                        throw new ArgumentException ("Error retrieving device parameters.", "infoName");
                    if (err == CL.CL_OUT_OF_RESOURCES || err == CL.CL_OUT_OF_HOST_MEMORY )
                        throw new InvalidOperationException ("Error retrieving device parameters: not enough memory on host or device.");                    
                }
                // The element count is the byte size divided by the size of T. For example, 24
                // bytes of 8-byte entries give 3.
                int len = retsize.ToInt32() / Marshal.SizeOf<T>(default);
                if (outArray == null || outArray.Length < len)
                    outArray = new T[len];
                if (len > 0) {
                    // Pinning keeps the managed array fixed while native code writes into it.
                    GCHandle outdata = GCHandle.Alloc (outArray, GCHandleType.Pinned); // don't move the output array around
                    try                     {
                        err = CL.clGetDeviceInfo(m_id, (uint) infoName, retsize, outdata.AddrOfPinnedObject(), ref retsize);
                        if (err != CL.CL_SUCCESS) {
                            throw new InvalidOperationException("Error retrieving device parameters: unknown error.");
                        }
                    } finally {
                        if (outdata.IsAllocated)
                            outdata.Free ();
                    }
                }
                return len;
            } 
        }

        #endregion

        #endregion

        #region construction & destruction

        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="commandQueueFlags">Flags determining the command queues used when 
        /// creating command queues for this device</param>
        protected CLDevice (IntPtr id, Context context, Func<Device, MemoryPool<MemoryHandle>> memoryPoolCreationFunc,
                            CommandQueueProperties commandQueueFlags=(CommandQueueProperties)0) 
            : base ("OpenCL", memoryPoolCreationFunc)  {
            m_id = id;
            m_context = context;
            // The factory runs after the id and context are set, because pool creation may query
            // the device, for example for SVM.
            m_memoryPool = m_poolFactoryFunc(this);
            // add this device to the list of memory pools on this device
            lock (m_memoryPools) {
                m_memoryPools.Add(m_memoryPool);
            }
        }


        #endregion

        #region static discovery member / device list

        /// <summary>
        /// Finds the OpenCL devices, that match the given lookup criterion.
        /// </summary>
        /// <param name="predicate">A lookup function, which determines if 
        /// a candidate device matches the OpenCL device query.</param>
        /// <returns>An enumerable object, which will walk all OpenCL platforms and
        /// could be used to run through all matching devices.</returns>
        public static IEnumerable<CLDevice> Find (Func<CLDevice, bool> predicate = null) {
            // Enumeration is lazy. Platforms and devices are queried only as the caller iterates.
            foreach(Platform candidate_pl in Platform.GetPlatforms()) {
                foreach (CLDevice candidate_dev in candidate_pl.GetDevices(DeviceTypes.ALL)) {
                    if (predicate == null || predicate(candidate_dev)) {
                        yield return candidate_dev;
                    }
                }
            }
            yield break;
        }
        

        #endregion

        #region api/device specific implementations

        internal override void DetermineExecutionParameters<T, ApiT> (Segment<ApiT> segment, ExecutionContext context) {
            if (DeviceType == DeviceTypes.GPU) {
                // GPU execution uses no vectorization: a width of 1 and chunks of 1 element.
                context.VDim = 0;
                context.VLen = 1;
                context.WDim0ExecChunkLength = 1;
            }
            base.DetermineExecutionParameters<T, ApiT> (segment, context);
        }

        public override uint GetVectorWidth<T> () {
            DeviceInfos type = DeviceInfos.NATIVE_VECTOR_WIDTH_CHAR;
            // Boxing default(T) selects the width query by type. Types not listed get a width of
            // 1.
            if (default(T) is double) {
                type        = DeviceInfos.NATIVE_VECTOR_WIDTH_DOUBLE;
            }
            else if (default(T) is float) {
                type        = DeviceInfos.NATIVE_VECTOR_WIDTH_FLOAT;
            }
            else if (default(T) is long || default(T) is ulong) {
                type        = DeviceInfos.NATIVE_VECTOR_WIDTH_LONG;
            } 
            else if (default(T) is int || default(T) is uint) {
                type        = DeviceInfos.NATIVE_VECTOR_WIDTH_INT;
            }
            else if (default(T) is short || default(T) is ushort) {
                type        = DeviceInfos.NATIVE_VECTOR_WIDTH_SHORT;
            }
            else { return 1; }
            var ret = GetDeviceInfo<uint>(type, (p,j) => (uint)Marshal.ReadInt32(p));
            return ret;
        }

        #endregion

        #region conversion to string

        public override string ToString() {
            return String.Format ("{0}, Platform: {1}, Index: {2}, Version: {3}", 
                                  Name, Platform.Name, Index, Version);
        }

        #endregion

        public override PreparedExecutionPath prepareDevice(Segment segment, ExecutionContext context) {
            PreparedExecutionPath ret = null;
            try {
                IKernel kernel = context.BuildKernel;
                string kernelSource = kernel.GetCode(null);

                // build for this device 
                Stopwatch sw = Stopwatch.StartNew();
                // The program is compiled for this device only, and compile time is recorded in
                // the segment's JIT statistics.
                var program = new Program(Context, new[] {kernelSource}, kernel.GetName());
                try {
                    program.Build("", new CLDevice[] {this});
                    // The build log is traced only at high verbosity and only if it is not empty.
                    if (Settings.LogVerbosityLevel > (Settings.LogLevels)10) {
                        var buildLog = program?.GetDeviceLog(this);
                        if(!string.IsNullOrEmpty(buildLog))
                            Trace.WriteLine ("Log for building '"+ segment.Name + "." + kernel.GetName() +   "' on device '" + Name + "': " + 
                                               Environment.NewLine + buildLog + ".");
                    }
                    var cl_kernel = new ILNumerics.Core.Segments.OpenCL.Kernel(program, kernel.GetName());
                    ret = new CLExecPath(this, segment, CommandQueue, program, context);
                    if (context.BinloggingEnabled) {
                        ret.KernelSource = kernelSource;
                    }
                    segment.Statistics.JITTimes.Update(sw.ElapsedMilliseconds);
                    return ret;
                }
                catch (ArgumentException ex) {
                    // A build failure is rethrown with the source location and the driver's
                    // compile log attached.
                    string message = String.Format("Error creating program / kernel '{0}.{1}' on device '{2}':\r\n{3}.",
                        segment.Name, kernel.GetName(), this.Name, ex);
                    Trace.WriteLine ("Failure creating program: " + kernel.GetCode(null));
                    message += Environment.NewLine + "Compilation error log: " + Environment.NewLine + (program?.GetDeviceLog(this)??"");
                    if(!string.IsNullOrEmpty(message))
                        Trace.WriteLine ("Build log: " + message + ".");
                    throw new ArgumentException (message, ex);
                }
            }
            catch (OutOfMemoryException ex) {
                Trace.WriteLine (string.Format("Error creating kernel for device '{0}' for the segment '{1}'. Reason: {2}.",
                                                this, segment.Name, ex));
                // Memory and driver errors are logged and rethrown unchanged.
                throw;
            }
            catch (InvalidOperationException ex) {
                Trace.WriteLine (string.Format("Error creating kernel for device '{0}' for the segment '{1}'. Reason: {2}.",
                                                this, segment.Name, ex));
                throw ;
            }
        }

        #region object

        /// <summary>
        /// Equality and hashing use only the native id, so two wrappers of the same device are
        /// equal.
        /// </summary>
        public override int GetHashCode() { return m_id.GetHashCode(); }

        public override bool Equals(object obj) {
            CLDevice comp = obj as CLDevice;
            return comp != null && comp.ID == this.ID;
        }      

        #endregion

    }
}
