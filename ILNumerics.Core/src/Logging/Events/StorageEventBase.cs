/*
 * Abstract base for storage log events, which appends StorageID and StorageElementType to the
 * LogEventBase payload; derived events write their own fields after these two.
 */
using System.Diagnostics;
using System.IO;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ShortInfo()}")]
    public abstract class StorageEventBase : LogEventBase {

        public int StorageID { get; set; }

        public string StorageElementType { get; set; }

        /// <summary>
        /// Only the element type is set here, so StorageID stays 0 until assigned. A null type name
        /// would make ToBytes throw.
        /// </summary>
        public StorageEventBase (string elementTypeName) {
            StorageElementType = elementTypeName;
        }

        protected internal StorageEventBase () { }

        public override void ToBytes (BinaryWriter writer) {
            base.ToBytes (writer);
            writer.Write (StorageID);
            writer.Write (StorageElementType);
        }

        public override void FromBytes (BinaryReader reader) {
            base.FromBytes (reader);
            StorageID = reader.ReadInt32 ();
            StorageElementType = reader.ReadString ();
        }
    }
}
