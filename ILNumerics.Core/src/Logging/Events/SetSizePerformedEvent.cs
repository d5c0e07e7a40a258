/*
 * Log event recording that an awaiter finished a SetSize step, carrying the resulting size array
 * in MainOutSizeDimensions. ShortInfo and ToString render that array through GetDimensionInfo.
 * ToBytes and FromBytes append the array to the base payload as an int count followed by that many
 * longs, so both must keep running after the base class serialization and in the same order.
 */
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ToString()}")]
    public class SetSizePerformedEvent : AwaiterEventBase {
        public override string ToString () {
            return ShortInfo ();
        }

        public override string ShortInfo () {
            return $"{Ticks} {Type} {AwaiterID} SetSize {GetDimensionInfo (true)} completed on thread: {ThreadID}.";
        }

        /// <summary>
        /// Provide access to the actually realised dimension sizes. 
        /// </summary>
        public long []MainOutSizeDimensions { get; set; }


        public SetSizePerformedEvent (SegmentAwaiter source, long? startTicks)
            : base (source, startTicks) {

           
        }

        protected internal SetSizePerformedEvent () { }

        /// <summary>
        /// When fullInfo is set, prints the first three entries (or fewer) in braces. Entry 0 is
        /// then treated as a count of sizes stored from index 3 on; e.g. {2,7,9,4,5} gives
        /// "{2,7,9}[4,5]", or just "[4,5]" without fullInfo.
        /// </summary>
        public string GetDimensionInfo (bool fullInfo) {
            StringBuilder res = new StringBuilder ();
            if (fullInfo) {
                res.Append ("{");
                for (int i = 0; i < Math.Min (3, MainOutSizeDimensions.Length); ++i) {
                    if (i > 0) res.Append (',');
                    res.Append (MainOutSizeDimensions [i]);
                }
                res.Append ("}");
            }
            res.Append ("[");
            for (int i = 0; i < Math.Min (MainOutSizeDimensions [0], MainOutSizeDimensions.Length); ++i) {
                if (i > 0) res.Append (',');
                res.Append (MainOutSizeDimensions [i + 3]);
            }
            res.Append ("]");
            return res.ToString ();
        }

        public override void ToBytes (BinaryWriter writer) {
            base.ToBytes (writer);
            // number of subsequent dimension values
            writer.Write (MainOutSizeDimensions.Length);
            // all dimensions
            for (int i = 0; i < MainOutSizeDimensions.Length; ++i) {
                writer.Write (MainOutSizeDimensions [i]);
            }
        }

        public override void FromBytes (BinaryReader reader) {
            base.FromBytes (reader);
            // The count written by ToBytes tells how many longs follow, so an empty array
            // round-trips as empty.
            int numDs = reader.ReadInt32 ();
            long [] Ds = new long [numDs];
            for (int i = 0; i < numDs; ++i) {
                Ds [i] = reader.ReadInt64 ();
            }
            MainOutSizeDimensions = Ds;
        }
    }
}
