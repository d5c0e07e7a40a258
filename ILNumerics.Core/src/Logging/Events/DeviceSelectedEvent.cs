using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Platforms;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Indicates the selection of a suitable device for calculation of the assigned segment.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class DeviceSelectedEvent : AwaiterEventBase
    {
        /// <inheritdoc />
        public override string ToString()
        {
            // Kept the same as ShortInfo for debugger display.
            return ShortInfo();
        }

        /// <inheritdoc />
        public override string ShortInfo()
        {
            return $"{Ticks} {Type} {AwaiterID} Device selected: {SelectedDevice} on thread: {ThreadID}.";
        }
        
        /// <summary>
        /// The unique index of the selected device.
        /// </summary>
        public int SelectedDevice { get; set; }
        
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="awaiter">The awaiter performing the device selection.</param>
        /// <param name="selectedDevice">The device selected by the awaiter.</param>
        /// <param name="startTicks">The optional start ticks, a.k.a. reference time stamp <see cref="Profiler.GetTimestamp"/>.</param>
        public DeviceSelectedEvent(SegmentAwaiter awaiter, int selectedDevice, long? startTicks) : base(awaiter, startTicks)
        {
            // This is the device's index, not an object reference, so the log stays a fixed size.
            SelectedDevice = selectedDevice;
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal DeviceSelectedEvent() { }
        
        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // Appended after the awaiter base fields; FromBytes must read it last.
            writer.Write(SelectedDevice);
        }

        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            SelectedDevice = reader.ReadInt32();
        }
    }
}
