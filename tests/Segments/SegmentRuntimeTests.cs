using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ILNumerics;
using ILNumerics.Core.Global;
using ILNumerics.Core.Logging;
using ILNumerics.Core.Logging.Events;
using ILNumerics.Core.Logging.Reporting;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.StorageLayer;
using Xunit;

namespace ILNumerics.Tests.Segments
{
    /// <summary>A CPU kernel as the accelerator writes them: B = 2 * A + 1 over one working dimension.</summary>
    public class TwiceplusOneKernel : CLRKernelBase<TwiceplusOneKernel.CLRPTDef, TwiceplusOneKernel.RunDef>
    {
        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct CLRPTDef
        {
            public double* A;
            public long* BSDA;
            public double* B;
            public long* BSDB;
        }

        /// <summary>
        /// The parameters must match the compiled method's signature in order and type.
        /// </summary>
        public unsafe delegate void RunDef(double* A, long* BSDA, double* B, long* BSDB, long gid0 = 0, long localSize = 1, IntPtr localMemory = default);

        public TwiceplusOneKernel(IKernel dkernel, ExecutionContext context) : base(dkernel, context) { }

        protected TwiceplusOneKernel() : base(null) { }

        public override unsafe void BaseRun(object p)
        {
            var P = (CLRWorkItemContext)p;
            var pars = (CLRPTDef*)P.Context.SegmParamsBuffer;
            // Each work item covers LocalSize consecutive indices, and the last one is cut at
            // GlobalRange. With GlobalRange 5 and LocalSize 2, gid 2 runs only index 4, because
            // min(6, 5) = 5.
            var end = Math.Min((P.GID0 + 1) * P.Context.LocalSize, P.Context.GlobalRange);
            for (var i = P.GID0 * P.Context.LocalSize; i < end; i++)
                Run(pars->A, pars->BSDA, pars->B, pars->BSDB, i, P.Context.LocalSize, IntPtr.Zero);
            // Called once per work item. Completed is expected only after WICounter such calls.
            P.Context.WICompleted();
        }
    }

    /// <summary>Kernel source text, as a DynamicKernel renders it.</summary>
    class SourceKernel : IKernel
    {
        readonly string m_name, m_code;
        public SourceKernel(string name, string code) { m_name = name; m_code = code; }
        public string GetName() => m_name;
        public string GetCode(ExecutionContext context) => m_code;
        public string GetIdentifier() => m_name;
        public IEnumerable<Parameter> GetParameters() => Enumerable.Empty<Parameter>();
        public SpecializeFlags GetSpecializeFlags() => SpecializeFlags.Default;
    }

    public class SegmentRuntimeTests
    {
        [Fact]
        public void CreatingASegmentOrADeferredStaticMethodIsRefusedByTheLicenceCheck()
        {
            // On this machine the licence lookup itself fails (no licence, no registry); either way the check refuses.
            var e = Assert.ThrowsAny<Exception>(() => new DummySegment());
            Assert.Contains("LicenseManager.Validate", e.StackTrace);
            // Deferred static methods go through the same licence check as segment construction.
            e = Assert.ThrowsAny<Exception>(() => CompletedAwaiter.Run_0_1_0<double>(() => null, 0));
            Assert.Contains("LicenseManager.Validate", e.StackTrace);
        }

        [Fact]
        public void BinaryEventLogIsReadBackAndBuildsTheSegmentsReport()
        {
            var logger = new Logger();
            var stream = new MemoryStream();
            logger.AddListener(new BinaryWriter(stream));
            var awaiter = CompletedAwaiter.Create();
            logger.Log(new CompletedAwaiterCreatedEvent(awaiter, "plus", Profiler.GetTimestamp()));
            logger.Log(new AwaiterScalarArgumentSetEvent(awaiter) { KernelArgumentIndex = 1, TypeName = "fcomplex", Value = new fcomplex(1, 2) });
            // generated segments name a scalar's type as typeof(T).Name
            logger.Log(new AwaiterScalarArgumentSetEvent(awaiter) { KernelArgumentIndex = 2, TypeName = typeof(float).Name, Value = 2.5f });
            logger.Log(new AwaiterCachedEvent(awaiter));
            // Without the flush, the copied bytes might lack events still buffered by the
            // listener.
            logger.Flush();

            var events = Logger.Read(new MemoryStream(stream.ToArray()));
            Assert.IsType<HeaderEvent>(events.First());
            Assert.IsType<EndOfFileEvent>(events.Last());
            // Ordered by argument index, so the checks do not rely on read order.
            var scalars = events.OfType<AwaiterScalarArgumentSetEvent>().OrderBy(e => e.KernelArgumentIndex).ToList();
            Assert.Equal(new fcomplex(1, 2), scalars[0].Value);
            Assert.Equal(2.5f, scalars[1].Value);

            var report = new SegmentsBuilder(events);
            // The log carries the device names of the machine that wrote it.
            Assert.Equal(DeviceManagerNames(), report.DeviceNames);
            var run = Assert.Single(report.Awaiters[awaiter.ID]);
            Assert.Equal("plus", run.Operation);
            Assert.True(run.EndMs >= run.StartMs);
        }

        [Fact]
        public void ReportListsTheRunsOfEachSegmentWithTheSignalsTheyGot()
        {
            // The extra 1 ms drops out because the report measures times from the earliest start
            // among the events.
            long T(double ms) => (long)((ms + 1) * Profiler.FrequencyMS);
            var a1 = CompletedAwaiter.Create();
            var a2 = CompletedAwaiter.Create();
            var logger = new Logger();
            var stream = new MemoryStream();
            logger.AddListener(new BinaryWriter(stream));
            logger.Log(new CompletedAwaiterCreatedEvent(a1, "abs", T(0)) { Ticks = T(0.5) });
            logger.Log(new SegmentInstantiatedEvent { SegmentID = 5, SegmentName = "S5_plus", Ticks = T(2) });
            logger.Log(new SegmentAwaiterCreatedEvent(a2, T(2.5)) { SegmentID = 5, Ticks = T(3) });
            logger.Log(new SignalingEvent(a1, a2.ID, SignalStates.Completed) { Ticks = T(4) });
            logger.Log(new AwaiterCachedEvent(a1) { Ticks = T(6) });
            logger.Log(new AwaiterCachedEvent(a2) { Ticks = T(8) });
            logger.Flush();

            var report = new SegmentsBuilder(Logger.Read(new MemoryStream(stream.ToArray())));
            // Awaiters created outside any segment must not be gathered under an int.MinValue
            // segment key.
            Assert.DoesNotContain(int.MinValue, report.Segments.Keys);
            var run = Assert.Single(report.Segments[5].Runs);
            Assert.Equal((a2.ID, "S5_plus"), (run.ID, run.Operation));
            // The start comes from the start time given to the creation event (2.5), not its Ticks
            // (3). The end comes from the cached event at 8.
            Assert.Equal(2.5, run.StartMs, 2);
            Assert.Equal(8, run.EndMs, 2);
            Assert.Contains(run.Events, e => e is SignalingEvent s && s.AwaiterID == a1.ID);
        }

        [Fact]
        public void ReportTakesTheEventsInTheOrderOfTheirStartWhateverOrderTheyComeIn()
        {
            long T(double ms) => (long)((ms + 1) * Profiler.FrequencyMS);
            var a = CompletedAwaiter.Create();
            var logger = new Logger();
            var stream = new MemoryStream();
            logger.AddListener(new BinaryWriter(stream), enableLogging: false);
            // generated segments log the arguments before the awaiter's creation, which started earlier
            logger.Log(new AwaiterScalarArgumentSetEvent(a) { SegmentID = 5, KernelArgumentIndex = 2, TypeName = typeof(float).Name, Value = 2.5f, Ticks = T(2.7) });
            logger.Log(new SegmentAwaiterCreatedEvent(a, T(2.5)) { SegmentID = 5, Ticks = T(3) });
            logger.Log(new AwaiterCachedEvent(a) { Ticks = T(8) });
            logger.Flush();

            var events = Logger.Read(new MemoryStream(stream.ToArray()));
            // The result must not depend on the order the events come in, so both orders are
            // checked.
            foreach (var order in new[] { events, events.Reverse().ToList() })
            {
                var run = Assert.Single(new SegmentsBuilder(order).Awaiters[a.ID]);
                // The earliest start is the awaiter's creation at 2.5, even though the argument
                // event was logged first. The end is therefore 8 - 2.5 = 5.5.
                Assert.Equal(0, run.StartMs, 2);
                Assert.Equal(5.5, run.EndMs, 2);
            }
        }

        /// <summary>
        /// There is no assertion; the test passes as long as logging and flushing after Close do
        /// not throw.
        /// </summary>
        [Fact]
        public void EventsLoggedAfterCloseAreNotWrittenToTheClosedListener()
        {
            var logger = new Logger();
            var stream = new MemoryStream();
            logger.AddListener(new BinaryWriter(stream), enableLogging: false);
            logger.Close();
            logger.Log(new AwaiterCachedEvent(CompletedAwaiter.Create()));
            logger.Flush();
        }

        [Fact]
        public void CilIteratorStepsOverTheJumpTargetsOfASwitch()
        {
            // ldarg.0; switch (2 targets); ret
            var il = new byte[] { 0x02, 0x45, 2, 0, 0, 0, 1, 0, 0, 0, 2, 0, 0, 0, 0x2A }
                .Select((b, i) => new IndexedByte { IL = b, Index = i }).ToArray();
            var iter = new CILInstructionsIter<int>(il);
            var found = new List<(System.Reflection.Emit.OpCode, int, object)>();
            while (iter.MoveNext()) found.Add((iter.Current.OpCode, iter.Current.Location, iter.Current.Operand));
            // The switch reports its target count (2) as operand. The next instruction starts at 1
            // + 1 + 4 + 2 * 4 = 14, past the count and both 4-byte targets.
            Assert.Equal(new[] { (System.Reflection.Emit.OpCodes.Ldarg_0, 0, (object)null), (System.Reflection.Emit.OpCodes.Switch, 1, 2UL), (System.Reflection.Emit.OpCodes.Ret, 14, null) }, found);
        }

        static string[] DeviceManagerNames() => ILNumerics.Core.DeviceManagement.DeviceManager.GetDevices().Select(d => d.Name).ToArray();

        [Fact]
        public unsafe void CompiledCpuKernelRunsItsWorkItemsOverAnArrayOnTheHost()
        {
            const string code = @"
                public static unsafe void twiceplusone(double* A, long* bsda, double* B, long* bsdb, long gid0 = 0, long localSize = 1, IntPtr ctx = default(IntPtr)) {
                    B[bsdb[2] + gid0 * bsdb[3 + bsdb[0]]] = 2 * A[bsda[2] + gid0 * bsda[3 + bsda[0]]] + 1;
                }";
            var kernel = new TwiceplusOneKernel(new SourceKernel("twiceplusone", code), ExecutionContext.Default);
            // Four 8-byte pointers in declaration order, which is why CLRPTDef must stay
            // sequential.
            Assert.Equal(new[] { 0, 8, 16, 24 }, kernel.Offsets.Select(o => o.offset));

            var A = Storage<double>.Create(new Size(5, 1));
            for (int i = 0; i < 5; i++) A.SetValueSeq(i, i);
            var B = Storage<double>.Create(new Size(5, 1));
            var awaiter = SegmentAwaiter.Create<TwiceplusOneKernel.CLRPTDef, TwiceplusOneKernel.RunDef>(null, ExecutionContext.Default);
            *(TwiceplusOneKernel.CLRPTDef*)awaiter.SegmParamsBuffer = new TwiceplusOneKernel.CLRPTDef
            {
                A = (double*)A.Handles[0].Pointer, BSDA = A.S.GetBSD(),
                B = (double*)B.Handles[0].Pointer, BSDB = B.S.GetBSD()
            };
            awaiter.GlobalRange = 5;
            awaiter.LocalSize = 2;
            // This is the number of work items, ceil(5 / 2) = 3. The awaiter counts down from it.
            awaiter.WICounter = 3;
            for (long gid = 0; gid < 3; gid++)
                kernel.BaseRun(new CLRWorkItemContext { GID0 = gid, Context = awaiter });

            Assert.True(awaiter.Completed);
            Assert.Equal(new[] { 1.0, 3, 5, 7, 9 }, Enumerable.Range(0, 5).Select(i => B.GetValue(i)));
        }

        [Fact]
        public void KernelThatDoesNotCompileIsReportedWithItsErrors()
        {
            var cwd = Directory.GetCurrentDirectory();
            var dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // The compiler's error file lands in the current directory, so it is moved into a
                // fresh temporary one.
                Directory.SetCurrentDirectory(dir);
                var e = Assert.Throws<ArgumentException>(() => new TwiceplusOneKernel(new SourceKernel("twiceplusone", "public static void twiceplusone( {"), ExecutionContext.Default));
                Assert.Contains("CS", e.Message);
                Assert.Single(Directory.GetFiles(dir, "CLRKernelCompilerError_*.txt"));
            }
            finally
            {
                // The current directory is process-wide, so it is restored before the temporary
                // directory is deleted.
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void KernelCacheKeepsTheKernelsOfEachNumberOfDimensionsApart()
        {
            // the kernels are specialised on the number of dimensions (the size descriptors they take)
            var cache = new PreparedDeviceCache();
            var device = ILNumerics.Core.DeviceManagement.DeviceManager.GetDevice(0);
            ExecutionContext Context(uint nDims)
            {
                var context = ExecutionContext.Create(null);
                context.SplitDim = -1; context.WDim0 = 0; context.NDims = nDims;
                return context;
            }
            var twoDims = cache.Get(0, Context(2), device, null, create: true);
            // A lookup without create must find the instance made for the same number of
            // dimensions.
            Assert.Same(twoDims, cache.Get(0, Context(2), device, null));
            Assert.NotSame(twoDims, cache.Get(0, Context(3), device, null, create: true));
        }

        [Fact]
        public unsafe void SizeDescriptorKeepsBroadcastStridesUntilStridesAreUpdated()
        {
            var size = new Size(4, 1, 3);
            long* bsd = size.GetBSD();
            // The layout is nDims, element count, offset, the three lengths, then the strides. The
            // singleton dimension gets stride 4, which is the product of the lengths before it.
            Assert.Equal(new long[] { 3, 12, 0, 4, 1, 3, 1, 4, 4 }, Enumerable.Range(0, 9).Select(i => bsd[i]));
            // This sets the stride of the singleton dimension to 0 in the size's own descriptor,
            // so the cached descriptor keeps that 0.
            Helper.BC_configureFinalize(bsd, 0);
            Assert.Equal(0, size.GetBSD()[3 + 3 + 1]);
            // Only a request with updateStrides recomputes the strides and brings back 4.
            Assert.Equal(4, size.GetBSD(updateStrides: true)[3 + 3 + 1]);
        }
    }
}
