using System.Linq;

namespace ILNumerics.Accelerator.AST
{
    /// <summary>
    /// Whether an input array is known to be a scalar when the segment is written.
    /// </summary>
    public enum SegmentScalarKind
    {
        /// <summary>Known at run time only.</summary>
        Unknown,
        /// <summary>A single element.</summary>
        Scalar,
        /// <summary>More (or less) than one element.</summary>
        NonScalar
    }

    /// <summary>
    /// What the writers know of a segment's input arrays when the segment is written (just in time).
    /// </summary>
    public static class OwnerSegment
    {
        /// <summary>
        /// From the dimension lengths given with <paramref name="input"/> (its parameter children): scalar if all
        /// are the constant 1, non scalar if one is another constant, unknown otherwise (or without lengths).
        /// </summary>
        public static SegmentScalarKind GetJitScalarKindFor(InputArray input)
        {
            var dims = input.Children.OfType<Parameter>().ToList();
            if (dims.Count == 0)
                return SegmentScalarKind.Unknown;
            if (dims.Any(d => d is ScalarConstant c && !c.HasIntegerValue(1)))
                return SegmentScalarKind.NonScalar;
            return dims.All(d => d is ScalarConstant) ? SegmentScalarKind.Scalar : SegmentScalarKind.Unknown;
        }
    }
}
