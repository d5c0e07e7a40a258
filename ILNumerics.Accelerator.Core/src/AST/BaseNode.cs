/*
 * Defines the root of the expression-tree node hierarchy, where each node carries a name, an
 * element type, an ID, a parent link and an optional tag. Subclasses supply the identifier text,
 * the scalar flag, the complexity and the clone. The identifier is built on first read and then
 * cached. Some questions a node cannot answer itself, such as the reduction index, are handed to
 * its parent, so nodes must be linked into a tree before those calls.
 */
using System;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;
using static ILNumerics.Accelerator.Core.NamesMapper;
using System.Reflection;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ILNumerics.Accelerator.AST
{
    public abstract class BaseNode
    {
        /// <summary>
        /// Gets or sets the node's parent.
        /// (null in case of root nodes.)
        /// </summary>
        public BaseNode Parent { get; set; }
        public int ID { get; internal set; }

        public string Name { get; set; }
        private string m_identifier;
        public string Identifier
        {
            get
            {
                // The identifier is rebuilt on every read while the cached value is null or empty,
                // so an empty result from getIdentifier is never kept. Assigning through the
                // setter replaces the computed text.
                if (String.IsNullOrEmpty(m_identifier))
                {
                    m_identifier = getIdentifier();
                }
                return m_identifier;
            }
            set { m_identifier = value; }
        }
        public abstract string getIdentifier();

        public Type Type { get; set; }

        public abstract bool IsScalar { get; }
        public MethodInfo Origin { get; set; }
        public virtual bool IsConstant { get; set; }
        public object Tag { get; set; }
        public virtual bool IsTypePreserving
        {
            get { return true; }
        }



        public abstract BaseNode Clone();

        public BaseNode(string name, Type elementType)
        {
            Name = name;
            Type = elementType;
        }

        protected BaseNode(BaseNode source)
        {
            // Parent is copied as is, so a clone first points at the source's parent; the
            // InnerNode and OperationNode copies then re-parent the cloned children to the new
            // node. Origin is not copied.
            Tag = source.Tag;
            Parent = source.Parent;
            ID = source.ID;
            Name = source.Name;
            Type = source.Type;
            IsConstant = source.IsConstant;
        }

        public static T Create<T>() where T : new()
        {
            return new T();
        }

        /// <summary>
        /// Walks up the parent chain until some node overrides this and answers. A node without a
        /// parent must override it.
        /// </summary>
        public virtual uint GetReductionIndex() => Parent.GetReductionIndex();
        public abstract int GetComplexity();
        public string GetVariableName()
        {
            // For example, ID 7 yields "v7"; ReductionNode lowercases this to build its generated
            // variable names.
            return string.Format("v{0}", ID);
        }
        internal BaseNode GetVariableInfo()
        {
            return WriterBase.GetDataSink(this);
        }

        public virtual T Find<T>(Func<T, bool> predicate = null, bool downwards = true) where T : BaseNode
        {
            // This leaf version tests only this node and ignores downwards. InnerNode and
            // OperationNode extend the search to children, outputs and parents.
            if (this is T)
                if (predicate == null || predicate(this as T))
                    return this as T;
            return null;
        }

        /// <summary>
        /// Visit the expression node and provide indications for the beginning of a complete expression.
        /// </summary>
        /// <typeparam name="T">The type of the visitor.</typeparam>
        /// <param name="consumer">Instance of the visitor which is expected to accept notifications on
        /// beginning or end of complete expressions.</param>
        internal virtual void WriteBeginExpression<T>(T consumer, SegmentKernelKind kind, WriterContext context) where T : ISectionHandler
        {
        }

        internal virtual void WriteEndExpression<T>(T consumer, SegmentKernelKind kind, WriterContext context) where T : ISectionHandler
        {
        }

        internal virtual void WriteVisitExpression<T>(T consumer, SegmentKernelKind kind, WriterContext context) where T : ISectionHandler
        {
        }
    }
}
