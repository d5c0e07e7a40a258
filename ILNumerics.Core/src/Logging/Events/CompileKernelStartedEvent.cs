using System.Diagnostics;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Marks the start of kernel compilation by a segment awaiter.
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class CompileKernelStartedEvent : KernelEventBase
    {
        /// <inheritdoc />
        public override string ToString()
        {
            // Kept the same as ShortInfo for debugger display.
            return ShortInfo();
        }

        /// <inheritdoc />
        public override string ShortInfo() {
            // AwaiterID is not set by this constructor, so it prints empty unless a caller assigns
            // it.
            return $"{Ticks} SegmentAwaiter {AwaiterID} Compile kernel {KernelIdentifier} started on thread: {ThreadID}.";
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="source">The responsible segment for kernel compilation.</param>
        /// <param name="kernelIdentifier"><see cref="ILKernelExecutionContext.Key"/></param>
        public CompileKernelStartedEvent(Segment source, long kernelIdentifier) : base(source, kernelIdentifier)
        {
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal CompileKernelStartedEvent()
        {
            
        }
    }
}
