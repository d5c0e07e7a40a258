/*
 * Base for nodes that produce array values from a size definition, up to three parameters and an
 * optional axis. The size is always placed as the first child and the parameters follow it, which
 * the Size property relies on. For the SetSize kernel it emits code that fills a size descriptor
 * array. The other code hooks return null here and are overridden by derived generators that need
 * index setup, stepping or reduction entry.
 */
using System;
using System.Linq;
using System.Text;
using ILNumerics.Accelerator.Core;
using ILNumerics.Accelerator.Segmenter;
using ILNumerics;
using System.Runtime.CompilerServices;

namespace ILNumerics.Accelerator.AST
{
    public abstract class GeneratorNode : DataNode, IArrayIterationInfoProvider
    {
        public virtual SizeDefinition Size
        {
            // Yields null when the first child is not a SizeDefinition.
            get { return Children[0] as SizeDefinition; }
        }
        public int? Axis { get; internal set; }

        protected GeneratorNode(string name, Type elementType, SizeDefinition size, int? axis = null) : base(name, elementType, new SizeDefinition[] { size })
        {
            Axis = axis;
        }
        protected GeneratorNode(string name, Type elementType, SizeDefinition size, Parameter param0, int? axis = null) : base(name, elementType, new Parameter[] { size, param0 })
        {
            Axis = axis;
        }

        protected GeneratorNode(string name, Type elementType, SizeDefinition size, Parameter param0, Parameter param1, int? axis = null) : 
            base(name, elementType, new Parameter[] { size, param0, param1 })
        {
            Axis = axis;
        }
        protected GeneratorNode(string name, Type elementType, SizeDefinition size, Parameter param0, Parameter param1, Parameter param2, int? axis = null) : base(name, elementType, new Parameter[] { size, param0, param1, param2 })
        {
            Axis = axis;
        }
        protected GeneratorNode(GeneratorNode source) : base(source)
        {
            Axis = source.Axis;
        }


        internal abstract CodeExpression GetValuesForIndex(SegmentKernelKind kind, uint reclevel);

        internal virtual string GetComputationExpression(SegmentKernelKind kind, params object[] parameters)
        {
            var sb = new StringBuilder();
            switch (kind)
            {
                case SegmentKernelKind.SetSize:
                    var pname = parameters[0] as string;
                    var len = (uint)Size.Children.Count();
                    // Descriptor layout: slot 0 holds the number of dimensions, slot 1 the element
                    // count, slot 2 zero, and slot 3 + i the length of dimension i. Example:
                    // constant sizes 3 and 4 give [0]=2, [1]=1, [3]=3, [1]*=3, [4]=4, [1]*=4, so
                    // [1]=12.
                    sb.AppendLine($"{pname}[0] = {len};");
                    sb.AppendLine(pname + "[1] = 1;");
                    for (int i = 0; i < len; ++i)
                    {
                        var param = Size.Children[i] as Parameter;
                        // A child that is not a Parameter writes nothing, leaving its slot and the
                        // element count untouched.
                        if (param != null) {
                            sb.AppendLine($"{pname}[{i + 3}] = {param.GetValue(false)};");
                            // Only constants whose value parses to 1 are skipped. Non-constant
                            // sizes always multiply in, and a constant whose text is not an
                            // integer makes long.Parse throw.
                            if(!(param is ScalarConstant) || long.Parse(param.GetValue(false).ToString()) != 1) {
                                // do not include constant ones into RELLEN
                                sb.AppendLine(pname + "[1] *= " + param.GetValue(false)+";");
                            }
                        }
                    }
                    sb.AppendLine(pname + "[2] = 0;");
                    // Raises the generated code's shared nDims when this generator has more
                    // dimensions, and clears its shared scalar flag when there is more than one
                    // element.
                    sb.AppendLine($"if (nDims < {len}) nDims = (uint)({len});");
                    sb.AppendLine($"if (scalar && {pname}[1] != 1) {{ scalar = false; }}");
                    return sb.ToString();
                case SegmentKernelKind.Scalar:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                case SegmentKernelKind.Segment:
                // Other kernel kinds get no size code from generators.
                default:
                    return "";
            }
        }

        internal virtual CodeExpression GetIndexInitializationExpression(SegmentKernelKind kind)
        {
            return null;
        }

        internal virtual CodeExpression GetIndexIncrementationExpression(WriterContext context, SegmentKernelKind kind)
        {
            return null;
        }

        internal virtual CodeExpression GetEnterReductionExpression(SegmentKernelKind kind, WorkingDimension wdim)
        {
            return null;
        }

        internal virtual CodeExpression GetIncreaseIterationVarExpression(SegmentKernelKind cPU, WorkingDimension workingDimension)
        {
            return null;
        }

        public virtual CodeExpression GetInitStrideExpression(SegmentKernelKind kind, WorkingDimension wd)
        {
            return null;
        }

        public override string getIdentifier()
        {
            // Example: a double node named "Ones" with axis 1 gives "<Double>ones(S,axis:1)",
            // where S is the size node's identifier; without an axis the suffix is left out.
            return "<" + Type.Name + ">" + Name.ToLower() + "(" + Size.Identifier + (Axis.HasValue ? String.Format(",axis:{0}", Axis) : "") + ")";
        }
    }
}
