using System.Linq;
using ILNumerics.Accelerator.Core.Compiler;

namespace ILNumerics.Accelerator.AST
{
    public abstract partial class WorkingDimensionNode
    {
        /// <summary>
        /// Opens the kernel loop along this working dimension: its start and end, the element index
        /// "&lt;VAR&gt;ID&lt;level&gt;" of each array at the start, then "for (; i&lt;level&gt; &lt; i&lt;level&gt;End; i&lt;level&gt;++) {".
        /// </summary>
        internal override void WriteBeginExpression<T>(T consumer, SegmentKernelKind kind, WriterContext context)
        {
            if (kind != SegmentKernelKind.CLR && kind != SegmentKernelKind.CPU && kind != SegmentKernelKind.GPU)
                return;
            var kernel = consumer as DynamicKernel;
            uint lvl = WorkingDimension.Index;
            string outer = lvl == 0 ? "" : Parent.Find<WorkingDimensionNode>(null, false).WorkingDimension.Index.ToString();
            kernel.Add(GetLoopStart(kind, context, out _));
            kernel.Add(GetLoopEnd(kind, context, out _));
            foreach (var data in context.GlobalInputs.Concat<DataNode>(context.GlobalOutputs))
            {
                string v = data.GetVariableName();
                kernel.Add(new CodeLiteral("long " + v.ToUpper() + "ID" + lvl + " = " + v.ToUpper() + "ID" + outer + " + i" + lvl + " * " + v.ToLower() + "str" + lvl + ";"));
            }
            foreach (var gen in context.GlobalGeneratorArray)
                kernel.Add(gen.EnterWorkingDimLoop(kind, context, WorkingDimension));
            kernel.Add(new CodeLiteral("for (; i" + lvl + " < i" + lvl + "End; i" + lvl + "++) {"));
        }

        /// <summary>
        /// Closes the loop; below the root, the element indices of this level are advanced first (the root's are
        /// advanced by <see cref="KernelWriterBase.WriteCloseExpression"/>).
        /// </summary>
        internal override void WriteEndExpression<T>(T consumer, SegmentKernelKind kind, WriterContext context)
        {
            if (kind != SegmentKernelKind.CLR && kind != SegmentKernelKind.CPU && kind != SegmentKernelKind.GPU)
                return;
            var kernel = consumer as DynamicKernel;
            uint lvl = WorkingDimension.Index;
            if (lvl > 0)
                foreach (var data in context.GlobalInputs.Concat<DataNode>(context.GlobalOutputs))
                {
                    string v = data.GetVariableName();
                    kernel.Add(new CodeLiteral(v.ToUpper() + "ID" + lvl + " += " + v.ToLower() + "str" + lvl + ";"));
                }
            kernel.Add(new CodeLiteral("}"));
        }
    }
}
