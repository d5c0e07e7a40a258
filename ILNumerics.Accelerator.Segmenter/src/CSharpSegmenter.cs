/*
 * Builds a Roslyn C# compilation from a project's references and source files, then produces one
 * OutputDescription per syntax tree. Trees that count as project items go through SegmentTree. It
 * reads settings comments, finds segments with parseNew and rewrites the tree with
 * CSharpSegmentRewriter and the context's transformer. It also emits per-file segment definitions
 * and a target path under the intermediate output directory. Other trees are passed through
 * unchanged. Each file gets its own SegmenterContext, while the Kernels dictionary is shared by
 * all files processed in parallel. The constructor must compute SystemIntermediateOutPath before
 * Process runs, because the project-item filter depends on it.
 */
using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using System.Threading.Tasks;
using System.Collections.Generic;
using ILNumerics.Accelerator.Segmenter.DataTypes;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using ILNumerics.Accelerator.Segmenter.CodeAnalysis;
using ILNumerics.Accelerator.Client;
using RegExp = System.Text.RegularExpressions;
using ILNumerics.Accelerator.Segmenter.Kernels;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using ILNumerics.Accelerator.Segmenter.AST;

namespace ILNumerics.Accelerator.Segmenter {
    // Inside the namespace, so that the alias is found before the namespace ILNumerics.IO.
    using IO = System.IO;

    public partial class CSharpSegmenter : Segmenter { 

        public string BaseDir { get; private set; }
        public string AssemblyNameIdentifier { get; private set; }
        public IEnumerable<string> DefinedConstants { get; private set; }
        public string IntermediateOutDir { get; private set;  }

        /// <summary>
        /// Path of the intermediate output's grandparent directory, relative to BaseDir; source
        /// paths starting with it are not accelerated.
        /// </summary>
        private string SystemIntermediateOutPath { get; set; }
        /// <summary>
        /// Initial value of the Enabled setting when a file has no settings comment that changes
        /// it.
        /// </summary>
        public bool DefaultEnabled { get; private set; }
        /// <summary>
        /// Extension given to generated files by ensureOutputFilename; it replaces the input file's
        /// last extension.
        /// </summary>
        protected string ILNSegmenterGeneratedExtension { get; private set; }
        /// <summary>
        /// Shared by every SegmentTree call, which may run concurrently from Process, hence the
        /// concurrent dictionary.
        /// </summary>
        public IDictionary<UInt64, byte[]> Kernels { get; private set; } = new ConcurrentDictionary<UInt64, byte[]>();

        public CSharpSegmenter(Compilation compilation) : base(compilation) {
             
        }
        /// <summary>
        /// Every optional argument may be null; InitializeCompilation then falls back to a library
        /// output, the default language version, a generated assembly name and no overflow checks.
        /// </summary>
        public CSharpSegmenter(
                IList<string> references, 
                IList<string> codeFiles, 
                string baseDir, 
                IEnumerable<string> definedConstants, 
                string intermediateOutDir, 
                string generatedFilesExtension = null, 
                string snkFile = null,
                string outputType = null,
                bool defaultEnable = true,
                string assemblyName = null,
                string langVersion = null,
                bool? checkOverUnderflow = null, 
                NullableContextOptions? nullable = null) : base(InitializeCompilation(references, codeFiles, baseDir, definedConstants, snkFile, outputType, assemblyName, langVersion, checkOverUnderflow, nullable)) {
            BaseDir = baseDir;
            DefinedConstants = definedConstants;
            IntermediateOutDir = intermediateOutDir;
            // With no extension given, "Foo.cs" becomes "Foo.i.cs".
            ILNSegmenterGeneratedExtension = generatedFilesExtension ?? ".i.cs";
            DefaultEnabled = defaultEnable;
            // Used to build per-file namespaces in initSegmentsCode and is passed to each
            // SegmentDescription.
            AssemblyNameIdentifier = SegmenterClient.MakeIdentifier(assemblyName);
            // Needs BaseDir and IntermediateOutDir set first, so it must stay after those
            // assignments.
            setSystemIntermediateOutPath();

        }

        /// <summary>
        /// Walks up from the intermediate directory's grandparent until it reaches BaseDir and
        /// joins the names passed on the way. For example, BaseDir C:\proj with IntermediateOutDir
        /// C:\proj\obj\Debug\net8.0 starts at C:\proj\obj, pushes "obj", then stops at C:\proj,
        /// giving "obj".
        /// </summary>
        private void setSystemIntermediateOutPath() {
            // A relative IntermediateOutDir is resolved against the process's current directory
            // here, not against BaseDir.
            DirectoryInfo intermediateOut = new DirectoryInfo(IntermediateOutDir).Parent.Parent;
            // DirectoryInfo.FullName of a parent carries no trailing separator, so the root is
            // trimmed to make the equality test below comparable.
            var root = IO.Path.TrimEndingDirectorySeparator(new DirectoryInfo(BaseDir).FullName);
            var elements = new Stack<string>();
            // The loop also ends when the drive root is passed without meeting BaseDir, in which
            // case every name up to the root is collected.
            while (intermediateOut != null && intermediateOut.FullName != root) {
                elements.Push(intermediateOut.Name);
                intermediateOut =  intermediateOut.Parent;
            }
            // Stack.ToArray yields the last pushed name first, so the names come out ordered from
            // BaseDir downward.
            SystemIntermediateOutPath = IO.Path.Combine(elements.ToArray());
        }

        /// <summary>
        /// Setup errors in the source are only traced, and the compilation is still returned. A
        /// source file that cannot be found is traced and rethrown, and unsupported output types or
        /// language versions throw as well.
        /// </summary>
        private static Compilation InitializeCompilation(
            IList<string> references, 
            IList<string> codeFiles, 
            string baseDir,
            IEnumerable<string> definedConstants,
            string snkFile,
            string outputType,
            string assemblyName = null,
            string langversion = null,
            bool? checkOverUnderflow = null,
            NullableContextOptions? nullable = null) {
            try {
                OutputKind output = outputtypeMsBuild2targetCsc(outputType);
                // Debug optimization, unsafe code allowed, and overflow checking off unless
                // checkOverUnderflow is true.
                var copts = new CSharpCompilationOptions(output, false, warningLevel: 4, optimizationLevel: OptimizationLevel.Debug, checkOverflow: checkOverUnderflow ?? false, allowUnsafe: true);
                if (!string.IsNullOrEmpty(snkFile)) {
                    // The key file is looked up with baseDir as the search path, so a relative snk
                    // path resolves against the project directory.
                    copts = copts.WithCryptoKeyFile(snkFile).WithStrongNameProvider(new DesktopStrongNameProvider(ImmutableArray.Create(baseDir)));
                }
                if (nullable.HasValue) {
                    copts = copts.WithNullableContextOptions(nullable.Value);
                }
                // The defined constants become preprocessor symbols, so #if blocks in the sources
                // are evaluated as the project would.
                var popts = new CSharpParseOptions(LanguageVersion.Default, DocumentationMode.Parse, SourceCodeKind.Regular, definedConstants);
                if (!string.IsNullOrEmpty(langversion)) {
                    LanguageVersion cslangv = parseMSBuild2RoslynLangVersion(langversion);
                    popts = popts.WithLanguageVersion(cslangv);
                }
                // Without an assembly name, a unique name is formed from "S" plus the hyphen-free
                // text of a new GUID.
                var name = assemblyName ?? "S" + Guid.NewGuid().ToString().Replace("-", "").Replace("{", "").Replace("}", "");
                // Reference paths that do not exist are dropped without notice. Each tree keeps
                // the path exactly as given in codeFiles, relative or rooted, which
                // inputFileIsCommonProjectItem later relies on, while the text is read from the
                // path matchFilePath resolves.
                var compilation = CSharpCompilation.Create(name).
                    AddReferences(references.Where(f => File.Exists(f)).Select(r => MetadataReference.CreateFromFile(r))).
                    WithOptions(copts).
                    AddSyntaxTrees(codeFiles.Select(c => CSharpSyntaxTree.ParseText(File.ReadAllText(matchFilePath(c, baseDir)), popts, c)));
                // Only errors are collected; warnings are ignored.
                string comp_errors = string.Join("\r\n", compilation.GetDiagnostics().
                    Where(d => d.Severity == DiagnosticSeverity.Error).Select(s => s.ToString()));
                if (!string.IsNullOrWhiteSpace(comp_errors)) {
                    System.Diagnostics.Trace.WriteLine("The compilation contained the following error which should be fixed first: " + comp_errors);
                }
                return compilation;
            } catch (System.IO.FileNotFoundException fnfe) {
                System.Diagnostics.Trace.WriteLine("Error in ILNumerics Accelerator Compiler: " + fnfe.Message);
                throw;
            }
        }

        /// <summary>
        /// Maps an MSBuild LangVersion value to Roslyn's enum after lower-casing, so "LatestMajor"
        /// matches "latestmajor". For example, "14.0" is not listed, parses as 14 and yields
        /// CSharp13.
        /// </summary>
        private static LanguageVersion parseMSBuild2RoslynLangVersion(string langversion) {
            switch (langversion.ToLower()) {
                case "preview":
                    return LanguageVersion.Preview;
                case "latest":
                    return LanguageVersion.Latest;
                case "latestmajor":
                    return LanguageVersion.LatestMajor;
                case "default":
                    return LanguageVersion.Default;
                case "13.0":
                    return LanguageVersion.CSharp13;
                case "12.0":
                    return LanguageVersion.CSharp12;
                case "11.0":
                    return LanguageVersion.CSharp11;
                case "10.0":
                    return LanguageVersion.CSharp10;
                case "9.0":
                    return LanguageVersion.CSharp9;
                case "8.0":
                    return LanguageVersion.CSharp8;
                case "7.3":
                    return LanguageVersion.CSharp7_3;
                case "7.2":
                    return LanguageVersion.CSharp7_2;
                case "7.1":
                    return LanguageVersion.CSharp7_1;
                case "7":
                    return LanguageVersion.CSharp7;
                case "6":
                    return LanguageVersion.CSharp6;
                case "5":
                    return LanguageVersion.CSharp5;
                case "4":
                    return LanguageVersion.CSharp4;
                case "3":
                    return LanguageVersion.CSharp3;
                case "iso-2":
                case "2":
                    return LanguageVersion.CSharp2;
                case "iso-1":
                case "1":
                    return LanguageVersion.CSharp1;
                default:
                    // The values listed above are accepted, compared case-insensitively; a newer
                    // version number is parsed as the newest listed; anything else stops setup.
                    if (decimal.TryParse(langversion, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out decimal newer) && newer > 13)
                        return LanguageVersion.CSharp13;
                    throw new NotSupportedException("Supported language version: 1...13.0!");
            }
        }

        private static OutputKind outputtypeMsBuild2targetCsc(string outputType) {
            // A missing output type is treated as a class library.
            if (string.IsNullOrEmpty(outputType)) return OutputKind.DynamicallyLinkedLibrary;
            switch (outputType.ToLower()) {
                case "library":
                    return OutputKind.DynamicallyLinkedLibrary;
                case "exe":
                    return OutputKind.ConsoleApplication;
                case "winexe":
                    return OutputKind.WindowsApplication;
                default:
                    throw new ArgumentException("The compilation output type '" + outputType + "' is not supported. Supported output types: library, exe and winexe.");
            }
        }

        /// <summary>
        /// The name c is first tried as is, which means relative to the current directory, then
        /// relative to baseDir. For example, "src\A.cs" that is absent from the current directory
        /// is read from baseDir\src\A.cs.
        /// </summary>
        private static string matchFilePath(string c, string baseDir) {
            if (System.IO.File.Exists(c)) return c;
            var abs = System.IO.Path.Combine(baseDir,  c);
            if (System.IO.File.Exists(abs)) return abs;
            throw new System.IO.FileNotFoundException("Input file not found: '" + c + "'.");
        }

        /// <summary>
        /// Trees are indexed from 1 as file ids, and every tree yields one OutputDescription.
        /// Because results are gathered in a ConcurrentBag, their order does not follow the
        /// compilation's tree order.
        /// </summary>
        public override IEnumerable<OutputDescription> Process(string serviceURI = null) {
            
            var results = new ConcurrentBag<OutputDescription>();
            // Each iteration fetches its tree by index, so the file id i+1 stays tied to the
            // tree's position in Compilation.SyntaxTrees regardless of scheduling.
            Parallel.For(0, Compilation.SyntaxTrees.Count(), (i) => {
                var tree = Compilation.SyntaxTrees.ElementAt(i);
                OutputDescription os = null;
                if (!inputFileIsCommonProjectItem(tree.FilePath)) {
                    // skip acceleration if we do not have a valid C# code file (dependency to other project via assembly reference. Won't accelerate auto-generated sources here)
                    os = new OutputDescription() {
                        Optimized = tree.ToString(),
                        IsModified = false,
                        Errors = "",
                        Segments = new List<SegmentDescription>(),
                        OutputFilePath = tree.FilePath,
                        InputFilePath = tree.FilePath
                    };
                } else {
                    // file is a project item to us: Accelerate it:
                    os = SegmentTree(tree, Kernels, i+1, serviceURI);
                }
                // Exactly one entry per tree, whether the tree was accelerated or passed through.
                results.Add(os);
            });
            return results;
        }

        /// <summary>
        /// A tree counts as a project item only when its path is relative and does not start with
        /// SystemIntermediateOutPath. For example, "obj\Debug\Gen.cs" with
        /// SystemIntermediateOutPath "obj" returns false.
        /// </summary>
        private bool inputFileIsCommonProjectItem(string filePath) {
                                // "c.StartsWith(SystemIntermediateOutPath...)" test:  don't accelerate files which lay in sub directories under [base_dir]/obj or [base_dir]/bin: => the system will already update these automatically
            if (IO.Path.IsPathRooted(filePath) /* test: provided via AddSyntaxTree() => not a common VS code file */) 
                return false;
            // The comparison ignores case, matching file systems that do so.
            if (filePath.StartsWith(SystemIntermediateOutPath, StringComparison.OrdinalIgnoreCase)) 
                return false;
            return true;
        }

        /// <summary>
        /// Produces the accelerated version of one tree. First the settings comments are read, then
        /// segments are found, then nodes are tracked and the tree is rewritten and transformed,
        /// and finally the output text, errors and path are assembled.
        /// </summary>
        protected OutputDescription SegmentTree(SyntaxTree tree, IDictionary<UInt64, byte[]> kernels, int fileId, string serviceURI = null) {
            if (kernels == null) throw new ArgumentNullException(nameof(kernels));

            var root = tree.GetCompilationUnitRoot();
            var model = Compilation.GetSemanticModel(tree);

            // A fresh context per tree keeps segments, settings and generated code separate
            // between files, while kernels is the shared dictionary.
            var context = new SegmenterContext(Compilation, model, kernels);
            // The target framework moniker is chosen from the project's defined constants, not
            // from the references.
            context.TFM = getTFMFromDefinedConstants(DefinedConstants); 
            context.FileID = fileId;
            // Must run before any segment code is generated, because it fills
            // context.AssemblyFileIdIdentifier.
            initSegmentsCode(context, fileId);
            Uri serviceUri = null;
            if (!string.IsNullOrEmpty(serviceURI)) {
                serviceUri = new Uri(serviceURI);
            }
            context.SegmenterService = new SegmenterClient(serviceUri, context.ID);

            // Settings are parsed over the whole file first so that parseNew can look up the
            // setting in effect at each node's position.
            parseTriviaSettings(root, model, context);
            // Resets the scan position so that parseNew starts from the beginning of the file.
            context.SpanEnd = 0;
            parseNew(root, model, context);

            // These diagnostics come from the whole compilation, so every processed file reports
            // errors from all files.
            string errors = string.Join("\r\n", Compilation.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).
                Select(s => "Error compiling original code: " + s.ToString()));
            // track some specific nodes, which need to be accesed post rewriting time
            var inputTags = findInputTagsAsSyntaxNodes(context.Segments);
            // Rewriting creates new nodes, so the transformer's target nodes, the segment nodes
            // and the nodes tagged on the segments' input arrays and scalars are tracked now. This
            // lets them be found again in the rewritten root; Distinct avoids tracking a node
            // twice.
            var trackNodes = context.Transformer.Transformers.Keys.Concat(
                                context.Segments.Keys).Concat(inputTags).Distinct();
            // TrackNodes returns a new root, and this root must be the one passed to the rewriter.
            root = root.TrackNodes(trackNodes);
            var rewriter = new CSharpSegmentRewriter(Compilation, model, context);
            var codeSegmented = rewriter.Process(root);

            OutputDescription result = new OutputDescription();
            result.SegmentsDefinitions = Environment.NewLine + context.SegmentsCode.ToString() + Environment.NewLine;
            // The transformer runs on the rewriter's output, after segment rewriting.
            codeSegmented = context.Transformer.Transform(codeSegmented);
            result.Optimized = FormFinalCode(tree, serviceUri, codeSegmented);
            // A file counts as modified when the transformer changed something or at least one
            // segment received optimized syntax.
            result.IsModified = context.Transformer.Modified || context.Segments.Values.Any(s => s.SyntaxOptimized != null);

            result.Errors = errors??"";
            // Compilation errors are followed by each rewriter error, formatted as key -> value.
            result.Errors = errors + Environment.NewLine + 
                                        String.Join(Environment.NewLine, rewriter.Errors.Select(e => "Error accelerating code: " + 
                                                                                    e.Key.ToString() + " -> " + e.Value.ToString() + "."));
            result.Segments = context.Segments.Values;
            result.InputFilePath = tree.FilePath;
            // Also sets result.OutputFilePath inside ensureOutputFilename.
            result.OutputFilePath = ensureOutputFilename(result);

            return result;
        }

        /// <summary>
        /// Emits a per-file namespace holding a static Ident computed at run time from the
        /// executing assembly and the file id. It also records the field's fully qualified name for
        /// generated code to reference. For example, AssemblyNameIdentifier "Lib" and fileId 3 give
        /// ILNumerics.Lib3.AssemblyFile.Ident.
        /// </summary>
        private void initSegmentsCode(SegmenterContext context, int fileId) {

            context.SegmentsCode.AppendLine(
                $@"
            namespace ILNumerics.{AssemblyNameIdentifier}{fileId} {{
                internal static class AssemblyFile {{
                    internal static ulong Ident = ILNumerics.Core.Global.Helper.GetAssemblyIdent(System.Reflection.Assembly.GetExecutingAssembly(), {fileId});
                }}
            }}");
            context.AssemblyFileIdIdentifier = $@"ILNumerics.{AssemblyNameIdentifier}{fileId}.AssemblyFile.Ident";    // source hash: uses full name as stored in above init statement!
        }

        /// <summary>
        /// The NETFRAMEWORK symbol, matched regardless of case, selects "NET461"; every other set
        /// of constants yields "NETSTANDARD2_1".
        /// </summary>
        private string getTFMFromDefinedConstants(IEnumerable<string> definedConstants) {
            return definedConstants.Contains("NETFRAMEWORK", StringComparer.OrdinalIgnoreCase) ? "NET461" : "NETSTANDARD2_1";
        }

        /// <summary>
        /// Collects the syntax nodes that the segments' AST input arrays and scalar variables carry
        /// as tags, so they can be tracked through rewriting; tags that are not syntax nodes are
        /// skipped.
        /// </summary>
        private List<SyntaxNode> findInputTagsAsSyntaxNodes(IDictionary<SyntaxNode, SegmentDescription> segments) {
            var nodes = new List<SyntaxNode>();
            foreach (var seg in segments) {
                var ast = seg.Value.SegmentAST.FindMany<ILNumerics.Accelerator.Segmenter.AST.BaseNode>();
                var inputnodes = ast.Where(n => (n is ILNumerics.Accelerator.Segmenter.AST.InputArray || n is ILNumerics.Accelerator.Segmenter.AST.ScalarVariable) && n.Tag is SyntaxNode);
                foreach (var n in inputnodes) {
                    nodes.Add(n.Tag as SyntaxNode);
                }
            }
            return nodes;
        }

        /// <summary>
        /// Cuts the segment definitions into one tree per segment namespace. Split removes the
        /// namespace prefix, which is put back before parsing each tree with an empty file path.
        /// </summary>
        private SyntaxTree[] getSyntaxTreeSplit(string segmentsDefinitions, IEnumerable<string> definedConstants) {
            var parts = segmentsDefinitions.Split(new[] { "namespace ILNumerics.Accelerator.Segments.S" }, StringSplitOptions.RemoveEmptyEntries);
            var trees = new List<SyntaxTree>();
            // Starting at 1 means the first part is never parsed as a tree.
            for (int i = 1; i < parts.Length; i++) {
                var c = "namespace ILNumerics.Accelerator.Segments.S" + parts[i];
                trees.Add(CSharpSyntaxTree.ParseText(c, new CSharpParseOptions(LanguageVersion.Default, DocumentationMode.Parse, SourceCodeKind.Regular, definedConstants), ""));
            }
            return trees.ToArray();
        }


        /// <summary>
        /// Prepends a header with the local creation time and the service URI, which is empty when
        /// uri is null, and disables all warnings for the generated file. ToFullString keeps the
        /// original trivia, so comments and layout survive.
        /// </summary>
        private static string FormFinalCode(SyntaxTree tree, Uri uri, SyntaxNode segmented) {
            string header = $"// Creation: {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss zz")} at: {uri}";

            return header + Environment.NewLine + "#pragma warning disable" + Environment.NewLine + segmented.ToFullString() + Environment.NewLine;
        }

        private string ensureOutputFilename(OutputDescription output) {
            // ChangeExtension replaces only the last extension, so "Sub\Foo.cs" becomes
            // "Sub\Foo.i.cs" with the default extension, keeping the relative folder.
            var outputfile = IO.Path.ChangeExtension(output.InputFilePath, ILNSegmenterGeneratedExtension);
            // A rooted intermediate directory is used directly; a relative one is placed under
            // BaseDir, for example C:\proj\obj\Debug\Sub\Foo.i.cs.
            var resolvedPath = IO.Path.IsPathRooted(IntermediateOutDir) ?
                                    IO.Path.Combine(IntermediateOutDir, outputfile) :
                                    IO.Path.Combine(BaseDir, IntermediateOutDir, outputfile); 
            output.OutputFilePath = resolvedPath; // must return path for intermediate out dir!
            return resolvedPath;
        }

        /// <summary>
        /// Scans every comment in position order and applies key=value pairs found inside
        /// "&lt;prefix&gt;(...)" to the settings in effect at that comment. The result is stored at
        /// the comment's position, so later code sees it.
        /// </summary>
        private void parseTriviaSettings(SyntaxNode node, SemanticModel model, SegmenterContext context) {

            // Ensures a base setting at position 0, so FindSettingAt has an entry for any position
            // in the file.
            if (context.Settings.Count == 0) {
                // set default value for compiler settings
                var seg = CompilerSettings.Default;
                seg.Enabled = DefaultEnabled;
                context.Settings.Add(0L, seg);
            }
            // Only single-line, multi-line and single-line documentation comments are read; other
            // trivia such as preprocessor directives are ignored.
            var settings = node.DescendantTrivia().Where(n => n.IsKind(SyntaxKind.SingleLineCommentTrivia) ||
                                                              n.IsKind(SyntaxKind.MultiLineCommentTrivia) ||
                                                              n.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia));
            // Sorting by start position makes settings apply in source order, so a later comment
            // overrides an earlier one.
            foreach (var t in settings.OrderBy(c => c.SpanStart)) {
                // check if relevant:
                var common = context.FindSettingAt(t.Span.Start);
                // The prefix is inserted unescaped as a regex pattern, and matching ignores case.
                // Pairs may be separated by ';', ',' or a space, keys consist of letters, and
                // values of letters and digits, for example
                // ILN(enabled=false;profilingenabled=true).
                RegExp.Regex rx = new RegExp.Regex(common.SettingPrefix + @"\((?:(?<all>(?<key>(?:[a-z ]+)*?)=(?<value>[a-z0-9 ]+?))[;, ]?)+?\)", RegExp.RegexOptions.IgnoreCase);
                // Spaces are removed before matching, so "ILN( enabled = false )" also matches.
                var commnttext = t.ToString().Replace(" ", "");                        
                var m = rx.Match(commnttext);
                // The offset is measured in the space-stripped text, so it can sit somewhat before
                // the value's real source position.
                var valueStartOfs = t.SpanStart + m.Groups["value"].Index;
                if (m != null && m.Success) {
                    // Key and value captures are paired by index; a value without a matching key
                    // capture is traced and skipped.
                    for (int i = 0; i < m.Groups["value"].Captures.Count; i++) {
                        var cap = m.Groups["value"].Captures[i].ToString();
                        if (m.Groups["key"].Captures.Count <= i) {
                            Trace.Write($@"Invalid missing ILNumerics compiler setting definition. Missing <key> for value '{cap}'");
                            continue;
                        }

                        var selector = m.Groups["key"].Captures[i];
                        // Keys are compared case-insensitively. An invalid value skips only its
                        // own pair, and the remaining pairs are still applied.
                        if (selector.ToString().ToLower() == "Enabled".ToLower()) {
                            var res = bool.TryParse(cap, out bool enabled);
                            if (!res) {
                                Trace.WriteLine("Invalid value found for compiler setting 'enabled': '" + cap + "'. Valid values: true|false. Location: " + t.GetLocation() + ".");
                                continue;
                            }
                            common.Enabled = enabled;
                        } else if (selector.ToString().ToLower() == "SettingPrefix".ToLower()) {
                            // Prefixes shorter than three characters are rejected and the current
                            // prefix stays.
                            if (string.IsNullOrEmpty(cap) || cap.Length < 3) {
                                Trace.WriteLine("Missing value for compiler setting 'SettingPrefix': '" + cap + "'. Expected string with 3 or more characters. Default: 'ILN'.");
                                continue;
                            }
                            common.SettingPrefix = cap;
                        } else if (selector.ToString().ToLower() == "DebugBreakInCLRKernels".ToLower()) {
                            var res = bool.TryParse(cap, out bool debugBreakInClrKernels);
                            if (!res) {
                                Trace.WriteLine("Invalid value found for compiler setting 'DebugBreakInCLRKernels': '" + cap + "'. Valid values: true|false. Location: " + t.GetLocation() + ".");
                                continue;
                            }
                            common.DebugBreakInCLRKernels = debugBreakInClrKernels;
                        } else if (selector.ToString().ToLower() == "ProfilingEnabled".ToLower()) {
                            var res = bool.TryParse(cap, out bool profilingEnabled);
                            if (!res) {
                                Trace.WriteLine("Invalid value found for compiler setting 'ProfilingEnabled': '" + cap + "'. Valid values: true|false. Location: " + t.GetLocation() + ".");
                                continue;
                            }
                            common.ProfilingEnabled = profilingEnabled;
                        } else if (selector.ToString().ToLower() == "SaturateIntegerOps".ToLower()) {
                            bool? saturateIntegerOps = null;
                            // An empty value, "null" or "auto" leave SaturateIntegerOps as null;
                            // only true or false set it explicitly.
                            if (!string.IsNullOrEmpty(cap) && cap.ToLower().Trim() != "null" && cap.ToLower().Trim() != "auto") {
                                var res = bool.TryParse(cap, out bool saturateIOps);
                                if (!res) {
                                    Trace.WriteLine("Invalid value found for compiler setting 'SaturateIntegerOps': '" + cap + "'. Valid values: auto|true|false. Location: " + t.GetLocation() + ".");
                                    continue;
                                }
                                saturateIntegerOps = saturateIOps;
                            }
                            common.SaturateIntegerOps = saturateIntegerOps;
                        } else if (selector.ToString().ToLower() == "AllowLegacyFallback".ToLower()) {
                            var res = bool.TryParse(cap, out bool fallback);
                            if (!res) {
                                Trace.WriteLine("Invalid value found for compiler setting 'AllowLegacyFallback': '" + cap + "'. Valid values: true|false. Location: " + t.GetLocation() + ".");
                                continue;
                            }
                            common.AllowLegacyFallback = fallback;
                        } else if (selector.ToString().ToLower() == "BinLoggingEnabled".ToLower()) {
                            var res = bool.TryParse(cap, out bool bLoggingEnabled);
                            if (!res) {
                                Trace.WriteLine("Invalid value found for compiler setting 'BinLoggingEnabled': '" + cap + "'. Valid values: true|false. Location: " + t.GetLocation() + ".");
                                continue;
                            }
                            common.BinLoggingEnabled = bLoggingEnabled;
                        } else {
                            // Unknown keys are traced and ignored rather than failing the parse.
                            Trace.WriteLine($"Unrecognized ILNumerics compiler setting definition ignored: '{selector.ToString()}={cap}'. Make sure to use the latest version of ILNumerics!");
                        }
                    }
                    // Overwrites any entry at the same offset, so the last match there wins.
                    context.Settings[valueStartOfs] = common;
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring test for the setting prefix in effect at the trivia's start.
        /// </summary>
        private bool ContainsILNSettings(SyntaxTrivia n, SegmenterContext context) {
            return n.ToString().ToLower().Contains(context.FindSettingAt(n.Span.Start).SettingPrefix.ToLower());
        }

        /// <summary>
        /// Walks every node in document order and asks parse for a segment AST at each node not yet
        /// covered. A node that yields one is recorded and its span is then skipped, so nested
        /// nodes are not segmented a second time.
        /// </summary>
        private void parseNew(SyntaxNode node, SemanticModel model, SegmenterContext context) {
            // The stack pushed here is popped in finally, so calls stay balanced even when parse
            // throws.
            context.SegmentsNodes.Push(new Stack<SyntaxNode>());
            try {
                foreach (var syntaxNode in node.DescendantNodesAndSelf()) {
                    // Scanning stops at the first node starting beyond 100000 characters, leaving
                    // the rest of the file without segments.
                    if (syntaxNode.SpanStart > 100000) {
                        context.SpanEnd = node.SpanStart + 1;
                        return;
                    }
                    // Nodes starting inside the last recognized segment belong to it and are
                    // skipped.
                    if (syntaxNode.SpanStart < context.SpanEnd) continue;
                    if (syntaxNode.SpanStart >= context.SpanEnd) {
                        var sn = syntaxNode;
                        // sn may be replaced through ref; the segment is still keyed by the
                        // original syntaxNode, while sn is stored in the description.
                        isReturnValueUnused(ref sn, model);
                        var ast = parse(sn, model, context);
                        if (ast != null) {
                            // Each description receives the node's span, its source text, the
                            // settings in effect at its start and the assembly identifier.
                            context.Segments[syntaxNode] = new SegmentDescription(ast,
                                                                        syntaxNode.Span, sn, null, syntaxNode.ToString(), context.FindSettingAt(syntaxNode.Span.Start), AssemblyNameIdentifier);
                            // Moves the scan position past this segment, so its descendants are
                            // skipped.
                            context.SpanEnd = syntaxNode.Span.End;
                        }
                    }
                }
            } finally {
                context.SegmentsNodes.Pop();
            }
        }
    }
}
