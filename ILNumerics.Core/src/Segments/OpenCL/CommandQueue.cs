namespace ILNumerics.Core.Segments.OpenCL {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security;

    [DebuggerDisplay("Command queue: {Device}")]
    /// <summary>
    /// A command queue to a specific physical OpenCL device
    /// </summary>
    public sealed partial class CommandQueue : CLObject {
        /// <summary>
        /// the physical, supported device, this queue is for.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
        [DebuggerDisplay("{Device.Name}")]
        public CLDevice Device { get; private set; }

        /// <summary>
        /// the context, this queue is attached to
        /// </summary>
        public Context Context { get; private set; }


        /// <summary>
        /// Creates a new command queue to a specific device and context
        /// </summary>
        /// <param name="context">A valid and available OpenCL Context which will manage the calls made to the device.</param>
        /// <param name="device">The device to use for running operations. Must be part of the provided context.</param>
        /// <param name="flags">properties for this command queue. see remarks.</param>
        /// <param name="queueSize">Specifies the size in bytes of the device queue on the device. This argument is a NULL terminated list of 64-bit unsigned integers properties and their corresponding value. This argument can be NULL in which case the device queue will be created with a default size.</param>
        /// <remarks>
        /// The following properties as defined. Data provided are 64-bit unsigned integers. Any number of the optional queue properties may not be enabled: 
        /// <list type="bullet">
        /// <item><description>Mandatory support to enable or disable out-of-order execution.</description></item>
        /// <item><description>Mandatory support to enable or disable profiling.</description></item>
        /// </list>
        /// </remarks>
        [SecuritySafeCritical]
        public CommandQueue(Context context, CLDevice device, CommandQueueProperties flags = 0, uint? queueSize = null) {
            if(context == null) {
                throw new ArgumentException("Context must not be null.");
            }
            if(device == null) {
                throw new ArgumentException("Device must not be null.");
            }
            this.Device = device;
            this.Context = context;
            int err = 0;
            unsafe {
                // Five slots hold the zero-terminated property list: key, value, optional key,
                // value, terminator. Without a queue size only three slots are used, with the
                // terminator at index 2.
                ulong* properties = stackalloc ulong[5];
                properties[0] = 4243; // CL_QUEUE_PROPERTIES
                properties[1] = (ulong)(flags);
                if(queueSize != null) {
                    properties[2] = 4244; // CL_QUEUE_SIZE
                    // The size is truncated to uint before being widened into the 64-bit list
                    // entry.
                    properties[3] = (uint)queueSize;
                    properties[4] = 0;
                } else {
                    properties[2] = 0;
                }
    
                // The usage of different create calls indicates different compile time for OpenCL 2.0 functionality.
                if(device.Version < 200) {
                    m_id = CL.clCreateCommandQueue(context.ID, device.ID, flags, ref err);
                } else {
                    m_id = CL.clCreateCommandQueueWithProperties(context.ID, device.ID, (IntPtr)properties, ref err);
                }
            }
            // Error codes not listed here fall through, so the constructor can return with m_id
            // holding whatever the native call returned.
            switch(err) {
                case CL.CL_INVALID_VALUE:
                    throw new ArgumentException("Invalid property flags. Please check 'flags' and 'queueSize' arguments!", "flags");
                case CL.CL_INVALID_CONTEXT:
                    throw new ArgumentException("Invalid context.", "context");
                case CL.CL_INVALID_DEVICE:
                    throw new ArgumentException("Device is not a valid device or is not associated with context.", "context");
                case CL.CL_OUT_OF_RESOURCES:
                    throw new InvalidOperationException("There was a failure in allocating resources required by the OpenCL implementation on the device.");
                case CL.CL_OUT_OF_HOST_MEMORY:
                    throw new InvalidOperationException("There was a failure in allocating resources required by the OpenCL implementation on the host.");
                case CL.CL_INVALID_QUEUE_PROPERTIES:
                    throw new ArgumentException("Unsupported property flags. Please check if the values in 'flags' are supported on the device!", "flags");
                default:
                    break;
            }
            // Each new queue handle is pushed to the front of its device's list, so GetOrCreate
            // later reuses the most recently created queue for that device.
            if(s_existingCommandQueues.ContainsKey(device.ID)) {
                s_existingCommandQueues[device.ID].AddFirst(m_id);                
            } else {
                // AddFirst returns the new node; .List gives back the list it was added to,
                // letting creation and insertion happen in one expression.
                LinkedList<IntPtr> l = new LinkedList<IntPtr>().AddFirst(m_id).List;
                s_existingCommandQueues.Add(device.ID, l);
            }
        }

        /// <summary>
        /// Enqueue a command to provide an event which is used to synchronize sets of commands executed in different command queues.
        /// </summary>
        /// <remarks>
        /// <para>
        /// A memory command barrier has the following properties: Blocks command execution until all commands previously queued in command_queue as well as optionally all events specified in <paramref name="eventWaitList"/> (if specified) have completed, and all cached memory objects updates have been written back to global memory.
        /// </para>
        /// <para>Returns: An event object which can be waited on or used to synchronize specific commands with this command.</para>
        /// </remarks>
        /// <returns>An event object that identifies this particular command and can be used to query or queue a wait for this particular command to complete.</returns>
        [SecuritySafeCritical]
        public IntPtr EnqueueMemoryBarrier(IntPtr _event) {
            IntPtr outEvent = IntPtr.Zero;
            // Exactly one event is waited on, so _event must be a valid event handle; a zero
            // handle with a count of 1 makes the native call fail.
            int result = CL.clEnqueueBarrierWithWaitList(m_id, 1, ref _event, ref outEvent);
            if(result != CL.CL_SUCCESS) {
                throw new ArgumentException(String.Format("A memory barrier with wait list could not be enqueued successfully. Error code: {0}.", result));
            }
            return outEvent;
        }

        /// <summary>
        /// Enqueue a command to fill a buffer object with a pattern of a given pattern size.
        /// </summary>
        /// <typeparam name="T">Type of the OpenCL buffer. Is used to determine the size of T and derive the pattern size</typeparam>
        /// <param name="storageBuffer">A valid buffer object. The buffer object must have been created with <see cref="CLInternal.PrimitiveTypeMemFlags"/> flags.</param>
        /// <param name="pattern">A pointer to the data pattern of size <paramref name="sizeBytes"/> bytes. pattern will be used to fill a region in buffer.</param>
        /// <param name="start">The location in bytes of the region being filled in buffer and must be a multiple of <paramref name="sizeBytes"/>.</param>
        /// <param name="sizeBytes">he size in bytes of the region being filled in buffer and must be a multiple of pattern_size.</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>
        /// Returns: An event object that identifies this particular command and can be used to query or queue a wait for this particular command to complete.
        /// </para>
        /// <para>
        /// Calling this API is equivalent to calling <see cref="EnqueueWriteBuffer"/> to fill the buffer region pointed to by buffer with pattern.
        /// </para>
        /// </remarks>
        [SecuritySafeCritical]
        public IntPtr EnqueueFillBuffer<T>(Buffer storageBuffer, T pattern, uint start, IntPtr sizeBytes) {
            // The boxed pattern is pinned so its address stays fixed while the native call copies
            // it; the handle is freed in finally even when the call throws.
            GCHandle handle = GCHandle.Alloc(pattern, GCHandleType.Pinned);
            // The pattern size comes from the marshalled size of T; for example a float pattern
            // gives 4 bytes, and start and sizeBytes must then be multiples of 4.
            IntPtr patternSize = new IntPtr(Marshal.SizeOf<T>(pattern));
            IntPtr _event = default;
            int result = 0;
            try {
                result = CL.clEnqueueFillBuffer(m_id,
                    storageBuffer.ID, 
                    handle.AddrOfPinnedObject(),        // [IN] a POINTER (to pattern)
                    patternSize,                // [IN] size of pattern in bytes
                    new IntPtr(start),          // [IN] start of area to work in
                    sizeBytes,                  // [IN] size of area / work
                    0,                          // [IN] ? number of events in wait list
                    IntPtr.Zero,                // [IN] ? wait list
                    ref _event);                // [OUT] result code
            } finally {
                if(handle.IsAllocated) {
                    handle.Free();
                }
            }
            // Unlisted error codes are not reported, and the returned event may then be zero.
            switch(result) {
                case CL.CL_INVALID_VALUE:
                    throw new ArgumentException("Offset or offset +size require accessing elements outside the buffer object respectively -or- pattern is NULL or pattern_size is 0 and pattern_size is not in {1, 2, 4, 8, 16, 32, 64, 128} -or- offset and size are not a multiple of pattern_size.");
                case CL.CL_INVALID_MEM_OBJECT:
                    throw new ArgumentException("Buffer is not a valid buffer object.");
                case CL.CL_MISALIGNED_SUB_BUFFER_OFFSET:
                    throw new ArgumentException("Buffer is a sub-buffer object and offset specified when the sub-buffer object is created is not aligned to CL_DEVICE_MEM_BASE_ADDR_ALIGN value for device associated with queue.");
                case CL.CL_OUT_OF_RESOURCES:
                    throw new OutOfMemoryException("Failure to allocate resources required by the OpenCL implementation on the device.");
                case CL.CL_MEM_OBJECT_ALLOCATION_FAILURE:
                    throw new OutOfMemoryException("Failure to allocate memory for data store associated with buffer.");
                case CL.CL_OUT_OF_HOST_MEMORY:
                    throw new OutOfMemoryException("Failure to allocate resources required by the OpenCL implementation on the host.");
                case CL.CL_INVALID_COMMAND_QUEUE:
                    throw new InvalidOperationException("The command_queue is not valid.");
                case CL.CL_INVALID_CONTEXT:
                    throw new InvalidOperationException("The context associated with this command_queue and buffer are not the same -or- the context associated with this command queue and events in the event_wait_list are not the same.");
                case -57: // CL.CL_INVALID_EVENT_WAIT_LIST:
                    throw new ArgumentException("event_wait_list is NULL and num_events_in_wait_list > 0, or event_wait_list is not NULL and num_events_in_wait_list is 0, or if event objects in event_wait_list are not valid events.");
            }

            return _event;
        }


        /// <summary>
        /// This constructor wraps an existing handle without retaining it and without registering
        /// it in s_existingCommandQueues.
        /// </summary>
        private CommandQueue(IntPtr id, CLDevice device, Context context) {
            m_id = id;
            this.Device = device;
            this.Context = context;
        }


        [SecuritySafeCritical]
        int dummy(IntPtr p) {
            return Marshal.ReadInt32(p);
        }

        private uint sl(IntPtr p, int i) {
            return (uint)dummy(p);
        }

        /// <summary>
        /// Keyed by device handle; each list holds every queue handle created for that device,
        /// newest first.
        /// </summary>
        internal static IDictionary<IntPtr, LinkedList<IntPtr>> s_existingCommandQueues = new ConcurrentDictionary<IntPtr, LinkedList<IntPtr>>();
        /// <summary>
        /// Return an already existing command queue, or create a new one, to suit the provided parameters.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="context"></param>
        /// <param name="profiling"></param>
        /// <returns></returns>
        internal static CommandQueue GetOrCreate(CLDevice device, Context context, bool profiling = false) {
            // The lock makes the lookup and a possible creation one step, so two threads cannot
            // both create the first queue for a device.
            lock(s_existingCommandQueues) {
                if(s_existingCommandQueues.ContainsKey(device.ID)) {
                    // An existing queue is reused even if it was created for another context or
                    // with different profiling settings; profiling only applies when no queue
                    // exists yet.
                    return new CommandQueue(s_existingCommandQueues[device.ID].First(), device, context);
                }
                return new CommandQueue(context, device, profiling ? CommandQueueProperties.PROFILING_ENABLE : 0);
            }
        }

        /// <summary>
        /// Indicates whether memory ordering constraints with out-of-order shared memory or buffer objects allocated on the device associated with this CommandQueue are guaranteed to be the same for other command queues associated with the same device.
        /// </summary>
        public bool OutOfOrderExecution {
            get { 
                ulong val = getProperties<ulong>(CommandQueueInfoNames.PROPERTIES);
                return (val & ((ulong)CommandQueueProperties.OUT_OF_ORDER_EXEC_MODE_ENABLE)) != 0;
            }
        }

        /// <summary>
        /// Returns WHETHER the profiling of commands enabled for this command-queue.
        /// </summary>
        public bool ProfilingEnabled {
            get {
                ulong val = getProperties<ulong>(CommandQueueInfoNames.PROPERTIES);
                return (val & ((ulong)CommandQueueProperties.PROFILING_ENABLE)) != 0;
            }
        }

        /// <summary>
        /// Queries the command queue specified by command_queue about the information given by param_name
        /// clGetCommandQueueInfo.
        /// </summary>
        /// <typeparam name="T">Expected return type of parameter param_name</typeparam>
        /// <param name="name">An enumeration value indicating the information to query for.</param>
        /// <returns>A value of defined type <typeparamref name="T"/> representing the requested values.</returns>
        [SecuritySafeCritical]
        private T getProperties<T> (CommandQueueInfoNames name) where T : struct {
            T ret = default;
            IntPtr size = default; 
            // A struct is boxed by Alloc, so the native result is written into the box and must be
            // read back through Target; writing to ret directly would never see it.
            GCHandle val = GCHandle.Alloc(ret, GCHandleType.Pinned);
            try {
                // The native result code is not checked; on failure the default value of T is
                // returned.
                int result = CL.clGetCommandQueueInfo(m_id, name, new IntPtr(Marshal.SizeOf<T>(ret)), val.AddrOfPinnedObject(), ref size);
                ret = (T)val.Target;
            } finally {
                if(val.IsAllocated) {
                    val.Free();
                }
            }
            return ret;
        }



        [SecuritySafeCritical]
        protected override int Release(IntPtr ptr) {
            return CL.clReleaseCommandQueue(ptr);
        }

        [SecuritySafeCritical]
        protected override int Retain(IntPtr ptr) {
            return CL.clRetainCommandQueue(ptr);
        }

        /// <summary>
        /// Enqueue commands to read from a buffer object to host memory buffer.
        /// </summary>
        /// <typeparam name="T">Resulting type of the memory block to read.</typeparam>
        /// <param name="buffer">Device memory buffer object to receive the data. Make sure this has been created with appropriate flags: <see cref="CLInternal.PrimitiveTypeMemFlags"/></param>
        /// <param name="destArray">A pointer to a storage block at least <paramref name="size"/> bytes large and sufficiently large to hold the requested data.</param>
        /// <param name="offset">The offset in bytes of the buffer object memory being read. The source memory region within buffer. </param>
        /// <param name="size">The size in bytes of data being read from <paramref name="buffer"/>. The default is to read the entire buffer content.</param>
        /// <param name="blocking">Determines if the commands returns immediately or if it blocks until results are ready.</param>
        /// <param name="startWait">Optional: if specified, an array of previously queued events to wait for completion. This routine will block until all events in this list have finished processing. </param>
        /// <returns>An opaque event object for later querying or waiting. .</returns>
        /// <remarks>
        /// <para>For 32 bit enviroments blocking must be true. Otherwise an InvalidOperationException is thrown.</para>
        /// <para>
        /// Calling <see cref="EnqueueReadBuffer"/> to read a region of the buffer object with the <paramref name="blocking"/> argument tells the routine to return only after the data has been read and copied to the host_ptr.
        /// If buffer is created with <see cref="MemFlags.READ_ONLY"/>or <see cref="MemFlags.CL_MEM_HOST_WRITE_ONLY"/>. The contents of the destination storage block is undefined.
        /// </para>
        /// <para>
        /// On the host memory side, this routine will return an event object. If <paramref name="blocking"/> is set to <see cref="CL.CL_FALSE"/>, i.e. the routine perform a nonblocking read, the returned event object can be used to query the execution status of the read command. When the read command has completed, the contents of the buffer have been returned in your destination memory block.
        /// If <paramref name="blocking"/> is <see cref="CL.CL_TRUE"/>, the OpenCL implementation copies the data to memory referred to by destPtr and returns once the command has completed.
        /// </para>
        /// </remarks>
        [SecuritySafeCritical]
        public IntPtr EnqueueReadBuffer<T>(Buffer buffer, T[] destArray, uint offset = 0, uint size = uint.MaxValue, bool blocking = true, IntPtr? startWait = null) {
            // size is a byte count; the default uint.MaxValue reads up to the end of the buffer.
            if(size == uint.MaxValue) size = (uint)(buffer.Size - offset);
            if(destArray == null || destArray.Length < size / Marshal.SizeOf<T>()) {
                throw new IndexOutOfRangeException(String.Format("The destination array must be large enough to hold the data copied from the buffer. Expected: {0} Found: {1}.",
                    size / Marshal.SizeOf<T>(), destArray == null ? 0 : destArray.Length));
            }
            GCHandle handle = GCHandle.Alloc(destArray, GCHandleType.Pinned);
            try {
                // The read is always issued as blocking, whatever the blocking argument says,
                // because the array is unpinned as soon as this call returns.
                return EnqueueReadBuffer(buffer, handle.AddrOfPinnedObject(), offset, size, true, startWait);
            } finally {
                if(handle.IsAllocated) {
                    handle.Free();
                }
            }
        }

        /// <summary>
        /// Enqueue commands to write to a buffer object from host memory.
        /// </summary>
        /// <typeparam name="T">Resulting type of the memory block to write.</typeparam>
        /// <param name="buffer">Device memory buffer object to write the data to. Make sure this buffer has been created with appropriate flags. See: <see cref="CLInternal.PrimitiveTypeMemFlags"/>.</param>
        /// <param name="array">A pointer to buffer in host memory where data is to be read from.</param>
        /// <param name="offset">The offset in bytes where to begin the copy of data into <paramref name="buffer"/>.</param>
        /// <param name="size">The size in bytes of data being written to <paramref name="buffer"/>. Default is to copy the entire content of the array into the buffer.</param>
        /// <param name="blocking">Determines if the commands returns immediately or if it blocks until results are ready.</param>
        /// <param name="startWait">Optional: if specified, an array of previously queued events to wait for completion. This routine will block until all events in this list have finished processing.</param>
        /// <returns>An event to identify this particular command in later operations or for synchronization.</returns>
        /// <remarks>
        /// <para>If buffer is created with <see cref="MemFlags.READ_ONLY"/> or <see cref="MemFlags.CL_MEM_HOST_WRITE_ONLY"/>, the buffer cannot be written.</para>
        /// <para>
        /// Calling <see cref="EnqueueWriteBuffer"/> to update the latest bits in a region of the buffer object with the blocking argument set to <see cref="CL.CL_TRUE"/> tells the routine to return only when the host memory pointed by<paramref name="srcPtr"/> can be reused. If this blocking argument is set to <see cref="CL.CL_FALSE"/> i.e. use non-blocking writes, OpenCL queues a command to write to a buffer object.
        /// </para>
        /// <para>
        /// The memory pointed to by<paramref name="srcPtr"/> cannot be reused by the application after the function returns. The<paramref name="eventWaiteList"/> and returned event behave similar to nonblocking reads.
        /// </para>
        /// </remarks>
        [SecuritySafeCritical]
        public IntPtr EnqueueWriteBuffer<T>(Buffer buffer, T[] array, uint offset = 0, uint size = uint.MaxValue, bool blocking = true, IntPtr? startWait = null) {
            // The handle is freed right after the call, so a non-blocking write can still be
            // reading host memory that the garbage collector may then move.
            GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
            try {
                // As in the read overload, offset and size are byte counts; the default size writes the whole array.
                return EnqueueWriteBuffer(buffer, handle.AddrOfPinnedObject(), offset, size == uint.MaxValue ? (uint)(array.Length * Marshal.SizeOf<T>()) : size, blocking, startWait);
            } finally {
                if(handle.IsAllocated) {
                    handle.Free();
                }
            }
        }

    }
}
