using System;
using System.Globalization;
using ILNumerics.Accelerator.Core;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Base of all writers: what they share about the kernel kind they write and the naming of values.
    /// </summary>
    public abstract class WriterBase
    {
        /// <summary>The kind of code this writer emits.</summary>
        internal virtual SegmentKernelKind KernelKind => SegmentKernelKind.Segment;

        /// <summary>
        /// Declares the local holding the value of <paramref name="node"/> (a reduction's accumulator), zeroed,
        /// named "&lt;var&gt;_&lt;vector width&gt;_&lt;unroll index&gt;".
        /// </summary>
        protected virtual void DeclareLocalVars(DynamicKernel kernel, BaseNode node, WriterContext context)
        {
            var name = new CompoundExpression(node.GetVariableName().ToLower() + "_{0}_{{0}}", new VectorLiteral("", false, false, false));
            kernel.Add(new CompoundUnrolledCode("{1} {2} = ({1})(0);\r\n", new CodeLiteral(context.MapScalarType(node.Type.FullName)), name));
        }

        /// <summary>The node whose variable holds the value of <paramref name="node"/>: the node itself.</summary>
        internal static BaseNode GetDataSink(BaseNode node)
        {
            return node;
        }

        /// <summary>Chooses <paramref name="vectorFunc"/> for kernels with a vector length other than 1, else <paramref name="scalarFunc"/>.</summary>
        internal static CodeExpression CreateVectorLenSwitchNotEqual1(string vectorFunc, string scalarFunc)
        {
            return new ConditionalExpression(new CodeLiteral(vectorFunc), new CodeLiteral(scalarFunc), new IsVectorLenUnequalCondition(1));
        }

        /// <summary>The value of <paramref name="constant"/> as a literal of its type, e.g. "(double)(2)" (OpenCL C; C# type names for <paramref name="clr"/>, e.g. "(Byte)(2)").</summary>
        protected static string decorateLiteralType(ScalarConstant constant, bool clr = false)
        {
            var value = constant.Value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : constant.Value?.ToString();
            if (constant.Type == typeof(bool))
                return value.ToLower();
            return "(" + (clr ? constant.Type.Name : Helper.MapCLR2OCLScalarType(constant.Type.Name)) + ")(" + value + ")";
        }
    }

    /// <summary>
    /// Base of the writers of a whole segment.
    /// </summary>
    public abstract class SegmentWriterBase : WriterBase
    {
        static long s_lastID;

        /// <summary>Unique per writer (and so per segment class written): the segment is named "S" + ID.</summary>
        public uint ID { get; } = (uint)System.Threading.Interlocked.Increment(ref s_lastID);

        /// <summary>
        /// Writes the kernels of <typeparamref name="TWriter"/> for the root of the segment, one per split dimension
        /// (-1: one work item per run along wdim0; 0: work items splitting wdim0 into chunks), keyed as the segment
        /// looks them up (<see cref="Segment.MakeKernelKey"/>).
        /// </summary>
        public static void CreateAllSplitDims<TWriter>(WriterContext context, RootNode root, System.Collections.Generic.Dictionary<ulong, DynamicKernel> kernels)
            where TWriter : Core.Compiler.KernelWriterBase, new()
        {
            for (int split = -1; split <= 0; split++)
            {
                var writer = new TWriter();
                var devType = writer.KernelKind == SegmentKernelKind.CLR ? DeviceTypes.Host
                    : writer.KernelKind == SegmentKernelKind.GPU ? DeviceTypes.DEVICETYPE_GPU : DeviceTypes.DEVICETYPE_CPU;
                kernels[Segment.MakeKernelKey(context.ID.GetValueOrDefault(), devType, split)] = writer.Write(context, root, split);
            }
        }
    }

    /// <summary>Writes OpenCL C kernels for CPU devices.</summary>
    public class OpenCLCPUWriter : Core.Compiler.KernelWriterBase
    {
        internal override SegmentKernelKind KernelKind => SegmentKernelKind.CPU;
    }

    /// <summary>Writes OpenCL C kernels for GPU devices.</summary>
    public class OpenCLGPUWriter : Core.Compiler.KernelWriterBase
    {
        internal override SegmentKernelKind KernelKind => SegmentKernelKind.GPU;
    }
}
