using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ILNumerics.Accelerator.AST;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Service;
using ILNumerics.Core.RT;
using ILNumerics.Core.Segments;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;
using S = ILNumerics.Accelerator.Segmenter.AST;

namespace ILNumerics.Tests.Accelerator
{
    /// <summary>
    /// The segment creation service (003): segmenter trees in, segment classes and packed kernels out.
    /// Segments are licence checked, so the classes are compiled here, not instantiated.
    /// </summary>
    public class SegmentWriterTests
    {
        // C = A + 2 * sin(B)
        static S.BaseNode AddSinTree() =>
            new S.RootNode(new S.ReturnArray(typeof(double),
                new S.AddNode<double>(new S.InputArray("A", typeof(double), 0),
                    new S.MultiplyNode<double>(new S.ScalarConstant(typeof(double), typeof(double), 2),
                        new S.SinNode<double>(new S.InputArray("B", typeof(double), 1))))));

        // C = sum(A, 0) + B
        static S.BaseNode SumTree() =>
            new S.RootNode(new S.ReturnArray(typeof(double),
                new S.AddNode<double>(new S.SumNode<double>(new S.InputArray("A", typeof(double), 0), 0),
                    new S.InputArray("B", typeof(double), 1))));

        internal static SegmentWriterResult Generate(S.BaseNode tree) =>
            new SegmentWriterService().GenerateSegmentCSharp(new SegmentWriterInput {
                SegmentAST = tree, CompilerSettings = CompilerSettings.Default, TFM = "net10.0" });   // with the legacy fallback

        /// <summary>Compiles C# with Roslyn against the assemblies of the project; null if there are errors.</summary>
        static byte[] Compile(string code, out string errors)
        {
            // Touching the type loads its assembly, so the reference list built below includes it.
            typeof(ILMath).ToString(); // the segments import ILMath
            // Dynamic assemblies and those without a file path cannot be read by
            // MetadataReference.CreateFromFile, so they are skipped.
            var refs = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .Select(a => MetadataReference.CreateFromFile(a.Location));
            // A fresh name for each compilation keeps the full names of loaded segments apart,
            // which the resolver in Load matches on.
            var compilation = CSharpCompilation.Create("segment_" + Guid.NewGuid().ToString("N"), new[] { CSharpSyntaxTree.ParseText(code) }, refs,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true));
            using var stream = new MemoryStream();
            var result = compilation.Emit(stream);
            // Only errors are collected, so warnings never fail a test. The string is empty when
            // the compilation succeeds, as the tests assert.
            errors = string.Join(Environment.NewLine, result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error));
            return result.Success ? stream.ToArray() : null;
        }

        /// <summary>Loads a compiled segment so that the kernels compiled against it find it by name.</summary>
        static Assembly Load(byte[] peBytes)
        {
            var assembly = Assembly.Load(peBytes);
            // An assembly loaded from bytes is not found again by name. The handler hands it out
            // for its exact full name and returns null for every other name. It stays registered
            // for the rest of the process.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name == assembly.FullName ? assembly : null;
            return assembly;
        }

        /// <summary>
        /// Example: a run function named "...S123.Segment.Run" gives 123. A name without that
        /// pattern makes uint.Parse throw.
        /// </summary>
        internal static uint SegmentID(SegmentWriterResult result) =>
            uint.Parse(System.Text.RegularExpressions.Regex.Match(result.SegmentRunFunctionFullyQualifiedName, @"\.S(\d+)\.Segment\.").Groups[1].Value);

        static ExecutionContext Context(int splitDim)
        {
            var context = ExecutionContext.Create(null);
            context.VDim = 0; context.VLen = 4; context.UDim = 0; context.ULen = 1;
            context.SplitDim = splitDim; context.NDims = 2; context.ArrayStyle = ArrayStyles.ILNumericsV4;
            return context;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SegmentClassCompilesAndKernelsUnpack(bool reduction)
        {
            var result = Generate(reduction ? SumTree() : AddSinTree());
            Assert.Empty(result.Errors);
            Assert.Equal("7.0.0.0", result.VersionAPI);
            // Two inputs, A and B, give two tags.
            Assert.Equal(new[] { "0", "1" }, result.InvocationSyntaxArgumentListTags);
            Assert.NotNull(Compile(result.ClassDefinition, out var errors));
            Assert.Equal("", errors);

            // per device kind (CLR, OpenCL CPU, OpenCL GPU) one kernel for each split dimension
            uint id = SegmentID(result);
            foreach (var devType in new[] { DeviceTypes.Host, DeviceTypes.DEVICETYPE_CPU, DeviceTypes.DEVICETYPE_GPU })
                foreach (var split in new[] { -1, 0 })
                {
                    var kernel = DynamicKernel.Unpack(result.DynamicKernels[Segment.MakeKernelKey(id, devType, split)]);
                    var code = kernel.GetCode(Context(split));
                    // The host kernel is C# and is expected with a space before its parameter
                    // list; the OpenCL kernels without one.
                    Assert.Contains(kernel.Name + (devType == DeviceTypes.Host ? " (" : "("), code);
                    // Case is ignored, so both Sin and sin match.
                    Assert.Contains(reduction ? "for (; i1 < i1End; i1++) {" : "Sin(", code, StringComparison.OrdinalIgnoreCase);
                }
        }

        /// <summary>
        /// The CLR kernel of A + 2 * sin(B), compiled by the runtime's compiler for the segment's kernel class, on
        /// 3 x 2 arrays with one work item per column (split dimension -1) and in chunks along a vector (0).
        /// </summary>
        [Fact]
        public unsafe void ClrKernelComputesTheSegment()
        {
            var result = Generate(AddSinTree());
            var peBytes = Compile(result.ClassDefinition, out _);
            var id = SegmentID(result);
            var kernelClass = Load(peBytes).GetType($"ILNumerics.Segments.S{id}.Segment+CLRKernel");
            var runDef = kernelClass.GetNestedType("RunDef");
            var baseInstance = Activator.CreateInstance(kernelClass, nonPublic: true);

            double[] a = { 1, 2, 3, 4, 5, 6 }, b = { 0.1, 0.2, 0.3, 0.4, 0.5, 0.6 }, c = new double[6];
            // BSDs of 3 x 2 arrays: dims, elements, offset, lengths, strides
            long[] bsd = { 2, 6, 0, 3, 2, 1, 3 };
            // Split -1 runs 2 work items, one per column of 3. Split 0 takes all 6 elements as one
            // vector in 3 chunks of 2, and 3 * 2 covers all 6.
            foreach (var (split, gids, wdim0Len, chunkLen) in new[] { (-1, 2, 3L, 3L), (0, 3, 6L, 2L) })
            {
                // For split 0 the same data are described as a 6 x 1 vector: lengths 6 and 1,
                // strides 1 and 6.
                long[] size = split < 0 ? bsd : new long[] { 2, 6, 0, 6, 1, 1, 6 };
                var kernel = DynamicKernel.Unpack(result.DynamicKernels[Segment.MakeKernelKey(id, DeviceTypes.Host, split)]);
                var compile = typeof(CLRKernelCompiler<>).MakeGenericType(runDef).GetMethods()
                    .Single(m => m.Name == "CompileKernel" && m.GetParameters()[0].ParameterType == typeof(DynamicKernel))
                    .MakeGenericMethod(kernelClass);
                // The segment's bytes go along so that the kernel compiled here can reference the
                // segment class.
                var run = (Delegate)compile.Invoke(null, new object[] { kernel, Context(split), kernel.Name, baseInstance, Array.Empty<string>(), new[] { peBytes } });
                // Cleared between the two runs, so that results left by the first cannot let the
                // second pass.
                Array.Clear(c);
                fixed (double* pa = a, pb = b, pc = c)
                fixed (long* ps = size)
                    for (long gid = 0; gid < gids; gid++)
                        run.DynamicInvoke(Pointer.Box(pa, typeof(double*)), Pointer.Box(ps, typeof(long*)), Pointer.Box(pb, typeof(double*)), Pointer.Box(ps, typeof(long*)),
                            Pointer.Box(pc, typeof(double*)), Pointer.Box(ps, typeof(long*)), 0L, wdim0Len, chunkLen, gid, 1L, IntPtr.Zero);
                for (int i = 0; i < 6; i++)
                    Assert.Equal(a[i] + 2 * Math.Sin(b[i]), c[i], 12);
            }
        }

        /// <summary>The CLR kernel of sum(A, 0) + B sums the columns of a 3 x 2 array A and adds the 1 x 2 array B.</summary>
        [Fact]
        public unsafe void ClrKernelComputesTheReduction()
        {
            var result = Generate(SumTree());
            var peBytes = Compile(result.ClassDefinition, out _);
            var id = SegmentID(result);
            var kernelClass = Load(peBytes).GetType($"ILNumerics.Segments.S{id}.Segment+CLRKernel");
            var kernel = DynamicKernel.Unpack(result.DynamicKernels[Segment.MakeKernelKey(id, DeviceTypes.Host, -1)]);
            var compile = typeof(CLRKernelCompiler<>).MakeGenericType(kernelClass.GetNestedType("RunDef")).GetMethods()
                .Single(m => m.Name == "CompileKernel" && m.GetParameters()[0].ParameterType == typeof(DynamicKernel))
                .MakeGenericMethod(kernelClass);
            var run = (Delegate)compile.Invoke(null, new object[] { kernel, Context(-1), kernel.Name, Activator.CreateInstance(kernelClass, nonPublic: true), Array.Empty<string>(), new[] { peBytes } });

            double[] a = { 1, 2, 3, 4, 5, 6 }, b = { 10, 20 }, c = new double[2];
            // B is 1 x 2 with stride 0 along its dimension of length 1. Its descriptor also serves
            // for the result C, which has the same shape.
            long[] bsdA = { 2, 6, 0, 3, 2, 1, 3 }, bsdB = { 2, 2, 0, 1, 2, 0, 1 };
            fixed (double* pa = a, pb = b, pc = c)
            fixed (long* sa = bsdA, sb = bsdB)
                for (long gid = 0; gid < 2; gid++)   // wdim0 = 0 has length 1 in the result: one work item per column
                    run.DynamicInvoke(Pointer.Box(pa, typeof(double*)), Pointer.Box(sa, typeof(long*)), Pointer.Box(pb, typeof(double*)), Pointer.Box(sb, typeof(long*)),
                        Pointer.Box(pc, typeof(double*)), Pointer.Box(sb, typeof(long*)), 0L, 1L, 3L, 200L, gid, 1L, IntPtr.Zero);
            // Column sums 1 + 2 + 3 and 4 + 5 + 6, plus 10 and 20, give 16 and 35.
            Assert.Equal(new[] { 16.0, 35.0 }, c);
        }

        [Fact]
        public void FeatureCheckFindsAMethodWithSeveralOverloads()
        {
            // Math.Abs has overloads for several numeric types, so a lookup by name alone is
            // ambiguous. The check must still report true.
            Assert.True(new IsFeatureSupportedByCLRCondition("System.Math", "Abs", BindingFlags.Static | BindingFlags.Public).Evaluate(null));
        }

        [Fact]
        public void UnsupportedNodeComesBackAsError()
        {
            // the core tree has no node for tan
            var result = Generate(new S.RootNode(new S.ReturnArray(typeof(double), new S.TanNode<double>(new S.InputArray("A", typeof(double), 0)))));
            // When segmenting fails, no class is produced, and the error names the node type that
            // could not be handled.
            Assert.Null(result.ClassDefinition);
            Assert.Contains(result.Errors, e => e.StartsWith("Error segmenting: ") && e.Contains("TanNode"));
        }
    }
}

namespace ILNumerics.Tests.Accelerator
{
    using ILNumerics.Accelerator.Core;

    public class InstructionCostsTests
    {
        [Fact]
        public void CostsComeFromTheEmbeddedTableAndDuplicatesAreRefused()
        {
            Assert.Equal(1, Configuration.CostsConfigured["Sin"][DeviceTypes.DEVICETYPE_GPU]);
            var file = Path.GetTempFileName();
            // The second key differs from the first only by surrounding spaces, and InitCosts must
            // refuse it as a duplicate.
            File.WriteAllText(file, "{ \"Add\": { \"DEVICETYPE_CPU\": 1 }, \" Add \": { \"DEVICETYPE_CPU\": 2 } }");
            Assert.Throws<ArgumentException>(() => Configuration.InitCosts(file));
            // The file is deleted only when the assertion passes.
            File.Delete(file);
        }
    }
}

namespace ILNumerics.Tests.Accelerator
{
    using ILNumerics.Accelerator.Segments;

    public class CodeRunnerTests
    {
        /// <summary>Snippet functions are declared as in the examples of the runner's methods: static, without access modifier.</summary>
        [Fact]
        public void SnippetFunctionsDeclaredAsInTheExamplesRun()
        {
            const string twice = "static int Twice(int x) { return 2 * x; }";
            Assert.Equal(42, CodeRunner.RunFunctionSnippet(twice, "Twice", new object[] { 21 }));
            // The same snippet goes to the static runner and to an instance method.
            Assert.Equal(42, new CodeRunner().RunSetSizeFunction(twice, "Twice", new object[] { 21 }));
        }
    }
}
