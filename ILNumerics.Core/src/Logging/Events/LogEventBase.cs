using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ILNumerics.Core.Logging.Events {

    /// <summary>
    /// Base class for all logger events.
    /// </summary>
    public abstract partial class LogEventBase {

        /// <summary>
        /// The unique index of the responsible thread.
        /// </summary>
        public int ThreadID { get; set; }

        /// <summary>
        /// Time stamp in 100[ns] from begin of internal stopwatch.
        /// </summary>
        public long Ticks { get; set; } = Profiler.GetTimestamp();

        /// <summary>
        /// Initializes a new instance of the <see cref="LogEventBase"/> class. 
        /// </summary>
        public LogEventBase() {
            // Records the thread that constructs the event, which is not necessarily the thread
            // that later saves it.
            ThreadID = System.Environment.CurrentManagedThreadId;
        }

        /// <summary>
        /// Provides a string representing a short and human readable description of this event.
        /// </summary>
        public virtual string ShortInfo()
        {
            // Fallback text used by events that do not override ShortInfo.
            return $"{GetType().Name} Ticks: {Ticks} ThreadID: {ThreadID}"; 
        }


        /// <summary>
        /// Serializes this instance to the given stream.
        /// </summary>
        /// <param name="writer">The writer to write on.</param>
        public virtual void ToBytes(BinaryWriter writer) { 
            //  base implementation: no optional values!
            writer.Write(Ticks);
            // Every derived ToBytes calls this first, so every record starts with Int64 Ticks then
            // Int32 ThreadID.
            writer.Write(ThreadID);
        }

        /// <summary>
        /// Deserializes this instance from the given stream.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        public virtual void FromBytes(BinaryReader reader) {
            //  base implementation: no optional values!
            Ticks = reader.ReadInt64();
            // Must stay symmetric with ToBytes; any mismatch shifts every later field and record
            // in the stream.
            ThreadID = reader.ReadInt32();
        }
        
        /// <inheritdoc />
        public override string ToString()
        {
            // The type name only; derived classes override this to show ShortInfo instead.
            return GetType().Name;
        }
        

        /// <summary>
        /// Loads an event from the current stream position and fills the instance. 
        /// </summary>
        /// <param name="reader">The extended <see cref="BinaryReader"/> class to read from.</param>
        /// <returns>Instance of the derived class fitting to the event type in the stream. Null when the event could not be completely retrieved.</returns>
        public static LogEventBase Load(BinaryReader reader)
        {
            // Each record starts with an Int32 event code written by Save, followed by the
            // record's own fields.
            var eventType = reader.ReadInt32();
            try { 
                // The code maps to a class name through the EventCodes enum names. An unknown code
                // yields null here, and type resolution then fails below.
                var name = Enum.GetName(typeof (EventCodes), eventType);
                // Event classes must live in this namespace and be named exactly like their
                // EventCodes member.
                name = typeof(LogEventBase).Namespace + "." + name;
                //  look in the assembly of LogEventBase first, then in all loaded assemblies.
                var type = typeof(LogEventBase).Assembly.GetType(name);
                if (type == null)
                {
                    // Searching all loaded assemblies lets event classes defined outside this
                    // assembly load, provided they use the same namespace.
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = asm.GetType(name);
                        if (type != null)
                            break;
                    }
                }

                // Passing true allows the non-public parameterless constructors that every event
                // provides. A null type throws ArgumentNullException, an ArgumentException, which
                // the handler below catches.
                var evnt = Activator.CreateInstance(type, true) as LogEventBase;
                evnt.FromBytes(reader);
                return evnt;
            }
            catch (ArgumentException e)
            {
                // Wraps the failure with the offending code. Exceptions from FromBytes other than
                // ArgumentException propagate unwrapped.
                throw new ArgumentException($"Failed to load logger event from stream. Invalid event code found: {eventType}", e);
            }
        }

        /// <summary>
        /// Computed once per type load; adding an event class requires a matching EventCodes
        /// member.
        /// </summary>
        private static IEnumerable<string> EventNames = Enum.GetNames(typeof (EventCodes));

        private static int codeFromEvent(LogEventBase evnt)
        {
            // A null event maps to code 0.
            if (evnt == null)
                return 0;
            var expName = evnt.GetType().Name.ToUpper();
            // Matching ignores case. First throws InvalidOperationException when the class has no
            // EventCodes member, so Save then fails before writing anything.
            var name = EventNames.First(n => n.ToUpper() == expName);
            return (int) Enum.Parse(typeof (EventCodes), name);
        }

        /// <summary>
        /// Serializes the event into the given stream.
        /// </summary>
        /// <param name="writer">The extended <see cref="BinaryWriter"/> to write to.</param>
        public void Save(BinaryWriter writer)
        {
            var code = codeFromEvent(this);
            // The code is written before the fields because Load reads it first to choose the
            // class.
            writer.Write(code);
            ToBytes(writer);
        }

        internal protected static void WriteHeader(BinaryWriter writer)
        {
            // Fixed marker Int32 that ReadHeader checks first.
            writer.Write(1095650377);
            // 1024 reserved bytes, always zero when written here. ReadHeader returns them
            // unchanged.
            writer.Write(new byte[1024], 0, 1024);
            var ver = typeof(LogEventBase).Assembly;
            // Prefers the file version. The assembly version is used when there is no file on
            // disk, for example when loaded from memory and Location is empty.
            if (File.Exists(ver.Location))
            {
                FileVersionInfo v = System.Diagnostics.FileVersionInfo.GetVersionInfo(ver.Location);
                // Major, minor, build as three Int32 values; a revision is never stored.
                writer.Write(v.FileMajorPart); writer.Write(v.FileMinorPart); writer.Write(v.FileBuildPart);
            }
            else
            {
                var v = ver.GetName().Version;  // we do not know patch (revision) version: don't set it
                writer.Write(v.Major); writer.Write(v.Minor); writer.Write(v.Build);
            }
        }

        /// <summary>
        /// Reads and validates the header of a binary event log. 
        /// </summary>
        /// <param name="reader">The reader to read the header from.</param>
        /// <returns>The extra bytes stored in the header.</returns>
        /// <exception cref="NotSupportedException">The header does not start with the expected marker.</exception>
        internal protected static byte[] ReadHeader(BinaryReader reader)
        {
            // The read order must match WriteHeader: marker, 1024 bytes, then three Int32 version
            // parts.
            var sentinel = reader.ReadInt32();
            if (sentinel != 1095650377)
                throw new NotSupportedException($"The presented log data has an invalid header: {sentinel}.");
            var extra = reader.ReadBytes(1024);
            var major = reader.ReadInt32();
            var minor = reader.ReadInt32();
            var build = reader.ReadInt32();
            // A 0.0 version means no version was written, so the file is rejected.
            if (major == 0 && minor == 0)
                throw new ArgumentException("Unsupported binary log file format. Missing version parameter.");
            // Our current format is able to load previous versions
            var minver = new Version(major, minor, build);
            var ver = typeof(LogEventBase).Assembly;
            // Uses the same version source rule as WriteHeader so both sides compare like with
            // like.
            if (File.Exists(ver.Location))
            {
                FileVersionInfo v = System.Diagnostics.FileVersionInfo.GetVersionInfo(ver.Location);
                var cver = new Version(v.FileMajorPart, v.FileMinorPart, v.FileBuildPart);
                if (cver < minver)
                    throw new ArgumentException(
                        $"Unsupported binary log file version. The log file was generated with version {minver}. " +
                        $"A version of ILNumerics equal or greater than {minver} is required to process " +
                        $"the file. Current version: {cver}");
            }
            else
            {
                var v = ver.GetName().Version;
                var cver = new Version(v.Major, v.Minor, v.Build);
                if (cver < minver)
                    throw new ArgumentException(
                        $"Unsupported binary log file version. The log file was generated with version {minver}. " +
                        $"A version of ILNumerics equal or greater than {minver} is required to process " +
                        $"the file. Current version: {cver}");
            }
            // The reserved bytes are returned for the caller to interpret.
            return extra;
        }

        /// <summary>
        /// Reads a numeric value with known <see cref="SerializationIdentifiers"/>.
        /// </summary>
        /// <param name="reader">Extended binary reader object to read from</param>
        /// <param name="typeName">String identifier of the type. One of <see cref="SerializationIdentifiers"/> </param>
        /// <returns>The value read, boxed.</returns>
        public static object ReadNumericValue(BinaryReader reader, string typeName)
        {
            // The case names must match the TypeName strings written by the events, and matching
            // is case-sensitive. Sizes: Double 8, Single 4, complex 16, fcomplex 8, Boolean 1 byte.
            switch (typeName)
            {
                case "Double":
                    return reader.ReadDouble();
                case "Single":
                    return reader.ReadSingle();
                case "complex":
                    {
                        var re = reader.ReadDouble();
                        var im = reader.ReadDouble();
                        return new complex(re, im);
                    }
                case "fcomplex":
                    {
                        var re = reader.ReadSingle();
                        var im = reader.ReadSingle();
                        return new fcomplex(re, im);
                    }
                case "Int16":
                    return reader.ReadInt16();
                case "UInt16":
                    return reader.ReadUInt16();
                case "Int32":
                    return reader.ReadInt32();
                case "UInt32":
                    return reader.ReadUInt32();
                case "Int64":
                    return reader.ReadInt64();
                case "UInt64":
                    return reader.ReadUInt64();
                case "SByte":
                    return reader.ReadSByte();
                case "Byte":
                    return reader.ReadByte();
                case "Boolean":
                    // Any nonzero byte reads as true.
                    return reader.ReadByte() != 0;
                default:
                    // Unknown names throw. Nothing is consumed for the value, so the stream
                    // position stays right after the type name.
                    throw new NotSupportedException($"Unrecognized type: '{typeName}'.");
            }
        }
       
        /// <summary>
        /// If this instance contains a valid StartTicks member, the earliest timestamp is returned. Otherwise
        /// the timestamp (end of event) is returned.
        /// </summary>
        public long GetStartTicks()
        {
            // Takes the minimum to guard against a start stamp recorded after the end stamp.
            // Example: StartTicks 900 and Ticks 800 return 800.
            if (this is IHasStartTicks series && series.StartTicks.HasValue)
                return Math.Min(series.StartTicks.Value, this.Ticks);
            return Ticks;
        }

        /// <summary>
        /// Adds a value to all timestamps within this instance. 
        /// </summary>
        /// <param name="ticks">The number of ticks to add.</param>
        public void AddTicks(long ticks)
        {
            if (this is IHasStartTicks series)
                series.StartTicks = series.StartTicks + ticks;
            // Shifts the end stamp by the same amount so the event's duration is preserved.
            Ticks += ticks;
        }

    }
}
