/*
 * Log event marking that a storage was created. The constructor's element type name becomes
 * StorageElementType, and all serialization is inherited from StorageEventBase.
 */
using System.Diagnostics;

namespace ILNumerics.Core.Logging.Events {
    [DebuggerDisplay("{ToString()}")]
    public class StorageCreatedEvent : StorageEventBase  {
        public override string ToString () {
            return ShortInfo ();
        }
        public override string ShortInfo () {
            return $"{Ticks} Storage {StorageID} created on thread: {ThreadID}.";
        }


        public StorageCreatedEvent(string elementTypeName) : base(elementTypeName) {
        }

        protected internal StorageCreatedEvent () { }
    }
}
