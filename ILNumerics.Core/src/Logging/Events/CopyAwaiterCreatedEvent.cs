using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Platforms;
using ILNumerics.Core.Segments;

namespace ILNumerics.Core.Logging.Events {

    /// <summary>
    /// Logs the creation of a segment awaiter providing a copy of data between Devices.
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class CopyAwaiterCreatedEvent : AwaiterEventBase
    {
        /// <summary>
        /// Delegates to ShortInfo so the debugger display and string conversion agree.
        /// </summary>
        public override string ToString()
        {
            return ShortInfo();
        }

        /// <summary>
        /// This overrides the base ShortInfo, so calls made through a base reference get this
        /// text as well.
        /// </summary>
        public override string ShortInfo()
        {
            return $"{Ticks} {Type} {AwaiterID} created on thread: {ThreadID}: " +
                   $"From device {FromDeviceId} to {ToDeviceId}.";
        }

        /// <summary>
        /// The unique index of the device hosting the source memory region of a copy.
        /// </summary>
        public int FromDeviceId{ get; set; }
        
        /// <summary>
        /// The unique index of the device hosting the target of the copy.
        /// </summary>
        public int ToDeviceId{ get; set; }


        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal CopyAwaiterCreatedEvent() { }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="source">The mandatory source <see cref="AwaiterBase"/> object of the event.</param>
        /// <param name="fromDeviceId">The id of the device being the source of a copy operation. <see cref="IDevice.Id"/></param>
        /// <param name="toDeviceId">The id of the destination device of a copy operation. <see cref="IDevice.Id"/></param>
        /// <param name="startTicks">The optional starting ticks, a.k.a. reference time stamp <see cref="Profiler.GetTimestamp"/>.</param>
        public CopyAwaiterCreatedEvent(AwaiterBase source, int fromDeviceId, int toDeviceId, long? startTicks) 
            : base(source, startTicks)
        {
            // The assignment order here does not matter. The stream order, From then To, is fixed
            // by ToBytes and FromBytes.
            ToDeviceId = toDeviceId;
            FromDeviceId = fromDeviceId;
        }

        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            FromDeviceId = reader.ReadInt32();
            ToDeviceId = reader.ReadInt32();
        }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // Source device first, then target; FromBytes reads them in this order.
            writer.Write(FromDeviceId);
            writer.Write(ToDeviceId);
        }
    }
}
