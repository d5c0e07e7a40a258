namespace ILNumerics.Core.Logging.Reporting
{
    /// <summary>
    /// This class represents 'direct compute' operations (native host operations)
    /// </summary>
    public sealed class LegacyKernel : Kernel
    {
        /// <summary>
        /// Always uses LegacyKernelID, so a segment holds at most one such kernel under that key.
        /// </summary>
        public LegacyKernel(Segment segment) : base(Kernel.LegacyKernelID, segment)
        {
        }
    }
}
