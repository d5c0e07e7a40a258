/*
 * Log event recording that one awaiter sent a signal state to another, named by TargetAwaiterID.
 * The public constructor passes no start ticks to the base. After the base fields, the serialized
 * payload is the state as an int followed by the target ID.
 */
using ILNumerics.Core.Segments;
using System.Diagnostics;
using System.IO;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ShortInfo()}")]
    public class SignalingEvent : AwaiterEventBase {
        public override string ShortInfo () {
            return $"{Ticks} {Type} {AwaiterID} Signal '{State}' from {AwaiterID} to {TargetAwaiterID} on thread: {ThreadID}.";
        }
        public override string ToString () {
            return ShortInfo ();
        }

        public SignalStates State { get; set; }

        public int TargetAwaiterID { get; set; }


        public SignalingEvent (AwaiterBase source, int targetAwaiterID, SignalStates state)
            : base (source, null) {
            State = state;
            TargetAwaiterID = targetAwaiterID;
        }

        protected internal SignalingEvent () { }

        public override void ToBytes (BinaryWriter writer) {
            base.ToBytes (writer);
            writer.Write ((int)State);
            writer.Write (TargetAwaiterID);
        }

        public override void FromBytes (BinaryReader reader) {
            base.FromBytes (reader);
            // Reads in the same order ToBytes writes, and the int is cast straight back to
            // SignalStates.
            State = (SignalStates)reader.ReadInt32 ();
            TargetAwaiterID = reader.ReadInt32 ();
        }
    }
}
