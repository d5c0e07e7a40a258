using System;
using System.Linq.Expressions;
using System.Reflection;
using ILNumerics.Core.Logging;

namespace ILNumerics
{
    public static partial class Settings
    {
        static Logger s_logger;

        /// <summary>The binary event logger of the process, created on first use.</summary>
        public static Logger Logger
        {
            get
            {
                if (s_logger == null)
                    System.Threading.Interlocked.CompareExchange(ref s_logger, new Logger(), null);
                return s_logger;
            }
        }

        [ThreadStatic] static bool s_threadBinLoggingEnabled;

        /// <summary>If true, the segment runtime writes events of the current thread to <see cref="Logger"/>.</summary>
        public static bool ThreadBinLoggingEnabled
        {
            get => s_threadBinLoggingEnabled;
            set => s_threadBinLoggingEnabled = value;
        }

        /// <summary>Most awaiters (segment evaluations) started and not yet completed at one time.</summary>
        public static int MaxConcurrentSegmentsCount { get; set; } = 1000;

        /// <summary>The array conventions that new evaluations follow.</summary>
        public static ArrayStyles ArrayStyle { get; set; } = ArrayStyles.ILNumericsV4;

        /// <summary>The order in which arrays are displayed and created by default.</summary>
        public static StorageOrders DefaultStorageOrder { get; set; } = StorageOrders.ColumnMajor;

        /// <summary>
        /// Sets the setting that <paramref name="setting"/> names (a static property of this class) to
        /// <paramref name="value"/>; disposing the returned object sets it back.
        /// </summary>
        public static IDisposable Ensure<T>(Expression<Func<T>> setting, T value)
        {
            var property = (PropertyInfo)((MemberExpression)setting.Body).Member;
            var previous = (T)property.GetValue(null);
            property.SetValue(null, value);
            return new Restore(() => property.SetValue(null, previous));
        }

        sealed class Restore : IDisposable
        {
            Action m_restore;
            public Restore(Action restore) { m_restore = restore; }
            public void Dispose()
            {
                m_restore?.Invoke();
                m_restore = null;
            }
        }
    }
}
