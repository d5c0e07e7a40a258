using System;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;
using static ILNumerics.Accelerator.Core.NamesMapper;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Abstract base class for all kinds of data nodes.
    /// </summary>
    public abstract class DataNode : InnerNode
    {
        /// <summary>
        /// The parameter index, if the DataNode is a parameter of the
        /// segment. Otherwise this member variable is negative.
        /// </summary>
        internal int ParameterIndex { get; set; }

        /// <summary>
        /// A null source gives a node with no children rather than one null child.
        /// </summary>
        public DataNode(string name, BaseNode A, Type type) :
            base(name, type, A != null ? new BaseNode[] { A } : new BaseNode[] { })
        {
        }

        public DataNode(string name, Type type, IEnumerable<Parameter> parameter) :
            base(name, type, parameter)
        {
        }

        /// <summary>
        /// ParameterIndex is kept so a cloned node still maps to the same segment parameter.
        /// </summary>
        protected DataNode(DataNode source) : base(source)
        {
            ParameterIndex = source.ParameterIndex;
        }
        /// <summary>
        /// Dimension loop constructions spanning the complete BSD of this node
        /// (rows/columns) may be handled over to the node being processed in this
        /// function here.
        /// 
        /// The consumer (writer) can then query the node for being processed or not via
        /// DataNode.ProcessingDimensionLoop. Its up to the implementation of node to check for beeing 
        /// previously called with EnterWorkingDimLoop in the constructor of structured loops.
        /// </summary>
        internal virtual CodeExpression EnterWorkingDimLoop(SegmentKernelKind kind, WriterContext context, WorkingDimension workingDimension)
        {
            return null;
        }
        /// <summary>
        /// Fixed cost that does not depend on children.
        /// </summary>
        public override int GetComplexity()
        {
            return 2;
        }
    }
}
