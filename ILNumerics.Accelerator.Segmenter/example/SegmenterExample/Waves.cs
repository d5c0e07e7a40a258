using System;
using ILNumerics;
using static ILNumerics.ILMath;

namespace SegmenterExample
{
    public static class Waves
    {
        /// <summary>A cosine wave over the points t: amplitude A, frequency f, shifted by offset.</summary>
        public static RetArray<double> Wave(InArray<double> t, InArray<double> A, double f, double offset)
        {
            Array<double> phase = 2 * Math.PI * f * t;
            return A * cos(phase) + offset;
        }
    }
}
