/*
 * Log event marking that a storage was cached. It has no fields of its own, so its binary form is
 * just the LogEventBase and StorageEventBase payload.
 */
using System.Diagnostics;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ToString()}")]
    public class StorageCachedEvent : StorageEventBase {
        public override string ToString () {
            return ShortInfo ();
        }
        public override string ShortInfo () {
            return $"{Ticks} Storage {StorageID} cached on thread: {ThreadID}.";
        }


        public StorageCachedEvent (string sourceTypeName) : base(sourceTypeName) {
        }

        protected internal StorageCachedEvent () { }
    }
}
