using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Provides information about a work split on awaiters operating with broadcasted input arguments.
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class BroadcastingSplitPerformedEvent : AwaiterEventBase
    {
        /// <inheritdoc />
        public override string ToString()
        {
            return ShortInfo();
        }

        /// <inheritdoc />
        public override string ShortInfo()
        {
            // Null IDs show as empty text between the arrows.
            return $"{Ticks} Broadcasting split segment {OldTopSegmentID} into: {NewLeftSegmentID} <- {NewTopSegmentID} -> {NewRightSegmentID}. {NewLeftAwaiterID} <- Awaiter -> {NewRightAwaiterID} on thread: {ThreadID}";
        }

        /// <summary>
        /// The id of the left segment, after the split or null, if the left half was already computed.
        /// </summary>
        public int? NewLeftSegmentID { get; set; }
        
        /// <summary>
        /// The id of the right segment, after the split or null, if the right half was already computed.
        /// </summary>
        public int? NewRightSegmentID { get; set; }
        
        /// <summary>
        /// The id of the left segment awaiter after the split or null, if the left segment has no awaiter.
        /// </summary>
        /// <remarks>This can be the case, if the input attached to the segment pool has been completed or if no
        /// output has been requested during constructing of the pool.</remarks>
        public int? NewLeftAwaiterID { get; set; }
        
        /// <summary>
        /// The id of the right segment awaiter after the split or null, if the right segment has no awaiter.
        /// </summary>
        /// <remarks>This can be the case, if the input attached to the segment pool has been completed or if no
        /// output has been requested during constructing of the pool.</remarks>
        public int? NewRightAwaiterID { get; set; }
        
        /// <summary>
        /// The id of the new top segment after the work split.
        /// </summary>
        public int NewTopSegmentID { get; set; }
        
        /// <summary>
        /// The id of the old (obsolete) top segment before the work split.
        /// </summary>
        public int OldTopSegmentID { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="source">The segment awaiter responsible for the split.</param>
        /// <param name="startTicks">The optional start ticks as reference for starting the event.</param>
        public BroadcastingSplitPerformedEvent(SegmentAwaiter source, long? startTicks) : base(source, startTicks)
        {
        }


        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal BroadcastingSplitPerformedEvent() {}
        
        /// <inheritdoc />
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // The two non-null IDs come first, then four nullable IDs in left/right segment,
            // left/right awaiter order. FromBytes reads in the same order.
            writer.Write(OldTopSegmentID);
            writer.Write(NewTopSegmentID);
            // Null is stored as -1. A real ID of -1 would therefore read back as null.
            writer.Write(NewLeftSegmentID??-1);
            writer.Write(NewRightSegmentID??-1);
            writer.Write(NewLeftAwaiterID??-1);
            writer.Write(NewRightAwaiterID??-1);
        }

        /// <inheritdoc />
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            OldTopSegmentID = reader.ReadInt32();
            NewTopSegmentID = reader.ReadInt32();
            // Reads the int, then maps the -1 sentinel back to null. The same pattern follows for
            // each of the four nullable IDs.
            NewLeftSegmentID = reader.ReadInt32();
            if(NewLeftSegmentID == -1)
                NewLeftSegmentID = null;
            NewRightSegmentID = reader.ReadInt32();
            if (NewRightSegmentID == -1)
                NewRightSegmentID = null;
            NewLeftAwaiterID = reader.ReadInt32();
            if (NewLeftAwaiterID == -1)
                NewLeftAwaiterID = null;
            NewRightAwaiterID = reader.ReadInt32();
            if (NewRightAwaiterID == -1)
                NewRightAwaiterID = null;
        }
    }
}
