using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Exceptions;
using ILNumerics.Core.Global;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.Segments.OpenCL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;
using ILNumerics.Exceptions;
using ILNumerics.Core.StorageLayer;
using System.Collections.Immutable;
using System.Linq.Expressions;
using ILNumerics.Core.Threading;
using ILNumerics.Core;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;

namespace ILNumerics.Core.Segments.Awaiter {
    using Settings = ILNumerics.Settings;
    /// <summary>
    /// Awaiter controlling the asynchronous execution of a segment's kernel.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    public partial class SegmentAwaiter : AwaiterBase, ICacheable<SegmentAwaiter> {
        /// <summary>
        /// A sequentially chained set of awaiters
        /// </summary>
        public ref SegmentAwaiter  Previous {
                get { 
                    return ref m_previous; 
                    }
                }

        /// <summary>
        /// Describes the maximum number of parameters to allocate the device buffer for.
        /// </summary>
        protected const int MAX_NR_PARAMETERS = 11;
        
        /// <summary>
        /// Result of SetArguments(). Paramers (order of elements):
        /// <list type="ordered">
        /// <item>
        /// <description>bsds[nInParams]: Pointers to the memory containers of all read-only and output parameters.
        /// </description>
        /// </item>
        /// <item>
        /// <description>bsds[nInParams + nOutParams[: Global indexes for all args, interlaced with local sequential indexers.
        /// </description>
        /// </item>
        /// </list>
        /// For the sake of performance, this handle is ref-incremented and the native pointer is bound 
        /// to the current awaiter instance.
        /// </summary>

        protected MemoryHandle m_paramsHandle; 

        public nint SegmParamsBuffer { get; set;} 
       
        private SegmentAwaiter m_previous = null;
        /// <summary>
        /// segment specifying the actual compute kernel to run
        /// </summary>
        internal Segment m_segment = null;

        /// <summary>
        /// All input argument storage containers registered
        /// </summary>
        protected List<ArrayParam> m_inputs = new List<ArrayParam>();

        /// <summary>
        /// All output argument storage containers registered
        /// </summary>
        protected List<ArrayParam> m_outputs = new List<ArrayParam>();
        public IList<ArrayParam> InputStorages => m_inputs;
        public List<ArrayParam> OutputStorages => m_outputs; 

        public PreparedExecutionPath PreparedDevice { get; private set; }


        /// <summary>
        /// contains info for all registered parameters (pairs of GIdx and SIdx)
        /// </summary>
        public unsafe long** BSDs { get { 
                // InitializeParamsBuffer writes -1 into the first BSD slot as a "not ready"
                // marker; this check compares the pointer value itself, and OnCompleted later sets
                // the pointer to 0, so reading after completion is not caught here.
                if (m_BSDs == (long**)(-1)) {
                    throw new InvalidOperationException("This function was called at the wrong time! " +
                        "The application's state is not yet ready for this request. (BSDs are not updated yet.)");
                }
                return m_BSDs; 
            } }
        public unsafe long** m_BSDs = null;


        /// <summary>
        /// Tracks the number of all Work items runnings in parallel for a segement execution.
        /// </summary>
        protected internal long WICounter; 

        
        /// <summary>
        /// OpenCL object to be released when this awaiter completes.
        /// </summary>

        private CLObject m_clObjectForRelease = null;
        private string debug_kernel_creation_triggered;

        protected internal BaseArray[] BaseArrayBuffer { get; internal set; }

        /// <summary>
        /// Initialize the array of pointers to the base size descriptors
        /// </summary>
        unsafe void initializeBSDS() {
            var index = m_segment.NInputParameters + m_segment.NOutputParameters;
            // Slot 0 of the BSD array is reserved for the parameter-count header written at the
            // end, so the per-parameter pointers start at offset 1, inputs first, then outputs,
            // matching the order in which arguments were registered.
            var pBSDs = m_BSDs + 1;

            int nIn = 0;
            foreach (ArrayParam param in m_inputs) {
                *pBSDs = param.Storage.GetSizeInternal().GetBSD(false);
                nIn++; pBSDs++;
            }
            int nOut = 0;
            foreach (ArrayParam param in m_outputs) {
                // Outputs may be registered without storage; their slot is zeroed so the kernel
                // sees a null BSD pointer rather than stale data from a previous use of this
                // pooled buffer.
                if (object.Equals(param.Storage, null)) {
                    *pBSDs = default;
                } else { 
                    *pBSDs = param.Storage.GetSizeInternal().GetBSD(false);
                }
                nOut++; pBSDs++;
            }
            *(nuint*)m_BSDs = (nuint)(m_segment.NInputParameters + m_segment.NOutputParameters | ((long)m_segment.NInputParameters << (IntPtr.Size * 4)));
            
        }

        /// <summary>
        /// To be used by spawned work items on their completion.
        /// </summary>
        /// <returns>True, if no WI's are pending and the awaiter has been completed. False if there are further WIs being processed.</returns>
        public bool WICompleted() {
            // Only the thread whose decrement reaches zero completes the awaiter, so OnCompleted
            // runs once even when many work items finish concurrently. WICounter must be set to
            // the number of spawned items before any of them can finish.
            if (Interlocked.Decrement(ref WICounter) == 0) {
                if (Context.BinloggingEnabled) {
                    ILNumerics.Settings.Logger.Log(new KernelRunCompletedEvent(m_segment, this, PreparedDevice.ID, (int)Context.DeviceID.Value), false);
                }
                OnCompleted();
                return true;
            }
            return false; // more not completed WIs pending
        }

        protected override unsafe void OnAllInputSizesReady()
        {
            try {
                // signal start:
                PartialWorkloadStartedTicks = ILNumerics.Profiler.GetTimestamp();
                PerformSetSize();
                
                if (m_context.BinloggingEnabled) {
                    ILNumerics.Settings.Logger.Log(new SetSizePerformedEvent(this, PartialWorkloadStartedTicks) {
                            MainOutSizeDimensions = Context.GetMainOutDimensions4Logging( )
                        });
                }
            
                // override broadcast setting, if input is large
                if (m_context.SplitDimNode.IsBroadcasting || m_context.SplitDimNode.OutSize >= 1000) { 
                    m_segment.BroadcastingSwitch(this);
                }
            } catch (Exception ex) {
                if (Context.BinloggingEnabled) {
                    ILNumerics.Settings.Logger.Log(new LogErrorEvent("SegmentAwaiter:OnAllInputSizesReady Error: " + ex), false);
                }
                AddError(ExceptionDispatchInfo.Capture(ex), this);
            }
            // For fixed-size segments the location stage is released directly; flex-size segments
            // signal size completion so dependents can react to the final size first. This runs
            // even after an error so pending counters still drain.
            if (!m_signalIntermediateStages) {
                ReleasePendingLocation(false);
            } else {
                OnSizeCompleted();
            }
        }

        /// <summary>
        /// Call as soon as the size is known and set. 
        /// Schedules kernels to run,
        /// </summary>
        /// <seealso cref="ILNumerics.Core.StorageLayer.BaseStorage{T, TArray, TInArray, TOutArray, TRetArray, TStorage}.ProcessAwaiter"/> 
        /// <devdoc>namespace position of this function just to group code.</devdoc>
        protected override unsafe void OnAllInputDevicesSelected()
        {
            try {
                // signal start!
                PartialWorkloadStartedTicks = ILNumerics.Profiler.GetTimestamp(); 
                // at least, request first kernel execution path 
                bool forceComplete = false;
                // When no device can run the segment, the awaiter completes immediately and skips
                // kernel lookup and allocation; errors recorded earlier are still carried by the
                // awaiter.
                if (!m_segment.DetermineDevice(this)) {
                    forceComplete = true; // e.g. cannot run on CPU since no managed code segment available
                }
            

                if (m_context.BinloggingEnabled) {
                    ILNumerics.Settings.Logger.Log(new DeviceSelectedEvent(this, (int)m_context.DeviceID.GetValueOrDefault(), PartialWorkloadStartedTicks));
                }
                if (forceComplete) {
                    OnCompleted();
                    return;
                }

                // adjust GC copy behavior due to asymmetric overwrite specialization:
                if (((m_context.SpecializeFlags & SpecializeFlags.BSDsStrides) != SpecializeFlags.None)) {
                    foreach (ArrayParam param in m_outputs) {
                        if (!param.Reading) {
                            Size sz = param.Storage.GetSizeInternal();
                            ILNumerics.Core.Global.Helper.BC_configureFinalize(sz.GetBSD(updateStrides: true), wDim0: m_context.WDim0 ?? (m_context.ArrayStyle == ArrayStyles.ILNumericsV4 ? 0 : Math.Max((int)sz.NumberOfDimensions, 1) - 1));
                        }
                    }
                }
                

                // Obtain root node
                Device device = DeviceManager.GetDevice(Context.DeviceID.Value);
                var kernelNode = m_segment.PreparedDevices.Get(0, Context, device, m_segment, true);
                debug_kernel_creation_triggered = $"{ILNumerics.Profiler.GetTimestamp()} {ID} {m_segment.PreparedDevices.GetHashCode()} {kernelNode.GetHashCode()}" ;
                if (kernelNode.IsReady == false) 
                {
                    // SetValue with the build mark succeeds for only one caller, so only one
                    // awaiter starts compiling this kernel node; others find it not ready and wait
                    // or fall back in OnAllInputKernelsCompleted.
                    if (kernelNode.SetValue(KernelBuildMark.Instance)) {
                        // The awaiter is retained for the duration of the background build;
                        // FinishBuildingKernel releases it in its finally block, so the awaiter is
                        // not cached while the builder still uses it.
                        Retain();
                        // objects to release at the end of the build job
                        if (m_context.BinloggingEnabled) {
                            Settings.Logger.Log(new CompileKernelStartedEvent(m_segment, (kernelNode as Level1Node<long>)?.KernelIdentifier ?? -1) { AwaiterID = ID });
                        }
                        try {
                            var kernel = m_segment.GetKernel(device, m_context);
                            m_segment.OnBeforeCompileKernel(m_context, device, ref kernel);
                            m_context.BuildKernel = new StaticKernel(kernel, m_context);
                        } catch (Exception buildEx) {
                            kernelNode.Builder = Task.FromException(buildEx);
                            Release();
                            throw;
                        }
                        kernelNode.Builder = Task.Run(() => FinishBuildingKernel(device, kernelNode)); 
                    }
                    // While the kernel is not yet built, legacy fallback disables intermediate
                    // stage signalling for this run.
                    if (Context.AllowLegacyFallback) {
                        m_signalIntermediateStages = false;
                    }
                } else {
                    PreparedDevice = kernelNode.GetValueRetained();
                }
                Allocate_Storages(m_context.DeviceID.GetValueOrDefault());
                
                
            } catch (Exception ex) {
                if (Context.BinloggingEnabled) {
                    ILNumerics.Settings.Logger.Log(new LogErrorEvent("CompletedAwaiter:OnAllInputDevicesSelected Error: " + ex), false);
                }
                var s = ShortInfo(minimal: false, 
                    reportRefCountMinusOne: false, 
                    storageIds: true, 
                    expandStorages: true);
                var asyncExc = new AsynchPartialStateException(
                    "Error processing awaiter '" + s + "'", "Awaiter info: " + s , ex);
                AddError(ExceptionDispatchInfo.Capture(asyncExc), this);
            }
            // The base handler runs on both success and error paths so stage counters keep
            // advancing.
            base.OnAllInputDevicesSelected();
        }



        private void FinishBuildingKernel(Device device, KernelCacheNode<PreparedExecutionPath> kernelNode) { 
            // The builder runs on a thread pool thread, so the threading context must be activated
            // there before preparing the device.
            m_context.ThreadingContext.Activate();
            // builder task also decrements the ref counter for the kernel node: 
            var id = (kernelNode as Level1Node<long>)?.KernelIdentifier ?? -1;
            try {
                PreparedExecutionPath preparedDevice = device.prepareDevice(m_segment, m_context);
                // SEGMENT NOT SAFELY ACCESSIBLE AFTER THIS LINE (works here only).
                kernelNode.SetValue(preparedDevice, KernelBuildMark.Instance);
                if (m_context.BinloggingEnabled) {
                    Settings.Logger.Log(new CompileKernelCompletedEvent(kernelNode.Segment, id) { AwaiterID = ID });
                }
            } catch (Exception ex) {
                if (m_context.BinloggingEnabled) {
                    Settings.Logger.Log(new CompileKernelErrorEvent(kernelNode.Segment, id) { 
                            AwaiterID = ID,
                            ErrorMsg = ex.ToString()}, 
                        true);
                }
                Trace.WriteLine("Error building kernel for segment: " + m_segment.Name + ". The error was: " + ex.ToString()); 
                // The exception is rethrown so it faults the Builder task; waiters calling
                // Builder.Wait() observe it.
                throw;
            } finally {
                Release();
            }
        }

        /// <summary>
        /// Call as soon as all inputs are in available state.
        /// Schedule the computation and perform the output data allocations. 
        /// </summary>
        protected override void OnAllInputKernelsCompleted() {
            try {
                // Scalar operations with all inputs already on device 0 bypass the compiled kernel
                // entirely.
                if (m_context.SplitDimNode.IsScalar && allInputStoragesReady(0)) {
                    // A scalar operation: Execute directly: 
                    m_segment.ScalarFunction(this);
                    base.OnAllInputKernelsCompleted();
                    return;
                }
                Device device = DeviceManager.GetDevice(Context.DeviceID.Value); // l1node must exist since root node exists
                if (PreparedDevice != null) {
                    if (Settings.ThreadBinLoggingEnabled) {
                        Settings.Logger.Log( new KernelRunStartedEvent(m_segment, this, PreparedDevice.ID, (int)Context.DeviceID.Value));
                    }
                    PreparedDevice.Run(this);
                } else {
                KernelCacheNode<PreparedExecutionPath> kernelNode = m_segment.PreparedDevices.Get(0, Context, device, m_segment);
                if (kernelNode == null) {
                    debug_kernel_creation_triggered += "\r\n" + ID + " " + m_segment.PreparedDevices.GetHashCode();
                }
                // If the kernel is still being built, the legacy path is tried first when allowed;
                // only when it fails or is not allowed does the thread block on the builder.
                if (kernelNode.IsReady == false) {
                    if (Context.AllowLegacyFallback) {
                        long timestamp = ILNumerics.Profiler.GetTimestamp();
                        var result = m_segment.LRun(this);
                        if (m_context.BinloggingEnabled) {
                            Settings.Logger.Log(new LegacyFallbackRunCompletedEvent(this, timestamp));
                        }
                        if (result) {
                            base.OnAllInputKernelsCompleted();
                            return;
                        }
                    }
                    // Builder may still be null right after another awaiter won SetValue but
                    // before it assigned Builder, so the loop spins until the node reports ready.
                    while (kernelNode.IsReady == false) {
                        kernelNode.Builder?.Wait();
                    }
                }
                
                PreparedDevice = kernelNode.GetValueRetained();
                if (Context.BinloggingEnabled) {
                    Settings.Logger.Log(new KernelRunStartedEvent(m_segment, this, PreparedDevice.ID, (int)Context.DeviceID.Value) {
                            LRange = Context.SplitDimNode.LRange,
                            GRange = Context.SplitDimNode.GRange
                        });
                }
                    PreparedDevice.Run(this);
                }
            } catch (Exception ex) {
                if (Context.BinloggingEnabled) {
                    ILNumerics.Settings.Logger.Log(new LogErrorEvent("SegmentAwaiter:OnAllInputKernelsCompleted Error: " + ex), false);
                }
                AddError(ExceptionDispatchInfo.Capture(ex), this);
            }
        }

        internal override unsafe void OnCompleted() {
            // Another thread may have frozen this awaiter while completing it on behalf of a
            // dependent; completion waits until it is unfrozen.
            if (m_frozen) {
                // wait in case we have been complete by a dependent waiting thread
                SpinWait.SpinUntil(() => { return m_frozen == false; } );
            }
            if (!Completed) {
                if (PreparedDevice != null) {
                    // The OpenCL object is released before the prepared device, and only when a
                    // prepared device was acquired.
                    m_clObjectForRelease?.Release(); // also frees the acquired memory buffer
                    PreparedDevice.Release();
                    PreparedDevice = null;
                }
                // Zero, not -1, marks the BSDs as gone after completion.
                m_BSDs = (long**)0;
                Unsite();
                
                for (int i = 0; i < m_inputs.Count; i++) {
                    m_inputs[i]?.Clear();
                }
                // Outputs are cleared with this awaiter passed in so their storages drop this
                // awaiter as their pending event before the asynchronous reference is released.
                for (int i = 0; i < m_outputs.Count; i++) {
                    ArrayParam param = m_outputs[i];
                    if (param != null) {
                        param.Clear(this);
                    }
                }
                // Sinks are signalled only after parameters are released, and the final Release
                // may return this instance to the cache, so nothing may touch it afterwards.
                SetState(SignalStates.All);
                SignalSinks();
                Release();
            }
        }

        private bool CompleteScalar() {
            if (m_context.SplitDimNode.IsScalar && allInputStoragesReady(0)) {
                // A scalar operation: Execute directly: 
                m_segment.ScalarFunction(this);
                SetState(SignalStates.All);
                return true;
            }
            return false;
        }



        private unsafe bool CompleteEmpty() {
            // An empty computation range still finalizes strides for every parameter and releases
            // one pending-kernel count per parameter, so dependent counters balance without
            // running a kernel.
            if (m_context.SplitDimNode.GRange == 0) {
                foreach (var param in m_inputs) {
                    ILNumerics.Core.Global.Helper.BC_configureFinalize(param.Storage.GetSizeInternal().GetBSD(updateStrides: true), 
                        wDim0: Context.ArrayStyle == ArrayStyles.numpy ? (int)param.Storage.GetSizeInternal().NumberOfDimensions-1 : 0);
                    ReleasePendingKernel(false);
                }
                foreach (var param in m_outputs) {
                    ILNumerics.Core.Global.Helper.BC_configureFinalize(param.Storage.GetSizeInternal().GetBSD(updateStrides: true),
                        wDim0: Context.ArrayStyle == ArrayStyles.numpy ? (int)param.Storage.GetSizeInternal().NumberOfDimensions - 1 : 0);
                    ReleasePendingKernel(false);
                }
                SetState(SignalStates.All);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines, if all input storages are readily allocated on the device given
        /// by <paramref name="deviceIdx"/>.
        /// </summary>
        private bool allInputStoragesReady(int deviceIdx) {
            return m_inputs.All(s => s.Storage.IsReady && s.Storage.GetHandlesInternal().IsReadyOnDevice(deviceIdx));
        }

        #region ARRAY ALLOCATIONS

        /// <summary>
        /// Request allocations (buffers) being allocated for all input and output data.
        /// </summary>
        /// <param name="deviceIdx">The device idx.</param>
        /// <remarks><para>
        /// Note that output arguments are of type InOutArray.
        /// If the memory already allocated is already read, the memory is increfd and activated for
        /// writing. Otherwise, new memory is allocated on the device.
        /// </para>
        /// </remarks>
        [System.Security.SecuritySafeCritical]
        internal void Allocate_Storages(uint deviceIdx) {
            void allocate(ArrayParam storage) {
                uint deviceIdx = Context.DeviceID.GetValueOrDefault();
                // Reading plus writing means an in-place operand; neither flag set is treated as
                // write-only.
                if (storage.Reading) {
                    if (storage.Writing) {
                        Allocate_READ_WRITE_Storage(storage, deviceIdx);
                    } else {
                        Allocate_READ_Storage(storage, deviceIdx);
                    }
                } else { // not reading: it has to be writing in this case!
                    Allocate_WRITE_Storage(storage, deviceIdx);
            }
            }
            
                for (int i = 0; i < InputStorages.Count; i++) {
                    allocate(InputStorages[i]);
                }
                for (int i = 0; i < OutputStorages.Count; i++) {
                    allocate(OutputStorages[i]);
                }
        }

        /// <summary>
        /// Allocate memory on the device for a input operand.
        /// </summary>
        /// <param name="stor">The operand to allocate.</param>
        /// <remarks>
        /// This function assumes, that the operand data is shared and incremented by one in referece counter.
        /// </remarks>
        [System.Security.SecuritySafeCritical]
        internal void Allocate_READ_Storage(ArrayParam stor, uint deviceIdx){
            CountableArray handles = null;
            try {
                Device device = DeviceManager.GetDevice(deviceIdx);
                
                handles = stor.Storage.GetHandlesInternal(); 
                device.EnsureBuffer(handles); 

                AwaiterBase state = handles[deviceIdx].GetStateRetained();
                // When the buffer has no pending producer, has already completed, or refuses the
                // sink registration, the data is usable now and the pending-kernel count is
                // released immediately; otherwise the producer's completion releases it.
                if (state == null || state.Completed || !state.RegisterEventSink(this)) {
                    ReleasePendingKernel(false);
                }
                if(state != null) state.Release(); // was Retained
            } catch (Exception ex) {
                Trace.WriteLine("ALLOCATE_READ_Storage handles " + handles);
                Trace.WriteLine("ALLOCATE_READ_Storage deviceIdx " + deviceIdx);
                Trace.WriteLine(ex);
                // On failure a debugger is launched and broken into before rethrowing.
                Debugger.Launch();
                Debugger.Break();
                throw;
            }
        }

        /// <summary>
        /// Allocate memory for write parameter (output operand)
        /// </summary>
        /// <param name="stor"></param>
        /// <param name="deviceIdx"></param>
        [System.Security.SecuritySafeCritical]
        internal unsafe void Allocate_WRITE_Storage(ArrayParam stor, uint deviceIdx) {
            if (stor == null) {
                ReleasePendingKernel(false);
                return;
            }
            var size = stor.Storage.GetSizeInternal();
            if ((m_context.SpecializeFlags & SpecializeFlags.BSDsStrides) == SpecializeFlags.None) {
                ILNumerics.Core.Global.Helper.BC_configureFinalize(size.GetBSD(updateStrides: true), wDim0: m_context.WDim0 ?? (m_context.ArrayStyle == ArrayStyles.ILNumericsV4 ? 0: Math.Max((int)size.NumberOfDimensions, 1) - 1));
            }
            var handles = stor.Storage.GetHandlesInternal();
            var numBytes = size.NumberOfElements * stor.Storage.GetElementTypeLength();
            // The existing buffer is reused only when this storage is its sole owner, it lives on
            // the target device and it is large enough; otherwise fresh handles are created so
            // shared data is never overwritten.
            if (handles.ReferenceCount == 1 && handles.CurrentDeviceIdx == deviceIdx) { // all is fine...                
                MemoryHandle handle = handles[deviceIdx];
                if ((long)handle.Length.ToUInt64() >= numBytes) { // nothing to do after all                                                                                      
                    AwaiterBase state = handle.GetStateRetained();
                    if (state == null || state.RegisterEventSink(this) == false) {
                        ReleasePendingKernel(false);
                    }
                    if (state != null) state.Release(); // was Retained
                    return;

                }
            }
            // copy and/or allocate new data
            if (handles.CurrentDeviceIdx >= 0) { // we have to reallocate and/or copy!
                handles = CountableArray.Create();
                stor.Storage.SetHandlesInternal(handles);
                handles.Release();
                //allocate new here in this case
            }
            
            Device dev = DeviceManager.GetDevice(deviceIdx);
            
            dev.New<byte>((ulong)size.NumberOfElements * (ulong)stor.Storage.GetElementTypeLength(), handles, PoolSizePolicy.Segment);
            ReleasePendingKernel(false);
            

        }

        [System.Security.SecuritySafeCritical]
        internal  void Allocate_READ_WRITE_Storage(ArrayParam stor, uint deviceIdx){
            if (stor == null) {
                 ReleasePendingKernel(false);
                 return;
             }
             var size = stor.Storage.GetSizeInternal();
             Device device = DeviceManager.GetDevice(deviceIdx);
            CountableArray handles = stor.Storage.GetHandlesInternal();
            var numBytes = (ulong)size.NumberOfElements * (ulong)stor.Storage.GetElementTypeLength();
            if (handles.CurrentDeviceIdx < 0) {
                device.New<byte>(numBytes, handles, PoolSizePolicy.Segment);
            }
            if (handles.CurrentDeviceIdx != deviceIdx) {
                device.EnsureBuffer(handles);
            }
            // Shared buffers are detached before in-place writing so other owners keep their data.
            if (handles.ReferenceCount > 1) {
                stor.Storage.DetachBufferSetInplace(deviceIdx);
                handles = stor.Storage.GetHandlesInternal();
            }
            MemoryHandle handle = handles[deviceIdx];
            AwaiterBase state = handle.GetStateRetained();
            if (state == null || state.RegisterEventSink(this) == false) {
                ReleasePendingKernel(false);
            }
            if (state != null) state.Release(); // was Retained
            return; // not new, no chain
        }


        [System.Security.SecuritySafeCritical]
        public unsafe void PerformSetSize() {
            initializeBSDS();
            m_segment.SetSize(m_BSDs, m_context); // differing 
        }

        #endregion ARRAY ALLOCATIONS
        protected internal override string ShortInfo( bool minimal = false, bool reportRefCountMinusOne = false, bool storageIds = false, bool expandStorages = false, int identLevel = 0) {
            int refCount = reportRefCountMinusOne ? m_referenceCount - 1 : m_referenceCount;
            var result = new StringBuilder();
            var tabs = new string('\t', identLevel);
            result.Append(ID + "," + Version + " ");
            if (storageIds && !expandStorages) {
                result.Append("InStorages: ");
                result.Append(String.Join(",", m_inputs.Select(s => s.Storage?.ID)));
                result.Append(" OutStorages: ");
                result.Append(String.Join(",", m_outputs.Select(s => s.Storage?.ID)));
            }
            var template = tabs + "{0} {1} Segment: \"{2}\"/{3} {4} tag: {5} refcount: {6} sinks: {7} pend.bsd: {8} pend.loc: {9} pend.krnl: {10}";
            var str = String.Format(template, 
                this.GetType().Name,
                result,
                m_segment?.Name ?? "--",
                Segment.GetIdFromNamespace(m_segment, false),
                (SignalStates)m_currentState,
                Tag,
                refCount,
                getNrSinks(m_lastSink), 
                m_nPendingSizes, 
                m_nPendingLocations, 
                m_nPendingKernels);
            if (expandStorages) { 
                str += Environment.NewLine + getStoragesInfo(identLevel + 1);
            }
            return str;

        }

        protected string getStoragesInfo(int identLevel) {
            var result = new StringBuilder();
            var tabs = new string('\t', identLevel);
            foreach (var p in m_inputs) {
                if (result.Length > 0) { result.Append(Environment.NewLine); }
                result.Append(tabs + String.Format("In({0}{1}{2})", p.Index, p.Reading ? "R" : "_", p.Writing ? "W" : "_") + getStorageInfo(p.Storage, identLevel)); 
            }
            foreach (var p in m_outputs) {
                if (result.Length > 0) { result.Append(Environment.NewLine); }
                result.Append(tabs + String.Format("Out({0}{1}{2})", p.Index, p.Reading ? "R" : "_", p.Writing ? "W" : "_") + p.Index.ToString() + " " + getStorageInfo(p.Storage, identLevel));
            }
            return result.ToString();
        }

        /// <summary>
        /// Retrieves an instance from the memory cache.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private static SegmentAwaiter Create() {
            var i =  InMemoryCache<SegmentAwaiter>.Retrieve();
            return i;
        }

        /// <summary>
        /// Get new instance of an SegmentAwaiter from memory cache and initialize it for use with a kernel launch.
        /// </summary>
        /// <typeparam name="StructT">The kernel parameter structure.</typeparam>
        /// <typeparam name="RunT">The kernel delegate type.</typeparam>
        /// <param name="segment">The segment to be executed.</param>
        /// <param name="context">The execution context.</param>
        /// <param name="parent">An optional parent awaiter resetting counters with parent</param>
        /// <returns>The initialized awaiter.</returns>
        public static SegmentAwaiter Create<StructT, RunT>(Segment segment, 
                                                           ExecutionContext context, 
                                                           AwaiterBase parent = null) 
                                                           where StructT : struct 
                                                           where RunT : Delegate { 
												             
            var instance = Create();
            instance.PartialWorkloadStartedTicks = ILNumerics.Profiler.GetTimestamp();
            instance.Init<StructT, RunT>(segment, context, parent: parent);
            instance.StartedTicks = instance.PartialWorkloadStartedTicks.Value; // also assign Ticks field for awaiter
            return instance;
        }

        /// <summary>
        /// (Re-)Initializes this awaiter for kernel execution.
        /// </summary>
        /// <remarks><para>
        /// The given <paramref name="parent"/> is cloned to ensure
        /// all the GC related states are carried over.
        /// </para><para>NOTE: <paramref name="parent"/> is NOT(!) retained. Make sure this 
        /// object always lives longer than the newly chained one.
        /// </para>
        /// </remarks>
        /// <param name="segment">The parent segment preparing this entity.</param>
        protected void Init<StructT, RunT>(Segment segment, 
                                ExecutionContext context,
                                ulong? bufferSize = null,
                                AwaiterBase parent = null,
                                int? paramCount = null) where StructT : struct
                                                        where RunT : Delegate {
            Clear(context, parent);
            InitializeParamsBuffer<StructT, RunT>(bufferSize);
            m_segment = segment;
            m_signalIntermediateStages = segment?.IsFlexSize ?? false;
            ResetCounters(this, paramCount);
        }

        private static void ResetCounters(SegmentAwaiter awaiter, int? paramCount = null) {
            paramCount = paramCount ?? (awaiter.m_segment?.NInputParameters ?? 0) + (awaiter.m_segment?.NOutputParameters ?? 0);
            // One pending count per parameter plus one for the awaiter itself; kernels count two
            // per parameter (size and location). With 2 inputs and 1 output this gives 4, 4 and 7.
            awaiter.m_nPendingSizes = paramCount.Value + 1;
            awaiter.m_nPendingLocations = paramCount.Value + 1;
            awaiter.m_nPendingKernels = (paramCount.Value * 2) + 1;
        }

        /// <remarks>internal: called only by <see cref="UnboundAwaiterExtension"/></remarks>
        internal protected override void Clear(ExecutionContext context = null, AwaiterBase parent = null) {
            base.Clear(context, parent);
            m_segment = null;
            WICounter = 0;
            m_clObjectForRelease = null;
            m_inputs.Clear();
            m_outputs.Clear();
            debug_kernel_creation_triggered = "";
        }

        /// <summary>
        /// Allocates (if required) and initializes the buffer used for passing arguments to the kernel.
        /// </summary>
        /// <typeparam name="StructT">The kernel parameter structure.</typeparam>
        /// <typeparam name="RunT">The kernel delegate type.</typeparam>
        /// <param name="bufferSize">Optional size of the parameter area. Defaults to the size of <typeparamref name="StructT"/>.</param>
        [System.Security.SecuritySafeCritical]
        internal unsafe virtual void InitializeParamsBuffer<StructT, RunT>( ulong? bufferSize = null) where StructT : struct
                                                                                   where RunT : Delegate {
            
            ulong paramsSize = bufferSize ?? (ulong)CLRKernelBase<StructT, RunT>.TypeInfo<StructT>.Size;
            // The BSD area follows the parameter struct: one 8-byte slot per array parameter, or a
            // single slot when an explicit buffer size is given.
            ulong totalSize = paramsSize + (uint)(bufferSize is null ? CLRKernelBase<StructT, RunT>.TypeInfo<StructT>.NumArrayParameters : 1) * sizeof(ulong);
            // we need to check here if the buffer is still large enough
            if (m_paramsHandle is null || m_paramsHandle.Length.ToUInt64() < totalSize) { 
                m_paramsHandle?.Release(); 
                m_paramsHandle = DeviceManager.GetDevice(0).MemoryPool.New(totalSize, false, PoolSizePolicy.Regular);
                m_paramsHandle.Retain(false);
                SegmParamsBuffer = m_paramsHandle.Pointer;
            }
            m_BSDs = (long**)((byte*)SegmParamsBuffer + paramsSize);
            *(nint*)m_BSDs = (nint)(-1);
        }

        internal override void RegisterSequentialRun(ulong invocIdent) {
            if (invocIdent > 0) {
                Counter counter;
                if (RunInvocationIdents.TryGetValue(invocIdent, out counter)) {
                    counter.Increase();
                } else {
                    RunInvocationIdents.TryAdd(invocIdent, new Counter());
                }
            }
        }
        
        internal class Counter {
            /// <summary>
            /// Increase adds 2 and GetForkHint's Decrease subtracts 1, so an invocation identity
            /// that keeps repeating climbs to 20 and then stops forking.
            /// </summary>
            const int Threshold = 20;
            private int m_value = 0;
            
            internal void Increase() {
                if (m_value < Threshold) {
                    m_value += 2; // see GetForkHint()
                }
            }

            internal void Decrease() {
                if (m_value > int.MinValue) {
                    m_value--;
                } else {
                    m_value = - Threshold;
                }
                
            }

            internal int GetCurrentCount() {
                return m_value;
            }

            /// <summary>
            /// Once active, GetForkHint returns false without decrementing, so the counter stays
            /// active.
            /// </summary>
            internal bool IsActive => m_value >= Threshold;
        }

        internal static ConcurrentDictionary<ulong, Counter> RunInvocationIdents = new ConcurrentDictionary<ulong, Counter>();

        internal override void Cache() {
            if (m_context.BinloggingEnabled) {
                Settings.Logger.Log(new SegmentAwaiterCachedEvent(this));
            }
            InMemoryCache<SegmentAwaiter>.Store(this);
        }

        [System.Security.SecuritySafeCritical]
        public void SetKernelArgument<T>(nint address, int? length = null) where T:struct {
            SetKernelArgument<T>((uint)m_kernelArgumentsSet, address, length);
        }

        /// <summary>
        /// Copies the values as composed for the kernel in the type <typeparamref name="T"/> to the 
        /// device buffer held.
        /// </summary>
        /// <param name="startId">Index of the kernel parameter the value is copied to.</param>
        /// <param name="address">Address of the source data.</param>
        /// <param name="length">Optional number of bytes to copy. Defaults to the size of <typeparamref name="T"/>.</param>
        /// <remarks><para>
        /// The parameter description for the given kernel is applied (such as number of parameters/arguments) 
        /// A runtime error shall be thrown if the values do not match.
        /// </para><para>
        /// In the simplest case the given data structure already holds the complete arguments to the kernel matching directly the kernel parameter list.
        /// Ensure correct alignment of the buffer (also when updating with sub-sets) by using the familiar StructLayoutAttribute. The buffer overlay is directly allocated from the CLR, 
        /// i.e. on a 64-bit system values are always 8-byte aligned but which can be controlled here in addition. The StructLayoutAttribute determines any gaps in the native memory. This means that we can simply 
        /// copy the memory over from .net to the native stack payload. Further, gap elements in the source should not change at any time. 
        /// </para>
        /// <para>
        /// In case of C++ kernels the kernel signature can be embedded into a <typeparamref name="T"/>. Thus, the 
        /// buffer data is interpreted by the kernel. Strides and bsd arguments always follow the type T payload.
        /// </para>
        /// <para>
        /// In the most complex scenario some of the arguments are provided by <see cref="IScriptableKernel"/> or <see cref="IStaticKernel"/> implementations. 
        /// The <paramref name="startId"/> is then used to advance to the next empty position in the native buffer.
        /// </para>
        /// <para>When byte wise copying the memory in the device buffer, it is important to use .net's capability to define memory sizes and alignment constraints
        /// in the C# source. This brings a high amount of compatibility with the native kernel code compiled from C++ or any other high level language.
        /// </para>
        /// </remarks>
        public unsafe void SetKernelArgument<T>(uint startId, nint  address, int? length = null) where T : struct {
            if (length is null) {
                length = (int)ILNumerics.Core.StorageLayer.BaseStorage<T, Array<T>, InArray<T>, OutArray<T>, RetArray<T>, Storage<T>>.SizeOfT;
            }
            System.Runtime.CompilerServices.Unsafe.CopyBlock((byte*)SegmParamsBuffer + m_segment.KernelParamsOffsetsCLR[(int)startId].Item1, (byte*)address, (uint)length.Value);
            
            ++m_kernelArgumentsSet; // no Interlocked increment since we assume single threaded access to the SegmentAwaiter.
        }

        [System.Security.SecuritySafeCritical]
            public void SetKernelArguments(IStorage storage, Tuple<bool, bool> mode = null, bool? isOutput = null) {
            
            if (isOutput is null) {
                // Each argument takes two slots (size and parameter), so once 2 * NInputParameters
                // slots are set, further arguments are treated as outputs.
                isOutput = (m_kernelArgumentsSet >= (m_segment.NInputParameters * 2));
            }
            if (isOutput == true) {
                storage = storage?.EnsureAsynchWritable();
            }
            storage?.RetainAsynchReference();
            var argument = new ArrayParam {
                Index = (int)((uint)m_kernelArgumentsSet / 2u),
                Storage = storage,
                Reading = mode is not null ? mode.Item1 : !(bool)isOutput,
                Writing = mode is not null ? mode.Item2 : (bool)isOutput
            };
            List<ArrayParam> args = isOutput == true ? m_outputs : m_inputs;
            args.Add(argument);
            if (isOutput == true) { // ouputs are allowed to hold null values
                if (!object.Equals(storage, default)) {
                    // Output registration uses negative indices (-1, -2, …) to tell outputs apart
                    // from inputs, which use their zero-based position.
                    RegisterStorage(storage as IStateful, true, -m_outputs.Count);
                }
            } else {
                RegisterStorage(storage as IStateful, false, m_inputs.Count - 1);
            }

            m_kernelArgumentsSet += 2; // size and parameter
        }

        public override void CLCallback(nint evnt, int state, nint userData) {
            if (Context.BinloggingEnabled && state == 0) {
                ILNumerics.Settings.Logger.Log(new KernelRunCompletedEvent(m_segment, this, PreparedDevice.ID, (int)Context.DeviceID.Value), false);
            }
            base.CLCallback(evnt, state, userData);
        }

        public override bool GetForkHint() {
            ulong invocIdent = Context.InvocationIdent;
            if (invocIdent == 0) {
                return true;
            }
            Counter counter;
            if (RunInvocationIdents.TryGetValue(invocIdent, out counter)) {
                if (counter.IsActive) {
                    return false;
                }
                counter.Decrease();
            }
            return true;
        }

        internal void RegisterCLObjectForRelease(ILNumerics.Core.Segments.OpenCL.Kernel kernel) {
            m_clObjectForRelease = kernel;
        }


        public class ArrayParam {

            internal int Index;
            internal IStorage Storage;
            internal bool Writing;
            internal bool Reading;

            [System.Security.SecuritySafeCritical]
            internal void Clear(SegmentAwaiter state = null) {
                Reading = false;
                Writing = false;
                Index = -1;
                if (state != null) {
                    (Storage as IStateful)?.SetEvent(null, state);
                }
                var stor = Storage;
                Storage = null;

                stor?.ReleaseAsynchReference();
            }

            public IStorage GetStorage( ) {
                return Storage;
            }

            [System.Security.SecuritySafeCritical]
            /// <summary>
            /// Exchange the pointer to the array storage.
            /// </summary>
            /// <remarks><para>
            /// Ownership of the child is transferred.
            /// </para>
            /// <para>
            /// Writing and Reading member is not touched, thus corresponding defaults are assumed.(Default: Reading=true, Writing=false)
            /// </para>
            /// </remarks>
            /// <param name="other">The new storage.</param>
            internal bool Exchange(IStorage other) {
                IStateful prevStateful = Storage as IStateful;
                var prevState = prevStateful?.GetStateRetained();
                if (prevState != null) { // >> has a valid state object
                    if (prevStateful != null &&
                        prevStateful == Interlocked.CompareExchange(ref Storage, other, prevStateful as IStorage)) {
                        if (prevStateful.SetEvent(null, prevState) == prevState) {
                            (other as IStateful)?.SetEvent(prevState, null);
                        }
                        prevStateful.Release();
                    }
                    prevState.Release();
                    return true;
                }
                return false;
            }

            [System.Security.SecuritySafeCritical]
            public nint GetPointerForRead(){
                var hostHandle = Storage.GetHandlesInternal()[0] as NativeHostHandle;
                return hostHandle.GetPointerUnsafe();
            }
        }
    }
}
