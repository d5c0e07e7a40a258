using System;
using System.Collections.Generic;
using ILNumerics.Accelerator.AST;

namespace ILNumerics.Accelerator.Core.Compiler {
    /// <summary>
    /// The kernel writers walk the segment's tree as its visitor: the root opens the kernel and the loop
    /// along wdim0, each reduction declares its accumulator and opens a loop along its axis, leaves push the
    /// expression of their value, operations compose the values of their children, the return array stores
    /// the value and the root closes loop and kernel. Kernels compute element by element; the CLR kernels
    /// are marked <see cref="KernelFlags.CLRSIMDDisabled"/>, so their vector code paths stay off.
    /// </summary>
    public abstract partial class KernelWriterBase : IVisitor {

        DynamicKernel m_kernel;
        readonly Stack<CodeExpression> m_values = new Stack<CodeExpression>();

        /// <summary>Writes the kernel of <paramref name="root"/> for <paramref name="splitDim"/>.</summary>
        internal DynamicKernel Write(WriterContext context, RootNode root, int splitDim) {
            m_kernel = new DynamicKernel("S" + context.ID + "_" + KernelKind + "_" + (splitDim < 0 ? "m" + (-splitDim) : splitDim.ToString()));
            foreach (var wd in context.WorkingDimensions)
                m_kernel.AddDataDimension(wd.Index == 0 ? -1 : Convert.ToInt64(wd.Value));
            if (KernelKind == SegmentKernelKind.CLR)
                m_kernel.Flags |= KernelFlags.CLRSIMDDisabled;
            var writer = context.Writer;
            var split = context.SplitDim;
            try {
                context.Writer = this;
                context.SplitDim = splitDim;
                ASTIterator.Iterate(root, this, context, true);
            } finally {
                context.Writer = writer;
                context.SplitDim = split;
            }
            return m_kernel;
        }

        /// <summary>Level (working dimension index) of the loop that <paramref name="node"/> is evaluated in.</summary>
        static uint level(BaseNode node) {
            return node.Parent.Find<WorkingDimensionNode>(null, false).WorkingDimension.Index;
        }

        static CodeExpression accumulator(BaseNode node) {
            return new CompoundExpression(node.GetVariableName().ToLower() + "_{0}_0", new VectorLiteral("", false, false, false));
        }

        public void BeginVisit(WriterContext context, BaseNode node) {
            if (node is RootNode) {
                m_values.Clear();
                if (KernelKind == SegmentKernelKind.CLR) {
                    // C#: the prolog's constants and helpers are locals of the kernel method
                    WriteFunctionSignature(m_kernel, KernelKind, context);
                    WriteProlog(m_kernel, KernelKind, context);
                } else {
                    // OpenCL C: defines and the BSD type precede the kernel function
                    WriteProlog(m_kernel, KernelKind, context);
                    WriteFunctionSignature(m_kernel, KernelKind, context);
                }
                WriteInitIterationVars(m_kernel, KernelKind, context);
                WriteInitStrides(m_kernel, context);
            } else if (node is ReductionNode red) {
                DeclareLocalVars(m_kernel, red, context);
                var init = red.GetInitValueExpressionString(null, KernelKind);
                if (init != "0")
                    m_kernel.Add(new CompoundExpression("{0} = " + init + ";", accumulator(red)));
                if (red.Outputs[0] != null)
                    m_kernel.Add(new CodeLiteral("long " + red.Outputs[0].GetVariableName().ToLower() + "_idx = " + red.GetInitValueExpressionString(0, KernelKind) + ";"));
            }
            if (node is WorkingDimensionNode wdn)
                wdn.WriteBeginExpression(m_kernel, KernelKind, context);
        }

        public void Visit(WriterContext context, BaseNode node) {
            var composer = Composers.GetExpComposer(KernelKind, context);
            switch (node) {
                case RootNode _:
                case OutputArray _:
                case SizeDefinition _:
                    break;
                case ReturnArray ret: {
                        string v = ret.GetVariableName();
                        m_kernel.Add(new CompoundExpression(v.ToUpper() + "[" + v.ToUpper() + "ID0] = (" + context.MapScalarType(ret.Type.Name) + ")({0});", m_values.Pop()));
                        m_kernel.Add(new CodeLiteral(v.ToUpper() + "ID0 += " + v.ToLower() + "str0;"));
                        break;
                    }
                case ReductionNode red: {
                        var value = m_values.Pop();
                        var acc = accumulator(red);
                        var lvl = red.WorkingDimension.Index;
                        var I = red.Outputs[0];
                        var idx = I == null ? null : new CodeLiteral(I.GetVariableName().ToLower() + "_idx");
                        var aux = new List<CodeExpression> { value, new CodeLiteral("i" + lvl), idx };
                        m_kernel.Add(red.GetOuterReductionExpression(value, acc, composer, false, aux));
                        red.WriteEndExpression(m_kernel, KernelKind, context);
                        if (I != null) {
                            string iv = I.GetVariableName().ToUpper();
                            m_kernel.Add(new CodeLiteral(iv + "[" + iv + "ID" + level(red) + "] = (" + context.MapScalarType(I.Type.Name) + ")(" + idx + ");"));
                        }
                        m_values.Push(acc);
                        break;
                    }
                case UnaryNode un:
                    m_values.Push(new CompoundExpression("({0})", un.GetComputationExpression(m_values.Pop(), composer)));
                    break;
                case BinaryNode bin: {
                        var right = m_values.Pop();
                        var left = m_values.Pop();
                        m_values.Push(new CompoundExpression("({0})", bin.GetBinaryExpression(left, right, composer)));
                        break;
                    }
                case InputArray input: {
                        string v = input.GetVariableName().ToUpper();
                        m_values.Push(new CodeLiteral(v + "[" + v + "ID" + level(input) + "]"));
                        break;
                    }
                case GeneratorNode gen:
                    if (gen.GetType().Name.StartsWith("ArangeNode")) {
                        // the arange value is its iteration variable
                        m_values.Push(new CodeLiteral(gen.GetVariableName().ToUpper() + "ID"));
                    } else {
                        m_kernel.Add(gen.GetValuesForIndex(KernelKind, level(gen)));
                        m_values.Push(new CodeLiteral(gen.GetVariableName().ToLower() + "__0"));
                    }
                    break;
                case ScalarNode scalar:
                    // sizes and generator parameters are read by their parent
                    if (!(scalar.Parent is SizeDefinition || scalar.Parent is GeneratorNode))
                        m_values.Push(new CodeLiteral(scalar.GetVariableName().ToLower()));
                    break;
                default:
                    throw new NotSupportedException("The kernel writers do not support nodes of type " + node.GetType().Name + ".");
            }
        }

        public void EndVisit(WriterContext context, BaseNode node) {
            if (node is RootNode root)
                root.WriteEndExpression(m_kernel, KernelKind, context);
        }
    }
}
