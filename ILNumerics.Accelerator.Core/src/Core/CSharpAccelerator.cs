/*
 * Compiles C# source text with Roslyn and returns the full text of the first syntax tree.
 * AccelerateFiles loads each reference by assembly name, parses every file into one compilation
 * and throws on any error diagnostic. AccelerateFile resolves references from the given types plus
 * a fixed set of core assemblies, compiles one source and passes its root and semantic model to
 * SegmentSelector.CreateAllSegmentASTs before returning the text.
 */
using ILNumerics.Core;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.Immutable;
using System.Reflection;

namespace ILNumerics.Accelerator.Core
{
    public class CSharpAccelerator
    {

        public string AccelerateFiles(string[] fileContents, string[] references) {
            // The assembly name joins a new GUID with the current short date, so repeated calls
            // get distinct names.
            var compilation = CSharpCompilation.Create(Guid.NewGuid().ToString() + "_" + DateTime.Now.ToShortDateString() + ".dll")
                .WithOptions(new CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.DynamicallyLinkedLibrary));

            foreach (string reference in references) {
                // Each entry is an assembly name resolved by Assembly.Load, and the loaded file's
                // location becomes the metadata reference; a name that can't be loaded throws.
                var a = Assembly.Load(reference);
                var metaReference = MetadataReference.CreateFromFile(a.Location);
                compilation = compilation.AddReferences(metaReference);

            }

            var syntaxTrees = new List<SyntaxTree>();
            var semanticModels = new List<SemanticModel>();

            foreach (var content in fileContents) {
                var tree = SyntaxFactory.ParseSyntaxTree(content);
                compilation = compilation.AddSyntaxTrees(tree);

                syntaxTrees.Add(tree);
                // Compilations are immutable, so each model comes from the compilation as it
                // stands right after this tree was added.
                var semMod = compilation.GetSemanticModel(tree);
                semanticModels.Add(semMod);
            }
            
            var diagnostics = compilation.GetDiagnostics();
            foreach (var diagnostic in diagnostics) {
                // Roslyn gives errors warning level 0, so a single error aborts; the count in the
                // message covers every diagnostic, warnings included.
                if (diagnostic.WarningLevel == 0) {
                    throw new ArgumentException(string.Format("Errors found: {0}", diagnostics.Count()));
                }
            }

            // With no input files, First throws InvalidOperationException.
            var root = compilation.SyntaxTrees.First().GetRoot();

            var rootString = root.ToFullString();
            return rootString;
        }

        public string AccelerateFile(string body, IEnumerable<Type> references = null) {

            
            var references_str = new List<string>();
            if (references != null) {
                references_str.AddRange(references.Select(r => r.Assembly.Location));
            }

            // mscorlib is looked up beside the assembly of object; Distinct below removes it again
            // when that path equals the object assembly's own location.
            var mscorlibPath = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "mscorlib.dll");
            references_str.Add(mscorlibPath);

            references_str.Add(typeof(System.Linq.Enumerable).Assembly.Location);
            references_str.Add(typeof(object).Assembly.Location);
            references_str.Add(typeof(Array<>).Assembly.Location);
            references_str = references_str.Distinct().ToList();

            var tree = SyntaxFactory.ParseSyntaxTree(body);
            var mrefs = references_str.Select(r => MetadataReference.CreateFromFile(r));
            var compilation = CSharpCompilation.Create("program.dll")
                .AddSyntaxTrees(tree)
                .AddReferences(mrefs)
                .WithOptions(new CSharpCompilationOptions(Microsoft.CodeAnalysis.OutputKind.DynamicallyLinkedLibrary));


            var diagnostics = compilation.GetDiagnostics();
            var cnt = diagnostics.Count();

            var semanticModel = compilation.GetSemanticModel(tree);


            SegmentSelector.CreateAllSegmentASTs(tree.GetRoot(), semanticModel);

            // The tree is not rewritten, so the returned text is the parsed input as given, trivia
            // included.
            var root = compilation.SyntaxTrees.First().GetRoot();

            var rootString = root.ToFullString();
            return rootString;
        }


    }


}
