using System.Diagnostics;
using ILNumerics.Core.Logging;
using ILNumerics.Core.Segments;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Signals the end of readable event data. Can (must..) only appear in the last place of a log.
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class EndOfFileEvent : LogEventBase, ISetupEvent
    {
        /// <inheritdoc />
        public override string ToString()
        {
            // Kept the same as ShortInfo for debugger display.
            return ShortInfo();
        }

        public override string ShortInfo()
        {
            // Writes only the base fields: Ticks and ThreadID.
            return $"{Ticks} End of file.";
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="maxTicks">Mandatory time stamp of the end of file occurrence.</param>
        public EndOfFileEvent(long maxTicks)
        {
            // Overrides the construction timestamp so the marker carries the latest tick of the
            // log.
            Ticks = maxTicks;
        }


        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal EndOfFileEvent() { }
    }
}
