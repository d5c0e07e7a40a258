/*
 * The cost states New, Profiling and Ready as int constants 0, 1 and 2.
 */
namespace ILNumerics.Core.Segments {
    public static class CostStates {
        public const int New           = 0;
        public const int Profiling     = 1;
        public const int Ready         = 2; 
    }
}
