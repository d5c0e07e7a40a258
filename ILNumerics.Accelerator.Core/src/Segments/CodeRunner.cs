using ILNumerics.Accelerator.AST;
using ILNumerics.Core.Global;
using ILNumerics.Core.Segments;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace ILNumerics.Accelerator.Segments
{
    /// <summary>
    /// Generates and executes C# source code of segments within the test environment.
    /// </summary>
    public class CodeRunner
    {
        /// <summary>
        /// Contains the method info to run the segment. 
        /// </summary>
        public MethodInfo Method { get; private set; }
        /// <summary>
        /// Contains the more specific Segment type. 
        /// </summary>
        public Type Type { get; private set; }
        /// <summary>
        /// Contains the Segment instance.
        /// </summary>
        public object Instance { get; private set; }
        /// <summary>
        /// Contains the Roslyn Compilation of the generated segment within the test environment.
        /// </summary>
        public Compilation Compilation { get; private set; }

        /// <summary>
        /// Contains the bare assembly.
        /// </summary>
        /// <remarks>Note: cannot be obtained from compile report.</remarks>
        public byte [] AssemblyBytes { get; private set; }

        /// <summary>
        /// Runs a C# function in a test environment and returns the result.
        /// </summary>
        /// <param name="function">C# source code of the segment following the testing envionmrnet</param>
        /// <param name="functionName">Name of the function in the SegmentHeaderSource</param>
        /// <param name="args">Array of all arguments passed to the function.</param> 
        /// <param name="nrRefParams">Number of function parameters declared as const (ref)</param>
        /// <returns>Function results from the  segment as declared in the <see cref="OperationAttribute"/></returns>
        /// <example>
        /// // define a function in C#:
        /// <![CDATA[string function =
        ///    @"[Compute]
        ///     static void cudaAdd(ILCell A, ILCell B, const ILCell C){
        ///         var i = IndexGenerator.NewGeneratorX();
        ///         var a = A.GetInArray<Image>();
        ///         var b = B.GetInArray<Image>();
        ///         var c = C.GetOutArray<Image>();
        ///
        ///         c[i] = a[i] + b[i];
        ///     }";
        /// ]]>
        /// // pass the function to RunFunctionSnippet(). Provide arguments and expected result.
        /// CodeRunner.RunFunctionSnippet(function, "cudaAdd",
        ///    new object[] { view(uint8(A6._1d)), 
        ///                   view(uint8(A6._1d)),
        ///                   view(uint8(zeros(size(A6._1d))))}, 1);
        /// </example> 
        public static object RunFunctionSnippet(string function, string functionName, object[] args, uint nrRefParams = 0)
        {
            // The snippet is wrapped into class ILNumerics.Accelerator.Tests.Segments; the type
            // lookup after loading depends on this exact namespace and class name.
            var classDefinition = "using System;\r\n" +
                      "\r\n" +
            "        namespace ILNumerics.Accelerator.Tests {\r\n" +
            "            public class Segments {\r\n" +
            "                " + function + "\r\n" +
            "            }\r\n" +
            "        }";

            var tree = CSharpSyntaxTree.ParseText(classDefinition);
            string assemblyName = Path.GetRandomFileName();

            // Only the core library and System.Core are referenced, so the snippet can use nothing
            // beyond them.
            MetadataReference[] references = new MetadataReference[]
            {
                MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(Enumerable).Assembly.Location)
            };

            CSharpCompilation compilation = CSharpCompilation.Create(
                assemblyName,
                syntaxTrees: new[] { tree },
                references: references,
                options: new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                    optimizationLevel: OptimizationLevel.Release));

            using (var ms = new MemoryStream())
            {
                EmitResult result = compilation.Emit(ms);

                // Only errors and warnings promoted to errors are reported; all messages are
                // joined into one ArgumentException.
                if (!result.Success)
                {
                    IEnumerable<Diagnostic> failures = result.Diagnostics.Where(diagnostic =>
                        diagnostic.IsWarningAsError ||
                        diagnostic.Severity == DiagnosticSeverity.Error);

                    List<string> diagnostics = new List<string>();
                    foreach (Diagnostic diagnostic in failures)
                    {
                        diagnostics.Add($"{diagnostic.Id}: {diagnostic.GetMessage()}");
                    }
                    throw new ArgumentException(string.Join(Environment.NewLine, diagnostics));
                }
                else
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    var Assembly = System.Reflection.Assembly.Load(ms.ToArray());
                    var type = Assembly.GetType("ILNumerics.Accelerator.Tests.Segments");
                    var obj = Activator.CreateInstance(type);
                    // The last nrRefParams arguments are marked as by-reference. Example: 3 args
                    // with nrRefParams 1 marks only pm[2]. nrRefParams larger than args.Length
                    // would index below zero.
                    ParameterModifier refParam = new ParameterModifier(1);
                    refParam[0] = true;
                    ParameterModifier[] pm = new ParameterModifier[args.Length];
                    int i = args.Length;
                    while (i-- > args.Length - nrRefParams)
                        pm[i] = refParam;

                    // Public and non-public, static and instance methods of the snippet are
                    // considered.
                    return type.InvokeMember(functionName,
                        BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance, null, obj, args, pm, null, null);
                }
            }
        }

        /// <summary>
        /// Runs a segment snippet within the test environment.
        /// </summary>
        /// <param name="segmentCode">the segment code as in <see cref="SnippetSource.Def"/></param>
        /// <param name="segmentName">Name of the segment definition</param>
        /// <param name="args">Array of arguments passed to the segment</param>
        /// <returns>Result from segment execution</returns>
        public object RunSegment(string segmentCode, string segmentName, 
            object[] args,
            int? wdim0 = null,
            ParallelDim vector = null, ParallelDim unroll = null,
            ILNumerics.Core.Segments.IKernel kernel = null, uint? deviceID = null)
        {
            // LoadSegment replaces Type, Instance and Method, so handlers attached below belong to
            // the new instance only.
            LoadSegment(segmentCode, segmentName);
            (Instance as Segment).BeforeIdentifyKernel += (sender, e) =>
                {
                    if (unroll != null) e.Context.UDim = unroll.Index;
                    if (unroll != null) e.Context.ULen = unroll.Factor;
                    if (vector != null) e.Context.VDim = vector.Index;
                    if (vector != null) e.Context.VLen = vector.Factor;
                    if (wdim0 != null) e.Context.WDim0 = wdim0.Value;
                };
            // The kernel replaces the compiled one only when it yields non-empty code for the
            // default context; a null kernel or one with empty code leaves kernel compilation
            // unchanged.
            if (!string.IsNullOrEmpty(kernel?.GetCode(ILNumerics.Core.Segments.ExecutionContext.Default)))
            {
                (Instance as Segment).BeforeCompileKernel += (sender, e) =>
                {
                    e.DynamicKernel = kernel;
                };
            }
            if (deviceID != null)
            {
                (Instance as Segment).AfterDetermineDevice += (sender, e) =>
                {
                    e.DeviceID = deviceID.Value;
                };
            }
            // Method is the public instance Run found by LoadSegment; args must match its
            // signature.
            return Method.Invoke(Instance, args);
        }

        /// <summary>
        /// Load a segment from source code.
        /// </summary>
        /// <param name="classDefinition">C# class implementing the Segment class.</param>
        /// <param name="segmentName">Name of the segment.</param>
        public void LoadSegment(string classDefinition, string segmentName, int? wdim0 = null, 
            ParallelDim unrollDim = null, ParallelDim vectorDim = null)
        {
            // A random file name keeps repeated loads in one process from colliding, because an
            // assembly loaded with LoadFrom locks its file.
            var assemblyFile = Path.ChangeExtension(Path.GetRandomFileName(), "dll");
            var assemblyPath = Path.Combine(Directory.GetCurrentDirectory(), assemblyFile);

            var encoding = Encoding.UTF8;
            var bytes = encoding.GetBytes(classDefinition);
            // The text is built from bytes with a SHA1 checksum and marked embeddable, so the PDB
            // can carry the source for stepping into generated code.
            var sourceText = SourceText.From(bytes, bytes.Length, encoding, Microsoft.CodeAnalysis.Text.SourceHashAlgorithm.Sha1, false, true);
            var symbolsFile = Path.ChangeExtension(assemblyFile, "pdb");
            // Despite its name this path is the source file written next to the assembly; it is
            // also the document path recorded in the PDB, and it is overwritten on each load.
            var symbolsPath = Path.Combine(Directory.GetCurrentDirectory(), "generated.cs");

            var tree = CSharpSyntaxTree.Create(CSharpSyntaxTree.ParseText(sourceText,
                new CSharpParseOptions(),
                path: symbolsPath).GetRoot() as CSharpSyntaxNode,
                path: symbolsPath,
                encoding: encoding);
            
            // The facade assemblies are loaded by name so segment code compiles against both .NET
            // Framework and netstandard types; loading fails if one of them cannot be resolved.
            var references = new List<MetadataReference> {
                MetadataReference.CreateFromFile(typeof(Enumerable).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(Dictionary<,>).Assembly.Location),
                MetadataReference.CreateFromFile(
                    System.Reflection.Assembly.Load("System.Runtime, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").Location),
                MetadataReference.CreateFromFile(
                    System.Reflection.Assembly.Load("System.Collections").Location),
                MetadataReference.CreateFromFile(
                    System.Reflection.Assembly.Load("System.Private.CoreLib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e").Location),
                MetadataReference.CreateFromFile(
                    System.Reflection.Assembly.Load("netstandard, Version=2.0.0.0").Location),
                ((MetadataReference)MetadataReference.CreateFromFile(
                    System.Reflection.Assembly.Load("ILNumerics.Computing").Location)),
                ((MetadataReference)MetadataReference.CreateFromFile(typeof(Array<double>).Assembly.Location)),
                ((MetadataReference)MetadataReference.CreateFromFile(
                    System.Reflection.Assembly.Load("ILNumerics.numpy").Location)),
                ((MetadataReference)MetadataReference.CreateFromFile(typeof(Trace).Assembly.Location))
            };
            // Everything the test assembly references is added as well, so segment code can use
            // the same libraries as the tests.
            var executingLib = System.Reflection.Assembly.GetExecutingAssembly();
            references.AddRange(executingLib.GetReferencedAssemblies().Select(
                a => MetadataReference.CreateFromFile(System.Reflection.Assembly.Load(a).Location)));

            var optLevel = OptimizationLevel.Release;
            Compilation = CSharpCompilation.Create(
                assemblyFile,
                new[] { tree },
                references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
                    optimizationLevel: optLevel, allowUnsafe: true)
            );
            using (var peFile = new MemoryStream())
            {
                using (var pdbFile = new MemoryStream())
                {
                    var embeds = new List<EmbeddedText> { EmbeddedText.FromSource(symbolsPath, sourceText) };
                    var emitOptions = new EmitOptions(
                            false, DebugInformationFormat.PortablePdb, symbolsFile);

                    var result = Compilation.Emit(
                        peFile,
                        pdbFile, null, null, null, emitOptions, null, null, embeds, null);

                    // The first number of each message is the zero-based line in the segment
                    // source.
                    if (!result.Success)
                    {
                        IEnumerable<Diagnostic> failures = result.Diagnostics.Where(diagnostic =>
                            diagnostic.IsWarningAsError ||
                            diagnostic.Severity == DiagnosticSeverity.Error);

                        List<string> diagnostics = new List<string>();
                        foreach (Diagnostic diagnostic in failures)
                        {
                            diagnostics.Add($"{diagnostic.Location.GetMappedLineSpan().StartLinePosition.Line}" +
                                $"[{diagnostic.Id}]: {diagnostic.GetMessage()}");
                        }
                        throw new ArgumentException(string.Join(Environment.NewLine, diagnostics));
                    }
                    else
                    {
                        peFile.Seek(0, SeekOrigin.Begin);
                        pdbFile.Seek(0, SeekOrigin.Begin);

                        // The assembly is written to disk and loaded from there rather than from
                        // bytes, so the debugger can find the PDB and source beside it.
                        File.WriteAllBytes(assemblyPath, peFile.ToArray());
                        File.WriteAllBytes(symbolsFile, pdbFile.ToArray());
                        File.WriteAllText(symbolsPath, classDefinition);
                        peFile.Seek(0, SeekOrigin.Begin);
                        pdbFile.Seek(0, SeekOrigin.Begin);

                        var Assembly = System.Reflection.Assembly.LoadFrom(assemblyPath);
                        // Segment classes must live in namespace ILNumerics.Segments; an unknown
                        // name leaves Type null and CreateInstance throws.
                        Type = Assembly.GetType("ILNumerics.Segments." + segmentName);
                        Instance = Activator.CreateInstance(Type);
                        // The override properties are looked up by name; a segment type without
                        // them fails here with a null reference.
                        if (wdim0 != null) Type.GetProperty("WDim0Override").SetValue(Instance, wdim0.Value);
                        if (unrollDim != null) Type.GetProperty("UnrollOverride").SetValue(Instance, unrollDim);
                        if (vectorDim != null) Type.GetProperty("VectorOverride").SetValue(Instance, vectorDim);
                        Method = Type.GetMethod("Run", BindingFlags.Public | BindingFlags.Instance);
                    }
                }
            }
        }

        /// <summary>
        /// Serves the operator or function of the loaded segment instance.
        /// </summary>
        /// <typeparam name="ApiT">Class type of operator delegate</typeparam>
        /// <returns>Operator instance or null if not found or defined (yet)</returns>
        public ApiT GetOperator<ApiT>() where ApiT : class
        {
            // The delegate type is the first generic argument of the segment's base class; a
            // non-generic base throws here.
            return Method.CreateDelegate(Type.BaseType.GetGenericArguments()[0], Instance) as ApiT;
        }
        /// <summary>
        /// Runs a function given as C# source within the test framework.
        /// </summary>
        /// <param name="function">Function source code.</param>
        /// <param name="functionName">Name of the function.</param>
        /// <param name="args">Arguments to the function.&gt;</param>
        /// <param name="nrRefParams">Number of const (ref) parameters</param>
        /// <example>
        /// Define a function:
        /// <code>
        /// string function =
        /// @"static void SetSize(Array&lt;double&gt; A, int dim, List&lt;long&gt; newSize, Index1D i){
        ///    var value = A.GetData&lt;double&gt;()[i];
        ///    newSize.Add((value +.5)*5);
        ///    A.SetSize(10);
        ///}"
        /// </code>
        /// 
        /// Run a test, which will utilize this functionality.
        /// <code>
        /// Runner.RunSetSizeFunction(function, "SetSize",  
        ///    new object[] { (Array&lt;double&gt;)test, 0, sizes, new Index1D(0) }, 1);
        /// }
        /// </code>
        /// 
        /// </example>
        public object RunSetSizeFunction(string function, string functionName, object[] args, uint nrRefParams = 0)
        {
            // Unlike RunFunctionSnippet, this wrapper imports the ILNumerics namespaces and static
            // helpers, so snippets can call ILMath functions directly.
            var classDefinition = "using System;\r\n        " +
                "using ILNumerics; \r\n        " +
                "using static ILNumerics.ILMath;\r\n        " +
                "using static ILNumerics.Globals; \r\n        " +
                "using ILNumerics.Core.Global; \r\n        " +
                "using ILNumerics.Core.Segments;\r\n" +
                "\r\n" +
            "        namespace ILNumerics.Accelerator.Tests {\r\n" +
            "            public class Segments {\r\n" +
            "                " + function + "\r\n" +
            "            }\r\n" +
            "        }";

            var tree = CSharpSyntaxTree.ParseText(classDefinition);
            string assemblyName = Path.GetRandomFileName();
            // mscorlib is taken from the runtime directory of the core library.
            var dllDirectory = Path.GetDirectoryName(typeof(object).Assembly.Location);
            MetadataReference[] references = new MetadataReference[]
            {
                MetadataReference.CreateFromFile(Path.Combine(dllDirectory, "mscorlib.dll")),
                MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(Enumerable).Assembly.Location),
                MetadataReference.CreateFromFile(System.Reflection.Assembly.Load("ILNumerics.Computing").Location),
                MetadataReference.CreateFromFile(typeof(Array<double>).Assembly.Location),
                MetadataReference.CreateFromFile(System.Reflection.Assembly.Load("ILNumerics.numpy").Location)
            };

            CSharpCompilation compilation = CSharpCompilation.Create(
                assemblyName,
                syntaxTrees: new[] { tree },
                references: references,
                options: new CSharpCompilationOptions(
                    OutputKind.DynamicallyLinkedLibrary
                    , allowUnsafe: true));

            using (var ms = new MemoryStream())
            {
                EmitResult result = compilation.Emit(ms);

                if (!result.Success)
                {
                    IEnumerable<Diagnostic> failures = result.Diagnostics.Where(diagnostic =>
                        diagnostic.IsWarningAsError ||
                        diagnostic.Severity == DiagnosticSeverity.Error);

                    List<string> diagnostics = new List<string>();
                    foreach (Diagnostic diagnostic in failures)
                    {
                        diagnostics.Add($"Line {diagnostic.Location.GetLineSpan()}" +
                            $" - {diagnostic.Id}: {diagnostic.GetMessage()}");
                    }
                    throw new ArgumentException(string.Join(Environment.NewLine, diagnostics));
                }
                else
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    var Assembly = System.Reflection.Assembly.Load(ms.ToArray());
                    var type = Assembly.GetType("ILNumerics.Accelerator.Tests.Segments");
                    var obj = Activator.CreateInstance(type);
                    ParameterModifier refParam = new ParameterModifier(1);
                    refParam[0] = true;
                    // The modifiers are built but not passed to Method.Invoke below; by-reference
                    // arguments still receive updated values in args.
                    ParameterModifier[] pm = new ParameterModifier[args.Length];
                    int i = args.Length;
                    while (i-- > args.Length - nrRefParams)
                        pm[i] = refParam;

                    // Only private or internal methods are found; a snippet declared
                    // public leaves Method null and Invoke throws.
                    Method = type.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
                    return Method.Invoke(obj, args);
                }
            }
        }
    }
}
