/*
 * Log event recording that a storage became bound to an awaiter or, when NewAwaiterID is null,
 * became ready.
 */
using System.Diagnostics;
using System.IO;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ToString()}")]
    public class StorageStateChangedEvent : StorageEventBase {
        public override string ToString () {
            return ShortInfo ();
        }
        public override string ShortInfo () {
            return $"{Ticks} Storage {StorageID} State changed: {(NewAwaiterID.HasValue ? $"Awaiter {NewAwaiterID}" : "ready")}.";
        }


        public int? NewAwaiterID { get; set; }

        public StorageStateChangedEvent (string sourceTypeName) : base(sourceTypeName) {
        }

        protected internal StorageStateChangedEvent () { }

        public override void ToBytes (BinaryWriter writer) {
            base.ToBytes (writer);
            // Null is stored as -1, and FromBytes maps any negative value back to null, so an ID
            // of -1 or below reads back as ready. For example, null writes -1, reads back as null
            // and prints "State changed: ready".
            writer.Write (NewAwaiterID ?? -1);
        }

        public override void FromBytes (BinaryReader reader) {
            base.FromBytes (reader);
            NewAwaiterID = reader.ReadInt32 ();
            if (NewAwaiterID < 0)
                NewAwaiterID = null;
        }
    }
}
