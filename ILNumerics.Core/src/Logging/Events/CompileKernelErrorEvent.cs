using System;
using System.Diagnostics;
using System.IO;
using ILNumerics.Core.Logging;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Indicates an error during the compilation of kernel functions.
    /// </summary>
    /// <seealso cref="Exception"/>
    [DebuggerDisplay("{ShortInfo()}")]
    public class CompileKernelErrorEvent : KernelEventBase
    {
        /// <summary>
        /// The error message or <see cref="Exception"/> details of the underlying error.
        /// </summary>
        public string ErrorMsg { get; set; }
 
        /// <inheritdoc />
        public override string ShortInfo() {
            // AwaiterID is nullable and prints as empty text when no awaiter is set.
            return $"{Ticks} Thread:{ThreadID} SegmentAwaiter {AwaiterID} Compile Kernel {KernelIdentifier} " +
                   $"Error: {ErrorMsg ?? ""}";
        }

        /// <inheritdoc />
        public override string ToString() {
            return ShortInfo();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileKernelErrorEvent"/> class.
        /// </summary>
        /// <param name="source">The segment implementation causing the event.</param>
        /// <param name="kernelIdentifier">A long value, corresponding to an execution unit. <see cref="ILKernelExecutionContext.Key"/></param>
        public CompileKernelErrorEvent(Segment source, long kernelIdentifier)
            : base(source, kernelIdentifier)
        {
        }


        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal CompileKernelErrorEvent() { }


        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            // Must follow base.FromBytes so the stream position matches the order written by
            // ToBytes.
            ErrorMsg = reader.ReadString();
        }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            // Null is written as an empty string, so a null message reads back as "" rather than
            // null.
            writer.Write(ErrorMsg ?? "");
        }
    }
}
