namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Callback contract for tree walks: BeginVisit runs before a node is handled, Visit while it
    /// is handled, and EndVisit after it, each with the writer context.
    /// </summary>
    public interface IVisitor {

        /// <summary>
        /// Called before a node is visited
        /// </summary>
        /// <param name="node">The node to be visited</param>
        void BeginVisit(WriterContext context, BaseNode node);

        /// <summary>
        /// Called when the currently visited node is visited 
        /// </summary>
        /// <param name="node">The node that was visited</param>
        void Visit(WriterContext context, BaseNode node);

        /// <summary>
        /// Called after a node has beend visited
        /// </summary>
        /// <param name="node">The node after which this method is called</param>
        void EndVisit(WriterContext context, BaseNode node);

    }
}
