/*
 * Log event recording that an awaiter for the named operation finished its set-up, adding the
 * Operation string to the base awaiter payload.
 */
using ILNumerics.Core.Segments;
using System.Diagnostics;
using System.IO;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ToString()}")]
    public class SimpleAwaiterCreatedEvent : AwaiterEventBase {
        public override string ToString () {
            return ShortInfo ();
        }

        public override string ShortInfo () {
            return $"{Ticks} {Type} {AwaiterID} {Operation} set-up completed on thread: {ThreadID}.";
        }

        public string Operation { get; set; }

        protected internal SimpleAwaiterCreatedEvent () {
        }

        public SimpleAwaiterCreatedEvent (AwaiterBase source, string operation, long? startTicks)
            : base (source, startTicks) {

            Operation = operation;
        }

        public override void FromBytes (BinaryReader reader) {
            base.FromBytes (reader);
            Operation = reader.ReadString ();
        }

        public override void ToBytes (BinaryWriter writer) {
            base.ToBytes (writer);
            // BinaryWriter.Write(string) writes the length-prefixed form that ReadString in
            // FromBytes expects and throws on null, so Operation must be set before serializing.
            writer.Write (Operation);
        }
    }
}
