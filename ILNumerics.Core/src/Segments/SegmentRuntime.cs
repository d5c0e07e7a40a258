using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Segments {

    /// <summary>
    /// The stages that an awaiter signals to its sinks, as flags of its state.
    /// </summary>
    [Flags]
    public enum SignalStates {
        SizeUpdated = 1,
        DeviceSelected = 2,
        Completed = 4,
        All = 7
    }

    /// <summary>
    /// Data registered with a sink and handed back to it with each signal.
    /// </summary>
    public class SinkParam {
        /// <summary>Index of the parameter whose storage the signal is about (negative for outputs).</summary>
        public int StorageIdx;
    }

    /// <summary>
    /// An object (storage, memory handle) whose content may still be written by a pending awaiter: its
    /// state is that awaiter, or null once the content is ready.
    /// </summary>
    public interface IStateful {

        /// <summary>The pending awaiter, retained (the caller releases it), or null if none is pending.</summary>
        AwaiterBase GetStateRetained();

        /// <summary>Sets the state to <paramref name="newValue"/> if it is <paramref name="expected"/>; returns the state found.</summary>
        AwaiterBase SetEvent(AwaiterBase newValue, AwaiterBase expected);

        void Release();
    }

    /// <summary>
    /// How a prepared execution path is used: for regular runs, or for a run that measures its costs.
    /// </summary>
    public enum CostState {
        Regular,
        EstimationPass
    }

    /// <summary>
    /// A kernel made ready to run on one device (compiled for it), shared by the awaiters that run the
    /// same kernel there. Reference counted: the last <see cref="Release"/> disposes it.
    /// </summary>
    public abstract class PreparedExecutionPath : IDisposable {

        int m_referenceCount = 1;
        protected bool m_disposed;

        protected PreparedExecutionPath(Device device, Segment segment, ExecutionContext context) {
            Device = device;
            ID = context?.LastKernelIdentifier ?? 0;
        }

        public Device Device { get; }

        /// <summary>Identifier of the kernel (see <see cref="Level1Node{TKey}.KernelIdentifier"/>).</summary>
        public long ID { get; }

        /// <summary>Source code of the kernel, kept for the log.</summary>
        public string KernelSource { get; protected internal set; }

        public CostState CostState { get; set; }

        /// <summary>Runs the kernel for <paramref name="awaiter"/>; completes the awaiter when done.</summary>
        internal abstract void Run(SegmentAwaiter awaiter);

        /// <summary>The kernel object of this path, if it is a T.</summary>
        public abstract T GetKernel<T>() where T : class;

        protected abstract void Dispose(bool manual);

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Adds a reference; false if the path was released already.</summary>
        public bool Retain() {
            int count;
            do {
                count = Volatile.Read(ref m_referenceCount);
                if (count <= 0) return false;
            } while (Interlocked.CompareExchange(ref m_referenceCount, count + 1, count) != count);
            return true;
        }

        public void Release() {
            if (Interlocked.Decrement(ref m_referenceCount) == 0) {
                Dispose();
            }
        }
    }

    /// <summary>
    /// Marks a kernel cache node whose kernel is being built.
    /// </summary>
    public sealed class KernelBuildMark : PreparedExecutionPath {

        public static readonly KernelBuildMark Instance = new KernelBuildMark();

        KernelBuildMark() : base(null, null, null) { }

        internal override void Run(SegmentAwaiter awaiter) {
            throw new InvalidOperationException("The kernel is still being built.");
        }

        public override T GetKernel<T>() { return null; }

        protected override void Dispose(bool manual) { }
    }

    /// <summary>
    /// A slot of the kernel cache. It is empty, marked as being built (<see cref="KernelBuildMark"/>) or
    /// holds the prepared path; the value is only ever set by compare and exchange.
    /// </summary>
    public class KernelCacheNode<T> where T : PreparedExecutionPath {

        T m_value;

        public KernelCacheNode(Segment segment) {
            Segment = segment;
        }

        /// <summary>The segment whose kernel this node holds.</summary>
        public Segment Segment { get; }

        /// <summary>The task that builds the kernel, once started.</summary>
        public Task Builder { get; set; }

        /// <summary>True, once the prepared path is stored.</summary>
        public bool IsReady {
            get {
                var v = Volatile.Read(ref m_value);
                return v != null && !(v is KernelBuildMark);
            }
        }

        /// <summary>Stores <paramref name="value"/> into the empty node; false if the node was not empty.</summary>
        public bool SetValue(T value) {
            return Interlocked.CompareExchange(ref m_value, value, null) == null;
        }

        /// <summary>Stores <paramref name="value"/> if the node holds <paramref name="expected"/>; false otherwise.</summary>
        public bool SetValue(T value, T expected) {
            return Interlocked.CompareExchange(ref m_value, value, expected) == expected;
        }

        /// <summary>The prepared path, retained (the caller releases it), or null if it is not ready.</summary>
        public T GetValueRetained() {
            var v = Volatile.Read(ref m_value);
            if (v == null || v is KernelBuildMark || !v.Retain()) return null;
            return v;
        }
    }

    /// <summary>
    /// A kernel cache node of the first level, identified by a key.
    /// </summary>
    public class Level1Node<TKey> : KernelCacheNode<PreparedExecutionPath> {

        public Level1Node(Segment segment, TKey kernelIdentifier) : base(segment) {
            KernelIdentifier = kernelIdentifier;
        }

        public TKey KernelIdentifier { get; }
    }

    /// <summary>
    /// The kernels prepared for a segment: one cache node per device and per set of execution parameters
    /// that the kernel code depends on.
    /// </summary>
    public class PreparedDeviceCache {

        static long s_lastIdentifier;

        readonly ConcurrentDictionary<(int level, int device, uint? vdim, uint? vlen, uint? udim, uint? ulen, int? split, int? wdim0, ArrayStyles style, SpecializeFlags? flags, uint ndims), Level1Node<long>> m_nodes
            = new ConcurrentDictionary<(int, int, uint?, uint?, uint?, uint?, int?, int?, ArrayStyles, SpecializeFlags?, uint), Level1Node<long>>();

        /// <summary>
        /// The node for the kernel of <paramref name="segment"/> on <paramref name="device"/> with the execution
        /// parameters of <paramref name="context"/>; created if <paramref name="create"/> is true, else null
        /// if there is none yet. Sets the context's <see cref="ExecutionContext.LastKernelIdentifier"/>.
        /// </summary>
        public KernelCacheNode<PreparedExecutionPath> Get(int level, ExecutionContext context, Device device, Segment segment, bool create = false) {
            var key = (level, device.Index, context.VDim, context.VLen, context.UDim, context.ULen, context.SplitDim, context.WDim0, context.ArrayStyle, context.SpecializeFlags, context.NDims);
            Level1Node<long> node;
            if (create) {
                node = m_nodes.GetOrAdd(key, k => new Level1Node<long>(segment, Interlocked.Increment(ref s_lastIdentifier)));
            } else if (!m_nodes.TryGetValue(key, out node)) {
                return null;
            }
            context.LastKernelIdentifier = node.KernelIdentifier;
            return node;
        }
    }

    /// <summary>
    /// A kernel frozen for one execution context: its code is rendered when it is created, so a build
    /// that runs later sees the code of the context it was started for.
    /// </summary>
    public class StaticKernel : IKernel {

        readonly string m_name, m_code, m_identifier;
        readonly Parameter[] m_parameters;
        readonly SpecializeFlags m_flags;

        public StaticKernel(IKernel kernel, ExecutionContext context) {
            m_name = kernel.GetName();
            m_code = kernel.GetCode(context);
            m_identifier = kernel.GetIdentifier();
            m_parameters = kernel.GetParameters()?.ToArray();
            m_flags = kernel.GetSpecializeFlags();
        }

        public string GetName() { return m_name; }
        public string GetCode(ExecutionContext context) { return m_code; }
        public string GetIdentifier() { return m_identifier; }
        public IEnumerable<Parameter> GetParameters() { return m_parameters; }
        public SpecializeFlags GetSpecializeFlags() { return m_flags; }
    }

    /// <summary>
    /// Counters of a segment.
    /// </summary>
    public class Statistics {

        /// <summary>Number of evaluations started (counted with Interlocked).</summary>
        public long RunCount;

        /// <summary>Times spent compiling kernels, in milliseconds.</summary>
        public TimeStatistics JITTimes { get; } = new TimeStatistics();

        /// <summary>Text about the last run, set by the generated segment code.</summary>
        public string LastRun { get; set; }

        /// <summary>
        /// Count, sum, minimum and maximum of a series of times.
        /// </summary>
        public class TimeStatistics {
            readonly object m_lock = new object();
            public long Count { get; private set; }
            public long Sum { get; private set; }
            public long Min { get; private set; } = long.MaxValue;
            public long Max { get; private set; } = long.MinValue;
            public double Mean => Count == 0 ? 0 : Sum / (double)Count;

            public void Update(long value) {
                lock (m_lock) {
                    Count++;
                    Sum += value;
                    if (value < Min) Min = value;
                    if (value > Max) Max = value;
                }
            }
        }
    }

    /// <summary>
    /// Where a profiler event comes from.
    /// </summary>
    public class EventSource {

        public EventSource(Segment segment, PreparedExecutionPath executionPath, long runCount, string name) {
            Segment = segment;
            ExecutionPath = executionPath;
            RunCount = runCount;
            Name = name;
        }

        public Segment Segment { get; }
        public PreparedExecutionPath ExecutionPath { get; }
        public long RunCount { get; }
        public string Name { get; }
    }

    /// <summary>
    /// Categories of profiler events.
    /// </summary>
    public enum EventCategories {
        Segment,
        Kernel,
        Memory
    }

    /// <summary>
    /// Lets a thread that runs the work of an awaiter run it under the awaiter's own settings. The lock
    /// of the calling thread (its logging setting) is given up while the returned object lives and taken
    /// back when it is disposed.
    /// </summary>
    public sealed class SegmentLock : IDisposable {

        readonly bool m_previousThreadBinLogging;

        SegmentLock(bool threadBinLogging) {
            m_previousThreadBinLogging = ILNumerics.Settings.ThreadBinLoggingEnabled;
            ILNumerics.Settings.ThreadBinLoggingEnabled = threadBinLogging;
        }

        /// <summary>Releases the caller's lock until the returned object is disposed; the work logs if <paramref name="threadBinLogging"/> is true.</summary>
        public static SegmentLock Release(bool threadBinLogging) {
            return new SegmentLock(threadBinLogging);
        }

        public void Dispose() {
            ILNumerics.Settings.ThreadBinLoggingEnabled = m_previousThreadBinLogging;
        }
    }

    /// <summary>
    /// Helpers on the registry of segments (<see cref="Segment.Instances"/>).
    /// </summary>
    public static class SegmentRegistryExtensions {

        /// <summary>Sum of the run counts of all segments in <paramref name="segments"/>.</summary>
        public static long GlobalRunCount(this ConcurrentDictionary<string, Segment> segments) {
            return segments.Values.Sum(s => Interlocked.Read(ref s.Statistics.RunCount));
        }
    }
}

namespace ILNumerics {

    using ILNumerics.Core.Segments;
    using ILNumerics.Core.Segments.Awaiter;

    /// <summary>
    /// A segment of a given API: its compiled run method is a delegate of type <typeparamref name="ApiT"/>.
    /// </summary>
    public abstract partial class Segment<ApiT> : Segment {

        protected Segment(IList<(int offset, int size, Type ktype)> kernelParamOffsetsCLR, int nInputParameters, int nOutputParameters, int nScalarVariables)
            : base(kernelParamOffsetsCLR, nInputParameters, nOutputParameters, nScalarVariables) { }

        /// <summary>The run method of the segment; the generated class sets it to its own.</summary>
        public ApiT Run { get; set; }
    }

    /// <summary>
    /// The segment of a thread on which no segment was entered (see <see cref="Segment.Last"/>): it runs
    /// nothing.
    /// </summary>
    public sealed class DummySegment : Segment {

        public DummySegment() : base(new List<(int, int, Type)>(), 0, 0, 0) { }

        public override unsafe void SetSize(long** bsds, ExecutionContext context) { }
        public override bool DetermineDevice(SegmentAwaiter awaiter) { return false; }
        public override void ScalarFunction(SegmentAwaiter awaiter) { }
        public override IKernel GetKernel(Core.DeviceManagement.Device dev, ExecutionContext context) { return null; }
        public override CLRKernelBase GetCLRKernelInstance(IKernel dkernel, ExecutionContext context) { return null; }
    }

    /// <summary>
    /// The segment that the deferred static methods (<see cref="CompletedAwaiter"/>.Run_*) count their runs
    /// with: they run the work themselves, not a kernel.
    /// </summary>
    public sealed class StaticMethodSegment : Segment {

        static StaticMethodSegment s_instance;

        /// <summary>The one instance; created (and so licence checked) on first use.</summary>
        public static StaticMethodSegment Instance {
            get {
                if (s_instance == null) {
                    Interlocked.CompareExchange(ref s_instance, new StaticMethodSegment(), null);
                }
                return s_instance;
            }
        }

        StaticMethodSegment() : base(new List<(int, int, Type)>(), 0, 0, 0) { }

        public override int ID => StaticMethodSegmentID;

        public override unsafe void SetSize(long** bsds, ExecutionContext context) { }
        public override bool DetermineDevice(SegmentAwaiter awaiter) { return false; }
        public override void ScalarFunction(SegmentAwaiter awaiter) { }
        public override IKernel GetKernel(Core.DeviceManagement.Device dev, ExecutionContext context) { return null; }
        public override CLRKernelBase GetCLRKernelInstance(IKernel dkernel, ExecutionContext context) { return null; }
    }

    /// <summary>
    /// Arguments of the segment hooks (<see cref="Segment"/> events).
    /// </summary>
    public class SegmentHookEventArgs : EventArgs {

        public SegmentHookEventArgs(ExecutionContext context, object data) {
            Context = context;
            Data = data;
        }

        /// <summary>The context of the evaluation.</summary>
        public ExecutionContext Context { get; }

        /// <summary>What the hook is about (an output storage, a device identifier, an OpenCL event ...).</summary>
        public object Data { get; }
    }

    /// <summary>
    /// Arguments of the segment hooks about a device.
    /// </summary>
    public class SegmentDeviceHookEventArgs : SegmentHookEventArgs {

        public SegmentDeviceHookEventArgs(ExecutionContext context, Core.DeviceManagement.Device device, object data) : base(context, data) {
            Device = device;
        }

        public Core.DeviceManagement.Device Device { get; }
    }

    /// <summary>
    /// Arguments of the segment hooks about a kernel: listeners may replace the kernel and change its ranges.
    /// </summary>
    public class SegmentKernelHookEventArgs : SegmentDeviceHookEventArgs {

        public SegmentKernelHookEventArgs(ExecutionContext context, Core.DeviceManagement.Device device, IKernel dynamicKernel, PreparedExecutionPath path, long? globalRange, long? localRange)
            : base(context, device, path) {
            DynamicKernel = dynamicKernel;
            ExecutionPath = path;
            GlobalRange = globalRange;
            LocalRange = localRange;
        }

        public IKernel DynamicKernel { get; set; }
        public PreparedExecutionPath ExecutionPath { get; }
        public long? GlobalRange { get; set; }
        public long? LocalRange { get; set; }
    }

    /// <summary>
    /// Arguments of the hook after the device was selected: listeners may select another device.
    /// </summary>
    public class SegmentSelectDeviceHookEventArgs : SegmentHookEventArgs {

        public SegmentSelectDeviceHookEventArgs(ExecutionContext context, ref uint deviceID) : base(context, deviceID) {
            DeviceID = deviceID;
        }

        public uint DeviceID { get; set; }
    }
}
