/// \cond
namespace ILNumerics.Core.Segments {
    using ILNumerics.Core.Segments.OpenCL;
    using System.Security;
    using ILNumerics.Core.StorageLayer;
    using ILNumerics.Core.MemoryLayer;
    using ILNumerics.Core.Global;
    using System.Threading;
    using ILNumerics.Core.Logging.Events;

    using Settings = ILNumerics.Settings;

    /// <summary>
    /// Connects two storage objects direcly. Retrieves result from source storage and calls SetMemory
    /// on the target storage. Used to connect MemoryLayers (out/in and in/out-Forward). 
    /// </summary>
    [SecuritySafeCritical]
    class ForwardAwaiter : AwaiterBase, ICacheable<ForwardAwaiter> {
        IStateful m_target;

        /// <summary>
        /// Retains the source state before registering as its sink. If the source is null, cannot
        /// be retained or rejects the sink, the new awaiter gets all state flags at once and counts
        /// as completed. Otherwise a given target takes this awaiter as its event.
        /// </summary>
        internal static ForwardAwaiter Create(AwaiterBase state, IStateful target = null) {
            var forw = Create();
            if (state?.Retain() == true 
                && state.RegisterEventSink(forw, null)) {
                state.Release();
                if (target != null) { forw.Register(target); }
            } else {
                forw.SetState(SignalStates.All);
            }
            return forw;
        }

        private static ForwardAwaiter Create() {
            var awaiter =  InMemoryCache<ForwardAwaiter>.Retrieve();
            // Clear prepares the cached instance for reuse, including taking its first reference.
            awaiter.Clear();
            return awaiter;
        }

        
        internal override void Cache() {
            InMemoryCache<ForwardAwaiter>.Store(this);
        }

        internal override void OnCompleted() {
            
            if (m_frozen) {
                // Waits while frozen through IState.Freeze, so the target is not detached before
                // Resume.
                SpinWait.SpinUntil(() => !m_frozen);
            }
            // Passes this awaiter as the expected current event when clearing the target's event,
            // then drops the asynch reference taken in Register.
            m_target?.SetEvent(null, this);
            (m_target as IStorage)?.ReleaseAsynchReference();
            
            base.OnCompleted();
        }
        internal void Register(IStateful target) {
            (target as IStorage)?.RetainAsynchReference();
            m_target = target;
            target.SetEvent(this, null);
        }

        ForwardAwaiter m_previous;
        public ref ForwardAwaiter Previous => ref m_previous;
    }
}
