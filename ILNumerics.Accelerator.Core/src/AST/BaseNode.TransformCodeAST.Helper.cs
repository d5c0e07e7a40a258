using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ILNumerics.Accelerator.Segmenter.AST; 

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Nodes implement this hook to pass the request for prolog initialization code on to their
    /// children.
    /// </summary>
    internal interface IKernelPrologHook { 
        /// <summary>
        /// Propagate the request for code expressions to be initialized in the kernel prolog 
        /// to a node's children. 
        /// </summary>
        /// <typeparam name="T">Any type consuming code expressions.</typeparam>
        /// <param name="consumer">The consumer of the code expressions, in most cases an <see cref="ExpressionWriter"/>.</param>
        /// <param name="root">The root of the Code AST to write.</param>
        /// <param name="context">The operation context</param>
        void VisitProlog<T>(T consumer, BaseNode root, WriterContext context, WriterBase writer) where T : IExpressionConsumer;
    }

    /// <summary>
    /// Propagate the request for code expressions to be filled in at all locations where 
    /// they are needed in consumer. The interface is used to propagate the request down the AST
    /// to all code expressions.
    /// </summary>
    internal interface ISegmentGlobalIndexConsumer {
        /// <summary>
        /// Supply all code expressions required by this node to the provider.
        /// </summary>
        /// <param name="provider">The object, which has requested all expressions</param>
        void GetExpressions(ISegmentGlobalIndexProvider provider);
    }

    /// <summary>
    /// Receive and process requests for expressions of all global indices. The caller has
    /// requested from a children node his <see cref="IndexOffsetNode"/>s.
    /// Each indexing operation usually may require special expressions, which are collected
    /// and provided by this class.
    /// </summary>
    public interface ISegmentGlobalIndexProvider {
        /// <summary>
        /// Get or set a list of working dimensions. If the parent node does not supply
        /// an own working dimension definition, the WDs from caller are used. 
        /// </summary>
        IList<WorkingDimension> WorkingDimensions { get; set; }
    }

    /// <summary>
    /// Provide initialization code for an array which may be used as the scalar's
    /// array iteration info.
    /// </summary>
    internal interface IArrayIterationInfoProvider {
        /// <summary>
        /// For a given kind and dimension this methods produces the change in the current element
        /// index for any given array in the scope of the current expressions, according to the index
        /// required by this method's caller.
        /// </summary>
        /// <param name="kind">Kind of the kernel, which refers to the change</param>
        /// <param name="wd">The working dimension the stride refers to (needs to be one in the model)</param>
        /// <returns>An CodeExpression, providing the index change in the context of the given kernel for the
        /// current working dimension.</returns>
        CodeExpression GetInitStrideExpression(SegmentKernelKind kind, WorkingDimension wd);
    }

}
