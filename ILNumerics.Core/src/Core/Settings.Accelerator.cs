using System;

namespace ILNumerics
{
    public static partial class Settings
    {
        /// <summary>Whether integer operations saturate; the legacy code of segments sets it as compiled for while it runs.</summary>
        public static bool SaturateIntegerOps { get; set; }

        [ThreadStatic]
        static bool s_threadIgnoreSegmentLocks;

        /// <summary>True on a thread while it runs a segment's legacy code (arrays of the segment are used directly).</summary>
        public static bool ThreadIgnoreSegmentLocks
        {
            get => s_threadIgnoreSegmentLocks;
            set => s_threadIgnoreSegmentLocks = value;
        }
    }
}
