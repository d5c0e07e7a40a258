using System;
using System.Collections.Generic;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Segments {

    /// <summary>
    /// The state of one segment evaluation, kept by its awaiter for the awaiter's lifetime: the sizes of
    /// the parameters, the device selected, the execution parameters chosen for it (vector and unroll
    /// dimension and length, split dimension) and the kernel built for it.
    /// </summary>
    public class ExecutionContext {

        static readonly ExecutionContext s_default = new ExecutionContext(null);

        /// <summary>A context bound to no awaiter, with the default settings.</summary>
        public static ExecutionContext Default => s_default;

        /// <summary>A new context for <paramref name="awaiter"/>.</summary>
        public static ExecutionContext Create(AwaiterBase awaiter) {
            return new ExecutionContext(awaiter);
        }

        protected ExecutionContext(AwaiterBase awaiter) {
            Awaiter = awaiter;
            Reset();
        }

        /// <summary>The awaiter that owns this context (null for <see cref="Default"/>).</summary>
        public AwaiterBase Awaiter { get; }

        /// <summary>Settings of the thread that started the evaluation, carried over to the threads that continue it.</summary>
        public ThreadingContext ThreadingContext { get; } = new ThreadingContext();

        /// <summary>True, if the events of this evaluation are written to the binary log.</summary>
        public bool BinloggingEnabled => ThreadingContext.ThreadBinLoggingEnabled;

        /// <summary>If true, an awaiter whose kernel is still being built runs the segment's legacy code instead of waiting.</summary>
        public bool AllowLegacyFallback { get; set; } = true;

        /// <summary>Identifies the call site of the evaluation (0: none).</summary>
        public ulong InvocationIdent { get; set; }

        /// <summary>The branch of awaiters run on the current thread that this evaluation is counted in.</summary>
        internal ExecutionBranch Branch { get; } = new ExecutionBranch();

        /// <summary>Index of the device selected to run the kernel.</summary>
        public uint? DeviceID { get; set; }

        /// <summary>The kernel being built for this evaluation.</summary>
        public IKernel BuildKernel { get; set; }

        /// <summary>Identifier of the kernel looked up last for this evaluation (see <see cref="PreparedDeviceCache"/>).</summary>
        public long LastKernelIdentifier { get; set; }

        public SpecializeFlags? SpecializeFlags { get; set; }
        public ArrayStyles ArrayStyle { get; set; }
        public int? WDim0 { get; set; }
        public long? WDim0ExecChunkLength { get; set; }
        public uint? VDim { get; set; }
        public uint? VLen { get; set; }
        public uint? UDim { get; set; }
        public uint? ULen { get; set; }
        public int? SplitDim { get; set; }

        /// <summary>Number of dimensions of the (broadcast) output.</summary>
        public uint NDims { get; set; }

        /// <summary>One node per working dimension, outermost first, as the segment's SetSize fills them.</summary>
        public IList<Node> Nodes { get; } = new List<Node>();

        /// <summary>The node of the dimension along which the work is split into work items.</summary>
        public Node SplitDimNode { get; set; } = new Node();

        /// <summary>Estimated costs of the evaluation, one per device (see <see cref="Segment"/>.GetCosts).</summary>
        public long[] DeviceCosts { get; private set; }

        /// <summary>
        /// The size descriptors of the parameters (see <see cref="Size.GetBSD"/>): slot 0 holds the number of
        /// parameters in its low and the number of inputs in its high 32 bits; inputs follow from slot 1 on,
        /// then the outputs.
        /// </summary>
        public unsafe long** BSDs => (Awaiter as SegmentAwaiter)?.BSDs;

        /// <summary>Number of parameters (inputs and outputs) that <see cref="BSDs"/> describes.</summary>
        public unsafe int GetNumberParameters() {
            return (int)((ulong)BSDs[0] & 0xFFFFFFFFUL);
        }

        /// <summary>Slot in <see cref="BSDs"/> of the first output parameter.</summary>
        public unsafe int GetFirstOutParameterIndex() {
            return (int)((ulong)BSDs[0] >> 32) + 1;
        }

        /// <summary>A copy of the size descriptor of the first output, for the log.</summary>
        public unsafe long[] GetMainOutDimensions4Logging() {
            var bsds = BSDs;
            if (bsds == null || GetFirstOutParameterIndex() > GetNumberParameters()) return null;
            long* bsd = bsds[GetFirstOutParameterIndex()];
            if (bsd == null) return null;
            var ret = new long[3 + 2 * bsd[0]];
            for (int i = 0; i < ret.Length; i++) ret[i] = bsd[i];
            return ret;
        }

        /// <summary>Returns the context to its initial state, before the owning awaiter is used again.</summary>
        public void Reset() {
            InvocationIdent = 0;
            DeviceID = null;
            BuildKernel = null;
            LastKernelIdentifier = 0;
            SpecializeFlags = Segments.SpecializeFlags.Default;
            ArrayStyle = ILNumerics.Settings.ArrayStyle;
            WDim0 = null;
            WDim0ExecChunkLength = null;
            VDim = VLen = UDim = ULen = null;
            SplitDim = null;
            NDims = 0;
            Nodes.Clear();
            SplitDimNode = new Node();
            DeviceCosts = new long[DeviceManagement.DeviceManager.GetDeviceCount()];
            Branch.Reset();
        }

        /// <summary>
        /// A working dimension of an evaluation: its index and lengths, and the ranges that the kernel
        /// runs over it.
        /// </summary>
        public class Node {
            /// <summary>Index of the dimension.</summary>
            public int Index { get; set; }
            /// <summary>Number of output elements.</summary>
            public long OutSize { get; set; }
            /// <summary>Length of the dimension that one work item walks.</summary>
            public long WorkSize { get; set; }
            /// <summary>Number of work items (global range).</summary>
            public long GRange { get; set; }
            /// <summary>Number of elements per work item (local range).</summary>
            public long LRange { get; set; }
            public bool IsScalar { get; set; }
            public bool IsBroadcasting { get; set; }
            public int NonSingletonDims { get; set; }
            /// <summary>Identifier of the expression node of the segment that this dimension belongs to.</summary>
            public int AstID { get; set; }
        }
    }

    /// <summary>
    /// Per thread settings of an evaluation: taken from the thread that starts it and put in force on
    /// each thread that continues it.
    /// </summary>
    public class ThreadingContext {

        /// <summary>True, if the events of the evaluation are logged.</summary>
        public bool ThreadBinLoggingEnabled { get; set; } = ILNumerics.Settings.ThreadBinLoggingEnabled;

        /// <summary>Puts these settings in force on the current thread.</summary>
        public void Activate() {
            ILNumerics.Settings.ThreadBinLoggingEnabled = ThreadBinLoggingEnabled;
        }

        /// <summary>Takes the settings of <paramref name="other"/>.</summary>
        public void CopyFrom(ThreadingContext other) {
            ThreadBinLoggingEnabled = other.ThreadBinLoggingEnabled;
        }
    }
}

namespace ILNumerics {

    /// <summary>
    /// The array conventions that segments follow: the kernels broadcast and reduce along the first
    /// (ILNumericsV4) or the last (numpy) dimension.
    /// </summary>
    public enum ArrayStyles {
        ILNumericsV4,
        numpy
    }
}
