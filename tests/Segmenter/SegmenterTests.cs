using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Segmenter.AST;
using ILNumerics.Accelerator.WCF;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using SegmentService;
using Xunit;

namespace ILNumerics.Tests.Segmenter
{
    /// <summary>For these tests only: a segment creation service that answers every segment with two errors.</summary>
    sealed class RefusingService : ISegmentCreationService
    {
        /// <summary>
        /// Every request is answered with the same two errors and nothing else.
        /// </summary>
        public SegmentWriterResult GenerateSegmentCSharp(SegmentWriterInput input) =>
            new SegmentWriterResult { Errors = new List<string> { "first error", "second error" } };
    }

    public class SegmenterTests
    {
        /// <summary>
        /// Two array statements, so two segments.
        /// </summary>
        const string Compute = @"using ILNumerics;
using static ILNumerics.ILMath;

namespace Demo {
    public static class Compute {
        public static RetArray<double> Run(InArray<double> A, InArray<double> B) {
            Array<double> C = A + 2 * cos(B);
            return C * B - A;
        }
    }
}
";
        /// <summary>
        /// No ILNumerics arrays, so there is nothing to segment.
        /// </summary>
        const string Plain = @"namespace Demo {
    public static class Plain {
        public static double Twice(double x) { return 2 * x; }
    }
}
";

        /// <summary>
        /// The runtime's own assemblies, used both by the segmenter and by the compilations below.
        /// </summary>
        static readonly string[] s_references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator);

        /// <summary>Writes the files to a new project folder and segments them through the service stand-in.</summary>
        static List<OutputDescription> Segment(ISegmentCreationService service, string baseDirSuffix, params (string path, string code)[] files)
        {
            // A fresh folder for every call, so tests never share files.
            string dir = Path.Combine(Path.GetTempPath(), "segmenter-" + Guid.NewGuid().ToString("N"));
            foreach (var (path, code) in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, path)));
                File.WriteAllText(Path.Combine(dir, path), code);
            }
            // baseDirSuffix lets a test pass the base folder with or without a trailing separator.
            var segmenter = new CSharpSegmenter(s_references, files.Select(f => f.path).ToList(), dir + baseDirSuffix, new[] { "NET" },
                Path.Combine(dir, "obj", "Debug", "net10.0"), assemblyName: "Demo");
            // The host lives only as long as Process.
            using var host = new SegmentServiceHost(0, service);
            // Sorted by input path so that results come in a fixed order.
            return segmenter.Process(host.Uri.ToString()).OrderBy(o => o.InputFilePath).ToList();
        }

        /// <summary>The segment tree below its root and return nodes, e.g. "Add(A,Multiply(2,Cos(B)))".</summary>
        static string Shape(BaseNode node)
        {
            // The root and return nodes only wrap the expression.
            if (node is RootNode || node is ReturnArray) return Shape(node.Children.Single());
            if (node is InputArray || node is ScalarNode) return node.Name;
            return node.Name + "(" + string.Join(",", node.Children.Select(Shape)) + ")";
        }

        /// <summary>Compiles the files as the build does, each rewritten one with its segment definitions, and returns the errors.</summary>
        static IEnumerable<Diagnostic> CompileErrors(IEnumerable<OutputDescription> outputs)
        {
            // Only modified files get their segment definitions appended.
            var trees = outputs.Select(o => CSharpSyntaxTree.ParseText(o.IsModified ? o.Optimized + o.SegmentsDefinitions : o.Optimized));
            var compilation = CSharpCompilation.Create("Demo", trees, s_references.Select(r => MetadataReference.CreateFromFile(r)),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, allowUnsafe: true));
            // Warnings are ignored.
            return compilation.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error);
        }

        [Fact]
        public void ProcessReplacesArrayExpressionsByTheGeneratedSegments()
        {
            // The base folder ends in a separator; the file under obj/ is one that the build writes and is left alone.
            var outputs = Segment(null, "/", ("Compute.cs", Compute), ("Plain.cs", Plain), ("obj/Debug/net10.0/Gen.cs", Compute.Replace("Demo", "Gen")));
            var compute = outputs.Single(o => o.InputFilePath == "Compute.cs");

            // Sorted so that the assert does not depend on the order of the segments.
            Assert.Equal(new[] { "Add(A,Multiply(2,Cos(B)))", "Subtract(Multiply(C,B),A)" }, compute.Segments.Select(s => Shape(s.SegmentAST)).OrderBy(s => s));
            // Spaces are removed so that the patterns do not depend on formatting; \d+ accepts any
            // segment number.
            string code = compute.Optimized.Replace(" ", "");
            Assert.Matches(@"SegmentTypeExtensions\.Assign\(refC,ILNumerics\.@_Demo\.S\d+\.Segment\.Instance\.Run\(A,2,B,ILNumerics\.@_Demo1\.AssemblyFile\.Ident\|1,null\)\);", code);
            Assert.Matches(@"returnILNumerics\.@_Demo\.S\d+\.Segment\.Instance\.Run\(C,B,A,ILNumerics\.@_Demo1\.AssemblyFile\.Ident\|2,null\);", code);
            Assert.Contains("class Segment", compute.SegmentsDefinitions);
            Assert.True(compute.IsModified);
            // The rewritten file goes to the intermediate folder as Compute.i.cs.
            Assert.EndsWith(Path.Combine("obj", "Debug", "net10.0", "Compute.i.cs"), compute.OutputFilePath);

            Assert.All(outputs.Where(o => o != compute), o => Assert.False(o.IsModified));
            Assert.All(outputs.Where(o => o != compute), o => Assert.Empty(o.Segments));
            // The rewritten project must still compile.
            Assert.Empty(CompileErrors(outputs));
        }

        /// <summary>
        /// A null shape means no segment is made for the expression. For A * B == A only the
        /// product becomes one.
        /// </summary>
        [Theory]
        [InlineData("A - B / A", "Subtract(A,Divide(B,A))")]
        [InlineData("-A * s", "Multiply(Negate(A),s)")]
        [InlineData("abs(A) + sqrt(B)", "Add(Abs(A),Sqrt(B))")]
        [InlineData("pow(exp(A), B)", "Pow(Exp(A),B)")]
        [InlineData("sum(A, 1) * 2", "Multiply(Sum(A),2)")]
        [InlineData("A * B == A", "Multiply(A,B)")]
        [InlineData("max(A, B)", null)]
        [InlineData("sum(A)", null)]
        [InlineData("s * s + 1", null)]
        public void OperatorsAndLibraryFunctionsBecomeSegmentNodes(string expression, string shape)
        {
            var output = Segment(null, "", ("F.cs", "using ILNumerics; using static ILNumerics.ILMath; static class F { " +
                "static object Run(InArray<double> A, InArray<double> B, double s) { return " + expression + "; } }")).Single();

            // At most one segment; SingleOrDefault gives null when there is none.
            Assert.Equal(shape, output.Segments.Select(s => Shape(s.SegmentAST)).SingleOrDefault());
            Assert.Empty(output.Errors.Trim());
        }

        [Fact]
        public void IndexingAndSetValueRunThroughTheBuiltInSegments()
        {
            var outputs = Segment(null, "", ("Index.cs", @"using ILNumerics;
static class Index {
    public static double[] Run() {
        Array<double> A = ILMath.zeros(3, 1), B = 1;
        long i = 1;
        A[0] = 5;
        A[i] = A[0];
        A.SetValue(7, 2);
        return new[] { A.GetValue(0), A.GetValue(1), A.GetValue(2), B.GetValue(0) };
    }
}"));
            string code = outputs.Single().Optimized.Replace(" ", "");
            // The getter's call is folded back to A[0], so the setter's arguments can be matched
            // as written in the source.
            Assert.Contains("SR1.Instance.Run(A[0],A,_params<long>.Get(i),null,invocCount:", code.Replace("ILNumerics.Core.Segments.BuiltIn.GR1.Instance.Run(A,_params<long>.Get(0),null)", "A[0]"));
            // The 7 is cast to double and wrapped as an array before it is set.
            Assert.Contains("SR1.Instance.Run((ILNumerics.RetArray<double>)((double)(7)),A,_params<long>.Get(2),null,invocCount:", code);

            var trees = outputs.Select(o => CSharpSyntaxTree.ParseText(o.Optimized + o.SegmentsDefinitions));
            var compilation = CSharpCompilation.Create("Index", trees, s_references.Select(r => MetadataReference.CreateFromFile(r)),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using var image = new MemoryStream();
            // Emitted to memory and run: A[0] = 5, A[1] copies it, A[2] = 7, and B is the scalar
            // 1.
            var emitted = compilation.Emit(image);
            Assert.True(emitted.Success, string.Join("\n", emitted.Diagnostics) + code);
            var run = System.Reflection.Assembly.Load(image.ToArray()).GetType("Index").GetMethod("Run");
            Assert.Equal(new[] { 5.0, 5.0, 7.0, 1.0 }, (double[])run.Invoke(null, null));
        }

        [Fact]
        public void ServiceErrorsLeaveTheExpressionAsItIs()
        {
            var output = Segment(new RefusingService(), "", ("F.cs", "using ILNumerics; static class F { static RetArray<double> Run(InArray<double> A) { return A + A; } }")).Single();

            Assert.Contains("return A + A;", output.Optimized);
            Assert.False(output.IsModified);
            // The errors are joined in order, one per line.
            Assert.Contains("first error" + Environment.NewLine + "second error", output.Errors);
        }

        [Fact]
        public void AnalyseMethodWrapsTheOperatorsOfAMethod()
        {
            // Plain doubles, with no ILNumerics involved.
            var tree = CSharpSyntaxTree.ParseText("class C { double F(double a, double b) { return a * b + a; } }");
            var compilation = CSharpCompilation.Create("C", new[] { tree }, s_references.Select(r => MetadataReference.CreateFromFile(r)));
            var method = compilation.GetTypeByMetadataName("C").GetMembers("F").OfType<IMethodSymbol>().Single();

            var roots = new CSharpSegmenter(compilation).AnalyseMethod(method);

            var add = roots.Select(r => r.Children.Single()).OfType<AddNode<double>>().Single();
            Assert.IsType<MultiplyNode<double>>(add.Children[0].Children.Single());
            // The operand a becomes an opaque node tagged with its name, one wrapper below the add
            // node.
            var a = Assert.IsType<OpaqueNode>(add.Children[1].Children.Single());
            Assert.Equal("a", a.Tag.ToString());
            Assert.Same(add, a.Parent.Parent);
        }

        [Fact]
        public void TheBuildTaskWritesTheRewrittenFilesAndNamesThem()
        {
            string dir = Path.Combine(Path.GetTempPath(), "segmenter-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Compute.cs"), Compute);
            File.WriteAllText(Path.Combine(dir, "Plain.cs"), Plain);
            using var host = new SegmentServiceHost();
            var task = new SegmenterTask
            {
                BuildEngine = new BuildEngine(),
                CodeFiles = new[] { new TaskItem("Compute.cs"), new TaskItem("Plain.cs") },
                References = s_references.Select(r => new TaskItem(r)).ToArray(),
                BaseDir = dir,
                IntermediateOutDir = Path.Combine(dir, "obj", "Debug", "net10.0") + "/",
                ServiceUri = host.Uri.ToString(),
                DefinedConstants = "TRACE;DEBUG;NET",
                AssemblyName = "Demo",
                OutputType = "Library",
                LangVersion = "14.0",
                Nullable = "disable",
            };

            Assert.True(task.Execute());
            // Plain.cs has nothing to segment, so only Compute.cs is replaced.
            Assert.Equal("Compute.cs", Assert.Single(task.Replaced).ItemSpec);
            string generated = Assert.Single(task.Generated).ItemSpec;
            Assert.Equal(Path.Combine(dir, "obj", "Debug", "net10.0", "Compute.i.cs"), generated);
            Assert.Contains("ILNumerics.@_Demo.S", File.ReadAllText(generated));
            Assert.Contains("class Segment", File.ReadAllText(generated));

            task.LangVersion = "fourteen";
            // An unreadable LangVersion throws rather than making Execute return false.
            Assert.Throws<NotSupportedException>(() => task.Execute());
        }

        /// <summary>The least that a task needs of MSBuild: somewhere to log to.</summary>
        sealed class BuildEngine : IBuildEngine
        {
            /// <summary>
            /// Nothing is logged, and no other project is ever built.
            /// </summary>
            public bool ContinueOnError => false;
            public int LineNumberOfTaskNode => 0;
            public int ColumnNumberOfTaskNode => 0;
            public string ProjectFileOfTaskNode => "";
            public bool BuildProjectFile(string projectFileName, string[] targetNames, System.Collections.IDictionary globalProperties, System.Collections.IDictionary targetOutputs) => false;
            public void LogCustomEvent(CustomBuildEventArgs e) { }
            public void LogErrorEvent(BuildErrorEventArgs e) { }
            public void LogMessageEvent(BuildMessageEventArgs e) { }
            public void LogWarningEvent(BuildWarningEventArgs e) { }
        }
    }
}
