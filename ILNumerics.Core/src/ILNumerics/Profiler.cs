/*
 * Builds one profiling log line per event and hands it to the static Logger, but only while
 * ProfilingEnabled is true. The public LogEvent overloads first build a separator-joined prefix in
 * BuildEvent, then add a value formatted according to its unit, and finally pass the string to the
 * private LogEvent, which checks the flag. The single static instance is created during type
 * initialization. Its constructor records the start timestamp and sets GetTimestamp and
 * FrequencyMS, which later calls depend on.
 */
using System;
using System.Diagnostics;
using ILNumerics.Core.Segments;
using ILNumerics.Core.Global;

namespace ILNumerics
{
    /// <summary>
    /// ILNumerics profiling class.
    /// </summary>
    /// <remarks>
    /// Internal use, not meant for public usage.
    /// </remarks>
    public class Profiler
    {
        /// <summary>
        /// Public and mutable, so changing it affects every line built afterwards.
        /// </summary>
        public static string Separator = ",";

        /// <summary>
        /// Creating the instance here runs the private constructor before any static member is
        /// used, so m_startTime, GetTimestamp and FrequencyMS are already set.
        /// </summary>
        private static Profiler m_instance = new Profiler();
        private long m_startTime;
        Process m_process;

        /// <summary>
        /// Ticks per millisecond; for example, a 10,000,000 Hz stopwatch gives 10000.
        /// </summary>
        internal static float FrequencyMS;

        static readonly ILogger Logger = new NullLogger();

        private static Profiler Instance
        {
            get { return m_instance; }
        }

        #region Public interface

        public Boolean m_profilingEnabled { get; set; }
        public static bool ProfilingEnabled
        {
            get { return m_instance.m_profilingEnabled; }
            set
            {
                m_instance.m_profilingEnabled = value;
            }
        }

        internal static Func<long> GetTimestamp { get; private set; }

        private Profiler()
        {
            m_startTime = Stopwatch.GetTimestamp();
            GetTimestamp = Stopwatch.GetTimestamp;
            FrequencyMS = Stopwatch.Frequency / 1000f;
        }
        #endregion


        /// <summary>
        /// Log a profiling event without a value
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="eventName"></param>
        /// <param name="eventCategory"></param>
        public static void LogEvent(ILNumerics.Core.Segments.EventSource caller, string eventName, EventCategories eventCategory)
        {
            // Passing "ticks" makes BuildTicks add the elapsed milliseconds since the instance was
            // created.
            var logEntry = BuildEvent(caller, eventName, eventCategory) + BuildTicks("ticks", GetTimestamp());
            LogEvent(logEntry);
        }
        /// <summary>
        /// Log a profiling event with a value
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="eventName"></param>
        /// <param name="eventCategory"></param>
        /// <param name="unit"></param>
        /// <param name="eventValue"></param>
        public static void LogEvent<T>(ILNumerics.Core.Segments.EventSource caller, String eventName, EventCategories eventCategory, String unit, T eventValue)
        {
            // The unit is matched case-insensitively, but BuildTicks compares it exactly, so
            // "Ticks" logs the raw value without a millisecond suffix.
            switch (unit.ToLower())
            {
                case "ticks":
                    LogEvent(BuildEvent(caller, eventName, eventCategory) + BuildTicks(unit, eventValue));
                    break;
                case "timespan":
                    // A TimeSpan, long or Double value is logged here; a value of any other type
                    // writes nothing.
                    if (eventValue is System.TimeSpan)
                        LogEvent(BuildEvent(caller, eventName, eventCategory) + " [" + unit + "] " + ((System.TimeSpan)(object)eventValue).TotalMilliseconds.ToString("g8") + " ms");
                    else if (eventValue is long)
                        LogEvent(BuildEvent(caller, eventName, eventCategory) + " [ticks] " + eventValue + " ticks (" + ticks2ms((long)(object)eventValue) + " ms)");
                    else if (eventValue is Double)
                        LogEvent(BuildEvent(caller, eventName, eventCategory) + " [ticks] " + eventValue + String.Format(" ticks {0}", (Double)(object)eventValue));
                    break;
                case "percent":
                    // Convert.ToSingle throws for a value that cannot be converted to float.
                    if (eventValue is float)
                        LogEvent(BuildEvent(caller, eventName, eventCategory) + " [" + unit + "] " + Convert.ToSingle(eventValue).ToString("g8") + "%");
                    else
                        LogEvent(BuildEvent(caller, eventName, eventCategory) + " [" + unit + "] " + Convert.ToSingle(eventValue) + "%");
                    break;
                default:
                    LogEvent(BuildEvent(caller, eventName, eventCategory) + " [" + unit + "] " + eventValue);
                    break;
            }
        }

        private static string ticks2ms(long eventValue)
        {
            // For example, 25000 ticks / 10000 ticks per ms gives "2.5".
            return ((float)eventValue / (float)FrequencyMS).ToString("g8");
        }

        private static void LogEvent(string value)
        {
            // The message string is already built by the caller, even when profiling is disabled.
            if (Profiler.ProfilingEnabled)
            {
                Logger.Info(value);
            }
        }

        private static string BuildEvent(ILNumerics.Core.Segments.EventSource caller, string eventName, EventCategories eventCategory)
        {
            // A null Segment gives "(no-segment)" and a null ExecutionPath gives "-". The prefix
            // ends with Separator, so the value part is appended directly.
            return (caller.Segment?.Name ?? "(no-segment)") + Separator +
                   caller.RunCount + Separator +
                   (caller.ExecutionPath?.ID.ToString() ?? "-") + Separator +
                   eventName + Separator +
                   eventCategory + Separator;
        }

        static string BuildTicks(string unit, object eventValue)
        {
            var buffer = "[" + unit + "]" + Separator + "\t" + eventValue.ToString();
            buffer += "\t" + ((unit == "ticks") ? ((Convert.ToDouble(eventValue) - m_instance.m_startTime)
                                                        / Stopwatch.Frequency * 1000d).ToString("g8") + "ms" : "");
            return buffer;
        }
        
    }
}
