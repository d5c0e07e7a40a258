using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Threading;

using RenbeRix;
using ILNumerics.Core;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;
using ExecutionContext = ILNumerics.Core.Segments.ExecutionContext;

namespace ILNumerics
{
    /// <summary>
    /// Abstract base class for all runnable segments. 
    /// </summary>
    /// <remarks>
    /// <para>
    /// Segment instances cannot be expected to be thread safe. Consequently there is a thread static <em>Last</em> property. 
    /// If no segment was entered on the current thread, a dummy segment instance is used as value.
    /// </para>
    /// </remarks>
    [SecuritySafeCritical]
    [DebuggerDisplay("{GetType().Name,nq}:{Name,nq}")]
    [LicenseProvider(typeof(RuntimeLicenseProvider))]
    public abstract class Segment
    {
        #region static members ...

        private static long s_segmentsCount = 0;

        public readonly int NInputParameters;
        public readonly int NOutputParameters;
        public readonly int NScalarVariables;

        /// <summary>
        /// Minimum number of array elements, a segment must emploit in order to enable loop unrolling
        /// </summary>
        public const int MinUnrollingLength = 4;
        /// <summary>
        /// Minimum chunk size, in elements, for work handed to threads.
        /// </summary>
        internal const int MinThreadingChunkSize = 200;

        /// <summary>
        /// Store information about address offsets and size of the kernel function parameters for CLR execution
        /// </summary>
        internal readonly IList<(int offset, int size, Type ktype)> KernelParamsOffsetsCLR;

        [ThreadStatic]
        private static Segment last_;

        protected internal static ConcurrentDictionary<string, Segment> segments_;

        public const int SetRangeSegmentID = -1;
        public const int GetRangeSegmentID = -2;
        public const int SetValueSegmentID = -3;
        public const int StaticMethodSegmentID = -4;
        /// <summary>
        /// This is int.MinValue, used as the "not yet resolved" marker for m_id. The IDs reserved
        /// for special segments are the negative values -1 to -4.
        /// </summary>
        public const int NoSegmentID = int.MinValue;



        public abstract unsafe void SetSize(long** bsds, ExecutionContext context);

        public abstract bool DetermineDevice(SegmentAwaiter awaiter);

        public abstract void ScalarFunction(SegmentAwaiter awaiter);

        public abstract IKernel GetKernel(Device dev, ExecutionContext context);

        public abstract CLRKernelBase GetCLRKernelInstance(IKernel dkernel, ExecutionContext context);

        public static ExecutionContext Default
        {
            get
            {
                return ExecutionContext.Default;
            }
        }

        public virtual int ID
        {
            get
            {
                // The ID is resolved lazily and cached. Segments whose namespace does not end in
                // ".S<digits>" get SetRangeSegmentID. Because that is not NoSegmentID, the lookup
                // runs at most once per instance.
                if (m_id == Segment.NoSegmentID)
                {
                    m_id = GetIntIdFromNamespaceOrDefault(SetRangeSegmentID);
                }
                return m_id;
            }
        }
        private int m_id = NoSegmentID;


        /// <summary>
        /// Entry point for running a segment. The default implementation does nothing and returns false.
        /// </summary>
        public virtual bool LRun(SegmentAwaiter awaiter)
        {
            return false;
        }

        /// <summary>
        /// Get the number of evaluations of all segments (they might still be enqued or executing).
        /// </summary>
        public static long RunCount
        {
            get { return Instances.GlobalRunCount(); }
        }

        /// <summary>
        /// Informs the segment about an upcoming entry to the Run method. Enables bookkeeping and profiling.
        /// </summary>
        /// <param name="profiling">If true, event logging is enabled.<para>Default = <em>false</em></para></param>
        public void EnterRun(bool profiling = false)
        {
            // Last is a thread-static value, so this records the segment only for the calling
            // thread.
            Last = this;
            // RunCount in Statistics is incremented atomically. The returned value tags the
            // profiling event, so concurrent runs get distinct numbers.
            long rc = Interlocked.Increment(ref Statistics.RunCount);
            ProfilingEnabled = profiling;
            if (profiling)
            {
                Profiler.LogEvent(new EventSource(this, null, rc, GetType().Name),
                    "EnterRun", EventCategories.Segment);
            }
        }

        /// <summary>
        /// Last initialized instance of any Segment on this thread
        /// </summary>
        public static Segment Last
        {
            get
            {
                // This is created lazily on each thread, so Last is never null on any thread.
                if (last_ == null)
                {
                    last_ = new DummySegment();
                }
                return last_;
            }
            set
            {
                last_ = value;
            }
        }

        /// <summary>
        /// All created instances of Segments
        /// </summary>
        public static ConcurrentDictionary<string, Segment> Instances
        {
            get { return segments_; }
            private set { segments_ = value; }
        }

        /// <summary>
        /// identifier for a segment. For human readability only.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Compiler output flags, depending on the value of this segment.
        /// </summary>
        public int CompilerFlags { get; protected set; }

        /// <summary>
        /// Return true, if profiling is enabled when running this segment.
        /// </summary>
        internal bool ProfilingEnabled { get; set; }

        /// <summary>
        /// Returns the full identifier string (full type name + segment name).
        /// </summary>
        public string Identifier
        {
            get
            {
                return this.GetType().FullName + ":" + Name;
            }
        }



        public int WDimsCount { get; protected set; }

        /// <summary>
        /// Cache for inactive device initialization data
        /// </summary>
        public PreparedDeviceCache PreparedDevices
        {
            get { return m_preparedDevices; }
            set { m_preparedDevices = value; }
        }
        #endregion;

        #region ctor

        public Segment(IList<(int offset, int size, Type ktype)> kernelParamOffsetsCLR, int nInputParameters, int nOutputParameters, int nScalarVariables) : this()
        {
            Name = GetType().Name;
            var id = Interlocked.Increment(ref s_segmentsCount);
            KernelParamsOffsetsCLR = kernelParamOffsetsCLR;
            NInputParameters = nInputParameters;
            NOutputParameters = nOutputParameters;
            NScalarVariables = nScalarVariables;
        }

        protected Segment(Type concreteType) : this()
        {
            determineKernelParamterInfo(concreteType, out var kernelParamOffsetsCLR, out var nInputParameters, out var nOutputParameters, out var nScalarVariables);
            Name = concreteType.Name;
            var id = Interlocked.Increment(ref s_segmentsCount);
            KernelParamsOffsetsCLR = kernelParamOffsetsCLR;
            NInputParameters = nInputParameters;
            NOutputParameters = nOutputParameters;
            NScalarVariables = nScalarVariables;
        }


        unsafe private void determineKernelParamterInfo(Type concreteType, out IList<(int offset, int size, Type ktype)> kernelParamOffsetsCLR, out int nInputParameters, out int nOutputParameters, out int nScalarVariables)
        {
            // get number of kernel parameters and their offsets
            kernelParamOffsetsCLR = new List<(int offset, int size, Type ktype)>();
            nInputParameters = 0;
            nOutputParameters = 0;
            nScalarVariables = 0;
            var genericArgs = concreteType.GetGenericArguments();
            // This throws if concreteType is not a constructed generic type. Indices into
            // genericArgs line up with argdefs because both come from the same generic definition.
            var argdefs = concreteType.GetGenericTypeDefinition().GetGenericArguments();
            // Generic arguments are consumed in a fixed order: all parameters whose definition
            // name starts with "ATIn", then all starting with "ATOut", then all starting with
            // "ST". Each loop stops at the first name that does not match, so any argument after a
            // break in this order is never counted or given an offset.
            int i = 0, offset = 0;
            while (i < argdefs.Length)
            {
                if (argdefs[i].Name.StartsWith("ATIn"))
                {
                    nInputParameters++;
                    var type = genericArgs[i];
                    // Each array parameter takes two consecutive slots: a native-sized value
                    // followed by a long pointer. On a 64-bit process that is 16 bytes per array,
                    // so two inputs end at offset 32.
                    kernelParamOffsetsCLR.Add((offset, sizeof(nint), typeof(nint)));
                    offset += sizeof(nint);
                    kernelParamOffsetsCLR.Add((offset, sizeof(long*), typeof(long*)));
                    offset += sizeof(long*);
                    ++i;
                    continue;
                }

                break;
            }
            while (i < argdefs.Length)
            {
                if (argdefs[i].Name.StartsWith("ATOut"))
                {
                    nOutputParameters++;
                    var type = genericArgs[i];
                    kernelParamOffsetsCLR.Add((offset, sizeof(nint), typeof(nint)));
                    offset += sizeof(nint);
                    kernelParamOffsetsCLR.Add((offset, sizeof(long*), typeof(long*)));
                    offset += sizeof(long*);
                    ++i;
                    continue;
                }

                break;
            }
            // Scalar slots are packed back to back without alignment padding. For example, an int
            // followed by a double gives offsets 0 and 4 relative to the scalar block, with sizes
            // 4 and 8.
            while (i < argdefs.Length && argdefs[i].Name.StartsWith("ST"))
            {
                nScalarVariables++;
                Type type = genericArgs[i];
                // A Nullable scalar is sized by its underlying type, because the unwrapped type is
                // what gets marshalled. The stored ktype is also the unwrapped type.
                if (type.Name == "Nullable`1")
                {
                    // unwrap nullable
                    type = type.GetGenericArguments()[0];
                }
                // Marshal.SizeOf throws for types that have no marshalled layout, so every ST
                // argument must be a marshalable value type.
                int size = Marshal.SizeOf(type);

                kernelParamOffsetsCLR.Add((offset, size, type));
                offset += size;
                ++i;
                continue;
            }
        }
        #endregion

        #region statistics members ...

        public Statistics Statistics { get; protected set; } = new Statistics();
        #endregion

        #region C: statistics cache
        /// <summary>
        /// storage for statistical data
        /// </summary>
        protected internal Costs[] C = new Costs[DeviceManager.GetDeviceCount()];
        protected internal struct Costs
        {
            public float[] W;
        }

        #endregion

        private PreparedDeviceCache m_preparedDevices = new PreparedDeviceCache();

        /// <summary>
        /// Validates the license when intantiating a segment.
        /// </summary>
        #region segment constructors
        public Segment()
        {
            // Every constructor chains to this one, so the license is checked each time any
            // segment is created. If validation throws, creation fails.
            LicenseManager.Validate(typeof(ILLicense));
        }

        static Segment()
        {
            // The registry is created in the static constructor so that Instances is non-null
            // before any segment exists.
            segments_ = new ConcurrentDictionary<string, Segment>();
        }
        #endregion


            #region evaluation hooks
        #region BeforeCompileKernel
        public event EventHandler<SegmentKernelHookEventArgs> BeforeCompileKernel;
        /// <summary>
        /// Invokes all registered listeners for the event, just before compiling the code for a kernel
        /// </summary>
        protected internal void OnBeforeCompileKernel(ExecutionContext context, Device device, ref IKernel dynamicKernel)
        {
            SegmentKernelHookEventArgs e = new SegmentKernelHookEventArgs(context, device, dynamicKernel, null, null, null);
            EventHandler<SegmentKernelHookEventArgs> handler;
            if ((handler = this.BeforeCompileKernel) != null)
                handler(this, e);
            // Listeners can replace the kernel through the event args. The replacement is written
            // back to the caller's ref argument.
            if (e.DynamicKernel != dynamicKernel)
                dynamicKernel = e.DynamicKernel;
        }
        #endregion

        #region AfterEnqueKernel
        public event EventHandler<SegmentHookEventArgs> AfterEnqueKernel;
        /// <summary>
        /// Invokes all registered listeners for the event, just after the kernel has been 
        /// enqued for execution.
        /// </summary>
        protected void OnAfterEnqueKernel(ExecutionContext context, IntPtr outEvent)
        {
            SegmentHookEventArgs e = new SegmentHookEventArgs(context, outEvent);
            EventHandler<SegmentHookEventArgs> handler;
            if ((handler = this.AfterEnqueKernel) != null)
                handler(this, e);
        }
        #endregion

        #region BeforeEnqueKernel
        public event EventHandler<SegmentKernelHookEventArgs> BeforeEnqueKernel;
        /// <summary>
        /// Invokes all registered listeners for the event, just before the kernel is being enqued for execution.
        /// </summary>
        protected void OnBeforeEnqueKernel(ExecutionContext context, Device device, PreparedExecutionPath path, ref long globalRange, ref long localRange)
        {
            SegmentKernelHookEventArgs e = new SegmentKernelHookEventArgs(context, device, null, path, globalRange, localRange);
            EventHandler<SegmentKernelHookEventArgs> handler;
            if ((handler = this.BeforeEnqueKernel) != null)
                handler(this, e);
            // A listener that sets a range to null results in 0, because GetValueOrDefault turns
            // null into 0.
            if (e.GlobalRange != globalRange)
                globalRange = e.GlobalRange.GetValueOrDefault();
            if (e.LocalRange != localRange)
                localRange = e.LocalRange.GetValueOrDefault();
        }
        #endregion

        #region AfterPrepareExecutionPath
        public event EventHandler<SegmentDeviceHookEventArgs> AfterPrepareExecutionPath;
        /// <summary>
        /// Invokes all registered listeners for the event, just after a kernel has been prepared (compiled) for a device
        /// </summary>
        protected void OnAfterPrepareExecutionPath(ExecutionContext context, Device device, PreparedExecutionPath prepDev)
        {
            SegmentDeviceHookEventArgs e = new SegmentDeviceHookEventArgs(context, device, prepDev);
            EventHandler<SegmentDeviceHookEventArgs> handler;
            if ((handler = this.AfterPrepareExecutionPath) != null)
                handler(this, e);
        }
        #endregion

        #region BeforePrepareKernel
        public event EventHandler<SegmentDeviceHookEventArgs> BeforePrepareKernel;
        /// <summary>
        /// Invokes all registered listeners for the event, just before a kernel is to be compiled into
        /// device code with a given device profile.
        /// </summary>
        protected void OnBeforePrepareKernel(ExecutionContext context, Device device, object deviceIdent)
        {
            SegmentDeviceHookEventArgs e = new SegmentDeviceHookEventArgs(context, device, deviceIdent);
            EventHandler<SegmentDeviceHookEventArgs> handler;
            if ((handler = this.BeforePrepareKernel) != null)
                handler(this, e);
        }
        #endregion

        #region BeforeIdentifyKernel
        public event EventHandler<SegmentDeviceHookEventArgs> BeforeIdentifyKernel;
        /// <summary>
        /// Invokes all registered listeners for the event, just before a kernel is identified by name
        /// for a given device profile.
        /// </summary>
        protected void OnBeforeIdentifyKernel(ExecutionContext context, Device device)
        {
            SegmentDeviceHookEventArgs e = new SegmentDeviceHookEventArgs(context, device, null);
            EventHandler<SegmentDeviceHookEventArgs> handler;
            if ((handler = this.BeforeIdentifyKernel) != null)
                handler(this, e);
        }
        #endregion

        #region AfterDetermineDevice
        public event EventHandler<SegmentSelectDeviceHookEventArgs> AfterDetermineDevice;
        /// <summary>
        /// Invokes all registered parties, just after the device has been determined for
        /// executing a kernel.
        /// </summary>
        protected void OnAfterDetermineDevice(ExecutionContext context, ref UInt32 deviceID)
        {
            SegmentSelectDeviceHookEventArgs e = new SegmentSelectDeviceHookEventArgs(context, ref deviceID);
            EventHandler<SegmentSelectDeviceHookEventArgs> handler;
            if ((handler = this.AfterDetermineDevice) != null)
                handler(this, e);
            // Listeners can redirect execution to a different device ID. The new ID is written
            // back to the caller.
            if (e.DeviceID != deviceID)
                deviceID = e.DeviceID;
        }
        #endregion

        #region BeforeDetermineDevice
        public event EventHandler<SegmentHookEventArgs> BeforeDetermineDevice;
        /// <summary>
        /// Invokes all registered parties, just before the device is determined for executing a 
        /// kernel.
        /// </summary>
        protected void OnBeforeDetermineDevice(ExecutionContext context, object outOrReturnStorage)
        {
            SegmentHookEventArgs e = new SegmentHookEventArgs(context, outOrReturnStorage);
            EventHandler<SegmentHookEventArgs> handler;
            if ((handler = this.BeforeDetermineDevice) != null)
                handler(this, e);
        }
        #endregion

        #region AfterSetSize
        public event EventHandler<SegmentHookEventArgs> AfterSetSize;
        /// <summary>
        /// Invokes all registered parties, just after the SetSize method has completed
        /// on a segment. 
        /// </summary>
        protected void OnAfterSetSize(ExecutionContext context )
        {
            SegmentHookEventArgs e = new SegmentHookEventArgs(context, null);
            EventHandler<SegmentHookEventArgs> handler;
            if ((handler = this.AfterSetSize) != null)
                handler(this, e);
        }
        #endregion

        #endregion
        #region utility funcs

        /// <summary>
        /// create a kernel key for caching
        /// </summary>
        public static ulong MakeKernelKey(uint sID, DeviceTypes devType, int splDim)
        {
            // Layout of the key: bits 0 to 31 hold sID, the bits from 32 hold devType, and the
            // bits from 40 hold splDim. A devType that does not fit in 8 bits, or a negative
            // splDim, overlaps the higher fields, because the values are combined with OR.
            return (ulong)sID |
                (ulong)devType << 32 |
                (ulong)splDim << 40;
        }


        /// <summary>
        /// Shortcut for getting an assembly from it's configuration as a base 64 decoded string
        /// and creating an assembly mapping it to the current AppDomain
        /// </summary>
        /// <param name="config">base 64 encoded assembly configuration string</param>
        /// <returns>assembly object</returns>
        protected static Assembly Load(string config)
        {
            // This throws FormatException for input that is not valid base 64. The decoded bytes
            // are loaded as a new assembly on every call, with no caching here.
            var bin = Convert.FromBase64String(config);
            var asm = Assembly.Load(bin);
            return asm;
        }

        #endregion

        #region member functions

        /// <summary>
        /// Check the dimensions and sizes of the arrays provided for broadcasting and calculate appropriate strides for
        /// addressing array elements in a linear fasion
        /// </summary>
        /// <param name="bsd_in_out">bsd0 (out), bsd1 (in) -> bsd_in_out[0] = max(bsd0[0], bsd1[0]), sequence descendingly from there on. Followed by storage for the stride info.</param>
        /// <param name="bsd2">bsd2 (in)</param>
        protected static void broadcasting_size(IntPtr[] bsd_in_out, IntPtr[] bsd2)
        {
            // both input arrays provide DimensionArray definitions
            int ndims = Math.Max(bsd_in_out[0].ToInt32(), bsd2[0].ToInt32());
            bsd_in_out[0] = new IntPtr(ndims);
            long lastStride = 1;
            for (int i = 0; i < ndims; ++i)
            {
                var d_i = bsd_in_out[i + 1].ToInt64();
                var d2_i = bsd2[i + 1].ToInt64();
                // check if we can handle the dimension (broadcast the arrays)
                if (d_i != d2_i && d_i != 1 && d2_i != 1)
                {
                    throw new ArgumentException("The shape of the arrays provided is not suitable for a binary " +
                        "operation with broadcasting.");
                }
                // A zero-length dimension on either side forces the result dimension to 0, even
                // when the other side is larger. For example, (0, 5) gives 0, not 5, so the
                // element count of an empty operand stays empty.
                var newDim_i = d_i == 0 || d2_i == 0 ? 0 : Math.Max(d_i, d2_i);
                bsd_in_out[i + 1] = new IntPtr(newDim_i);
                // fill stride arrays
                bsd_in_out[i + 2 * ndims + 1] = new IntPtr(lastStride);
                // increase strides for next run
                lastStride *= newDim_i;
            }
        }

        protected static IntPtr aggregating_size(IntPtr[] bsd_in_out, int dim)
        {
            // calculate dimension for aggregation.
            var ndims = bsd_in_out[0].ToInt32();
            long lastStride = 1, numel = 1;
            for (int i = 0; i < ndims; ++i)
            {
                // The reduced dimension is set to 1 before the running products use it. Its stride
                // slot is left unwritten, and it contributes a factor of 1 to the strides and
                // element count that follow. For example, dimensions (4,5) reduced along dim 0
                // give (1,5), stride 1 for dim 1, and numel 5.
                if (i == dim)
                    bsd_in_out[i + 1] = new IntPtr(1);
                else
                    bsd_in_out[i + 2 * ndims + 1] = new IntPtr(lastStride);
                lastStride *= bsd_in_out[i + 1].ToInt64();
                numel *= bsd_in_out[i + 1].ToInt64();
            }
            // The result is the element count of the reduced shape. If any other dimension is 0,
            // the count is 0.
            return new IntPtr(numel);
        }

        /// <summary>
        /// Get the costs vector for the precense of the current segment.
        /// The method is called for all available devices and for each evaluation of the segment. 
        /// The method is hence very time sensitive. Overridden methods are required to follow this 
        /// assumption.
        /// </summary>
        /// <param name="ctx">Context containing all necessary information for determining the device cost 
        /// vector</param>
        unsafe protected void GetCosts(ExecutionContext ctx)
        {
            var devices = DeviceManager.GetDevices();
            for (int i = 0; i < devices.Length; ++i)
            {
                // This reads C[i] by device index, so C must hold at least as many entries as
                // GetDevices returns. Its length was fixed from the device count when the segment
                // was created.
                var c_i = C[i];
                long r = 0;
                // Parameter indices start at 1. Indices up to nOut are weighted with the device's
                // LA factor, and the remaining ones with SA. Only the parameters after nOut are
                // skipped when their BSD is null, so every entry in the first group must be
                // non-null.
                int nOut = ctx.GetFirstOutParameterIndex();
                for (int p = 1; p <= ctx.GetNumberParameters(); ++p)
                {
                    if (p <= nOut)
                    {
                        // BSDs[p][1] is multiplied by a device factor and truncated to long. For
                        // example, 1000 times 0.5 adds 500.
                        r += (long)(ctx.BSDs[p][1] * devices[i].LA);
                        continue;
                    }
                    if (ctx.BSDs[p] != null)
                        r += (long)(ctx.BSDs[p][1] * devices[i].SA);
                }
                ctx.DeviceCosts[i] = r;
            }
        }


        internal bool IsFlexSize { get; set; }

        [SecuritySafeCritical]
        public virtual bool BroadcastingSwitch(SegmentAwaiter awaiter)
        {
            return false;
        }


        /// <summary>
        /// get the segment's id string, parsed from the namespace of the segment
        /// </summary>
        internal static string GetIdFromNamespace(Segment segment, bool parenthesize)
        {
            // Returns "??" for a null segment or a namespace that does not match.
            string sid = "??";
            if (segment != null)
            {
                string ns = segment.GetType().Namespace;
                // This capture includes the leading "S", for example "S12", whereas
                // GetIntIdFromNamespaceOrDefault captures only the digits.
                Match match = Regex.Match(ns, @"\.(S[0-9]+)$");
                if (match.Success && match.Groups.Count > 1)
                {
                    sid = match.Groups[1].Value;
                }
            }
            if (parenthesize)
                return "(" + sid + ")";
            else
                return sid == null ? "" : sid;
        }
        private int GetIntIdFromNamespaceOrDefault(int defaultVal = SetRangeSegmentID)
        {
            string ns = this.GetType().Namespace;
            Match match = Regex.Match(ns, @"\.S([0-9]+)$");
            if (match.Success && match.Groups.Count > 1)
            {
                string sid = match.Groups[1].Value;
                // The regex guarantees the captured text is only digits, but int.Parse still
                // throws OverflowException for a number larger than int.MaxValue.
                return int.Parse(sid);
            }
            return defaultVal;
        }


        #endregion
    }
}
