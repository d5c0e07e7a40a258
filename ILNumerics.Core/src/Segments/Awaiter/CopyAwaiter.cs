namespace ILNumerics.Core.Segments.Awaiter {
    using System.Security;
    using System.Threading;
    using ILNumerics;
    using ILNumerics.Core.Global;
    using ILNumerics.Core.Logging.Events;
    using ILNumerics.Core.MemoryLayer;
    using ILNumerics.Core.StorageLayer;


    [SecuritySafeCritical]
    unsafe internal partial class CopyAwaiter : AwaiterBase, ICacheable<CopyAwaiter> {
        private int m_fromDevId;
        private int m_toDevId;
        protected BufferStateTuple m_FromBuffer;
        protected BufferStateTuple m_ToBuffer;
        private CopyAwaiter m_previous;

        /// <summary>
        /// Takes an instance from the cache and clears it before setting the device ids, so no
        /// state from earlier use carries over. The timestamp is read first so that the logged
        /// event includes the time spent retrieving from the cache.
        /// </summary>
        internal static CopyAwaiter Create(int fromDevId, int toDevId) {
            var ts = Profiler.GetTimestamp();
            CopyAwaiter awaiter = Create();
            awaiter.Clear(null);
            awaiter.m_fromDevId = fromDevId;
            awaiter.m_toDevId = toDevId;
            // **************       L O G G I N G       ******************************
            if (Equals(awaiter.m_context.BinloggingEnabled, true))
                Settings.Logger.Log(new
                    CopyAwaiterCreatedEvent(awaiter, fromDevId, toDevId, new long?(ts)));
            return awaiter;
        }
        /// <summary>
        /// The instance returned here is not cleared. Callers that need a fresh state must use the
        /// overload above.
        /// </summary>
        public static CopyAwaiter Create() {
            return InMemoryCache<CopyAwaiter>.Retrieve();
        }
        internal override void Cache() {
            // *************      L O G G I N G       ***********************************
            if (m_context.BinloggingEnabled)
                Settings.Logger.Log(new AwaiterCachedEvent(this));                        
            InMemoryCache<CopyAwaiter>.Store(this);
        }

        /// <summary>
        /// Returned by reference so callers can link awaiters into a chain in place.
        /// </summary>
        public ref CopyAwaiter Previous {
            get { return ref m_previous; }
        }

        /// <summary> Performs the actual data copy.</summary>
        protected override void OnAllInputKernelsCompleted() {
            // The copy runs before the base completion logic, so dependents are released only
            // after the data has been copied.
            PerformCopy();
            base.OnAllInputKernelsCompleted();
        }

        internal override void OnCompleted() {
            // avoid race condition: set event on target BEFORE copy is exposed to outside (freeze released)
            if (m_frozen) {
                // We MUST wait until the copy operation was excepted to be started.
                // Otherwise: race condition. If Freeze was not executed, we must not release it yet.
                // Otherwise, the wrong readEvent might be stored to the source buffer.
                SpinWait.SpinUntil(() => !m_frozen);
            }
            // The order matters here. The target event is set while the copy is still frozen, so
            // no reader can pick up a stale event. The target is released before the source
            // because the target may be waiting on this awaiter's event.
            m_ToBuffer.Handle.SetEvent(null, this);
            // release target buffer first (target might wait for kernelEvent), that we need
            m_ToBuffer.Handle.Release();
            m_FromBuffer.Handle.Release(); // does NOT call SetCompleted 
            base.OnCompleted(); // does call SetCompleted, which will continue paused threads
        }

        [SecurityCritical]
        internal unsafe void StoreHandle(MemoryHandle memHandle, AwaiterBase event_, bool isOutput) {
            // We at first store the event_ (the AwaiterBase instance) to the input/output memory handle. 
            // After storing it we need to check, if the returned event is the same as we are going to enroll.
            // If not, it was overriden by another thread (between 'set event_' and 'check returned reference')
            // and, hence, the registering failed. But that is what we wanted - we are not using the memory buffer 
            // to determine if any access to it is still in hold. Any call to AcquireMemHandle() will trigger 
            // for all dependent awaiters to complete their work - implying starting all pending kernels.
            if (isOutput && !ReferenceEquals(memHandle.SetEvent(this, event_), event_)) {
                // If another thread replaced the event between the set and the check, the
                // registration is dropped by clearing it. The buffer is not used to track pending
                // access.
                memHandle.SetEvent(this, null);
            } else if (event_ != null && event_.RegisterEventSink(this)) {
                // In case the register worked, we need to wait until this CopyAwaiter is completed before the 
                // dependent awaiter can start. Let it register properly here.
                Interlocked.Increment(ref m_nPendingKernels);
            }
            // One call fills either the target or the source slot, so each direction needs its own
            // call.
            if (isOutput){
                m_ToBuffer.Handle = memHandle;
                m_ToBuffer.IsOutput = true;
            }
            else {
                m_FromBuffer.Handle = memHandle;
                m_FromBuffer.IsOutput = false;
            }
        }
    }

}
