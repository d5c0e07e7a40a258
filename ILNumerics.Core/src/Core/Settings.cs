using System.Runtime.CompilerServices;

namespace ILNumerics
{
    /// <summary>
    /// Global settings of the array core.
    /// </summary>
    public static partial class Settings
    {
        /// <summary>Optimization options given to the inner loops.</summary>
        public const MethodImplOptions MethodOptimizationOptions = MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization;

        /// <summary>Ranges shorter than this are sorted by insertion sort.</summary>
        public static int MinimumQuicksortLength { get; set; } = 16;

        /// <summary>Deepest quicksort recursion before the sorts keep their chunks on an explicit stack.</summary>
        public static int MaxSafeQuicksortRecursionDepth { get; set; } = 256;

        /// <summary>Fewest elements for which a sort is split onto several threads.</summary>
        public static int MinParallelElement2Count { get; set; } = 50000;

        /// <summary>Most threads that the inner loops use.</summary>
        public static uint MaxNumberThreads { get; set; } = (uint)System.Environment.ProcessorCount;
    }
}

namespace ILNumerics
{
    public static partial class Settings
    {
        /// <summary>Most rows and columns that the text of an array shows.</summary>
        public static uint ToStringMaxNumberElementsPerDimension { get; set; } = 20;

        /// <summary>Most elements that the text of an array shows.</summary>
        public static ulong ToStringMaxNumberElements { get; set; } = 1000;
    }
}
