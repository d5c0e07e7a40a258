using System.Diagnostics;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Indicates a segment awaiter was cached, because it was no more used.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class SegmentAwaiterCachedEvent : AwaiterEventBase
    {
        /// <summary>
        /// Delegates to ShortInfo so the debugger display and string conversion agree.
        /// </summary>
        public override string ToString()
        {
            return ShortInfo();
        }

        public override string ShortInfo()
        {
            // No extra fields; only the awaiter base data is logged.
            return $"{Ticks} {Type} {AwaiterID} cached on thread {ThreadID}.";
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="source">The caching awaiter.</param>
        public SegmentAwaiterCachedEvent(SegmentAwaiter source) : base(source)
        {
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal SegmentAwaiterCachedEvent() { }

    }
}
