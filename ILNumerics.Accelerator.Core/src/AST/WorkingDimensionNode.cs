using System;
using System.Linq;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Baseclass for operations which are applied aggregating a working dimension in the chunked output.
    /// </summary>
    /// <remarks>Used for all working dimension reductions (like any, sum, adik). Usuall the working dimension is located
    /// in the output.</remarks>
    public abstract partial class WorkingDimensionNode : OperationNode
    {
        /// <summary>
        /// Gets the working dimension aggregated by this node.
        /// </summary>
        public WorkingDimension WorkingDimension { get; internal set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public WorkingDimensionNode(string name, Type type, uint numberChildren, uint numberOutputs)
            : base(name, type, numberChildren, numberOutputs)
        {

        }

        #region Cloning

        /// <summary>
        /// Internal Constructor for cloning.
        /// </summary>
        /// <param name="source"></param>
        protected WorkingDimensionNode(WorkingDimensionNode source)
            : base(source)
        {
            // replace the current working dimension (except it has still a parent)
            WorkingDimension = source.WorkingDimension.Clone(this);
        }
        #endregion
        
        /// <inheritdoc />
        public override uint GetReductionIndex()
        {
            // Index is unsigned, so Math.Max with 0 has no effect; the only real fallback is 0
            // when no working dimension is set.
            return Math.Max(WorkingDimension?.Index ?? 0, 0);
        }

        /// <inheritdoc/>
        public override int GetComplexity()
        {
            return base.GetComplexity();
        }


        #region Loop generation


        /// <summary>
        /// Gets the code which starts the loop generation.
        /// </summary>
        /// <param name="kind">The kind of kernel code to be generated.</param>
        /// <param name="context">The current writer context, providing the split dimension.</param>
        /// <param name="startVarName">String representation of iteration variable.</param>
        /// <returns>start of loop.</returns>
        protected virtual CodeExpression GetLoopStart(ILNumerics.SegmentKernelKind kind, WriterContext context, out string startVarName)
        {
            switch (kind)
            {
                case SegmentKernelKind.CLR:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    // check: CLR can always walk the whole range - if not vectorized - as it contains 
                    // the dynamic time parallelized segment. Worker threads just contribute some parts.
                    // However: gid0 delivers the correct thread Id only, if the current execution is 
                    // on one of the worker threads. In the case of repeated execution (if group size < available segments)
                    // the thread id has to be incremented accordingly.
                    uint varIdx = GetReductionIndex();
                    startVarName = String.Format("i{0}", varIdx);
                    // Only the split dimension is shared among threads. Each thread starts at its
                    // own chunk, for example gid0 = 2 with chunkLen = 64 starts at 128. Every
                    // other dimension starts at 0.
                    if (context.SplitDim == WorkingDimension.Index) {
                        // CLR kernels take the thread id from the gid0 variable; the OpenCL CPU
                        // and GPU kernels call get_global_id(0).
                        string sId = kind == SegmentKernelKind.CLR ? "gid0" : "get_global_id(0)";
                        return new CodeLiteral("long " + startVarName + " = " + sId + " * chunkLen;");
                    }
                    return new CodeLiteral("long " + startVarName + " = 0;");
                case SegmentKernelKind.Scalar: case SegmentKernelKind.Segment:
                default:
                    // Kinds without a loop return an empty name and empty code, so callers must
                    // not emit a loop header for them.
                    startVarName = "";
                    return new CodeLiteral(String.Empty);
            }

        }

        /// <summary>
        /// Gets the code which ends the loop generation.
        /// </summary>
        /// <param name="kind">The kind of kernel code to be generated.</param>
        /// <param name="context">The current writer context, providing the split dimension.</param>
        /// <param name="endVarName">String representation of iteration variable end.</param>
        protected virtual CodeExpression GetLoopEnd(ILNumerics.SegmentKernelKind kind, WriterContext context, out string endVarName)
        {

            switch (kind)
            {
                case SegmentKernelKind.CLR:
                case SegmentKernelKind.GPU:
                case SegmentKernelKind.CPU:
                    uint varIdx = GetReductionIndex();
                    endVarName = string.Format("i{0}End", varIdx);
                    string func = kind == SegmentKernelKind.CLR ? "Math.Min" : "min";
                    // Each chunk end is clamped to the dimension length, so the last chunk can be
                    // shorter. For example, length 100 and chunkLen 64 give 64 for the first chunk
                    // and 100 for the second.
                    if (context.SplitDim == WorkingDimension.Index) {
                        if (context.SplitDim == 0) {
                            // For dimension 0 the length is read from the return info array: the
                            // element at 3+wdim0 when the stored dimension count exceeds wdim0,
                            // else 1. {0} is replaced by chunkLen.
                            return new CompoundExpression("long " + endVarName + " = (long)" + func + "((long)i0 + {0}, (*" + context.ReturnInfoBSDName + " > wdim0 ? " + context.ReturnInfoBSDName + "[3+wdim0] : 1));", new CodeLiteral("chunkLen"));
                        }
                        // Doubled braces keep {0} in the pattern so that the CompoundExpression
                        // can insert chunkLen later.
                        return new CompoundExpression(String.Format("long {0} = (long){1}((long)i{2} + {{0}}, wdim{3}Len);", endVarName, func, varIdx, varIdx), new CodeLiteral("chunkLen"));
                    }
                    // Dimensions that are not split run over their whole length.
                    return new CodeLiteral(String.Format("long {0} = wdim{1}Len;", endVarName, varIdx));
                case SegmentKernelKind.Scalar: case SegmentKernelKind.Segment:
                default:
                    endVarName = "";
                    return new CodeLiteral(String.Empty);
            }
        }

        #endregion
    }
}
