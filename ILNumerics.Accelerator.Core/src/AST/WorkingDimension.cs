namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// A dimension that a kernel loops over: wdim0 (of the <see cref="RootNode"/>) runs along the output, each
    /// further one along the axis of a <see cref="ReductionNode"/>.
    /// </summary>
    public class WorkingDimension
    {
        public WorkingDimension(uint index, WorkingDimensionNode reductionNode)
        {
            Index = index;
            ReductionNode = reductionNode;
        }

        /// <summary>Position in <see cref="WriterContext.WorkingDimensions"/>; also the level of the kernel loop.</summary>
        public uint Index { get; }

        /// <summary>Name in the kernel code: "wdim0", "wdim1", ...</summary>
        public string Name => "wdim" + Index;

        /// <summary>The data dimension looped over (the reduction axis); wdim0 is a kernel parameter instead.</summary>
        public object Value => (ReductionNode as ReductionNode)?.Axis ?? 0u;

        /// <summary>The node that owns this dimension.</summary>
        public WorkingDimensionNode ReductionNode { get; }

        public WorkingDimension Clone(WorkingDimensionNode owner)
        {
            return new WorkingDimension(Index, owner);
        }
    }
}
