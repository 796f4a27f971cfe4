/*
 * Filters log messages by level and writes the ones that pass to System.Diagnostics.Trace as
 * "[LABEL] member(line): message". A message passes only when its level is not Disabled and is at
 * least both the filter type's level and GlobalFilter. LogException and the non-generic Log use
 * DefaultLogFilter.
 */
using System;
using System.Runtime.CompilerServices;

namespace Common
{
    public abstract class LogFilter
    {
        /// <summary>
        /// Indexed by the level's integer value, so LogLevel members must line up with these
        /// entries.
        /// </summary>
        public static readonly string[] LevelLabels = { "LOG", "TRACE", "INFO", "WARNING", "ERROR", "N/A" };

        public abstract LogFilterLevel Level
        {
            get;
        }
    }

    public class DefaultLogFilter : LogFilter
    {
        public override LogFilterLevel Level
        {
            get { return LogFilterLevel.Verbose; }
        }
    }

    public static class Logger
    {
        public static void LogException(Exception exception, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = 0)
        {
            Log<DefaultLogFilter>(LogLevel.Error, exception.ToString(), memberName, lineNumber);
        }

        public static void Log(LogLevel level, string message, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = 0)
        {
            Log<DefaultLogFilter>(level, message, memberName, lineNumber);
        }

        public static void Log<T>(LogLevel level, string message, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = 0) where T : LogFilter, new()
        {
            if (level == LogLevel.Disabled || (int)level < (int)new T().Level || (int)level < (int)GlobalFilter)
                return;

            System.Diagnostics.Trace.WriteLine(string.Format("[{0}] {1}({2}): {3}", LogFilter.LevelLabels[(int)level], memberName, lineNumber, message));
        }

        /// <summary>
        /// Mutable process-wide threshold, checked on every call alongside the filter type's level.
        /// </summary>
        public static LogFilterLevel GlobalFilter = LogFilterLevel.Verbose;
    }
}
