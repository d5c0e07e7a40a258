using System.Diagnostics;
using ILNumerics.Core.Segments;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Indicates the instantiation of a <see cref="Segment"/>. <see cref="Segment.ShortInfo"/>
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class SegmentInstantiatedEvent : SegmentEventBase, ISetupEvent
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
            // This overrides the base ShortInfo, so calls made through a base reference show this
            // text as well.
            return $"{Ticks} Segment {SegmentID}/{SegmentName} instantiated on thread: {ThreadID}.";
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="segment">The instantiated segment causing the event.</param>
        public SegmentInstantiatedEvent(Segment segment) : base(segment)
        {
        }


        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal SegmentInstantiatedEvent() { }
    }
}
