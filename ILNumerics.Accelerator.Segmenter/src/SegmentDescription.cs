using ILNumerics.Accelerator.Segmenter.AST;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

using System;
using System.Threading;

namespace ILNumerics.Accelerator.Segmenter
{
    /// <summary>
    /// Serializable description of an ILNumerics segment with related syntax information. 
    /// </summary>
    [Serializable]
    public class SegmentDescription
    {
        /// <summary>
        /// Shared by every instance in the process. Interlocked keeps IDs unique when descriptions
        /// are created on several threads.
        /// </summary>
        private static int segmentsGlobalCount = 0;

        public BaseNode SegmentAST { get; set; }
        public CompilerSettings CompilerSettings { get; set; }
        public TextSpan Span { get; set; }
        public SyntaxNode SyntaxTreeRoot { get; set; }
        public SyntaxNode SyntaxOptimized { get; set; }
        public string Name { get; set; }
        public int ID { get; private set; }
        public string OriginalText { get; set; }
        public string SegmentNamespace { get; internal set; }

        /// <summary>
        /// Create a new SegmentDescription object. 
        /// </summary>
        /// <param name="segmentAST">The AST assoicated with this segment.</param>
        /// <param name="span">The span of the syntax element which shall be replaced with the ILNumerics segment.</param>
        /// <param name="syntaxTreeRoot">The SyntaxNode which will be replaced with an ILNumerics segment.</param>
        /// <param name="name">The name to use in this segment.</param>
        public SegmentDescription(BaseNode segmentAST, TextSpan span, SyntaxNode syntaxTreeRoot, string name, string origText, CompilerSettings settings, string segmentNamespace)
        {
            this.SegmentAST = segmentAST;
            this.Span = span;
            this.SyntaxTreeRoot = syntaxTreeRoot;
            this.Name = name;
            this.SegmentNamespace = segmentNamespace;
            // IDs start at 1 and are never reused within a process.
            ID = Interlocked.Increment(ref segmentsGlobalCount);
            if (String.IsNullOrEmpty(Name))
                Name = String.Format("S{0}", ID);

            OriginalText = origText;
            // The settings are copied, so later changes to the caller's instance do not affect
            // this segment.
            CompilerSettings = new CompilerSettings(settings);
        }
    }

}
