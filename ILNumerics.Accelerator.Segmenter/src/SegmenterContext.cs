/*
 * Holds the state shared by CSharpSegmentRewriter and the transformer. This covers the segmenter
 * service, the segment map, generated code, kernel blobs by id, compiler settings by position, and
 * the invocation counter.
 */
using ILNumerics.Accelerator.Segmenter.Transformers;
using ILNumerics.Accelerator.WCF;

using Microsoft.CodeAnalysis;

using System;
using System.Collections.Generic;

namespace ILNumerics.Accelerator.Segmenter
{
    public class SegmenterContext
    {
        public ISegmentCreationService SegmenterService { get; set; }

        public IDictionary<ulong, byte[]> Kernels;

        public string ID { get; set; } = Guid.NewGuid().ToString();

        public IDictionary<SyntaxNode, SegmentDescription> Segments = new Dictionary<SyntaxNode, SegmentDescription>();

        public CSharpTransformer<SyntaxNode> Transformer { get; set; }

        public Stack<Stack<SyntaxNode>> SegmentsNodes = new Stack<Stack<SyntaxNode>>();
        public System.Text.StringBuilder SegmentsCode { get; internal set; } = new System.Text.StringBuilder();

        public int FileID { get; set; }
        public int SpanEnd { get; internal set; }
        public string TFM { get; set; }

        //may be different for different segments
        public Dictionary<long, CompilerSettings> Settings = new();

        public string AssemblyFileIdIdentifier { get; internal set; }

        //find the last key which is not greater than pos
        public CompilerSettings FindSettingAt(long pos)
        {
            // Relies on Settings keys having been added in ascending order. For example, keys 0,
            // 100 and 250 with pos 180 yield the settings at 100. If pos lies before the first
            // key, last stays 0, so a key 0 must exist or the lookup throws.
            long last = 0;
            foreach (var key in Settings.Keys)
            {
                if (key > pos) break;
                last = key;
            }
            return Settings[last];
        }
        public ulong RunInvocationCounter { get; internal set; } = 1UL;// each run segment invocation has to get its own id for matching environment

        public SegmenterContext(Compilation compilation, SemanticModel model, IDictionary<ulong, byte[]> kernel = null)
        {
            // Falls back to an empty kernel dictionary; the transformer receives this context
            // itself.
            this.Kernels = kernel ?? new Dictionary<ulong, byte[]>();
            Transformer = new CSharpTransformer<SyntaxNode>(compilation, model, this);
        }
    }
}
