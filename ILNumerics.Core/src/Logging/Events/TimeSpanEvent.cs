/*
 * Log event carrying an optional start tick count, which it serializes as a long after the
 * LogEventBase fields.
 */
using System.IO;

namespace ILNumerics.Core.Logging.Events {
    public class TimeSpanEvent : LogEventBase, IHasStartTicks {

        public long? StartTicks { get; set; }

        public TimeSpanEvent (long? startTicks) {
            StartTicks = startTicks;
            }

        protected TimeSpanEvent () { }

        public override void ToBytes (BinaryWriter writer) {
            base.ToBytes (writer);
            // Null becomes -1L, and FromBytes turns any negative value back into null.
            writer.Write (StartTicks ?? -1L);
        }

        public override void FromBytes (BinaryReader reader) {
            base.FromBytes (reader);
            StartTicks = reader.ReadInt64 ();
            if (StartTicks < 0L)
                StartTicks = null;
        }
    }
}
