using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Writes the segment's SetSize: the size of each node (a BSD buffer "b&lt;n&gt;") from the sizes of the
    /// inputs, broadcast by binary operations and reduced by reductions, the sizes of the outputs and the
    /// execution context nodes (one per reduction, then the root's) that the kernels loop over.
    /// </summary>
    public class CSharpSetSizeWriter : WriterBase, IVisitor
    {
        /// <summary>
        /// This writer emits only the SetSize method. The kernel bodies come from other writers.
        /// </summary>
        internal override SegmentKernelKind KernelKind => SegmentKernelKind.SetSize;

        /// <summary>
        /// Collects the generated C# source. Create returns it once the walk ends.
        /// </summary>
        StringBuilder Builder { get; } = new StringBuilder();
        /// <summary>
        /// Holds the names of the size buffers of the operands that have not been consumed yet. It
        /// works as a post-order evaluation stack.
        /// </summary>
        Stack<string> Sizes { get; } = new Stack<string>();
        int m_buffers;

        internal static string Create(WriterContext context, RootNode r)
        {
            var writer = new CSharpSetSizeWriter();
            ASTIterator.Iterate(r, writer, context ?? new WriterContext(writer), true);
            return writer.Builder.ToString();
        }

        string newBuffer()
        {
            // Each buffer gets a fresh name. Two nodes never share a buffer.
            string b = "b" + m_buffers++;
            // There are 3 header entries and 2 entries per dimension. The dimension lengths start
            // at index 3, [0] holds the number of dimensions and [1] the number of elements.
            Builder.AppendLine($"long* {b} = stackalloc long[3 + 2 * maxDims];");
            return b;
        }

        void IVisitor.BeginVisit(WriterContext context, BaseNode node)
        {
            if (!(node is RootNode))
                return;
            Sizes.Clear();
            int nIn = context.GlobalInputs.Count;
            // A generator can have more dimensions than any input, so buffers are sized for the
            // larger of the two. DefaultIfEmpty keeps Max from throwing when there is no
            // generator.
            int maxGenerated = context.GlobalGeneratorArray.Select(g => g.Size.Children.Length).DefaultIfEmpty(0).Max();
            Builder.AppendLine("public override unsafe void SetSize(long** bsds, ExecutionContext context) {");
            Builder.AppendLine("uint nDims = 0; int nsDims = 0; bool scalar = true; bool broadcasting = false; long wdimLen = 1;");
            // Inputs are read from bsds[1] on, matching ParameterIndex + 1 below.
            Builder.AppendLine($"for (int p = 1; p <= {nIn}; p++) if (nDims < bsds[p][0]) nDims = (uint)bsds[p][0];");
            Builder.AppendLine($"int maxDims = (int)Math.Max(nDims, {maxGenerated}u);");
            // scalar arguments follow the two kernel arguments of each array
            for (int i = 0; i < context.GlobalScalarVariables.Count; i++)
            {
                var s = context.GlobalScalarVariables[i];
                // Example: with 2 inputs and 1 output, scalar 0 is kernel argument 6 and scalar 1
                // is kernel argument 7.
                Builder.AppendLine($"var {s.GetVariableName()} = ((SegmentAwaiter)context.Awaiter).GetKernelArgument<{s.Type.Name}>({(nIn + context.GlobalOutputs.Count) * 2 + i});");
            }
            Builder.AppendLine("context.Nodes.Clear();");
        }

        void IVisitor.Visit(WriterContext context, BaseNode node)
        {
            switch (node)
            {
                case InputArray input: {
                        string b = newBuffer();
                        string p = $"bsds[{input.ParameterIndex + 1}]";
                        // Copies only the header and the input's own dimensions. Entries beyond
                        // them stay unset.
                        Builder.AppendLine($"for (int k = 0; k < 3 + {p}[0]; k++) {b}[k] = {p}[k];");
                        Builder.AppendLine($"if (scalar && {b}[1] != 1) scalar = false;");
                        Sizes.Push(b);
                        break;
                    }
                case ScalarNode scalar:
                    // A scalar inside a size definition or generator describes a size. It is not
                    // an operand, so it gets no buffer.
                    if (!(scalar.Parent is SizeDefinition || scalar.Parent is GeneratorNode))
                    {
                        string b = newBuffer();
                        // A scalar operand has 0 dimensions and 1 element.
                        Builder.AppendLine($"{b}[0] = 0; {b}[1] = 1; {b}[2] = 0;");
                        Sizes.Push(b);
                    }
                    break;
                case GeneratorNode gen: {
                        string b = newBuffer();
                        Builder.Append(gen.GetComputationExpression(SegmentKernelKind.SetSize, b));
                        Sizes.Push(b);
                        break;
                    }
                case BinaryNode _: {
                        // Operands are pushed left first, so the right one is on top.
                        string right = Sizes.Pop(), left = Sizes.Pop();
                        string b = newBuffer();
                        Builder.AppendLine($"if (broadcastBSD({left}, {right}, {b}, context.ArrayStyle)) broadcasting = true;");
                        Sizes.Push(b);
                        break;
                    }
                case ReductionNode reduction: {
                        // the reduction shrinks the size of its operand in place and adds its context node
                        string b = Sizes.Peek();
                        Builder.Append(reduction.GetOuterReductionExpression<string>(b, null, Composers.SetSize(context), false, null));
                        if (reduction.Outputs[0] != null)
                            Builder.AppendLine($"setOutputSize(context, {reduction.Outputs[0].ParameterIndex - context.GlobalInputs.Count}, {b});");
                        break;
                    }
            }
        }

        void IVisitor.EndVisit(WriterContext context, BaseNode node)
        {
            if (!(node is RootNode root))
                return;
            // When the walk ends, only the root's size is left on the stack.
            string b = Sizes.Pop();
            // A scalar has 0 dimensions but is reported as 1.
            Builder.AppendLine($"context.NDims = (uint)Math.Max(1, {b}[0]);");
            // A WDim0 that is already set wins. Otherwise ILNumericsV4 style works along the first
            // dimension and the other styles along the last.
            Builder.AppendLine("int wdim0 = context.WDim0 ?? (context.ArrayStyle == ArrayStyles.ILNumericsV4 ? 0 : (int)context.NDims - 1);");
            Builder.AppendLine("context.WDim0 = wdim0;");
            // If wdim0 lies beyond the result's dimensions, its length counts as 1.
            Builder.AppendLine($"wdimLen = {b}[0] > wdim0 ? {b}[3 + wdim0] : 1;");
            Builder.AppendLine($"nsDims = 0; for (int i = 0; i < {b}[0]; i++) if ({b}[3 + i] != 1) nsDims++;");
            Builder.AppendLine($"if (scalar && {b}[1] != 1) scalar = false;");
            Builder.AppendLine("var rootNode = new ExecutionContext.Node() {");
            Builder.AppendLine($"OutSize = {b}[1], WorkSize = wdimLen, IsScalar = scalar, IsBroadcasting = broadcasting, NonSingletonDims = nsDims,");
            // GRange is the number of runs along wdim0. For 12 elements and wdimLen 4 it is 3. An
            // empty result gives 0 instead of a division by zero.
            Builder.AppendLine($"GRange = wdimLen == 0 ? 0 : {b}[1] / wdimLen, Index = wdim0, AstID = {root.ID} }};");
            Builder.AppendLine("context.Nodes.Add(rootNode);");
            Builder.AppendLine("context.SplitDimNode = rootNode;");
            // one work item per run along wdim0, or (for arrays that extend along wdim0 only) chunks of wdim0
            Builder.AppendLine("context.SplitDim = nsDims == 1 && wdimLen > 1 ? 0 : -1;");
            if (context.ReturnValue != null)
                Builder.AppendLine($"setOutputSize(context, {context.ReturnValue.ParameterIndex - context.GlobalInputs.Count}, {b});");
            Builder.AppendLine("}");
        }
    }
}
