using System;

namespace ILNumerics.Core.Segments {
    /// <summary>
    /// A source that signals registered sinks or runs continuations when its events occur.
    /// </summary>
    public interface ISignalingEventHost {

        /// <summary>
        /// Register an event sink (callback) at this segment for a certain event. The event sink
        /// gets informated, when the signal for this event is set. 
        /// </summary>
        /// <param name="sink">the target for the signal</param>
        /// <param name="userData">user data which is forwarded from registration time to the
        /// signal call</param>
        bool   RegisterEventSink( ISignalSink sink, SinkParam userData);

        /// <summary>
        /// Register a continuation method 
        /// </summary>
        /// <param name="continuation">the target which receives the signal</param>
        bool   ContinueWith( Action continuation, ExecutionContext continuationContext);

        /// <summary>
        /// Once true, newly registered continuations may never be signalled, depending on the
        /// implementation.
        /// </summary>
        bool   Completed { get; }

        /// <summary>
        /// Drops a reference held on this host.
        /// </summary>
        bool   Release();

    }
}
