/*
 * Tests OpenCL device handling on pocl's CPU device: how devices are listed and what they report,
 * contexts made by device kind, hand-written and generated kernels run over device buffers, build
 * failures, and copying and filling buffers. Every test gets its device through PoclCpu. Device
 * buffers are filled and read back through the device's one CommandQueue. Buffers that a test
 * keeps using are retained after creation and released at its end. RunSegment runs the segment
 * generator's kernels the way the runtime does, shape by shape through one PreparedDeviceCache.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ILNumerics.Accelerator.AST;
using ILNumerics.Core.DeviceManagement;
using ILNumerics.Core.MemoryLayer;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Segments.Awaiter;
using ILNumerics.Core.Segments.OpenCL;
using ILNumerics.Core.StorageLayer;
using ILNumerics.Tests.Accelerator;
using Xunit;
using Buffer = ILNumerics.Core.Segments.OpenCL.Buffer;
using ExecutionContext = ILNumerics.Core.Segments.ExecutionContext;
using S = ILNumerics.Accelerator.Segmenter.AST;

namespace ILNumerics.Tests.OpenCL
{
    /// <summary>
    /// pocl compiles kernels with LLVM inside the process. LLVM's signal handlers delete the compiler's temporary files
    /// when another thread raises a NullReferenceException (a SIGSEGV that the runtime handles), which fails the build:
    /// the OpenCL tests run apart from the others.
    /// </summary>
    [CollectionDefinition(nameof(OpenCLDeviceTests), DisableParallelization = true)]
    public class OpenCLCollection { }

    /// <summary>
    /// The OpenCL devices on pocl's CPU platform (Debian's pocl-opencl-icd, which .ci/run installs).
    /// </summary>
    [Collection(nameof(OpenCLDeviceTests))]
    public class OpenCLDeviceTests
    {
        /// <summary>
        /// Each work item computes one element, B[i] = 2 * A[i] + c. With A = 0..4 and c = 0.5 this
        /// gives 0.5, 2.5, 4.5, 6.5, 8.5, the values checked in the kernel test.
        /// </summary>
        const string Source = @"
            __kernel void twiceplusone(__global const double* A, __global double* B, double c) {
                size_t i = get_global_id(0);
                B[i] = 2 * A[i] + c;
            }";

        /// <summary>
        /// Takes the first CLCPUDevice whose platform name starts with pocl's name. It throws with
        /// the install hint instead of returning null, so a machine without pocl fails with that
        /// message and not with a NullReferenceException later.
        /// </summary>
        static CLCPUDevice PoclCpu() =>
            DeviceManager.GetDevices().OfType<CLCPUDevice>().FirstOrDefault(d => d.Platform.Name.StartsWith("Portable Computing Language"))
            ?? throw new InvalidOperationException("pocl's CPU platform was not found: .ci/run installs ocl-icd-libopencl1 and pocl-opencl-icd.");

        [Fact]
        public void DeviceManagerListsThePoclCpuDeviceAfterTheHostWithItsProperties()
        {
            var devices = DeviceManager.GetDevices();
            // The host device is always listed first, so the OpenCL devices come after it.
            Assert.IsType<HostDevice>(devices[0]);
            var cpu = PoclCpu();
            // A device's Index is its position in the list that GetDevices returns.
            Assert.Equal(cpu, devices[cpu.Index]);
            Assert.Contains(Platform.GetPlatforms(), p => p.ID == cpu.Platform.ID);
            // DeviceType is a set of flags: masking it keeps only the CPU bit, so other flags on
            // the device don't fail the check.
            Assert.Equal(DeviceTypes.CPU, cpu.DeviceType & DeviceTypes.CPU);
            Assert.True(cpu.IsTypeOf(DeviceTypes.CPU));
            Assert.False(cpu.IsTypeOf(DeviceTypes.GPU));
            Assert.True(cpu.IsAvailable);
            Assert.True(cpu.MaxComputeUnits > 0);
            Assert.True(cpu.Version >= 120, cpu.ToString());
            Assert.Contains(cpu.Name, cpu.ToString());
            Assert.Contains(cpu, cpu.Context.Devices);
            Assert.Equal(cpu.Platform.ID, cpu.Context.Platform.ID);
            // pocl profiles host queues (the property of host queues, not of on-device queues)
            Assert.True(cpu.IsProfilingSupported);
            // SVM: only the capability asked for counts
            var caps = cpu.GetDeviceInfo(DeviceInfos.SVM_CAPABILITIES, (p, i) => (SVMCapabilities)Marshal.ReadInt64(p));
            // The raw capability word from the device info, read as a 64-bit value, must agree
            // with SupportsSVM for each single flag of the enum.
            foreach (SVMCapabilities c in Enum.GetValues<SVMCapabilities>())
                Assert.Equal((caps & c) != 0, cpu.SupportsSVM(c));
        }

        [Fact]
        public void ContextCreateTakesOnlyTheDevicesOfTheKindAskedFor()
        {
            var platform = PoclCpu().Platform;
            using (var context = Context.Create(DeviceTypes.CPU, platform))
                Assert.All(context.Devices, d => Assert.True(d.IsTypeOf(DeviceTypes.CPU)));
            // The CPU platform has no GPU device, so asking for a GPU context throws.
            Assert.Throws<ArgumentException>(() => Context.Create(DeviceTypes.GPU, platform));
        }

        [Fact]
        public unsafe void KernelBuiltFromSourceRunsOverABufferCopiedFromHostMemory()
        {
            var cpu = PoclCpu();
            var program = new Program(cpu.Context, new[] { Source }, "twiceplusone");
            program.Build("", new CLDevice[] { cpu });
            var kernel = program.GetKernel();
            // B gets a handles array, which lets the host later reach the memory that the device
            // wrote into through handlesB[0].Pointer.
            var A = (Buffer)cpu.New<double>(5);
            A.Retain();
            var handlesB = CountableArray.Create();
            var B = (Buffer)cpu.New<double>(5, handlesB, PoolSizePolicy.Regular);
            var queue = cpu.CommandQueue;
            Buffer.ReleaseState(queue.EnqueueWriteBuffer(A, new double[] { 0, 1, 2, 3, 4 }));
            kernel.SetArgument(0, A);
            kernel.SetArgument(1, B);
            double c = 0.5;
            kernel.SetArgument(2, (IntPtr)(&c), sizeof(double));

            // the awaiter completes from OpenCL's event callback
            var awaiter = SegmentAwaiter.Create<byte, Func<byte>>(null, ExecutionContext.Default);
            awaiter.Retain(); // keeps the completed awaiter out of the cache while the test looks at it
            IntPtr evnt;
            // One dimension with 5 work items, one per element. The call writes the completion
            // event into evnt, which the awaiter is then attached to.
            queue.Enqueue1DRangeKernel(kernel, 5, 0, null, 0, &evnt);
            awaiter.Site(evnt, false);
            // Waits at most 10 seconds for the event callback to complete the awaiter, so a hang
            // fails the test instead of blocking it.
            Assert.True(SpinWait.SpinUntil(() => awaiter.Completed, 10000));
            awaiter.Release();

            // the host takes the memory that the CPU device wrote into
            DeviceManager.GetDevice(0).EnsureBuffer(handlesB);
            Assert.Equal(new[] { 0.5, 2.5, 4.5, 6.5, 8.5 }, new Span<double>((void*)handlesB[0].Pointer, 5).ToArray());
            kernel.Release();
            program.Dispose();
            A.Release(); handlesB.Release();
        }

        /// <summary>
        /// The segment generator's OpenCL CPU kernels of float A.*B + s (s = 0.5) and double abs(A) - B*2 on 3x4, 2x2x3 and 7x1
        /// arrays one after the other through one kernel cache, as the runtime runs them: the context as the segment's SetSize
        /// fills it, the ranges of the device selection, the kernel built as prepareDevice builds it, the arguments as CLExecPath
        /// sets them.
        /// </summary>
        [Fact]
        public void SegmentKernelsRunWithTheRangesOfTheRuntimeOnArraysOfEachShape()
        {
            // Twelve values are enough for every shape that RunSegment uses: 3x4 and 2x2x3 have 12
            // elements, 7x1 has 7.
            var a = new[] { 1, -2, 3, 1.5, 4, -1, 2, 2.5, -3, 10, 0, -0.25 };
            var b = new[] { 2, 3, -1, 4, 0.25, 7, -5, 1, 1.5, 0.75, 7, 8 };
            // Expected for A.*B + s: 1*2 + 0.5 = 2.5 and -2*3 + 0.5 = -5.5, and so on.
            RunSegment(new S.AddNode<float>(new S.MultiplyNode<float>(new S.InputArray("A", typeof(float), 0), new S.InputArray("B", typeof(float), 1)),
                    new S.ScalarVariable("s", typeof(float), typeof(float), 2)),
                a.Select(x => (float)x).ToArray(), b.Select(x => (float)x).ToArray(), 0.5f, new[] { 2.5f, -5.5f, -2.5f, 6.5f, 1.5f, -6.5f, -9.5f, 3, -4, 8, 0.5f, -1.5f });
            // Expected for abs(A) - B*2: abs(1) - 4 = -3 and abs(-2) - 6 = -4, and so on.
            RunSegment(new S.SubtractNode<double>(new S.AbsNode<double>(new S.InputArray("A", typeof(double), 0)),
                    new S.MultiplyNode<double>(new S.InputArray("B", typeof(double), 1), new S.ScalarConstant(typeof(double), typeof(double), 2))),
                a, b, null, new[] { -3, -4, 5, -6.5, 3.5, -13, 12, 0.5, 0, 8.5, -14, -15.75 });
        }

        /// <summary>The OpenCL CPU kernel of A + B on byte arrays takes the elements as OpenCL's uchar.</summary>
        [Fact]
        public void SegmentKernelsRunOnByteArrays()
        {
            var a = Enumerable.Range(0, 12).Select(i => (byte)(i * 20)).ToArray();
            var b = Enumerable.Range(0, 12).Select(i => (byte)(i + 1)).ToArray();
            // The largest sum is 220 + 12 = 232, so the Math.Min limit of 255 never applies to
            // these inputs.
            RunSegment(new S.AddNode<byte>(new S.InputArray("A", typeof(byte), 0), new S.InputArray("B", typeof(byte), 1)),
                a, b, null, a.Zip(b, (x, y) => (byte)Math.Min(x + y, 255)).ToArray());
        }

        /// <summary>
        /// Generates the segment once, then for each shape fills an execution context, takes the
        /// kernel from the cache or builds it, sets the arguments, runs the kernel and compares the
        /// output with the first n expected values.
        /// </summary>
        static unsafe void RunSegment<T>(S.BaseNode expression, T[] a, T[] b, T? s, T[] expected) where T : unmanaged
        {
            var cpu = PoclCpu();
            var result = SegmentWriterTests.Generate(new S.RootNode(new S.ReturnArray(typeof(T), expression)));
            var cache = new PreparedDeviceCache();
            foreach (var dims in new[] { new long[] { 3, 4 }, new long[] { 2, 2, 3 }, new long[] { 7, 1 } })
            {
                var size = new Size(dims);
                int n = (int)size.NumberOfElements, arg = 0;
                var context = ExecutionContext.Create(null);
                context.NDims = (uint)dims.Length; context.WDim0 = 0; context.DeviceID = (uint)cpu.Index;
                // The split node covers the first dimension. GRange is the number of columns: 3x4
                // gives 4, 2x2x3 gives 6, 7x1 gives 1.
                context.SplitDimNode = new ExecutionContext.Node { WorkSize = dims[0], GRange = n / dims[0] };
                // SplitDim is 0 only when exactly one dimension differs from 1 (7x1). Otherwise it
                // is -1 (3x4 and 2x2x3). It is part of the key that picks the kernel.
                context.SplitDim = dims.Count(d => d != 1) == 1 ? 0 : -1;
                cpu.DetermineExecutionParameters<T, Action>(null, context);
                long chunk = Segment<Action>.SetRanges(context);

                // If the node is not ready yet, the kernel is unpacked, built and stored in it. If
                // it is ready, the stored path is used as it is.
                var node = cache.Get(0, context, cpu, null, create: true);
                if (!node.IsReady)
                {
                    var kernel = new StaticKernel(DynamicKernel.Unpack(result.DynamicKernels[
                        Segment.MakeKernelKey(SegmentWriterTests.SegmentID(result), cpu.DeviceType, context.SplitDim.Value)]), context);
                    var program = new Program(cpu.Context, new[] { kernel.GetCode(null) }, kernel.GetName());
                    program.Build("", new CLDevice[] { cpu });
                    node.SetValue(new CLExecPath(cpu, null, cpu.CommandQueue, program, context));
                }
                var path = node.GetValueRetained();
                var k = path.GetKernel<Kernel>();
                // Buffers in order A, B and result. Each buffer argument is followed by its size
                // descriptor.
                var buffers = new[] { (Buffer)cpu.New<T>((ulong)n), (Buffer)cpu.New<T>((ulong)n), (Buffer)cpu.New<T>((ulong)n) };
                foreach (var (buffer, values) in new[] { (buffers[0], a), (buffers[1], b) })
                    Buffer.ReleaseState(cpu.CommandQueue.EnqueueWriteBuffer(buffer, values, size: (uint)(n * sizeof(T))));
                foreach (var buffer in buffers)
                {
                    buffer.Retain();
                    k.SetArgument((uint)arg++, buffer);
                    // The descriptor holds 3 + 2 * ndims longs: 7 for two dimensions, 9 for three.
                    k.SetArgument((uint)arg++, (IntPtr)size.GetBSD(false), (3 + dims.Length * 2) * sizeof(long));
                }
                // Passes the address of the function's own copy of the value, with its size, as
                // the next argument.
                void Set<U>(U value) where U : unmanaged => k.SetArgument((uint)arg++, (IntPtr)(&value), sizeof(U));
                // The scalar s comes before the three range arguments, and only kernels that take
                // one get it.
                if (s.HasValue) Set(s.Value);
                Set(0L); Set(dims[0]); Set(chunk); // wdim0, its length, the chunk length
                // Launches GRange work items in groups of LRange, the ranges that SetRanges
                // computed.
                cpu.CommandQueue.Enqueue1DRangeKernel(k, context.SplitDimNode.GRange, context.SplitDimNode.LRange, null, 0, null);
                var c = new T[n];
                Buffer.ReleaseState(cpu.CommandQueue.EnqueueReadBuffer(buffers[2], c, size: (uint)(n * sizeof(T))));
                // Take(n) because expected holds 12 values while 7x1 writes only 7.
                Assert.Equal(expected.Take(n), c);
                k.Release(); path.Release();
                foreach (var buffer in buffers) buffer.Release();
            }
        }

        [Fact]
        public void AKernelThatFailsToBuildRaisesTheArgumentExceptionWithTheCompilerLog()
        {
            var cpu = PoclCpu();
            // X is never declared, so the build fails.
            var program = new Program(cpu.Context, new[] { Source.Replace("2 * A[i]", "2 * X[i]") }, "twiceplusone");
            var ex = Assert.Throws<ArgumentException>(() => program.Build("", new CLDevice[] { cpu }));
            Assert.StartsWith("-11:", ex.Message); // CL_BUILD_PROGRAM_FAILURE
            // The device log names the undeclared identifier.
            Assert.Contains("X", program.GetDeviceLog(cpu));
            // Asking for a kernel after a failed build throws as well.
            Assert.Throws<ArgumentException>(() => program.GetKernel());
            program.Dispose();
        }

        [Fact]
        public void CopyOnTheCpuDeviceCopiesAtOnceOrAfterThePendingWriterOfTheTarget()
        {
            var cpu = PoclCpu();
            var src = (Buffer)cpu.New<double>(3);
            var dst = (Buffer)cpu.New<double>(3);
            src.Retain(); dst.Retain();
            var result = new double[3];
            Buffer.ReleaseState(cpu.CommandQueue.EnqueueWriteBuffer(src, new double[] { 1, 2, 3 }));
            // 24 bytes from offset 0 are the three doubles.
            cpu.Copy(src, dst, IntPtr.Zero, (IntPtr)24);
            Buffer.ReleaseState(cpu.CommandQueue.EnqueueReadBuffer(dst, result));
            Assert.Equal(new double[] { 1, 2, 3 }, result);

            // a writer of the target that has not completed yet: the copy takes over the target's state and waits for it
            Buffer.ReleaseState(cpu.CommandQueue.EnqueueWriteBuffer(src, new double[] { 4, 5, 6 }));
            var writer = SegmentAwaiter.Create<byte, Func<byte>>(null, ExecutionContext.Default);
            // Puts an incomplete writer on dst, so the next copy has to wait for it.
            dst.SetEvent(writer, null);
            cpu.Copy(src, dst, IntPtr.Zero, (IntPtr)24);
            Assert.IsType<CopyAwaiter>(dst.State);
            writer.SetComplete();
            // Completing the writer lets the copy run, which clears dst's state. The wait is
            // bounded at 10 seconds.
            Assert.True(SpinWait.SpinUntil(() => dst.State == null, 10000));
            Buffer.ReleaseState(cpu.CommandQueue.EnqueueReadBuffer(dst, result));
            Assert.Equal(new double[] { 4, 5, 6 }, result);

            // Fills the 24 bytes of dst with the double 7.0.
            Buffer.ReleaseState(cpu.CommandQueue.EnqueueFillBuffer(dst, 7.0, 0, (IntPtr)24));
            Buffer.ReleaseState(cpu.CommandQueue.EnqueueReadBuffer(dst, result));
            Assert.Equal(new double[] { 7, 7, 7 }, result);
            src.Release(); dst.Release();
        }
    }
}
