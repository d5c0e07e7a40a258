using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Segments;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Provides information about state changed in an awaiter.
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class AwaiterStateChangedEvent : AwaiterEventBase
    {
        /// <inheritdoc />
        public override string ShortInfo()
        {
            // The instance ShortInfo is an override, so calls made through a LogEventBase
            // reference use this text as well.
            return $"{Ticks} {Type} {AwaiterID} State: {NewState} on thread: {ThreadID}";
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return ShortInfo();
        }

        /// <summary>
        /// Provides the new state of the awaiter.
        /// </summary>
        /// <see cref="SignalStates"/>
        public SignalStates NewState { get; set; }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="source">The mandatory source of the event.</param>
        public AwaiterStateChangedEvent(AwaiterBase source) : base(source)
        {
            // Captures the awaiter state at construction time, not at serialization time.
            NewState = source.CurrentState;
        }
        
        
        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal AwaiterStateChangedEvent() {}

        /// <inheritdoc />
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // Stored as the enum's int value, so renumbering SignalStates changes how older logs
            // are read.
            writer.Write((int)NewState);
        }

        /// <inheritdoc />
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            NewState = (SignalStates) reader.ReadInt32();
        }
    }
}
