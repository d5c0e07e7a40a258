using System.IO;
using ILNumerics.Core.Platforms;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Logging.Events {
    /// <summary>
    /// Base class for events related to the execution of kernel functions on a device.
    /// </summary>
    public class KernelRunEventBase : KernelEventBase
    {

        /// <summary>
        /// The unique index of the device executing the kernel function.
        /// </summary>
        public int DeviceID{ get; set; }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public KernelRunEventBase(Segment segment, AwaiterBase awaiter, long kernelIdentifier, int deviceID) 
                        : base(segment, kernelIdentifier)
        {
            // A null awaiter leaves AwaiterID null, which is serialized as -1.
            AwaiterID = awaiter?.ID;
            DeviceID = deviceID;
        }

        /// <summary>
        /// Used only by Load through reflection.
        /// </summary>
        protected internal KernelRunEventBase()
        { }


        /// <inheritdoc/>
        public override void FromBytes(BinaryReader reader)
        {
            base.FromBytes(reader);
            // DeviceID comes after KernelIdentifier and AwaiterID in the stream.
            DeviceID = reader.ReadInt32();
        }

        /// <inheritdoc/>
        public override void ToBytes(BinaryWriter writer)
        {
            base.ToBytes(writer);
            writer.Write(DeviceID);
        }
    }
}
