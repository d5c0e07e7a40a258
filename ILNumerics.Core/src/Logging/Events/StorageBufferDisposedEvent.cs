/*
 * Log event recording that a buffer of a storage was released from a device, mirroring the
 * allocation event. It adds DeviceID, HandlesID and BufferID as three ints after the
 * StorageEventBase fields.
 */
using System.Diagnostics;
using System.IO;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ToString()}")]
    public class StorageBufferDisposedEvent : StorageEventBase {
        public override string ToString () {
            return ShortInfo ();
        }
        public override string ShortInfo () {
            return $"{Ticks} Storage {StorageID} Buffer {BufferID} disposed from device {DeviceID} by thread: {ThreadID}.";
        }


        public int DeviceID { get; set; }
        /// <summary>
        /// Serialized with the other IDs but left out of ShortInfo.
        /// </summary>
        public int HandlesID { get; set; }
        public int BufferID { get; set; }

        public StorageBufferDisposedEvent (string sourceTypeName) : base(sourceTypeName) {
        }

        protected internal StorageBufferDisposedEvent () { }

        public override void ToBytes (BinaryWriter writer) {
            base.ToBytes (writer);
            writer.Write (DeviceID);
            writer.Write (HandlesID);
            writer.Write (BufferID);
        }

        public override void FromBytes (BinaryReader reader) {
            base.FromBytes (reader);
            // Reads the ints in the order ToBytes wrote them; swapping these lines would mix up
            // the IDs.
            DeviceID = reader.ReadInt32 ();
            HandlesID = reader.ReadInt32 ();
            BufferID = reader.ReadInt32 ();
        }
    }
}
