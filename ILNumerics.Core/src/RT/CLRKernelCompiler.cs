/*
 * Compiles C# method source at runtime with Roslyn into an in-memory assembly and returns one of
 * its static methods as a delegate of type FuncT. The kernel overload renders the kernel's code
 * for a context and forwards to the string overload. That overload wraps the source in a generated
 * class deriving from baseClass's runtime type, gathers metadata references, and emits a release
 * DLL with unsafe code allowed. On failure, diagnostics and numbered source are written to a
 * uniquely named text file before an ArgumentException is thrown. On success the assembly is
 * loaded and the named static method is bound.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

using ILNumerics.Core.Segments;
using System.Numerics;

namespace ILNumerics.Core.RT
{
    public static class CLRKernelCompiler<FuncT> where FuncT : Delegate
    {
		/// <summary>
		/// These match the namespace and class name written literally into the generated source and
		/// used in the later type lookup.
		/// </summary>
		const string Namespace = "ILNumerics.Core.Segments";
		const string ClassName = "CLRKernel";

		public static FuncT CompileKernel<T>(Accelerator.AST.DynamicKernel kernel, ExecutionContext context, string functionName, T baseClass, IEnumerable<string> dependencyLocations, IEnumerable<byte[]> referencesAssembliesBytes = null)
		{
            
			return CompileKernel(kernel.GetCode(context), functionName, baseClass, context, dependencyLocations, referencesAssembliesBytes);
		}

        public static FuncT CompileKernel<T>(string function, string functionName, T baseClass, ExecutionContext context, IEnumerable<string> dependencyLocations, IEnumerable<byte[]> referencesAssembliesBytes = null)
        {
			// The random name only becomes the assembly name; the DLL is emitted to memory, not to
			// disk.
			string dllName = Path.ChangeExtension(Path.GetRandomFileName(), "dll");

			// The base type is taken from baseClass's runtime type, not from T, and "+" in nested
			// type names becomes "." so it parses as C#. function must hold complete member
			// declarations, including a static method named functionName.
			string code =
			@"using System;
using System.Numerics; 
using ILNumerics.Accelerator.AST;
using static System.Numerics.Vector;
using System.Threading; 
namespace ILNumerics.Core.Segments {
        public class CLRKernel : " + baseClass.GetType().FullName.Replace("+",".") + @" {
            //public CLRKernel(DynamicKernel dkernel) : base(dkernel) {} 
            " + function + @"
        }
    }
";
			var codeString = CSharpSyntaxTree.ParseText(code);
			
			// collect references
			var references = new List<MetadataReference>(13);
			// general
			references.Add(MetadataReference.CreateFromFile(typeof(System.Linq.Enumerable).Assembly.Location));
			// These assemblies are loaded by full name only to get file paths that Roslyn can
			// reference.
			var asm1 = System.Reflection.Assembly.Load("System.Runtime, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
			references.Add(MetadataReference.CreateFromFile(asm1.Location));
			var asm2 = System.Reflection.Assembly.Load("System.Private.CoreLib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7cec85d7bea7798e");
			references.Add(MetadataReference.CreateFromFile(asm2.Location));
			var asm3 = System.Reflection.Assembly.Load("netstandard, Version=2.0.0.0");
			references.Add(MetadataReference.CreateFromFile(asm3.Location));
			// project specific;
			references.Add(MetadataReference.CreateFromFile(typeof(BaseArray<>).Assembly.Location));
			references.Add(MetadataReference.CreateFromFile(typeof(complex).Assembly.Location));
			references.Add(MetadataReference.CreateFromFile(typeof(F2NET.FString).Assembly.Location)); // FString
			references.Add(MetadataReference.CreateFromFile(typeof(System.Memory<>).Assembly.Location)); // System.Memory
			references.Add(MetadataReference.CreateFromFile(System.Reflection.Assembly.Load("System.Numerics.Vectors").Location)); // System.Numerics.Vectors
			references.Add(MetadataReference.CreateFromFile(typeof(System.Runtime.CompilerServices.Unsafe).Assembly.Location));
			// Assemblies without a file location have an empty Location, so the base class's
			// assembly is referenced only when it has one.
			if (baseClass.GetType()?.Assembly != null && !String.IsNullOrEmpty(baseClass.GetType().Assembly.Location))
				references.Add(MetadataReference.CreateFromFile(baseClass.GetType().Assembly.Location)); // other

			// Each assembly referenced by the base class's assembly is loaded and added by its
			// location, even if an earlier entry already covers it.
			foreach (var assemblyName in baseClass.GetType().Assembly.GetReferencedAssemblies())
			{
				references.Add(MetadataReference.CreateFromFile(Assembly.Load(assemblyName).Location));
			}
			if (referencesAssembliesBytes != null)
			{
				foreach (var assemblyBytes in referencesAssembliesBytes)
				{
					using (var streamRefAsm = new MemoryStream(assemblyBytes))
					{
						references.Add(MetadataReference.CreateFromStream(streamRefAsm));
					}
				}
			}
			// dependencyLocations is required: a null value makes this loop throw.
			foreach (var location in dependencyLocations)
			{
				var dependency = AssemblyMetadata.CreateFromFile(location);
				references.Add(dependency.GetReference(null, default(ImmutableArray<string>), false, location, null));
			}


			OptimizationLevel optimization = OptimizationLevel.Release;
			CSharpCompilation compilation = CSharpCompilation.Create(
				dllName,
				syntaxTrees: new[] { codeString },
				references: references,
				options: new CSharpCompilationOptions(
					outputKind: OutputKind.DynamicallyLinkedLibrary,
					optimizationLevel: optimization,
					allowUnsafe: true));

			using (var stream = new MemoryStream())
			{
				var result = compilation.Emit(stream);
				// Only errors and warnings promoted to errors are reported. Their line numbers are
				// zero-based, matching the [i] prefixes below.
				if (!result.Success)
				{
					IEnumerable<string> fail;
					//handle exceptions
					fail = result.Diagnostics.Where(diagnostic =>
						diagnostic.IsWarningAsError ||
						diagnostic.Severity == DiagnosticSeverity.Error)
						.Select(diagnostic => string.Format("{0}:({1}:{2}) {3}", diagnostic.Id,
							diagnostic.Location.GetMappedLineSpan().StartLinePosition.Line,
							diagnostic.Location.GetMappedLineSpan().StartLinePosition.Character,
							diagnostic.GetMessage()));

					var errors = new StringBuilder();
					errors.Append("/*");
					errors.Append(String.Join(Environment.NewLine, fail));
					errors.Append(Environment.NewLine);
					errors.Append("Context: " + context?.Awaiter?.ShortInfo());
					errors.Append(Environment.NewLine);
					// Each source line gets its zero-based index, so the third line reads "[2]
					// ..." with carriage returns stripped.
					errors.Append(String.Join(Environment.NewLine, code.Split('\n').Select((s, i) => $"[{i}] " + s.Replace("\r", ""))));
					errors.Append("*/");
					// The name is relative, so the report goes to the current working directory.
					var fileN = createFile("CLRKernelCompilerError", "txt");
					File.WriteAllText(fileN, errors.ToString(), Encoding.UTF8);
					// The thrown message carries only the diagnostics; the source listing and
					// context appear only in the written file.
					throw new ArgumentException(String.Join(Environment.NewLine, fail));
				}

				stream.Seek(0, SeekOrigin.Begin);

				var assembly = Assembly.Load(stream.ToArray());
				string names = String.Join("\r\n", assembly.GetTypes().Select((a) => a.Name));

				var c = assembly.GetType("ILNumerics.Core.Segments.CLRKernel");
				// Only static methods are searched, public or not. A missing name yields null and
				// fails in the next call; several overloads with that name make GetMethod throw.
				var mn = c.GetMethod(functionName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |
					System.Reflection.BindingFlags.Static);
				// The method is bound with no target, so its signature must match FuncT exactly or
				// CreateDelegate throws.
				return mn.CreateDelegate(typeof(FuncT), null) as FuncT;
			}
        }

        static string createFile(string fname, string extension)
        {
            // The name is base, underscore, the culture-formatted long time without colons,
            // counter, then extension. For example, count 0 at 14:30:05 in an HH:mm:ss culture
            // gives CLRKernelCompilerError_1430050.txt.
            string _fname(string @base, int count) { return @base + "_" + DateTime.Now.ToLongTimeString().Replace(":", "") + count.ToString() + "." + extension; }
            int cnt = 0;
            Exception theEx = null;
            do
            {
                string name = _fname(fname, cnt);
                try
                {
                    // CreateNew fails if the file exists, so a clash moves on to the next counter;
                    // on success an empty file is left and its name returned.
                    using (var file = File.Open(name, FileMode.CreateNew))
                    { }
                    return name;
                }
                catch (Exception e)
                {
                    theEx = e;
                }
                cnt++;
            } while (cnt < 100);
            // After 100 failed attempts, the last exception caught is rethrown.
            throw theEx;
        }
    }    
}
