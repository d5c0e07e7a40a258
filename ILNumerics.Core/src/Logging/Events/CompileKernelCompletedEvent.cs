using System.Diagnostics;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Indicates the completion of a kernel compilation request by a segment memory.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class CompileKernelCompletedEvent : KernelEventBase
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
            // The serialized form comes from KernelEventBase alone; this class adds no fields.
            return $"{Ticks} Segment {SegmentID} Compile kernel {KernelIdentifier} completed on thread: {ThreadID}.";
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public CompileKernelCompletedEvent(Segment source, long kernelIdentifier) : base(source, kernelIdentifier)
        {
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal CompileKernelCompletedEvent()
        {
            
        }
    }
}
