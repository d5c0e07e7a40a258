namespace ILNumerics.Core.Logging.Events {

    /// <summary>
    /// The code written before each event in a binary log. Each member is named like the event class
    /// that it stands for (see <see cref="LogEventBase.Load"/>); 0 stands for no event.
    /// </summary>
    public enum EventCodes {
        None = 0,
        AwaiterArrayArgumentSetEvent,
        AwaiterCachedEvent,
        AwaiterEventBase,
        AwaiterScalarArgumentSetEvent,
        AwaiterStateChangedEvent,
        BroadcastingSplitPerformedEvent,
        CompileKernelCompletedEvent,
        CompileKernelErrorEvent,
        CompileKernelStartedEvent,
        CompletedAwaiterCreatedEvent,
        CopyAwaiterCreatedEvent,
        DeviceSelectedEvent,
        EndOfFileEvent,
        HeaderEvent,
        KernelRunCompletedEvent,
        KernelRunEventBase,
        KernelRunStartedEvent,
        LegacyFallbackRunCompletedEvent,
        LogErrorEvent,
        PartialWorkloadCompletedEvent,
        ProcessingCompletedEvent,
        SegmentAwaiterCachedEvent,
        SegmentAwaiterCreatedEvent,
        SegmentEventBase,
        SegmentInstantiatedEvent,
        SetSizePerformedEvent,
        SignalingEvent,
        SimpleAwaiterCreatedEvent,
        StorageBufferAllocatedEvent,
        StorageBufferDisposedEvent,
        StorageCachedEvent,
        StorageCreatedEvent,
        StorageStateChangedEvent,
        TimeSpanEvent
    }

    /// <summary>
    /// Marks events that describe the setup of the process; the logger replays them to every listener
    /// added later.
    /// </summary>
    public interface ISetupEvent { }

    /// <summary>
    /// An event that spans a time: it started at <see cref="StartTicks"/> and ended at its Ticks.
    /// </summary>
    public interface IHasStartTicks {
        long? StartTicks { get; set; }
    }

    public abstract partial class LogEventBase {

        /// <summary>
        /// Writes a numeric value, the counterpart of <see cref="ReadNumericValue"/>.
        /// </summary>
        public static void WriteNumericValue(System.IO.BinaryWriter writer, object value, string typeName) {
            switch (typeName) {
                case "Double": writer.Write(System.Convert.ToDouble(value)); break;
                case "Single": writer.Write(System.Convert.ToSingle(value)); break;
                case "complex": {
                        var c = (complex)value;
                        writer.Write(c.real); writer.Write(c.imag);
                        break;
                    }
                case "fcomplex": {
                        var c = (fcomplex)value;
                        writer.Write(c.real); writer.Write(c.imag);
                        break;
                    }
                case "Int16": writer.Write(System.Convert.ToInt16(value)); break;
                case "UInt16": writer.Write(System.Convert.ToUInt16(value)); break;
                case "Int32": writer.Write(System.Convert.ToInt32(value)); break;
                case "UInt32": writer.Write(System.Convert.ToUInt32(value)); break;
                case "Int64": writer.Write(System.Convert.ToInt64(value)); break;
                case "UInt64": writer.Write(System.Convert.ToUInt64(value)); break;
                case "SByte": writer.Write(System.Convert.ToSByte(value)); break;
                case "Byte": writer.Write(System.Convert.ToByte(value)); break;
                case "Boolean": writer.Write((byte)(System.Convert.ToBoolean(value) ? 1 : 0)); break;
                default:
                    throw new System.NotSupportedException($"Unrecognized type: '{typeName}'.");
            }
        }
    }
}

namespace ILNumerics.Core.Logging.Reporting {

    /// <summary>
    /// The kinds of items that a report built from a log shows.
    /// </summary>
    public enum ItemKinds {
        Awaiter,
        Buffer,
        Kernel,
        Segment,
        Storage
    }

    /// <summary>
    /// One awaiter run on a thread, as kept in the thread index of <see cref="SegmentsBuilder"/>.
    /// </summary>
    internal class RunInfo {
        public int AwaiterId;
        public long EndTicks;
        public AwaiterRun Run;
    }
}
