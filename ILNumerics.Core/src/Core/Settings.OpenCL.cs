namespace ILNumerics
{
    public static partial class Settings
    {
        /// <summary>
        /// Levels of the messages that the library traces (System.Diagnostics.Trace).
        /// </summary>
        public enum LogLevels
        {
            /// <summary>Errors only.</summary>
            None = 0,
            /// <summary>Also the compiler logs of OpenCL kernels built without errors.</summary>
            BuildLogs = 11
        }

        /// <summary>How much the library traces; the default: errors only.</summary>
        public static LogLevels LogVerbosityLevel { get; set; } = LogLevels.None;
    }
}
