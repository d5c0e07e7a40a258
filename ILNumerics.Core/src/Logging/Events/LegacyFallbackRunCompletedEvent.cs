using System.Diagnostics;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Signals the successfull completion of a legacy function to be run and potentially evaluated by the caller/consumer.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class LegacyFallbackRunCompletedEvent : AwaiterEventBase
    {
        /// <inheritdoc />
        public override string ToString()
        {
            // Kept the same as ShortInfo for debugger display.
            return ShortInfo();
        }

        /// <inheritdoc />
        public override string ShortInfo()
        {
            // Adds no fields; the serialized form comes from the awaiter base alone.
            return $"{Ticks} SegmentAwaiter {AwaiterID} Legacy run completed on thread: {ThreadID}.";
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public LegacyFallbackRunCompletedEvent(SegmentAwaiter source, long? startedTicks) : base(source, startedTicks)
        {
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal LegacyFallbackRunCompletedEvent() : base()
        {
            
        }
    }
}
