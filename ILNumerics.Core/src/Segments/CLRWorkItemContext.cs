/*
 * Bundles a SegmentAwaiter with a 64-bit GID0 value in one struct.
 */
using ILNumerics.Core.Segments.Awaiter;

namespace ILNumerics.Core.Segments {
    public struct CLRWorkItemContext {
        public SegmentAwaiter    Context;
        public long              GID0;
    }

}
