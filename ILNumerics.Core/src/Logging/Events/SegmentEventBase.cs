using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Platforms;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Base class for all logger events containing a information about its non-optional originating Source segment.
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class SegmentEventBase : LogEventBase
    {

        /// <summary>
        /// The unique index of the source memory.
        /// </summary>
        /// <see cref="IMemory.Id"/>
        public int SegmentID { get; set; }

        /// <summary>
        /// Name of the associated segment
        /// </summary>
        public string SegmentName { get; set; }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="segment">The <see cref="Segment"/> causing the event.</param>
        public SegmentEventBase(Segment segment)
        {
            // The segment must not be null; both fields are copied at construction.
            SegmentID = segment.ID;
            SegmentName = segment.Name;
        }

        /// <remarks>Exclusive for internal loading of binary event logs.</remarks>
        protected SegmentEventBase() { }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            writer.Write(SegmentID);
            // A null name is written as "N/A", so it reads back as "N/A" rather than null.
            writer.Write(SegmentName ?? "N/A");
        }

        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            SegmentID = reader.ReadInt32();
            // Segment fields follow Ticks and ThreadID and precede any subclass fields.
            SegmentName = reader.ReadString();
        }
    }
}
