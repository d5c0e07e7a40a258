using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Segments;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Provides information about the completion of awaiter setup.
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class CompletedAwaiterCreatedEvent : AwaiterEventBase
    {
        /// <inheritdoc />
        public override string ToString()
        {
            return ShortInfo();
        }

        /// <inheritdoc />
        public override string ShortInfo()
        {
            // Operation is printed as given; a null value prints as empty text.
            return $"{Ticks} {Type} {AwaiterID} {Operation} set-up completed on thread {ThreadID}.";
        }

        /// <summary>
        /// String identifier of the completed operation. Depends on the awaiter.
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal CompletedAwaiterCreatedEvent() { }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="source">The mandatory source <see cref="AwaiterBase"/> object of the event.</param>
        /// <param name="operation">String identifer of the passed operation.</param>
        /// <param name="startTicks">The optional starting ticks, a.k.a. reference time stamp <see cref="Profiler.GetTimestamp"/>.</param>
        public CompletedAwaiterCreatedEvent(AwaiterBase source, string operation, long? startTicks) 
                : base(source, startTicks)
        {
            // Operation must not be null when the event is saved, because
            // BinaryWriter.Write(string) throws on null.
            Operation = operation;
        }

        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            // Read after the base fields, matching the order written by ToBytes.
            Operation = reader.ReadString();
        }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // No null guard here, unlike the error events.
            writer.Write(Operation);
        }
    }
}
