using ILNumerics.Core.Segments.Awaiter;
using System.IO;

namespace ILNumerics.Core.Logging.Events
{
    /// <summary>
    /// Used for all array-based type events implementing <see cref="IKernelArgumentEvent{AwaiterBase}"/>.
    /// </summary>
    [System.Diagnostics.DebuggerDisplayAttribute("{ShortInfo()}")]
    public class AwaiterArrayArgumentSetEvent :
        AwaiterEventBase
    {
        /// <summary>
        /// Returns the short event info in a simple string form.
        /// </summary>
        /// <returns>The <see cref="string"/> representation of this event.</returns>
        public override string ShortInfo()
        {
            // StorageID is printed in decimal as stored; IsOutput picks the label between Output
            // and Input.
            return $"{Ticks} {Type} {AwaiterID} Argument #{KernelArgumentIndex} set: StorageID {StorageID} ({(IsOutput ? "Output" : "Input")}) thread: {ThreadID}";
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="object"/>.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current <see cref="object"/>.</returns>
        public override string ToString()
        {
            return ShortInfo();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the argument is Output (<c>true</c>) or Input (<c>false</c>). Optional.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is output; otherwise, <c>false</c>.
        /// </value>
        public bool IsOutput { get; set; }

        /// <summary>
        /// Gets or sets the kernel argument index. Optional.
        /// </summary>
        /// <value>
        /// The kernel argument index. This is the index of the argument in the workload, counting output and input arguments separately but subsequently. <c>AwaiterArrayArgumentSetEvent</c>s of different <c>KernelArgumentIndex</c> values are possible.
        /// </value>
        public int KernelArgumentIndex { get; set; }

        /// <summary>
        /// Gets or sets the identifier for the <see cref="Buffer"/> in the <see cref="StorageBase"/> where the value has been stored. Identifier unique on device level in an evaluation.
        /// </summary>
        /// <value>
        /// The identifier. This is usually the memory address of the buffer in device memory.
        /// </value>
        public int StorageID { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="AwaiterArrayArgumentSetEvent" /> class.
        /// </summary>
        /// <param name="awaiter">The awaiter.</param>
        public AwaiterArrayArgumentSetEvent(SegmentAwaiter awaiter) : base(awaiter, default) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AwaiterArrayArgumentSetEvent"/> class.
        /// </summary>
        /// <remarks>Only provided for serialization purpose. Use constructor with parameters in code!</remarks>
        protected internal AwaiterArrayArgumentSetEvent() { }


        /// <summary>
        /// Writes all fields to the provided writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void ToBytes(BinaryWriter writer)
        {
            // The field order here is the wire format and must match FromBytes exactly: base
            // fields, then IsOutput (1 byte), the argument index and StorageID (4 bytes each).
            base.ToBytes(writer);
            writer.Write(IsOutput);
            writer.Write(KernelArgumentIndex);
            writer.Write(StorageID);
        }

        /// <summary>
        /// Reads all fields from the reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public override void FromBytes(BinaryReader reader)
        {
            // Reads in the same order ToBytes writes; changing either side alone corrupts every
            // following event in the stream.
            base.FromBytes(reader);
            IsOutput = reader.ReadBoolean();
            KernelArgumentIndex = reader.ReadInt32();
            StorageID = reader.ReadInt32();
        }
    }
}
