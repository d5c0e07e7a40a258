/*
 * Turns the segment syntax tree in a SegmentWriterInput into generated C# source plus packed
 * kernels. The entry method switches the thread to the invariant culture, runs a
 * CSharpSegmentWriter visitor over the tree with a WriterContext built from the input, and copies
 * the visitor's outputs into a result. Exceptions become an error result rather than being thrown,
 * and the caller's culture is restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ILNumerics.Accelerator.AST;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics.Accelerator.Segments;
using ILNumerics.Accelerator.WCF;

namespace ILNumerics.Accelerator.Service {
    public class SegmentWriterService : ISegmentCreationService {

        private static string m_version = null;

        /// <summary>
        /// The file version is read once and cached in the static field; it is read again only
        /// while the cache is null or empty.
        /// </summary>
        private static string Version {
            get {
                if (string.IsNullOrEmpty(m_version))
                    m_version = System.Diagnostics.FileVersionInfo.GetVersionInfo(
                        typeof(SegmentWriterService).Assembly.Location).FileVersion.ToString();
                return m_version;
            }
        }

        public SegmentWriterResult GenerateSegmentCSharp(SegmentWriterInput input) {
            var origCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try {
                // Values formatted into the generated text then do not depend on the caller's
                // locale.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                var visitor = new CSharpSegmentWriter(null);
                var context = new WriterContext(visitor) {
                    ID = visitor.ID,
                    SegmentName = visitor.Name,
                    GenerateHooks = false,
                    PrintKernelParameters_State2 = true, 
                    UserCodeSettings = input.CompilerSettings,
                    TFM = input.TFM
                };
                // The context's default namespace is kept unless the input supplies a non-empty
                // one.
                if (!string.IsNullOrEmpty(input.SegmentNamespace)) {
                    context.SegmentBaseNamespace = input.SegmentNamespace;
                }

                var root = input.SegmentAST.AsCoreAST();
                ASTIterator.Iterate(root, visitor, context, true);
                // The id pairs the root identifier with the settings hash, so identifier S with
                // hash 42 gives "S+42". Subsegment definitions are appended after the main class
                // text.
                return new SegmentWriterResult {
                    SegmentId = root.Identifier + "+" + input.CompilerSettings.GetHashCode().ToString(),
                    SegmentRunFunctionFullyQualifiedName = visitor.SegmentRunFunctionFullyQualifiedName,
                    InvocationSyntaxArgumentListTags = visitor.InvocationSyntaxArgumentListTags.ToList(),
                    InvocationArgumentConversions = visitor.InvocationArgumentConversions.ToList(),
                    ClassDefinition = visitor.ClassDefinition + visitor.SubsegmentDefinitions,
                    DynamicKernels = visitor.Kernels.ToDictionary(k => k.Key, v => KernelPacker.Pack(v.Value)),
                    VersionAPI = Version
                };
            }
            catch (Exception ex) {
                // Only Errors is set, holding the serialized tree and the full exception text.
                return new SegmentWriterResult {
                    Errors = new List<string>(new[] {
                    "Error segmenting: " + input.SegmentAST.Serialize() + Environment.NewLine + ex.ToString() })
                };
            }
            finally {
                // Running in finally restores the culture on both the success and the error path.
                if (origCulture != null) {
                    System.Threading.Thread.CurrentThread.CurrentCulture = origCulture;
                }
            }
        }

    }
}
