using System.IO;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Invoked on the end of any type of processing. Carries start and end ticks.
    /// </summary>
    public class ProcessingCompletedEvent : TimeSpanEvent, IHasStartTicks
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
            // The start ticks are not shown; only the end Ticks is printed.
            return $"{Ticks} '{Message}' completed, thread: {ThreadID}.";
        }

        /// <summary>
        /// The message attached to the event.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Represents a kind or sub category of the computation task.
        /// </summary>
        public int Kind { get; set; }

        /// <summary>
        /// Optional awaiter id associated with the computation.
        /// </summary>
        public int? AwaiterID { get; set; }

        /// <summary>
        /// Non-existing Kind value for executions of legacy function calls.
        /// </summary>
        public const int LegacyFunctionRun = -1;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="message">The message attached to the event.</param>
        /// <param name="startTicks">The time stamp of the start of the processing.</param>
        public ProcessingCompletedEvent(string message, long startTicks, int? kind = LegacyFunctionRun) : base(startTicks)
        {
            // A null message is serialized as "" and reads back as an empty string.
            Message = message;
            // Stores the start explicitly through IHasStartTicks, so GetStartTicks and AddTicks
            // can use it.
            StartTicks = startTicks;
            // An explicit null kind becomes 0, not LegacyFunctionRun; only an omitted argument
            // gives -1.
            Kind = kind.GetValueOrDefault();
        }

        /// <remarks>Exclusive for internal loading of binary event logs.</remarks>
        protected ProcessingCompletedEvent() { }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // AwaiterID is not serialized, so it is always null after loading.
            writer.Write(Message ?? "");
            writer.Write(Kind);
        }

        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            // Read order is Message then Kind, after the TimeSpanEvent fields.
            Message = reader.ReadString();
            Kind = reader.ReadInt32();
        }
    }
}
