using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ILNumerics.Accelerator.AST;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Service;
using ILNumerics.Core.Segments;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;
using S = ILNumerics.Accelerator.Segmenter.AST;

namespace ILNumerics.Tests.Accelerator
{
    public class SegmentWriterTests
    {
        // C = A + 2 * sin(B) over double arrays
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

        static SegmentWriterResult Generate(S.BaseNode tree) =>
            new SegmentWriterService().GenerateSegmentCSharp(new SegmentWriterInput {
                SegmentAST = tree, CompilerSettings = new CompilerSettings(), SegmentNamespace = "Segments", TFM = "net10.0" });

        /// <summary>Compiles C# with Roslyn against the assemblies of the project; returns the errors.</summary>
        static IEnumerable<Diagnostic> Compile(string code, out System.Reflection.Assembly assembly)
        {
            typeof(ILMath).ToString();
            var refs = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .Select(a => MetadataReference.CreateFromFile(a.Location));
            var compilation = CSharpCompilation.Create("segment_" + Guid.NewGuid().ToString("N"), new[] { CSharpSyntaxTree.ParseText(code) }, refs,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true));
            using var stream = new MemoryStream();
            var result = compilation.Emit(stream);
            assembly = result.Success ? System.Reflection.Assembly.Load(stream.ToArray()) : null;
            return result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error);
        }

        static ExecutionContext Context(int split)
        {
            var c = ExecutionContext.Create(null);
            c.VDim = 0; c.VLen = 1; c.UDim = 0; c.ULen = 1; c.SplitDim = split; c.NDims = 2;
            c.ArrayStyle = ArrayStyles.ILNumericsV4;
            return c;
        }

        [Fact]
        public void Dump()
        {
            var r = Generate(AddSinTree());
            File.WriteAllText("/tmp/gen_addsin.cs", string.Join("\n", r.Errors) + r.ClassDefinition + r.SubsegmentDefinitions);
            File.WriteAllText("/tmp/gen_addsin_err.txt", string.Join("\n", Compile(r.ClassDefinition + r.SubsegmentDefinitions, out _)));
            var r2 = Generate(SumTree());
            File.WriteAllText("/tmp/gen_sum.cs", string.Join("\n", r2.Errors) + r2.ClassDefinition + r2.SubsegmentDefinitions);
            File.WriteAllText("/tmp/gen_sum_err.txt", string.Join("\n", Compile(r2.ClassDefinition + r2.SubsegmentDefinitions, out _)));
            foreach (var (res, name) in new[] { (r, "addsin"), (r2, "sum") }) {
                uint id = uint.Parse(System.Text.RegularExpressions.Regex.Match(res.SegmentRunFunctionFullyQualifiedName, @"\.S(\d+)\.").Groups[1].Value);
                foreach (var dt in new[] { DeviceTypes.Host, DeviceTypes.DEVICETYPE_CPU })
                foreach (var split in new[] { -1, 0 }) {
                    var k = ILNumerics.Accelerator.AST.DynamicKernel.Unpack(res.DynamicKernels[Segment.MakeKernelKey(id, dt, split)]);
                    File.WriteAllText($"/tmp/k_{name}_{dt}_{split}.txt", k.GetCode(Context(split)));
                }
            }
        }
    }
}
