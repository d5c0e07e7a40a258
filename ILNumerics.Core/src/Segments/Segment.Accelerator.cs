using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Numerics;
using ILNumerics.Accelerator.AST;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.Segments.OpenCL;
using ILNumerics.Core.StorageLayer;

namespace ILNumerics {

    /// <summary>
    /// The members that the segment classes written by the accelerator (003) call on their base: kernel lookup,
    /// sizes, device selection and the kernel arguments that follow the arrays and scalars.
    /// </summary>
    public abstract partial class Segment<ApiT> {

        Action<Device, ExecutionContext> m_determineExecutionParameters;

        /// <summary>The kernel of this segment for the kind of <paramref name="dev"/> and the split dimension of <paramref name="context"/>.</summary>
        public override IKernel GetKernel(Device dev, ExecutionContext context) {
            return SegmentKernels.Get(MakeKernelKey((uint)ID, dev.DeviceType, context.SplitDim ?? -1));
        }

        /// <summary>
        /// Sets the computing costs of the evaluation for each device: the costs of its kind (x: CPU and host,
        /// y: GPU, z: accelerator) divided by the operations the device runs at once, plus its time to be free.
        /// </summary>
        protected void assignPUCosts<T>(ref Vector3 costs, ExecutionContext context) {
            m_determineExecutionParameters ??= (device, ctx) => device.DetermineExecutionParameters<T, ApiT>(this, ctx);
            var devices = DeviceManager.GetDevices();
            for (int i = 0; i < devices.Length; i++) {
                float c = devices[i].DeviceType == DeviceTypes.DEVICETYPE_GPU ? costs.Y
                        : devices[i].DeviceType == DeviceTypes.DEVICETYPE_ACCELERATOR ? costs.Z : costs.X;
                context.DeviceCosts[i] = (long)(c / Math.Max(1, devices[i].GetMaxOPS<T>())) + devices[i].Eta;
            }
        }

        /// <summary>Adds to the costs of each device the elements of the inputs that would have to be copied to it.</summary>
        protected void AddTransferCosts(SegmentAwaiter awaiter) {
            var devices = DeviceManager.GetDevices();
            for (int i = 0; i < devices.Length; i++) {
                foreach (var input in awaiter.InputStorages) {
                    var storage = input.GetStorage();
                    if (storage != null && !storage.GetHandlesInternal().IsOnDevice(i))
                        awaiter.Context.DeviceCosts[i] += (long)(storage.GetSizeInternal().NumberOfElements * devices[i].LA);
                }
            }
        }

        /// <summary>
        /// Selects the device of least costs, lets it choose the execution parameters, sets the work items of the
        /// split dimension and writes the kernel arguments that follow the arrays and scalars (wdim0, the lengths
        /// of the working dimensions, the chunk length) into the awaiter's parameter buffer.
        /// </summary>
        protected unsafe void SelectDevice(ExecutionContext context) {
            int best = 0;
            for (int i = 1; i < context.DeviceCosts.Length; i++)
                if (context.DeviceCosts[i] < context.DeviceCosts[best]) best = i;
            context.DeviceID = (uint)best;
            m_determineExecutionParameters?.Invoke(DeviceManager.GetDevice((uint)best), context);
            long chunk = SetRanges(context);
            var awaiter = context.Awaiter as SegmentAwaiter;
            int k = 2 * (NInputParameters + NOutputParameters) + NScalarVariables;
            if (awaiter == null || awaiter.SegmParamsBuffer == 0 || KernelParamsOffsetsCLR.Count < k + WDimsCount + 2)
                return;
            byte* buffer = (byte*)awaiter.SegmParamsBuffer;
            *(long*)(buffer + KernelParamsOffsetsCLR[k++].offset) = context.WDim0 ?? 0;
            for (int i = 0; i < WDimsCount; i++)
                *(long*)(buffer + KernelParamsOffsetsCLR[k++].offset) = context.Nodes[context.Nodes.Count - 1 - i].WorkSize;
            *(long*)(buffer + KernelParamsOffsetsCLR[k].offset) = chunk;
        }

        /// <summary>
        /// Sets the work items of the split dimension of <paramref name="context"/> for its device: chunks of wdim0 for
        /// split dimension 0, else one item per run along wdim0, in groups of about <see cref="Segment.MinThreadingChunkSize"/>
        /// elements, which on OpenCL devices divide the items. Returns the chunk length.
        /// </summary>
        internal static long SetRanges(ExecutionContext context) {
            long chunk = context.WDim0ExecChunkLength ?? MinThreadingChunkSize;
            var node = context.SplitDimNode;
            if (context.SplitDim == 0) {
                node.GRange = (node.WorkSize + chunk - 1) / chunk;
                node.LRange = 1;
            } else {
                node.LRange = Math.Max(1, MinThreadingChunkSize / Math.Max(1, node.WorkSize));
                // OpenCL devices take only work groups that divide the work items (kernels of OpenCL C 1.2)
                if (DeviceManager.GetDevice(context.DeviceID.Value) is CLDevice)
                    while (node.GRange % node.LRange != 0) node.LRange--;
            }
            return chunk;
        }

        /// <summary>
        /// Writes into <paramref name="result"/> the size that operands of sizes <paramref name="a"/> and
        /// <paramref name="b"/> broadcast to (BSDs: [0] dims, [1] elements, [2] offset, lengths from [3]); the
        /// dimensions are aligned at the first (ILNumericsV4) or at the last (numpy) one. Returns true if an
        /// operand was broadcast.
        /// </summary>
        protected static unsafe bool broadcastBSD(long* a, long* b, long* result, ArrayStyles style) {
            long na = a[0], nb = b[0], n = Math.Max(na, nb), numel = 1;
            bool broadcasting = false;
            for (long d = 0; d < n; d++) {
                long da = style == ArrayStyles.ILNumericsV4 ? d : d - (n - na);
                long db = style == ArrayStyles.ILNumericsV4 ? d : d - (n - nb);
                long la = da >= 0 && da < na ? a[3 + da] : 1;
                long lb = db >= 0 && db < nb ? b[3 + db] : 1;
                if (la != lb && la != 1 && lb != 1)
                    throw new ArgumentException("The sizes of the operands do not match for broadcasting: " + la + " and " + lb + " in dimension " + d + ".");
                broadcasting |= la != lb;
                result[3 + d] = la == 0 || lb == 0 ? 0 : Math.Max(la, lb);
                numel *= result[3 + d];
            }
            result[0] = n;
            result[1] = numel;
            result[2] = 0;
            return broadcasting;
        }

        /// <summary>Gives output <paramref name="output"/> of the evaluation the size described by <paramref name="bsd"/>.</summary>
        protected unsafe void setOutputSize(ExecutionContext context, int output, long* bsd) {
            var awaiter = context.Awaiter as SegmentAwaiter;
            if (awaiter == null || !(awaiter.OutputStorages[output]?.GetStorage() is ISizeSettable storage))
                return;
            var dims = new long[Math.Max(1, bsd[0])];
            for (int d = 0; d < dims.Length; d++)
                dims[d] = d < bsd[0] ? bsd[3 + d] : 1;
            var size = new Size(dims);
            storage.SetSizeInternal(size);
            context.BSDs[1 + NInputParameters + output] = size.GetBSD(true);
        }
    }
}

namespace ILNumerics.Core.Segments {

    /// <summary>
    /// The packed kernels of the segments (<see cref="DynamicKernel.Unpack(byte[])"/>), by their keys
    /// (<see cref="Segment.MakeKernelKey"/>); the host of the segment classes registers them.
    /// </summary>
    public static class SegmentKernels {

        static readonly ConcurrentDictionary<ulong, byte[]> s_kernels = new ConcurrentDictionary<ulong, byte[]>();

        public static void Register(IEnumerable<KeyValuePair<ulong, byte[]>> kernels) {
            foreach (var kernel in kernels)
                s_kernels[kernel.Key] = kernel.Value;
        }

        /// <summary>The kernel registered for <paramref name="key"/>; throws if there is none.</summary>
        public static DynamicKernel Get(ulong key) {
            if (!s_kernels.TryGetValue(key, out var packed))
                throw new KeyNotFoundException("No kernel is registered for the key " + key + ".");
            return DynamicKernel.Unpack(packed);
        }
    }
}

namespace ILNumerics.Core.Segments.Awaiter {

    using ILNumerics.Core.MemoryLayer;

    public partial class SegmentAwaiter {

        /// <summary>
        /// The argument of scalar kernel parameter <paramref name="index"/> (counted as the kernel counts: two per
        /// array, then the scalars), as set by <see cref="SetKernelArgument{T}(nint, int?)"/>.
        /// </summary>
        public unsafe T GetKernelArgument<T>(int index) where T : unmanaged {
            return *(T*)((byte*)SegmParamsBuffer + m_segment.KernelParamsOffsetsCLR[index].offset);
        }

        /// <summary>
        /// The hook of the broadcasting switch of segments whose binary operation has expensive operands: the
        /// operands could be computed by the sub segments <paramref name="left"/> and <paramref name="right"/> and
        /// combined by <paramref name="ret"/>. This runtime keeps the fused evaluation of the whole segment, which
        /// computes the same values; it returns false (the switch is not made).
        /// </summary>
        public bool AsBroadcastingBinary<TL, LPT, LRD, TR, RPT, RRD, PT, RD>(Segment left, Segment right, Segment ret,
            Span<int> leftArguments, Span<int> rightArguments, Span<int> retArguments, Span<int> reductionNodes)
            where LPT : struct where LRD : Delegate where RPT : struct where RRD : Delegate where PT : struct where RD : Delegate {
            return false;
        }
    }

    /// <summary>Pointers to the host memory of awaiter parameters, for the scalar functions of the segments.</summary>
    public static class ArrayParamExtensions {

        public static unsafe nint GetPointerForRead(this SegmentAwaiter.ArrayParam param) {
            return (param.GetStorage().GetHandlesInternal()[0] as NativeHostHandle).Pointer;
        }

        /// <summary>False if the parameter has no storage (an optional output not given).</summary>
        public static unsafe bool GetPointerForWrite(this SegmentAwaiter.ArrayParam param, out nint pointer) {
            pointer = (param?.GetStorage()?.GetHandlesInternal()?[0] as NativeHostHandle)?.Pointer ?? 0;
            return pointer != 0;
        }
    }
}
