using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {

    /// <summary>
    /// Provides information about a scalar kernel argument sent to a segment to be included in a kernel run.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class AwaiterScalarArgumentSetEvent : AwaiterEventBase {

        /// <inheritdoc />
        public override string ToString() {
            // Delegates so the debugger display and plain string conversion show the same line.
            return ShortInfo();
        }

        /// <inheritdoc />
        public override string ShortInfo()
        {
            return $"{Ticks} {Type} {AwaiterID} Scalar argument #{KernelArgumentIndex} set: {Value} on thread: {ThreadID}";
        }

        /// <summary>
        /// The index of the argument to set on the next kernel call, starting from zero.
        /// </summary>
        public int KernelArgumentIndex { get; set; }

        /// <summary>
        /// Name of the scalar type provided for next kernel run.
        /// </summary>
        /// <see cref="SerializationIdentifiers"/>
        public string TypeName { get; set; }

        /// <summary>
        /// The actual value to be provided on next kernel call.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Initializes a new instance of this class. 
        /// </summary>
        /// <param name="source">The mandatory source of the event.</param>
        public AwaiterScalarArgumentSetEvent(SegmentAwaiter source) : base(source)
        {
        }

        /// <summary>
        /// Parameterless constructor for Load, which builds instances through reflection and then
        /// fills them with FromBytes.
        /// </summary>
        protected internal AwaiterScalarArgumentSetEvent() {}

        
        /// <inheritdoc />
        public override void ToBytes(BinaryWriter writer)
        {
            // Field order here must match FromBytes exactly; the stream carries no field names or
            // lengths.
            base.ToBytes(writer);
            writer.Write(KernelArgumentIndex);
            // TypeName is written before the value because the reader needs it to know how many
            // bytes the value occupies.
            writer.Write(TypeName);
            WriteNumericValue(writer, Value, TypeName);
        }

        /// <inheritdoc />
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            KernelArgumentIndex = reader.ReadInt32();
            TypeName = reader.ReadString();
            // Throws NotSupportedException if TypeName is not one of the names handled by
            // ReadNumericValue.
            Value = ReadNumericValue(reader, TypeName);
        }
    }
}
