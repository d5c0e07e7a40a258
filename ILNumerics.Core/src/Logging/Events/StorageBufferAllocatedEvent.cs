/*
 * Log event recording that a buffer of a storage was allocated on a device. After the
 * StorageEventBase fields it serializes three ints in the order DeviceID, HandlesID, BufferID, and
 * FromBytes reads them back in that order.
 */
using System.Diagnostics;
using System.IO;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ToString()}")]
    public class StorageBufferAllocatedEvent : StorageEventBase {
        public override string ToString () {
            return ShortInfo ();
        }
        public override string ShortInfo () {
            return $"{Ticks} Storage {StorageID} Buffer {BufferID} allocated on device {DeviceID} on thread: {ThreadID}.";
        }

        public int DeviceID { get; set; }
        /// <summary>
        /// Carried through serialization but not shown in the ShortInfo text.
        /// </summary>
        public int HandlesID {get; set; }
        public int BufferID { get; set; }

        public StorageBufferAllocatedEvent (string sourceTypeName) : base(sourceTypeName) {
        }

        protected internal StorageBufferAllocatedEvent () { }

        public override void ToBytes (BinaryWriter writer) {
            base.ToBytes (writer);
            // The order here must match FromBytes, since the fields are written as unlabelled
            // ints.
            writer.Write (DeviceID);
            writer.Write (HandlesID);
            writer.Write (BufferID);
        }

        public override void FromBytes (BinaryReader reader) {
            base.FromBytes (reader);
            DeviceID = reader.ReadInt32 ();
            HandlesID = reader.ReadInt32 ();
            BufferID = reader.ReadInt32 ();
        }
    }
}
