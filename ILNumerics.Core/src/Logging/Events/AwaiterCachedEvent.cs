using ILNumerics.Core.Segments;
using System.Diagnostics;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Represents the event of caching an awaiter instance
    /// </summary>
    [DebuggerDisplayAttribute("{ToString()}")]
    public class AwaiterCachedEvent : AwaiterEventBase
    {
        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ShortInfo();
        }

        /// <summary>
        /// Returns the short event info in a simple string form.
        /// </summary>
        /// <returns>The <see cref="string" /> representation of this event.</returns>
        public override string ShortInfo()
        {
            // Prints raw ticks, not milliseconds; converting needs the frequency from the stream
            // header.
            return $"{Ticks} {Type} {AwaiterID} cached on thread {ThreadID}.";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AwaiterCachedEvent"></see> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public AwaiterCachedEvent(AwaiterBase source) : base (source, default){ }


        /// <summary>
        /// Initializes a new instance of the <see cref="AwaiterCachedEvent"/> class.
        /// </summary>
        /// <remarks>This is only provided for serialization proposes. Use the constructor with parameters in code!</remarks>
        protected internal AwaiterCachedEvent() : base() { }
    }
}
