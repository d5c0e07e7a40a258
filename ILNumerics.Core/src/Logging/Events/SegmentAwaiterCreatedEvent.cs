/*
 * Logs the creation of a segment awaiter. It adds no data of its own, so its binary form is the
 * inherited one, and the debugger display and ToString both show the ShortInfo text.
 */
using System.Diagnostics;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Signals the creation of a new segment awaiter object.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class SegmentAwaiterCreatedEvent : AwaiterEventBase
    {
        public override string ShortInfo()
        {
            return $"{Ticks} {Type} {AwaiterID} created on thread: {ThreadID}.";
        }

        public override string ToString()
        {
            return ShortInfo();
        }

        /// <summary>
        /// LogEventBase.Load reaches this non-public constructor through Activator.CreateInstance,
        /// then fills the instance with FromBytes.
        /// </summary>
        protected internal SegmentAwaiterCreatedEvent() { }

        public SegmentAwaiterCreatedEvent(SegmentAwaiter source, long? startTicks)
            : base(source, startTicks)
        {
        }
    }
}
