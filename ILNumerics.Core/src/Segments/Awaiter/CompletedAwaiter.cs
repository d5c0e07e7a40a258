/*
 * Wraps a delegate as a pooled, asynchronous awaiter whose result is written into an output
 * storage. Instances are taken from and returned to an in-memory cache. Create and the Run_0_1_N
 * helpers configure each instance with a completion action, an optional buffer-allocation action
 * and, for the Run helpers, scalar arguments stored in Workload. The base awaiter's stage
 * callbacks then move the instance forward: size readiness releases the pending location, device
 * selection allocates buffers and releases the pending kernel, and kernel completion runs the
 * completion action. The Run helpers hand back the RetArray bound to the output storage, and the
 * work delegate's result is assigned into it when the completion action runs.
 */
using ILNumerics.Core.Logging;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Core.Windows.Opencl;
using ILNumerics.Core.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text;
using System.Reflection;
using ILNumerics.Misc;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using ILNumerics.Core.Logging.Events.Extensions;
using System.Security;

namespace ILNumerics.Core.Segments.Awaiter {
    using Settings = ILNumerics.Settings;
    [SecuritySafeCritical]
    public partial class CompletedAwaiter : SegmentAwaiter, Global.ICacheable<CompletedAwaiter> {


        /// <summary>
        /// Link to another awaiter. Previous returns this field by reference, so assigning through
        /// Previous overwrites the field itself.
        /// </summary>
        CompletedAwaiter m_previous;
        /// <summary>
        /// Run by OnAllInputKernelsCompleted inside a Scope. When it is null, OnCompleted is called
        /// directly instead.
        /// </summary>
        Action<CompletedAwaiter> m_completedAction;
        /// <summary>
        /// When set, OnAllInputDevicesSelected calls this instead of Allocate_Storages.
        /// </summary>
        Action<CompletedAwaiter> m_allocateBuffersAction;


        /// <summary>
        /// Preferred label in ShortInfo, ahead of the segment name. The Run helpers fill it with
        /// the work method's name plus the caller's file, line and member.
        /// </summary>
        internal String Name { get; set; }
        public ref CompletedAwaiter Previous => ref m_previous;

        /// <summary>
        /// Holds the Run helpers' scalar arguments as one boxed object: the value itself for one
        /// argument, or a value tuple for two to four. The completion action unboxes it with the
        /// exact same type, so the stored shape and the cast must always change together.
        /// </summary>
        protected internal object Workload { get; set; }
        protected internal object Workload2 { get; internal set; }
        /// <summary>
        /// Builds an awaiter for a segment whose completion and allocation behaviour can be
        /// supplied as delegates. A null completedAction falls back to plain OnCompleted, and a
        /// null allocateBuffersAction falls back to Allocate_Storages.
        /// </summary>
        internal static CompletedAwaiter Create<StructT, RunT>(
            Segment segment,
            ExecutionContext context,
            Action<CompletedAwaiter> completedAction,
            Action<CompletedAwaiter> allocateBuffersAction = null,
            ulong? bufferSizeBytes = null)
            where StructT : struct
            where RunT : Delegate {


            // The timestamp is taken before cache retrieval and Init, so the recorded start time
            // includes both.
            long timestamp_started = Profiler.GetTimestamp();
            CompletedAwaiter ret = CompletedAwaiter.Create();
            // Context is read below only after Init has received the context argument.
            ret.Init<StructT, RunT>(segment, context, bufferSizeBytes, null);

            ret.m_completedAction = completedAction;
            ret.m_allocateBuffersAction = allocateBuffersAction;

            ret.StartedTicks = timestamp_started;
            // The creation event is logged only when binary logging is on for this context.
            if (ret.Context.BinloggingEnabled) {
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(ret, segment.Name, timestamp_started));
            }

            return ret;
        }

        internal static CompletedAwaiter Create() {
            // Hands out an instance that Cache stored earlier. Every caller here runs Init on the
            // result before using it.
            return Global.InMemoryCache<CompletedAwaiter>.Retrieve();
        }

        #region Implementation of SegmentAwaiter abstract members 

        /// <summary>
        /// No size check is needed here. Reaching this stage only releases the location counter,
        /// which moves the awaiter on to the device stage.
        /// </summary>
        protected override void OnAllInputSizesReady() {

            //this work object is unlocked (no shared ownership) having no sinks - safe to no check access
            ReleasePendingLocation();
        }

        /// <summary>
        /// The allocation errors caught below are recorded on the awaiter rather than thrown. This
        /// lets the kernel counter still be released at the end.
        /// </summary>
        protected override void OnAllInputDevicesSelected() {
            try {
                long timstamp_beg = Profiler.GetTimestamp();
                // A custom allocation action replaces the default storage allocation. Without one,
                // storages are allocated on the context's device, or on the default value when
                // DeviceID has none.
                if (m_allocateBuffersAction != null) {
                    m_allocateBuffersAction(this);
                } else {
                    Allocate_Storages(m_context.DeviceID.GetValueOrDefault());
                }

                // The same timestamp taken before allocation is logged with the device ID, so the
                // event covers the allocation time.
                if (m_context.BinloggingEnabled) {
                    Settings.Logger.Log(new DeviceSelectedEvent(this, (int)m_context.DeviceID.GetValueOrDefault(), timstamp_beg));
                }

            } catch (Exception e) {
                if (Context.BinloggingEnabled)
                    Settings.Logger.Log(new LogErrorEvent($"CompletedAwaiter:OnAllInputDevicesSelected Error: {e}"));
                // With storageIds set, the info lists the IDs of the input and output storages,
                // which helps identify which buffers were involved.
                String shinfo = ShortInfo(storageIds: true);
                var wrapper = new Exceptions.AsynchPartialStateException(
                    $"Error processing awaiter '{shinfo}'", 
                    $"Awaiter info: {shinfo}", e);
                
                // The wrapper is captured and recorded through AddError with this awaiter as the
                // source. Execution then falls through to ReleasePendingKernel.
                AddError(ExceptionDispatchInfo.Capture(wrapper), this);
            }

            //this work object is unlocked (no shared ownership) having no sinks - save to no check access
            ReleasePendingKernel();
        }

        /// <summary>
        /// Runs once all input kernels have completed and storages are allocated. It produces the
        /// output through the completion action.
        /// </summary>
        protected override void OnAllInputKernelsCompleted() {
            //all storages are allocated that are involved in the intrnal calculation.
            //we have to run this awaiters code and fill the output storages accordingly
            try {
                if (m_completedAction != null) {
                    // Start time of the partial workload. OnCompleted later reports it in
                    // PartialWorkloadCompletedEvent.
                    PartialWorkloadStartedTicks = Profiler.GetTimestamp();
                    // The action runs inside a Scope, and the using block disposes that Scope even
                    // if the action throws.
                    using (Scope.Enter()) {
                        m_completedAction(this);
                    }
                } else {
                    // Without an action there is no work to run, so completion is signalled
                    // immediately.
                    this.OnCompleted();
                }

            } catch (Exception e) {
                if (Context.BinloggingEnabled)
                    Settings.Logger.Log(new LogErrorEvent($"CompletedAwaiter:completedAction Error: {e}"));
                // The original exception is captured unwrapped, so its stack trace is preserved
                // for whoever rethrows it from the error list.
                AddError(ExceptionDispatchInfo.Capture(e), this);
            }
        }

        internal override void OnCompleted() {
            // While the awaiter is frozen, completion busy-waits until another thread clears
            // m_frozen. It does not signal early.
            if (m_frozen) {
                SpinWait.SpinUntil(() => !m_frozen);
            }
            if (m_context.BinloggingEnabled) {
                Settings.Logger.Log(new PartialWorkloadCompletedEvent(this, SignalStates.Completed, PartialWorkloadStartedTicks));
            }
            // Logging happens before the base completion, so the event is written while the
            // awaiter is still in its pre-completion state.
            base.OnCompleted();


        }

        /// <summary>
        /// Returns this instance to the pool that Create draws from. The cached event is logged
        /// first, while the instance still has its current state.
        /// </summary>
        internal override void Cache() {
            if (Context.BinloggingEnabled) {
                Settings.Logger.Log(new AwaiterCachedEvent(this));
            }
            Global.InMemoryCache<CompletedAwaiter>.Store(this);
        }

        protected internal override String ShortInfo(bool minimal = false, bool reportRefCountMinusOne = false, bool storageIds = false, bool expandStorages = false, Int32 identLevel = 0) {
            // Lets a caller exclude its own reference from the count, e.g. a stored count of 3 is
            // reported as 2.
            var refCount = reportRefCountMinusOne ? m_referenceCount - 1 : m_referenceCount;
            // Name wins when it is non-empty. Otherwise the segment's name is used, or "(Unknown)"
            // when there is no segment.
            string nm = !string.IsNullOrEmpty(Name) ? Name : ( m_segment?.Name ?? "(Unknown)");
            var tn = shorten(nm);
            var idstr = new System.Text.StringBuilder();
            // ID and Version come first, e.g. "12,3 ".
            idstr.Append(ID + "," + Version + " ");
            // Storage IDs are listed only when storageIds is set and expandStorages is not. A null
            // storage appears as an empty entry between commas.
            if (storageIds && !expandStorages) {
                idstr.Append("InStorages: ");
                idstr.Append(String.Join(",", m_inputs.Select(s => s.Storage?.ID)));
                idstr.Append(" OutStorages: ");
                idstr.Append(String.Join(",", m_outputs.Select(s => s.Storage?.ID)));
            }
            // Also shows the three pending counters (sizes, locations, kernels), which tell how
            // far the awaiter has moved through its stages.
            return $"{GetType().Name} {idstr} {tn} " +
                $"{(SignalStates)m_currentState} tag: {Tag} refcount: {refCount} sinks: {getNrSinks(m_lastSink)} pend.bsd: {m_nPendingSizes} " +
                $"pend.loc: {m_nPendingLocations} pend.krnl: {m_nPendingKernels}";
        }

        #endregion

        private static string shorten(string v) {
            // Strings shorter than 100 characters are returned unchanged. A 150-character name
            // becomes its first 45 characters, "...", and its last 45, giving 93 characters.
            if (String.IsNullOrEmpty(v) || v.Length < 100) return v;
            return v.Substring(0, 45) + "..." + v.Substring(v.Length - 45);
        }

        /// <summary>
        /// True only when a storage exists, is ready, and holds exactly one element. A missing
        /// storage yields false rather than an exception.
        /// </summary>
        private static bool isReadyScalar<T>(BaseArray<T> A) {
            IStorage storage = A.GetIStorage();
            if (storage == null) return false;
            return storage.IsReady && storage.GetSizeInternal().NumberOfElements == 1;
        }

        /// <summary>
        /// Runs a parameterless work delegate asynchronously and returns its future result. The
        /// RetArray is bound to an output storage that the completion action fills through Assign2.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_0<Out0T>(
            Func<RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = default) {

            // Passed to Init, and also sets how many times the allocation action releases the
            // pending kernel counter.
            int paramsCount = 1;
            CompletedAwaiter awaiter = Create();
            // Initialised with byte and Func<byte> as type arguments, no segment, no context and a
            // zero buffer size.
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            // Caller file, line and member are appended so ShortInfo and log events point back to
            // the call site.
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;
            awaiter.m_completedAction = (CompletedAwaiter aw) => {
                // The segment lock is released for the duration of the work. It is restored when
                // the using block disposes swl after OnCompleted.
                using (var swl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {

                    // Output storage 0 is the one registered by SetKernelArguments below. The
                    // as-cast yields null if its element type is not Out0T.
                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    out0.Assign2(work());

                    // The action signals completion itself, because OnAllInputKernelsCompleted
                    // calls OnCompleted only when no action is set.
                    aw.OnCompleted();
                }
            };

            // Interlocked keeps concurrent Run calls from losing increments of the shared run
            // counter.
            System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            // Replaces Allocate_Storages with paramsCount kernel releases.
            // OnAllInputDevicesSelected still performs its own ReleasePendingKernel afterwards.
            awaiter.m_allocateBuffersAction = (CompletedAwaiter a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(); ;
                }
            };
            Storage<Out0T> Out0 = null;
            // Creates the output storage that the returned RetArray wraps and that the completion
            // action later assigns.
            Out0 = SegmentTypeExtensions.CreateSegmentInternal<Out0T, Array<Out0T>, InArray<Out0T>, OutArray<Out0T>, RetArray<Out0T>, Storage<Out0T>>(Out0);
            RetArray<Out0T> Out0_arr = SegmentTypeExtensions.GetRetArray(Out0);
            awaiter.SetKernelArguments(Out0, null, true);
            // Setup must be complete before the size release below starts moving the awaiter
            // through its stages.
            awaiter.SetSetupCompleted();
            if (awaiter.Context.BinloggingEnabled) {
                // With logging on, an extra reference keeps the awaiter alive while its event is
                // written and the size counter released. Release then drops that reference.
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, ((work.Method).Name), awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            } else {
                awaiter.ReleasePendingSize(true);
            }

            // Returned without waiting here. Readers of the array depend on the storage being
            // filled when the completion action runs.
            return Out0_arr;
        }

        /// <summary>
        /// Same flow as Run_0_1_0, with one scalar argument carried in Workload.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_1<Out0T, Sc0T>(
            Sc0T Sc0,
            Func<Sc0T, RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = default) {

            int paramsCount = 1;
            CompletedAwaiter awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;
            awaiter.m_completedAction = (CompletedAwaiter aw) => {
                using (var swl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {

                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // Workload holds Sc0 boxed directly, not in a tuple, so it is unboxed straight
                    // to Sc0T.
                    var workload = (Sc0T)aw.Workload;
                    out0.Assign2(work(workload));

                    aw.OnCompleted();
                }
            };

            System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            awaiter.m_allocateBuffersAction = (CompletedAwaiter a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(); ;
                }
            };
            Storage<Out0T> Out0 = null;
            Out0 = SegmentTypeExtensions.CreateSegmentInternal<Out0T, Array<Out0T>, InArray<Out0T>, OutArray<Out0T>, RetArray<Out0T>, Storage<Out0T>>(Out0);
            RetArray<Out0T> Out0_arr = SegmentTypeExtensions.GetRetArray(Out0);
            awaiter.SetKernelArguments(Out0, null, true);
            // Stored before SetSetupCompleted and the size release, so the value is already in
            // place whenever the completion action reads it.
            awaiter.Workload = Sc0;
            awaiter.SetSetupCompleted();
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, ((work.Method).Name), awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            } else {
                awaiter.ReleasePendingSize(true);
            }

            return Out0_arr;
        }

        /// <summary>
        /// Same flow with two scalar arguments, packed into one value tuple.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_2<Out0T, Sc0T, Sc1T>(
            Sc0T Sc0,Sc1T Sc1,
            Func<Sc0T, Sc1T, RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = default) {

            int paramsCount = 1;
            CompletedAwaiter awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;
            awaiter.m_completedAction = (CompletedAwaiter aw) => {
                using (var swl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {

                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // This cast must match the (Sc0, Sc1) tuple stored below, or unboxing throws
                    // inside the action, where it is recorded through AddError.
                    var workload = (( Sc0T,  Sc1T ))aw.Workload;
                    out0.Assign2(work(workload.Item1, workload.Item2));

                    aw.OnCompleted();
                }
            };

            System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            awaiter.m_allocateBuffersAction = (CompletedAwaiter a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(); ;
                }
            };
            Storage<Out0T> Out0 = null;
            Out0 = SegmentTypeExtensions.CreateSegmentInternal<Out0T, Array<Out0T>, InArray<Out0T>, OutArray<Out0T>, RetArray<Out0T>, Storage<Out0T>>(Out0);
            RetArray<Out0T> Out0_arr = SegmentTypeExtensions.GetRetArray(Out0);
            awaiter.SetKernelArguments(Out0, null, true);
            // Boxing the tuple copies both values at call time, so later changes to the caller's
            // variables do not affect the work.
            awaiter.Workload = (Sc0,Sc1);
            awaiter.SetSetupCompleted();
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, ((work.Method).Name), awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            } else {
                awaiter.ReleasePendingSize(true);
            }

            return Out0_arr;
        }

        /// <summary>
        /// Same flow with three scalar arguments in a three-element tuple.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_3<Out0T, Sc0T, Sc1T, Sc2T>(
            Sc0T Sc0,Sc1T Sc1,Sc2T Sc2,
            Func<Sc0T, Sc1T, Sc2T, RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = default) {

            int paramsCount = 1;
            CompletedAwaiter awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;
            awaiter.m_completedAction = (CompletedAwaiter aw) => {
                using (var swl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {

                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // Tuple items are passed to work in declaration order, Item1 to Item3.
                    var workload = (( Sc0T,  Sc1T,  Sc2T ))aw.Workload;
                    out0.Assign2(work(workload.Item1, workload.Item2, workload.Item3));

                    aw.OnCompleted();
                }
            };

            System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            awaiter.m_allocateBuffersAction = (CompletedAwaiter a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(); ;
                }
            };
            Storage<Out0T> Out0 = null;
            Out0 = SegmentTypeExtensions.CreateSegmentInternal<Out0T, Array<Out0T>, InArray<Out0T>, OutArray<Out0T>, RetArray<Out0T>, Storage<Out0T>>(Out0);
            RetArray<Out0T> Out0_arr = SegmentTypeExtensions.GetRetArray(Out0);
            awaiter.SetKernelArguments(Out0, null, true);
            // Set before setup completes, as in the other helpers.
            awaiter.Workload = (Sc0,Sc1,Sc2);
            awaiter.SetSetupCompleted();
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, ((work.Method).Name), awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            } else {
                awaiter.ReleasePendingSize(true);
            }

            return Out0_arr;
        }

        /// <summary>
        /// Same flow with four scalar arguments in a four-element tuple.
        /// </summary>
        [SecuritySafeCritical]
        public static RetArray<Out0T> Run_0_1_4<Out0T, Sc0T, Sc1T, Sc2T, Sc3T>(
            Sc0T Sc0,Sc1T Sc1,Sc2T Sc2,Sc3T Sc3,
            Func<Sc0T, Sc1T, Sc2T, Sc3T, RetArray<Out0T>> work,
            ulong invocCount,
            [CallerMemberName] string origMemberName = "",
            [CallerFilePath] string origSourceFilePath = "",
            [CallerLineNumber] int origSourceLineNumber = default) {

            int paramsCount = 1;
            CompletedAwaiter awaiter = Create();
            awaiter.Init<byte, Func<byte>>(null, null, 0, null, paramsCount);
            awaiter.Name = work.Method?.Name ?? MethodBase.GetCurrentMethod().Name;
            awaiter.Name += $"[{origSourceFilePath},{origSourceLineNumber}:{origMemberName}]";
            awaiter.Context.InvocationIdent = invocCount;
            awaiter.m_completedAction = (CompletedAwaiter aw) => {
                using (var swl = SegmentLock.Release(aw.Context.ThreadingContext.ThreadBinLoggingEnabled)) {

                    var out0 = aw.OutputStorages[0].GetStorage() as Storage<Out0T>;
                    // The unbox type must stay identical to the (Sc0, Sc1, Sc2, Sc3) tuple stored
                    // below.
                    var workload = (( Sc0T,  Sc1T,  Sc2T,  Sc3T ))aw.Workload;
                    out0.Assign2(work(workload.Item1, workload.Item2, workload.Item3, workload.Item4));

                    aw.OnCompleted();
                }
            };

            System.Threading.Interlocked.Increment(ref StaticMethodSegment.Instance.Statistics.RunCount);
            awaiter.m_allocateBuffersAction = (CompletedAwaiter a) => {
                for (int i = 0; i < paramsCount; i++) {
                    a.ReleasePendingKernel(); ;
                }
            };
            Storage<Out0T> Out0 = null;
            Out0 = SegmentTypeExtensions.CreateSegmentInternal<Out0T, Array<Out0T>, InArray<Out0T>, OutArray<Out0T>, RetArray<Out0T>, Storage<Out0T>>(Out0);
            RetArray<Out0T> Out0_arr = SegmentTypeExtensions.GetRetArray(Out0);
            awaiter.SetKernelArguments(Out0, null, true);
            // Stored before SetSetupCompleted, so the action always finds all four values.
            awaiter.Workload = (Sc0,Sc1,Sc2,Sc3);
            awaiter.SetSetupCompleted();
            if (awaiter.Context.BinloggingEnabled) {
                awaiter.Retain();
                Settings.Logger.Log(new CompletedAwaiterCreatedEvent(awaiter, ((work.Method).Name), awaiter.StartedTicks));
                awaiter.ReleasePendingSize(true);
                awaiter.Release();
            } else {
                awaiter.ReleasePendingSize(true);
            }

            // The caller gets the array bound to Out0, which is filled by Assign2 when the
            // completion action runs.
            return Out0_arr;
        }
    }

}
