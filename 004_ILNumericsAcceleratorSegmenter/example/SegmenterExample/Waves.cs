using ILNumerics;
using static ILNumerics.ILMath;

namespace SegmenterExample
{
    public static class Waves
    {
        /// <summary>A damped wave over the points t: A * exp(-t) * cos(t) + offset.</summary>
        public static RetArray<double> Damped(InArray<double> t, InArray<double> A, double offset)
        {
            Array<double> envelope = A * exp(-t);
            return envelope * cos(t) + offset;
        }
    }
}
