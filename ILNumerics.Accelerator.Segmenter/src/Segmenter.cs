/*
 * Abstract base for segmenters: holds the compilation and leaves method analysis (AnalyseMethod)
 * and file processing (Process) to subclasses, which report through Results.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ILNumerics.Accelerator.Segmenter
{
    public abstract class Segmenter
    {

        #region Fields

        private Compilation compilation;

        #endregion Fields
        public abstract IEnumerable<OutputDescription> Process(string serviceURI = null);

        public abstract List<AST.BaseNode> AnalyseMethod(IMethodSymbol method);


        #region Private Fields

        private Dictionary<string, IEnumerable<SegmentDescription>> compilationUnits = new();

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Defaults to a ConcurrentBag, so results may be added from parallel work.
        /// </summary>
        public IEnumerable<OutputDescription> Results { get; protected set; } = new ConcurrentBag<OutputDescription>();

        #endregion Public Properties

        #region Public Constructors

        public Segmenter(Compilation compilation)
        {
            this.Compilation = compilation;
            // Adds one empty segment list per syntax tree, keyed by file path; two trees sharing a
            // path make Add throw.
            foreach (SyntaxTree tree in compilation.SyntaxTrees)
                this.compilationUnits.Add(tree.FilePath, new List<SegmentDescription>());
        }

        #endregion Public Constructors

        #region Internal Properties

        internal Compilation Compilation { get => compilation; set => compilation = value; }

        public string AssemblyName
        {
            get
            {
                return this.Compilation.AssemblyName;
            }
        }
        #endregion Internal Properties
    }

}
