/*
 * Builds a C# expression that estimates a segment's cost as a Vector3 of CPU, GPU and accelerator
 * costs. A post-order walk keeps partial cost strings on a stack: input arrays, scalar constants
 * and scalar variables push Vector3.Zero, and unary and binary nodes add their own cost to their
 * operands' costs. A reduction node scales its inner cost by the work size of its entry in
 * awaiter.Context.Nodes. At the root, the total is multiplied by
 * awaiter.Context.SplitDimNode.OutSize, so the result only compiles where an awaiter is in scope.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace ILNumerics.Accelerator.AST
{
    public class CSharpInstructionCostWriter : WriterBase, IVisitor
    {
        #region constants

        private const string COSTFUNCTEMPVARNAME = "fl0";

        #endregion

        #region Properties

        internal override SegmentKernelKind KernelKind => SegmentKernelKind.Scalar;

        /// <summary>
        /// Receives only the final root expression; Create uses a fresh writer, so nothing carries
        /// over between calls.
        /// </summary>
        StringBuilder Builder { get; set; } = new StringBuilder();

        Stack<string> CostStack { get; set; } = new Stack<string>();
        #endregion

        /// <summary>
        /// Indexes awaiter.Context.Nodes in the order reduction nodes are visited: the first one
        /// uses Nodes[0].
        /// </summary>
        int reductionNodesVisited = 0;

        /// <summary>
        /// Each device cost expression must parse as a long, or long.Parse throws. For example,
        /// costs 3, 10 and 2 yield "new Vector3(3, 10, 2)".
        /// </summary>
        string assembleCost (OperationNode node)
        {
            var cpucost = long.Parse(node.GetCostExpression(DeviceTypes.DEVICETYPE_CPU));
            var gpucost = long.Parse(node.GetCostExpression(DeviceTypes.DEVICETYPE_GPU));
            var accelpucost = long.Parse(node.GetCostExpression(DeviceTypes.DEVICETYPE_ACCELERATOR));
            return string.Format("new Vector3({0}, {1}, {2})", cpucost, gpucost, accelpucost);
        }

        public static string Create(WriterContext context, RootNode r)
        {
            var writer = new CSharpInstructionCostWriter();
            var con = context ?? new WriterContext(writer);
            ASTIterator.Iterate(r, writer, con, true);
            return writer.Builder.ToString();
        }

        #region IVisitor interface

        void IVisitor.Visit(WriterContext context, BaseNode node)
        {
            if (node is UnaryNode un)
            {
                // Post-order traversal guarantees that the operand's cost string was pushed before
                // its parent is visited.
                var operand = CostStack.Pop();
                CostStack.Push(operand + " + " + assembleCost(un));
                return;
            }
            if (node is BinaryNode bin)
            {
                // to maintain left to right order, pop from stack in reverse order
                var right = CostStack.Pop();
                var left = CostStack.Pop();
                CostStack.Push(left + " + " + right + " + " + assembleCost(bin));
                return;
            }
            if (node is ReductionNode reduction) // <- can only happen for the "row" node
            {
                var inner = CostStack.Pop();
                // The inner cost is paid once per element, WorkSize times, and combining WorkSize
                // values takes WorkSize - 1 reduction steps. For the first reduction this gives
                // "(inner) * awaiter.Context.Nodes[0].WorkSize + new Vector3(…) *
                // (awaiter.Context.Nodes[0].WorkSize - 1)".
                CostStack.Push($"({inner}) * awaiter.Context.Nodes[{reductionNodesVisited}].WorkSize + {assembleCost(reduction)} * (awaiter.Context.Nodes[{reductionNodesVisited}].WorkSize - 1)");
                reductionNodesVisited++;
                return;
            }

            if (node is InputArray || node is ScalarConstant || node is ScalarVariable)
            {
                CostStack.Push("Vector3.Zero");
                return;
            }
        }

        public void BeginVisit(WriterContext context, BaseNode node)
        {
            if (node is RootNode)
            {
                // Clearing at each root keeps leftovers from an earlier run out of this result.
                CostStack.Clear();
            }
        }

        void IVisitor.EndVisit(WriterContext context, BaseNode node)
        {
            if (node is RootNode root)
            {
                var result = CostStack.Pop();
                Builder.Append("("+result+") * awaiter.Context.SplitDimNode.OutSize");
            }
        }

        #endregion

    }
}
