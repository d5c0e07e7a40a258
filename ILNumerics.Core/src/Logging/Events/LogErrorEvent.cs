using System.IO;
using ILNumerics.Core.Logging;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Represents an error of any type.
    /// </summary>
    public class LogErrorEvent : LogEventBase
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
            // Message is printed unchanged, followed by a trailing space.
            return $"{Ticks} Error logged on thread {ThreadID}: {Message} ";
        }

        /// <summary>
        /// The message or error string.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="msg">The error message to be logged.</param>
        public LogErrorEvent(string msg)
        {
            Message = msg;
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal LogErrorEvent() { }


        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            // Read after Ticks and ThreadID, matching ToBytes.
            Message = reader.ReadString();
        }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // The message must not be null; BinaryWriter.Write(string) throws on null.
            writer.Write(Message);
        }
    }
}
