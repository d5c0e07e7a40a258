using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;
using System;
using System.IO;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// for events associated to awaiters
    /// </summary>
    [System.Diagnostics.DebuggerDisplayAttribute("{Ticks} ID:{AwaiterID} " +
                                                 "Type:{Type} Thread:{ThreadID}")]
    public class AwaiterEventBase : TimeSpanEvent
    {
        /// <summary>
        /// Gets or sets the ID of the corresponding awaiter
        /// </summary>
        /// <value>
        /// The awaiter ID.
        /// </value>
        public int AwaiterID { get; set; }

        /// <summary>
        /// Gets or sets the ID of the segment the awaiter belongs to.
        /// </summary>
        /// <value>
        /// The segment ID or <c>null</c> if the awaiter is not associated with a segment.
        /// </value>
        public int? SegmentID { get; set; }

        /// <summary>
        /// Gets or sets the type of the concrete event.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="AwaiterEventBase"></see> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="startTicks">The start ticks.</param>
        public AwaiterEventBase(AwaiterBase source, long? startTicks = null) : base(startTicks)
        {
            this.AwaiterID = source.ID;
            // Only segment awaiters attached to a segment carry a segment ID; every other awaiter
            // kind leaves it null.
            if (source is SegmentAwaiter segAw && segAw.m_segment != null)
            {
                this.SegmentID = segAw.m_segment.ID;
            }
            else
            {
                this.SegmentID = null;
            }
            // Stores the runtime type's short name, without the namespace.
            Type = source.GetType().Name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AwaiterEventBase"/> class.
        /// </summary>
        /// <remarks>This is only provided for serialization proposes. Use the constructor with parameters in code!</remarks>
        protected internal AwaiterEventBase() : base() { }


        /// <summary>
        /// Write all fields of this instance to the given writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void ToBytes(BinaryWriter writer)
        {
            // Base fields come first, then awaiter ID, type name, and segment ID; derived events
            // append their own fields after these.
            base.ToBytes(writer);
            writer.Write(AwaiterID);
            // BinaryWriter writes the string with a length prefix, so Type must not be null here.
            writer.Write(Type);
            // A null segment ID is encoded as int.MinValue because the field is always written as
            // four bytes.
            writer.Write(SegmentID ?? int.MinValue);
        }

        /// <summary>
        /// Read all fields of this instance from the given reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            AwaiterID = reader.ReadInt32();
            Type = reader.ReadString();
            // The int.MinValue sentinel is mapped back to null, so a real segment with that ID
            // cannot round-trip.
            SegmentID = reader.ReadInt32();
            if (SegmentID == int.MinValue)
                SegmentID = null;
        }
    }
}
