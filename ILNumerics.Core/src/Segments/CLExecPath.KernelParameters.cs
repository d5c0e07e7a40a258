using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.Segments.OpenCL;

namespace ILNumerics.Core.Segments {

    public partial class CLExecPath {

        /// <summary>
        /// Sets the arguments of <paramref name="kernel"/> from <paramref name="awaiter"/>: for each array (inputs first,
        /// then outputs) its buffer on this device and its size descriptor, then the scalars, as the segment stored
        /// them in the awaiter's parameter buffer.
        /// </summary>
        unsafe void TransferCLKernelParameters(SegmentAwaiter awaiter, Kernel kernel) {
            var e = new eu { kernel = kernel, argCount = 0, nDimsUsed = (int)awaiter.Context.NDims };
            uint devIx = (uint)Device.Index;
            foreach (var param in awaiter.InputStorages) {
                pm(param.Storage, devIx, ref e);
            }
            foreach (var param in awaiter.OutputStorages) {
                pm(param.Storage, devIx, ref e);
            }
            var offsets = Segment.KernelParamsOffsetsCLR;
            byte* buffer = (byte*)awaiter.SegmParamsBuffer;
            for (int i = (int)e.argCount; i < offsets.Count; i++) {
                kernel.SetArgument(e.argCount++, (System.IntPtr)(buffer + offsets[i].offset), offsets[i].size);
            }
        }
    }
}
