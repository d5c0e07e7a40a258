/// <summary>
/// Contains all core elements for domain specific execution pipeline. 
/// </summary>
namespace ILNumerics.Core.Segments {
    using ILNumerics;
    using ILNumerics.Core.Global;
    using ILNumerics.Core.Logging.Events;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading; 
    using System.Collections.Concurrent;
    using ILNumerics.Core.Segments.OpenCL;
    using System.Security;
    using ILNumerics.Core.Segments.Awaiter;
    using ILNumerics.Core.StorageLayer;
    using ILNumerics.Core.MemoryLayer;
    using ILNumerics.Core._Dev;
    using ILNumerics.Core.Exceptions;
using System.Runtime.ExceptionServices;

    /// <summary>
    /// Primary synchronisation and control objects for domain specific code execution
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerTypeProxy(typeof(AwaiterVisualizer))]
    public abstract partial class AwaiterBase : ISignalingEventHost, ISignalSink, IState {

        #region static section
        /// <summary>
        /// Source of the unique ID; incremented atomically in the constructor, so the first awaiter
        /// gets 1.
        /// </summary>
        private static int IDCounter = 0;

        /// <summary>
        /// Every constructed awaiter is added here and never removed, so instances and their
        /// CLCallback delegates stay reachable after caching.
        /// </summary>
        private static readonly List<AwaiterBase> AwaitersKeepAlive = new List<AwaiterBase>();

        /// <summary>
        /// Errors captured on pool threads; ThrowOnError drains them on the thread that polls for
        /// capacity.
        /// </summary>
        private static ConcurrentBag<ExceptionDispatchInfo> m_lastError = new ConcurrentBag<ExceptionDispatchInfo>();

        /// <summary>
        /// threadsafe counter for all awaiter instances of this type which have been started on the current thread
        /// </summary>
        [ThreadStatic] internal static long ThreadAwaitersStarted = 0;

        /// <summary>
        /// Counts awaiters started without a parent; incremented in Clear and decremented in
        /// Release when the count reaches zero.
        /// </summary>
        private static int s_liveEntryAwaitersCount = 0;
        /// <summary>
        /// The critical resource max awaiters count. This value controlls how many awaiters are ALLOWED to
        /// be active and NOT IN CACHE at one time. 
        /// </summary>
        public static int CriticalResourceMaxAwaitersCount = Settings.MaxConcurrentSegmentsCount;
        #endregion

        /// <summary>
        /// The last site pending
        /// </summary>
        protected const long SITE_PENDING = -1;

        #region fields
        /// <summary>
        /// Instance lock despite the prefix: guards m_referenceCount for Retain, Release and Clear.
        /// </summary>
        private object s_refCountLock = new object();
        private object m_signalLock = new object();
        /// <summary>
        /// The m_reference count
        /// </summary>
        protected int m_referenceCount = 0;
        /// <summary>
        /// The m_parent
        /// </summary>
        private AwaiterBase m_parent;

        /// <summary>
        /// Last sink node signaled for each state index. Used to prevent signaling a sink more than once for the same state.
        /// </summary>
        private volatile SinkNode[] m_nSinksSignaled = new SinkNode[4];

        /// <summary>
        /// Head of a singly linked list of sinks, walked through Previous; newer nodes are expected
        /// to carry higher Index values, which SignalSinks relies on.
        /// </summary>
        protected volatile SinkNode m_lastSink = null;

        /// <summary>
        /// Class SingalSinkNode.
        /// </summary>
        protected class SinkNode : ICacheable<SinkNode> {
            /// <summary>
            /// The m_previous
            /// </summary>
            private SinkNode m_previous = null;
            /// <summary>
            /// The sink
            /// </summary>
            public ISignalSink Sink;
            /// <summary>
            /// The parameter
            /// </summary>
            public SinkParam Parameter;
            /// <summary>
            /// The index
            /// </summary>
            public int Index;
            /// <summary>
            /// Gets the previous.
            /// </summary>
            /// <value>The previous.</value>
            public ref SinkNode Previous
            {
                // Returned by ref so callers can link or unlink the node in place.
                get { return ref m_previous; }
            }
        }
        /// <summary>
        /// The m_current state
        /// </summary>
        protected volatile int m_currentState = 0;

        /// <summary>
        /// The m_n pending sizes
        /// </summary>
        protected int m_nPendingSizes = 0;
        /// <summary>
        /// The m_n pending locations
        /// </summary>
        protected int m_nPendingLocations = 0;
        /// <summary>
        /// The m_n pending kernels
        /// </summary>
        protected int m_nPendingKernels = 0;

        /// <summary>
        /// counter for kernels passed into awaiter for counting down
        /// </summary>
        protected int m_kernelArgumentsSet = 0;

        /// <summary>
        /// Flag indicating how to react on events signaled from sinks: Each signal is disabled (ignored) while the flag is set.
        /// </summary>
        protected bool m_frozen = false;

        /// <summary>
        /// ticks when assignment was completed: Compare with ticks the calculation was done. Difference is the 
        /// overhead for setting up the assignment and for preparing kernel, release pending events etc for the awaiter.
        /// </summary>
        private long m_ticksAsynchSetupCompleted;

        #region thread static support for sequential continuation
        /// <summary>
        /// Specific context setup for the current thread. Holds the next continuation if sequential 
        /// execution is switched on. The values for the task starting the process are null. 
        /// 
        /// Is evaluated in Fork(): the forked task runs the continuation.  
        /// </summary>
        [ThreadStatic]
        static Awaiter.ContinuationContext? m_continueWith;
        /// <summary>
        /// Value is true when the current thread has been started to run an instance of AwaiterBase and has 
        /// not yet finished that operation. It is false in all other cases. 
        /// </summary>
        [ThreadStatic]
        static bool m_threadCanContinue = false;
        #endregion

        /// <summary>
        /// Snapshot of ThreadAwaitersStarted taken in Clear; thread-local, so only comparable with
        /// IDs started on the same thread.
        /// </summary>
        internal long ThreadAwaitersStartedID = 0;

        protected int m_mainThreadId;
        #endregion

        /// <summary>
        /// called by release, when reference count reaches zero.
        /// </summary>
        internal abstract void Cache();

        /// <summary>
        /// Gets the unique id of this awaiter instance.
        /// </summary>
        public int ID { get; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        internal int Version { get; set; }

        /// <summary>
        /// Time in ticks after which the partial-workload part of an awaiter chain started executing. Partial-workload
        /// part of an awaiter chain stars after size Informations have arrived. 
        /// </summary>
        public long? PartialWorkloadStartedTicks { get; set; }

        #region overlapping sections - overhead study
        /// <summary>
        /// time ticks when this awaiter was (re)started.
        /// </summary>
        public long StartedTicks { get; set; }

        /// <summary>
        /// Held in a property so the delegate handed to OpenCL is not collected while native code
        /// can still call it.
        /// </summary>
        public OpenCL.clSetEventCallbackDelegate DelegateKeepAlive  { get; private set; }

        #endregion

        /// <summary>
        /// The Awaiter execution branch this awaiter has been registered with.
        /// </summary>
        internal Awaiter.ExecutionBranch ParticipatesIn { get; set; }

        /// <summary>
        /// retieves the number of currently running awaiters.
        /// </summary>
        public static int LiveEntryAwaitersCountInfo {
            get {
                return s_liveEntryAwaitersCount;
            }
        }

        /// <summary>
        /// Tag which can be used to track an awaiter for debugging/profiling purposes
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Registered function execution size for the workitems. size of the domain(s) executed. 
        /// </summary>
        public long LocalSize { get; internal set; }

        /// <summary>
        /// Registered function execution size for the domain(s) executed. 
        /// </summary>
        public long GlobalSize { get; internal set; }

        /// <summary>
        /// Registered function execution range for this kernel to execute. 
        /// </summary>
        public long GlobalRange { get; internal set; }

        /// <summary>
        /// Registered information set by backend to enrich tag
        /// </summary>
        public string Info {  get; internal set; }

        /// <summary>
        /// determines whether the intermediate stages also signal their sinks or if only the final stage should signal sinks. 
        /// </summary>
        public bool SignalIntermediateStages {
            get { return m_signalIntermediateStages; }
            set { m_signalIntermediateStages = value; }
        }
        /// <summary>
        /// Flag: If true, signals from intermediate stages of the awaiters pipeline are fowarded to the sinks too. Otherwise, only the final, complete signal is forwared. 
        /// </summary>
        protected  bool m_signalIntermediateStages = true;


        public int ReferenceCount
        {
            get { return m_referenceCount; }
        }

        /// <summary>
        /// current state of the signaling object: copy of int based mirror field
        /// </summary>
        public SignalStates CurrentState {
            get { return (SignalStates)m_currentState; }
        }

        /// <summary>
        /// true if the completed state flag is set
        /// </summary>
        public bool Completed {
            get { return (m_currentState & (int)SignalStates.Completed) != 0; }
        }

        public ExecutionContext Context {
            get { return m_context; }
        }

        /// <summary>
        /// Clear sets this to -1, not zero.
        /// </summary>
        public nint CL_ID = IntPtr.Zero;

        /// <summary>
        /// The execution context for operations queued through this awaiter.
        /// It remains consitent during the whole live time of the awaiter. .
        /// </summary>
        protected readonly ExecutionContext m_context;

        /// <summary>
        /// Initializes a new instance of the <see cref="AwaiterBase"/> class.
        /// Private construction.
        /// </summary>
        protected AwaiterBase() {
            // Interlocked, because awaiters may be constructed on several threads at once.
            this.ID = Interlocked.Increment(ref IDCounter);
            this.m_context = ExecutionContext.Create(this);
            this.DelegateKeepAlive = CLCallback;
            // List<T> is not synchronised; additions from awaiters constructed concurrently on
            // several threads are serialised here.
            lock (AwaitersKeepAlive) {
                AwaitersKeepAlive.Add(this);
            }
        }

        internal long GetSetupTicks() {
            return m_ticksAsynchSetupCompleted - StartedTicks;
        }

        /// <summary>
        /// Gives a short, single line description of the state of this awaiter.
        /// </summary>
        protected internal virtual string ShortInfo(bool minimal = false, bool reportRefCountMinusOne = false, bool storageIds = false, bool expandStorages = false, int identLevel = 0) {
            // Lets callers that hold a temporary retain, such as getStorageInfo, report the count
            // without their own reference.
            int refCount = reportRefCountMinusOne ? m_referenceCount - 1 : m_referenceCount;
            return new string('\t', identLevel) + string.Format("{0} {1},{2} {3} tag: {4} refcount: {5} sinks: {6} pend.bsd: {7} pend.loc: {8} pend.krnl: {9}",
                GetType().Name, ID, Version, (SignalStates)m_currentState, Tag, refCount, getNrSinks(m_lastSink),
                m_nPendingSizes, m_nPendingLocations, m_nPendingKernels);
        }

        /// <summary>
        /// Stores an error for later rethrowing on the main thread. Throws directly if called on the main thread of the source awaiter.
        /// </summary>
        protected static void AddError(ExceptionDispatchInfo edi, AwaiterBase sourceAwaiter = null) {
            if (edi == null) {
                return;
            }
            // On the main thread the original exception is rethrown with its stack; elsewhere it
            // is stored and the worker is cancelled.
            if (sourceAwaiter != null && sourceAwaiter.m_mainThreadId == Thread.CurrentThread.ManagedThreadId) {
                edi.Throw();
            }
            m_lastError.Add(edi);
            // Fork catches OperationCanceledException, so this unwinds the worker without adding
            // the error a second time.
            throw new OperationCanceledException("A thread operation has been cancelled due to an error. The error (exception) is provided in the inner exception property.", edi.SourceException);
        }

        public void SetSetupCompleted() {
            m_ticksAsynchSetupCompleted = Profiler.GetTimestamp();
        }

        internal virtual void RegisterSequentialRun(ulong invocIdent) {
        }

        /// <summary>
        /// Rethrows errors collected from worker threads.
        /// </summary>
        internal static void ThrowOnError() {
            ExceptionDispatchInfo first;
            // Each stored error is taken at most once; an empty bag does nothing.
            if (m_lastError.TryTake(out first) && first != null) {
                if (m_lastError.Count > 0) {
                    // Takes the rest out of the bag as well, so each error is reported once.
                    var rest = new List<Exception>();
                    ExceptionDispatchInfo next;
                    while (m_lastError.TryTake(out next)) {
                        if (next != null) {
                            rest.Add(next.SourceException);
                        }
                    }
                    throw new AggregateException(rest.Concat(new Exception[] { first.SourceException }));
                }
                first.Throw();
            }
        }

        /// <summary>
        /// Changes the number of awaiters allowed to be active at the same time by <paramref name="offset"/>.
        /// </summary>
        internal static void UpdateConcurrentCapacity(int offset) {
            int current, updated;
            do {
                current = CriticalResourceMaxAwaitersCount;
                // Result clamped to [5, Settings.MaxConcurrentSegmentsCount]; e.g. current 6,
                // offset -4 gives 5.
                updated = Math.Min(Math.Max(current + offset, 5), Settings.MaxConcurrentSegmentsCount);
            } while (Interlocked.CompareExchange(ref CriticalResourceMaxAwaitersCount, updated, current) != current);
        }

        protected string getStorageInfo(IStorage storage, int level) {
            if (Equals(storage, null)) {
                return "<null>";
            }
            // Retained, so the state must be released below, even when a cycle is found.
            AwaiterBase state = (storage as IStateful).GetStateRetained();
            string info = string.Format("Storage ID={0} vers={1} RefC=({2},Asynch:{3})",
                storage.ID, storage.Version, storage.GetReferenceCount(), storage.GetAsynchReferencesCount());
            if (state != null) {
                // A storage whose state is this awaiter would recurse without end through
                // ShortInfo, so it is printed flat.
                if (state == this) {
                    info += " (cycle detected) " + ShortInfo(false, true);
                } else {
                    info += " State: " + state.ShortInfo(false, true, true, true, level + 1);
                }
                state.Release();
            } else {
                info += " State: completed (null)";
            }
            return info;
        }

        /// <summary>
        /// OpenCL event callback: completes this awaiter when the event reports the complete state (0).
        /// </summary>
        public virtual void CLCallback(nint evnt, int state, nint userData) {
            // Any other status (queued, submitted, running or an error code) is ignored here.
            if (state == 0)
  {
                    OnCompleted();
            }
        }

        public bool Release() {
            lock (s_refCountLock) {
                    // A count of zero means this instance is already cached or not yet started; a
                    // second release is rejected, not underflowed.
                    if (m_referenceCount <= 0) {
                        return false;
                    }
                    m_referenceCount--;
                    if (m_referenceCount == 0) {
                        // Sinks are signaled and cleaned up before Version++ and Cache(), so the
                        // instance can be reused only after that.
                        SignalSinks(); // also signals completed
                        CleanUpBeforeDisposeOrCache();

                        // Only entry awaiters (no parent) were counted in Clear, so only they
                        // decrement the live count.
                        if (m_parent == null)
                        {
                            Interlocked.Decrement(ref s_liveEntryAwaitersCount);
                        }
                        
                        // Bumped on every return to the cache, so a reused instance can be told
                        // apart from its earlier use.
                        Version++;
                        Cache();
                    }
                    return true;
            }
        }

        public override string ToString() {
            return ShortInfo();
        }

        /// <summary>
        /// gets the number of sinks registered for signalin on completion/releasing
        /// </summary>
        /// <param name="m_lastSink"></param>
        protected int getNrSinks(SinkNode m_lastSink) {
          int nSink = 0;
          for (var node = m_lastSink; node != null; node = node.Previous) nSink++;
          return nSink;
        }

        /// <summary>
        /// Clears the and prepares AwaiterBase for reuse.
        /// </summary>
        protected internal virtual void Clear(ExecutionContext context = null, 
            AwaiterBase parent = null) 
        {
            this.StartedTicks = Profiler.GetTimestamp();
            // Post-increment: the first awaiter on a thread gets ID 0.
            this.ThreadAwaitersStartedID = ThreadAwaitersStarted; ThreadAwaitersStarted++;
            lock (s_refCountLock) {
                // Increment, not assignment: a count left over from an earlier Retain is kept.
                m_referenceCount++; // always start with refCount 1 to allowswitching from SitingEvent to NoDataEvent type objects with same instance
            }
            m_lastSink = null;
            CL_ID = IntPtr.Zero - 1;
            Info = string.Empty;
            m_currentState = 0;
            m_kernelArgumentsSet = 0;
            m_parent = parent;
            Context.InvocationIdent = 0;
            // AddError compares against this thread to decide between throwing directly and
            // deferring.
            m_mainThreadId = Thread.CurrentThread.ManagedThreadId;

            if (parent == null)
            {
                // Throttle: busy-waits, yielding, until an entry slot is free; errors from workers
                // are rethrown while waiting so a failure cannot block here forever.
                while (s_liveEntryAwaitersCount >= 
                        CriticalResourceMaxAwaitersCount)
                {
                    ThrowOnError();
                    Thread.Sleep(0);
                }
                // Check and increment are not atomic, so several threads can pass together and
                // briefly exceed the limit.
                Interlocked.Increment(ref s_liveEntryAwaitersCount); 
            }

            m_context.Reset();
            if (context != null) {
                m_context.ThreadingContext.CopyFrom(context.ThreadingContext);
            }
            // Each counter starts at 1 for the awaiter's own output; registered inputs add to it,
            // and the final Release of each stage takes it to zero.
            m_nPendingLocations = 1; // output devc
            m_nPendingKernels = 1;   // output
            m_nPendingSizes = 1;     // output
            // allow to check if sink should be notified for a certain stage more than once: 
            m_nSinksSignaled[0] = null; 
            m_nSinksSignaled[1] = null;
            m_nSinksSignaled[2] = null;
            m_signalIntermediateStages = true;
            m_ticksAsynchSetupCompleted = 0;
            ParticipatesIn = null;
        }

        public bool Retain() {
            lock (s_refCountLock) {
                if (m_referenceCount <= 0) {
                    return false;
                }
                m_referenceCount++;
                // True only if another reference existed; false also when the instance was already
                // released (count 0).
                return (m_referenceCount > 1);
            }
        }

        /// <summary>
        /// Determines whether the continuation after the size stage is forked off to another thread (true) 
        /// or executed synchronously (false) when no host is given. 
        /// </summary>
        public virtual bool GetForkHint()
        {
            return true;
        }

        /// <summary>
        /// Evaluates the signal state value, identifies the stage and determines what action to perform.
        /// </summary>
        public virtual void Signal(ISignalingEventHost source, int state, SinkParam userData) {
            // Signals not above the current state are ignored, so a repeated or older stage is not
            // counted twice.
            if (state <= m_currentState) { return; }
            switch ((SignalStates)state) {
                case SignalStates.SizeUpdated:
                    ReleasePendingSize(true, source);
                    break;
                case SignalStates.DeviceSelected:
                    ReleasePendingLocation(true, source, userData);
                    break;
                case SignalStates.Completed:
                    ReleasePendingKernel(true, source, userData);
                    break;
                default:
                    break;
            }
        }

        public bool ContinueWith(Action action, ExecutionContext context) {
            // Only a pool thread started by Fork can take a continuation, and only one at a time;
            // false makes the caller fork instead.
            if (! m_continueWith.HasValue && m_threadCanContinue) {
                m_continueWith = new Awaiter.ContinuationContext() { 
                    Action = action, 
                    ExecutionContext = context
                };
                return true;
            } else {
                return false;
            }
        }

        public void ReleasePendingSize(bool fork = false, ISignalingEventHost host = null)
        {
            // Only the decrement that reaches zero continues; earlier ones just count down.
            if (Interlocked.Decrement(ref m_nPendingSizes) == 0) {
                if (fork) {
                    if (host != null || GetForkHint()) { 
                        // quick continue with the operations on the affected thread: 
                        if (!(host != null && host.ContinueWith(new System.Action(OnAllInputSizesReady), m_context))) {
                            Fork(OnAllInputSizesReady);
                        }
                    } else {
                        OnAllInputSizesReady();
                    }
                } else {
                    OnAllInputSizesReady();
                }
            }
        }

        protected internal void ReleasePendingLocation(bool fork = false, ISignalingEventHost host = null, SinkParam userData = null)
        {
            if (Interlocked.Decrement(ref m_nPendingLocations) == 0) {
                if (fork) {
                    if (!(host != null && host.ContinueWith(OnAllInputDevicesSelected, m_context))) {
                        Fork(OnAllInputDevicesSelected);
                    }
                } else {
                    OnAllInputDevicesSelected();
                }
            }
        }

        protected internal  void ReleasePendingKernel(bool fork = false, ISignalingEventHost host = null, SinkParam userData = null)
        {
            if (Interlocked.Decrement(ref m_nPendingKernels) == 0) {
                if (fork) {
                    if (!(host != null && host.ContinueWith(OnAllInputKernelsCompleted, m_context))) {
                        Fork(OnAllInputKernelsCompleted);
                    }
                } else {
                    OnAllInputKernelsCompleted();
                }
            }
        }

        internal int GetCounterValue(int select) {
            switch (select) {
                case 0: return Volatile.Read(ref m_nPendingSizes);
                case 1: return Volatile.Read(ref m_nPendingLocations);
                case 2: return Volatile.Read(ref m_nPendingKernels);
                default: throw new ArgumentException("select");
            }
        }

        [SecuritySafeCritical]
        protected void Fork(Action action)
        {
            // Keeps this awaiter alive until the queued work ends; matched by Release in finally.
            Retain();
            ThreadPool.QueueUserWorkItem(state => {
                try
                {
                    // Enables ContinueWith for this thread so chained stages run in the loop below
                    // rather than in new work items.
                    m_threadCanContinue = true;
                    m_context.ThreadingContext.Activate();
                    m_context.Branch.Add(this);
                    try {
                        action();
                    } catch (OperationCanceledException) {
                        ;
                    }
                    // Drains continuations queued by the action or by earlier continuations, one
                    // after another on this thread.
                    while (m_continueWith != null) {
                        ExecutionContext ctx = m_continueWith.Value.ExecutionContext;
                        ctx.ThreadingContext.Activate();
                        var continueWith = m_continueWith.Value.Action;
                        var awaiter = continueWith.Target as AwaiterBase;
                        if (awaiter != null) {
                            m_context.Branch.Add(awaiter);
                        }
                        // Cleared before the call so the continuation can queue the next one.
                        m_continueWith = null;
                        try
                        {
                            continueWith();
                        }
                        catch (OperationCanceledException)
                        {
                            ;
                        }
                    }
                } catch (Exception ex) {
                    // Rethrows only if the pool thread is the main thread; otherwise the error is
                    // stored and the resulting OperationCanceledException ends here.
                    try {
                        AddError(ExceptionDispatchInfo.Capture(ex), this);
                    } catch (OperationCanceledException) {
                        ;
                    }
                }
                finally
                {
                    m_threadCanContinue = false;
                    Release();
                }
            }, null);
        }

        /// <summary>
        /// Called when all input sizes are ready (m_nPendingSizes reached 0).
        /// </summary>
        /// <remarks>virtual allows to add special behavior at the end of the size blocking stage.</remarks>
        protected virtual void OnAllInputSizesReady()
        {
            OnSizeCompleted();
        }

        /// <summary>
        /// Called when all input devices have been selected (m_nPendingLocations reached 0).
        /// </summary>
        /// <remarks>virtual allows to add special behavior at the end of the locations blocking stage. 
        /// Handles the device(s) location part of an assignment (first step). 
        /// </remarks>
        protected virtual void OnAllInputDevicesSelected()
        {
            OnDeviceSelected();
        }

        /// <summary>
        /// Called when all input kernels have completed (m_nPendingKernels reached 0).
        /// </summary>
        /// <remarks>virtual allows to add special behavior at the end of the kernel blocking stage. 
        /// Handles the kernel part of an assignment (second and last step). </remarks>
        protected virtual void OnAllInputKernelsCompleted()
        {
            OnCompleted();
        }
        /// <summary>
        /// Called when ready with the size dependant part. 
        /// flags m_currentState
        /// signals all sinks. Do not call from parentclass!!!
        /// </summary>
        protected virtual void OnSizeCompleted()
        {
            // Order matters: the state is set, sinks see it, then the next stage's own pending
            // count is released.
            SetState(SignalStates.SizeUpdated);
            SignalSinks();
            ReleasePendingLocation(false, null, null);
        }

        /// <summary>
        /// called when the source of this assignment has been determined. (MemoryLayer location resolved)
        /// </summary>
        protected virtual void OnDeviceSelected()
        {
            SetState(SignalStates.DeviceSelected);
            SignalSinks();
            ReleasePendingKernel(false, null, null);
        }
		
        /// <summary>
        /// Called when the complete assignment is signaled: All memory finished transfer and kernel execution + synchronisation
        /// </summary>
        internal virtual void OnCompleted()
        {
            // Guards against double completion, e.g. from both the OpenCL callback and the counted
            // kernel stage.
            if (Completed) {
                return;
            }
            Unsite();
            SetState(SignalStates.All);
            SignalSinks();
            // Drops the reference held since Clear; this can cache the instance.
            Release();
        }

        public void SetComplete()
        {
            OnCompleted();
        }

        internal void SetState(SignalStates newState) {
            int val, newVal;
            do {
                val = m_currentState;
                // ORs flags in, so states only accumulate until the next Clear.
                newVal = val | (int)newState;
            } while (Interlocked.CompareExchange(ref m_currentState, newVal, val) != val);
        }

        protected void SignalSinks() {
            if (m_lastSink == null) { return; }  // no one cares (also parent is null)
            // With intermediate signaling off, sinks hear nothing until Completed is set; then all
            // three stages are sent together.
            if (!m_signalIntermediateStages && (m_currentState & (int)SignalStates.Completed) == 0) {
                return; // we should not forward intermediate state signals. Only final one. 
            }

            // Stages go out in order size, device, completed; bit i of the state maps to stage i.
            for (int state = 0; state < 3; state++) {  // state has to have certain order, filter for actual flags set...
                if ((m_currentState & (1 << state)) != 0) {
                    SinkNode cur = m_lastSink; SinkNode exitNode = null;
                    lock(m_signalLock) {
                        exitNode = m_nSinksSignaled[state];
                        // The list head has already been signaled for this stage; only nodes newer
                        // than the recorded head are visited.
                        if (exitNode != null && cur.Index <= exitNode.Index) {
                            // the current sink has already been treated, since the current node is already known to have been treated
                            continue;
                        }
                        m_nSinksSignaled[state] = cur;
                    }
                    // Walks from newest back to the node signaled last time, so each sink gets
                    // each stage once.
                    for (; cur != exitNode; cur = cur.Previous) {
                        int filteredState = index2SignalState(state);
                        if (m_context.BinloggingEnabled) {
                            Settings.Logger.Log(new SignalingEvent(this, cur.Sink.ID, (SignalStates)filteredState), false);
                        }
                        cur.Sink.Signal(this, filteredState , cur.Parameter);
                        if (state == 2) {
                            // The completed signal ends the sink's registration and drops the
                            // reference it held.
                            cur.Sink.Release();
                        }

                    } // signal all pending sinks this event
                }
            }
        }

        private int index2SignalState(int i) {
            switch (i) {
                case 0: return (int)SignalStates.SizeUpdated;
                case 1: return (int)SignalStates.DeviceSelected;
                case 2: return (int)SignalStates.Completed;
                default:
                    throw new ArgumentException(string.Format("{0} is not valid as {1} entry. Expected: [0..2].",
                        i, "SignalStates"));
            }
        }

        /// <summary>
        /// Registers this instance as ISignalSink for the state of input/output parameters. 
        /// Also invalidates existing output MemoryLayer states and registers this instance for a pending output
        /// operation if isOutput is set to true.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="isOutput">if set to <c>true</c>, this instance is set as the source for all future read/write 
        /// operations on the provided MemoryLayer. Otherwise only for future read operations.</param>
        protected bool RegisterStorage(IStateful storage, bool isOutput, int? signalData) {
            var initial = storage.GetStateRetained();
            if (isOutput) {
                // we must not use RetainOrDefact, so we can also handle the case, that the user has modified the storage values,
                // by comparing the return value of the set call with the retained value. (race conditions between write and 
                // update of this registration...)
                if (!Equals(storage.SetEvent(this, initial), initial)) {
                    initial?.Release();
                    // Another thread changed the storage state in between; retry with the fresh
                    // value.
                    return RegisterStorage(storage, isOutput, signalData);
                }
            }
            bool res = true;
            // No pending source (or it refused the sink): this input is ready now, so all three
            // stage counters are released at once.
            if (initial == null || !initial.RegisterEventSink(this, signalData == null ? null : new SinkParam() { StorageIdx = (int)signalData })) {
                ReleasePendingKernel(); ReleasePendingLocation(); ReleasePendingSize();
                res = false;
            }
            initial?.Release();
            return res;
        }

        void IState.Release() {
            Release();
        }

        SignalStates IState.Freeze() {
            m_frozen = true;
            return (SignalStates)m_currentState;
        }

        void IState.Resume() {
            m_frozen = false;
        }

        public static AwaiterBase GetStateRetained(ref AwaiterBase state) {
            var l = state;
            if (l == null || l.Completed) {
                return null;
            } 
            if (!l.Retain()) {
                // Retain failed because the instance was released meanwhile; re-read the field and
                // retry.
                return GetStateRetained(ref state);
            }
            return l;
        }

     
        [SecuritySafeCritical]
        internal static AwaiterBase SetEvent(AwaiterBase newValue, AwaiterBase expectedValue, ref AwaiterBase state) {
            // Swaps only if the field still holds expectedValue; the returned value shows whether
            // the swap happened.
            var initial = Interlocked.CompareExchange(ref state, newValue, expectedValue);
            if (initial == expectedValue) {
                // The stored field owns a reference: the old value's is dropped and the new value
                // gains one.
                initial?.Release();
                newValue?.Retain();
            }
            return initial;
        }


        private AwaiterBase[] GetSinksInfo() {
            var l = new List<AwaiterBase>();
            for (var n = m_lastSink; n != null; n = n.Previous) {
                l.Add(n.Sink as AwaiterBase);
            }
            return l.ToArray();
        }
        /// <summary>
        /// Debugger type proxy used for 
        /// visualization/debugging only
        /// </summary>
        [DebuggerDisplay("{awaiter.ShortInfo()}")]
        public class AwaiterVisualizer
        {
            private AwaiterBase awaiter;
            private AwaiterVisualizer(AwaiterBase awaiter)
            {
                this.awaiter = awaiter;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string Awaiter {
                get {
                    return awaiter.ShortInfo() ?? "";
                }
            }
            public string Counters {
                get {
                    return string.Format("S/L/K: {0}/{1}/{2}", awaiter.m_nPendingSizes,
                        awaiter.m_nPendingLocations, awaiter.m_nPendingKernels); 
                }
            }

            public AwaiterBase[] Sinks {
                get {
                    return awaiter.GetSinksInfo();
                }
            }

            public string Sources {
                get {
                    return "Sources are not tracked. To enable tracking rebuild with TRACK_SINKS compiler directive defined!";
                }
            }
        }
    }
}
