using ILNumerics.Compute.Wrapper;
using System.Linq;

namespace ILNumerics.Accelerator.AST {
    /// <summary>
    /// Static helper class to iterate through abstract syntax trees
    /// </summary>
    public static class ASTIterator {


        #region iteration 

        /// <summary>
        /// Without a context a fresh one is created, so the GlobalOutputs test below succeeds and
        /// IDs are renamed unless renaming is disabled.
        /// </summary>
        public static void Iterate(BaseNode ast, IVisitor visitor, WriterContext context = null, bool allowRenamingofIDs = true) {
            context = context ?? new WriterContext(visitor);

            #region rename IDs - if required
            // IDs are renamed when there are no global outputs, or when the first DataNode still
            // has ID 0, taken as meaning it was never named.
            if (allowRenamingofIDs) {
                // IF not in "isChanged" mode always rename all IDS!
                //   or: we don't know which nodes were changed
                if (context.GlobalOutputs == null || context.GlobalOutputs.Count == 0 || // NOTE: empty state may happen in case of constant moving (FLattener->GetMemOwners)
                    ast.Find<DataNode>(null, true) != null && ast.Find<DataNode>(null, true).ID == 0) {
                    // The debug solo filter is cleared during renaming so that every node gets a
                    // name; finally restores it even if renaming throws.
                    var typeFilter = context.DebugSoloNodeType; // temporarily suspend debug filter!
                    try {
                        context.DebugSoloNodeType = null;
                        VisitNode(new ILNumerics.Accelerator.AST.VariableNamer(), context, ast);
                    } finally {
                        context.DebugSoloNodeType = typeFilter;
                    }
                }
            }
            #endregion

            // A VariableNamer visitor is not run a second time, because renaming above already
            // covers it. With renaming disabled it does not run at all.
            if (!(visitor is VariableNamer)) 
                VisitNode(visitor, context, ast);
        }

        /// <summary>
        /// Visit every node recursively and call into Visitor's interface methods
        /// </summary>
        /// <remark>"Solo node writer process"</remark>
        private static void VisitNode(IVisitor visitor, WriterContext ctx, BaseNode node) {
            if (node == null) return;
            // RecursionLevel is incremented on entry and decremented on exit, so it stays balanced
            // unless a visitor throws.
            ctx.RecursionLevel++;
            #region "solo node writer process"
            // SOLO-NODE WRITER PROCESS: It would be better if the solo-node processing would not be included here at all.
            //                           At least the branches should not be visited! It is most efficient to terminate
            //                           early anyway!
            //                           Furthermore it is required that the (complicated) visitor protocol is kept simple
            //                           in the case where the visitor is only interested in visiting a few nodes.
            //                           Here, the responsibility of begin and end of visit of single nodes rests with 
            //                           the visitor: some of them need not to get the recursion started by the method 
            //                           calling the Visit(...). 
            //                           Moreover the visitor shoud be independent from the self proper traversal:
            //                           it should only specify "inner" nodes in which it would like to be informed,
            //                           nothing more. But we should not have to add "droplist" functionality to the
            //                           visitor (c.f. InputMiningVisitor) -> large overhead for any visitor. :/
            if (ctx.DebugSoloNodeType == null || ctx.DebugSoloNodeType.IsAssignableFrom(node.GetType())) {
                // if a single node is to be written, only the specified node should be visited: 
                // all other nodes need not to adhere to a begin/end visit protocol.
                // (Note: the node to write must be a leaf node)
                visitor.BeginVisit(ctx, node);
            }
            #endregion

            // VisitChildren
            if (node is InnerNode) {
                // Children are visited before the node's own Visit (post-order), but BeginVisit
                // fires before the children.
                var children = node as InnerNode;
                for (int i = 0; i < children.Children.Length; ++i) {
                    var child = children.Children[i];
                    VisitNode(visitor, ctx,child);
                }
            }

            // Visit
            #region visit node itself
            // "not solo node writer" or current node matches solo-node class type: do writing
            if (ctx.DebugSoloNodeType == null || ctx.DebugSoloNodeType.IsAssignableFrom(node.GetType()))
                visitor.Visit(ctx, node);
            #endregion

            #region "solo node writer process"
                // protocol: End(Visit)
            if (ctx.DebugSoloNodeType == null || ctx.DebugSoloNodeType.IsAssignableFrom(node.GetType()))
                visitor.EndVisit(ctx, node);
            #endregion

            if (node is OperationNode) {
                // also make sure that all output nodes of writable 
                // operation nodes are actually visited (and the
                // correct "Begin-Visit/End-Visit" calls are made)
                var opnode = node as OperationNode;
                // The Outputs of operation nodes are not children, so they get their own Begin,
                // Visit and End here without recursing into them.
                foreach (var outp in opnode.Outputs) {
                    if (outp != null ) {
                        // The solo filter is tested against the operation node's type, not the
                        // output's type.
                        if (ctx.DebugSoloNodeType == null || ctx.DebugSoloNodeType.IsAssignableFrom(node.GetType())) {
                            visitor.BeginVisit(ctx, outp);
                            visitor.Visit(ctx, outp);
                            visitor.EndVisit(ctx, outp);
                        }
                    }
                }
            }
            ctx.RecursionLevel--;
        }

        #endregion


    }
}
