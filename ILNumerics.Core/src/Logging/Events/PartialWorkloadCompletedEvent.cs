using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Signals state completion by a synchronous awaiter: the current partial workload completed and
    /// the awaiter returns to a consistent, synchronous state.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class PartialWorkloadCompletedEvent : AwaiterEventBase
    {
        /// <inheritdoc />
        public override string ToString()
        {
            // Unlike most events, ToString and ShortInfo differ here: this line is the detailed
            // form.
            return $"{Ticks} {Type} {AwaiterID} Partial workload '{StateCompleted}' completed on thread: {ThreadID}.";
        }
        
        /// <inheritdoc />
        public override string ShortInfo()
        {
            // Only three states get fixed short labels; every other state falls back to the base
            // text.
            switch (StateCompleted)
            {
                case SignalStates.SizeUpdated:
                    return "Set size.";
                case SignalStates.DeviceSelected:
                    return "Device selected.";
                case SignalStates.Completed:
                    return "Complete.";
                default:
                    return base.ShortInfo();
            }
        }

        /// <summary>
        /// The conditon completed with the current work load.
        /// </summary>
        public SignalStates StateCompleted { get; set; }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public PartialWorkloadCompletedEvent(AwaiterBase awaiter, SignalStates stateCompleted, long? startedTicks) : base(awaiter, startedTicks)
        {
            // The state is stored as passed; the awaiter's current state is not read.
            StateCompleted = stateCompleted;
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal PartialWorkloadCompletedEvent() { }


        /// <inheritdoc />
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // Stored as the enum's int value, so SignalStates numbering must stay stable across
            // versions.
            writer.Write((int)StateCompleted);
        }

        /// <inheritdoc />
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            // Read after the awaiter base fields, matching ToBytes.
            StateCompleted = (SignalStates)reader.ReadInt32();
        }
    }
}
