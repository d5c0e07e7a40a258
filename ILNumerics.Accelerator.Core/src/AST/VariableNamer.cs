using System.Collections.Generic;
using System.Linq;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Names the nodes of a segment (<see cref="BaseNode.ID"/>, from 1 on) and collects what the writers need
    /// in the context: the global inputs (each argument once), the outputs (the return value first), scalar
    /// variables and constants, generators, the parameter index of each array and the working dimensions.
    /// </summary>
    public class VariableNamer : IVisitor
    {
        readonly Dictionary<string, BaseNode> m_arguments = new Dictionary<string, BaseNode>();
        readonly List<InputArray> m_inputs = new List<InputArray>();
        readonly List<ReductionNode> m_reductions = new List<ReductionNode>();

        public void BeginVisit(WriterContext context, BaseNode node)
        {
            if (node is RootNode root)
            {
                context.NodeCount = 0;
                context.GlobalInputs.Clear();
                context.GlobalOutputs.Clear();
                context.GlobalScalarVariables.Clear();
                context.GlobalScalarConstants.Clear();
                context.GlobalGeneratorArray.Clear();
                context.ReturnValue = null;
                root.WorkingDimension = new WorkingDimension(0, root);
                context.WorkingDimensions = new List<WorkingDimension> { root.WorkingDimension };
            }
            node.ID = ++context.NodeCount;
            if (node is DataNode data)
                data.ParameterIndex = -1;
        }

        /// <summary>Arguments (input arrays, scalar variables) given twice are one parameter: the later nodes take the ID of the first.</summary>
        bool isRepeated(BaseNode node)
        {
            var key = node.GetType().Name + ":" + node.Name + ":" + node.Tag;
            if (m_arguments.TryGetValue(key, out var first))
            {
                node.ID = first.ID;
                return true;
            }
            m_arguments.Add(key, node);
            return false;
        }

        public void Visit(WriterContext context, BaseNode node)
        {
            switch (node)
            {
                case InputArray input:
                    m_inputs.Add(input);
                    if (!isRepeated(input))
                        context.GlobalInputs.Add(input);
                    break;
                case ReturnArray ret:
                    context.ReturnValue = ret;
                    context.GlobalOutputs.Insert(0, ret);
                    break;
                case OutputArray output:
                    context.GlobalOutputs.Add(output);
                    break;
                case ScalarVariable variable:
                    if (!isRepeated(variable))
                        context.GlobalScalarVariables.Add(variable);
                    break;
                case ScalarConstant constant:
                    context.GlobalScalarConstants.Add(constant);
                    break;
                case GeneratorNode generator:
                    context.GlobalGeneratorArray.Add(generator);
                    break;
                case ReductionNode reduction:
                    m_reductions.Add(reduction);
                    break;
            }
        }

        public void EndVisit(WriterContext context, BaseNode node)
        {
            if (!(node is RootNode))
                return;
            foreach (var input in m_inputs)
                input.ParameterIndex = context.GlobalInputs.FindIndex(i => i.ID == input.ID);
            for (int i = 0; i < context.GlobalOutputs.Count; i++)
                context.GlobalOutputs[i].ParameterIndex = context.GlobalInputs.Count + i;
            // SetSize adds the execution context node of each reduction in the order visited here, and the
            // root's last; the kernels read the node of working dimension k at Nodes[Count - 1 - k].
            for (int k = 1; k <= m_reductions.Count; k++)
            {
                var reduction = m_reductions[m_reductions.Count - k];
                reduction.WorkingDimension = new WorkingDimension((uint)k, reduction);
                context.WorkingDimensions.Add(reduction.WorkingDimension);
            }
        }
    }
}
