using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Platforms;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {

    /// <summary>
    /// Signals the start of kernel execution on a device <see cref="IDevice"/>
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class KernelRunStartedEvent : KernelRunEventBase
    {
        /// <summary>
        /// The size of the dimension being iterated in parallel. 
        /// </summary>
        public long GRange { get; set; }

        /// <summary>
        /// The chunk size for vectorizations.
        /// </summary>
        /// <seealso cref="GRange"/>
        public long LRange { get; set; }

        /// <summary>
        /// Heuristical abstraction of the complexity of calculations to be performed for one unit of <see cref="LRange"/>. 
        /// </summary>
        /// <seealso cref="LRange"/>
        public long Costs { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Kept the same as ShortInfo for debugger display.
            return ShortInfo();
        }

        /// <inheritdoc />
        public override string ShortInfo()
        {
            // GRange, LRange and Costs are serialized but not shown here.
            return $"{Ticks} SegmentAwaiter {AwaiterID} Kernel {KernelIdentifier} started on device {DeviceID} by thread: {ThreadID}.";
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public KernelRunStartedEvent(Segment segment, AwaiterBase awaiter, long kernelIdentifier, int deviceID) 
                    : base(segment, awaiter, kernelIdentifier, deviceID)
        {
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal KernelRunStartedEvent()
        {
            
        }

        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            // Three Int64 values in the order GRange, LRange, Costs, matching ToBytes.
            GRange = reader.ReadInt64();
            LRange = reader.ReadInt64();
            Costs = reader.ReadInt64();
        }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // These are left at 0 unless set after construction; the constructor does not assign
            // them.
            writer.Write(GRange);
            writer.Write(LRange);
            writer.Write(Costs);
        }
    }
}
