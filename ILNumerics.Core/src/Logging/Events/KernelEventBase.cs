using System.IO;
using ILNumerics.Core.Platforms;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Base class for all events triggered by interaction of a <see cref="SegmentAwaiterBase"/> and a <see cref="IMemory"/>.
    /// </summary>
    public abstract class KernelEventBase : SegmentEventBase
    {

        /// <summary>
        /// The identifier of the kernel being part of the event.
        /// </summary>
        /// <see cref="ILKernelExecutionContext.Key"/>
        public long KernelIdentifier { get; set; }

        /// <summary>
        /// Optional: the unique index of the segment awaiter being part of the event. Null if no awaiter is given.
        /// </summary>
        /// <see cref="ILNumerics.Core.Segments.AwaiterBase"/>
        public int? AwaiterID{ get; set; }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="source">The unit generating the event, e.g.: a <see cref="IMemory"/> or a <see cref="Segment"/> memory.</param>
        /// <param name="kernelIdentifier"><see cref="ILKernelExecutionContext.Key"/></param>
        public KernelEventBase(Segment source, long kernelIdentifier) 
                    : base(source)
        {
            // AwaiterID stays null here; subclasses set it when an awaiter is known.
            KernelIdentifier = kernelIdentifier;
        }

        /// <remarks>Exclusive for internal loading of binary event logs.</remarks>
        protected KernelEventBase() { }


        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            // Read after the segment fields, mirroring ToBytes.
            KernelIdentifier = reader.ReadInt64();
            // -1 is the sentinel for "no awaiter", so an awaiter with ID -1 would read back as
            // null.
            AwaiterID = reader.ReadInt32();
            if (AwaiterID == -1) AwaiterID = null;
        }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            writer.Write(KernelIdentifier);
            // Null is stored as -1 to keep a fixed 4-byte field.
            writer.Write(AwaiterID ?? -1);
        }
    }
}
