using System.Diagnostics;
using ILNumerics.Core.Platforms;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Signals the end of kernel execution on a device <see cref="IDevice"/>
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class KernelRunCompletedEvent : KernelRunEventBase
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
            // DeviceID is the device index recorded at construction.
            return $"{Ticks} SegmentAwaiter {AwaiterID} Kernel {KernelIdentifier} run completed on device {DeviceID} by thread: {ThreadID}.";
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public KernelRunCompletedEvent(Segment source, AwaiterBase awaiter, long kernelIdentifier, int deviceID) 
                    : base(source, awaiter, kernelIdentifier, deviceID)
        {
            // Repeats the assignment already done in KernelRunEventBase; the awaiter may be null.
            AwaiterID = awaiter?.ID;
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal KernelRunCompletedEvent()
        {
            
        }
    }
}
