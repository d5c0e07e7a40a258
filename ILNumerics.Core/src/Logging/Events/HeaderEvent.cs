using System.Diagnostics;
using System.IO;
using System.Linq;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Logging;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Provides information about binary log file heading
    /// </summary>
    [DebuggerDisplay("{ShortInfo()}")]
    public class HeaderEvent : LogEventBase, ISetupEvent
    {
        public override string ShortInfo() {
            // FrequencyMs is printed unformatted as a float.
            return $"{Ticks} Thread:{ThreadID} Tick frequency {FrequencyMs}.";
        }

        /// <summary>
        /// The frequency of <see cref="Profiler.GetTimestamp"/>.
        /// </summary>
        public float FrequencyMs { get; set; }

        /// <summary>
        /// A list of device names used during profiling.
        /// </summary>
        /// <remarks>Might be null, in which case the device names are unknown.</remarks>
        public string[] DeviceNames { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HeaderEvent"/> class.
        /// </summary>
        /// <param name="tickFrequency">Optional frequency provided as argument. Defaults to <see cref="Profiler.FrequencyMS"/>.</param>
        public HeaderEvent(float? tickFrequency = null)
        {
            // An explicit frequency lets a header be written with a tick rate other than the
            // running profiler's.
            FrequencyMs = tickFrequency ?? Profiler.FrequencyMS;
            // Lists the devices known at construction time, in the order DeviceManager returns
            // them.
            DeviceNames = DeviceManager.GetDevices().Select(d => d.Name).ToArray();
        }


        protected internal HeaderEvent() { }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            writer.Write(FrequencyMs);
            // Count prefix; a null array is written as count 0.
            writer.Write(DeviceNames?.Length ?? 0);
            // Each name must be non-null; BinaryWriter.Write(string) throws on null.
            if (DeviceNames != null)
                foreach (var name in DeviceNames)
                    writer.Write(name);
        }

        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            FrequencyMs = reader.ReadSingle();
            var count = reader.ReadInt32();
            // After a round trip a null array becomes an empty array, never null.
            DeviceNames = new string[count];
            for (var i = 0; i < count; i++)
                DeviceNames[i] = reader.ReadString();
        }
    }
}
