/*
 * Writes tagged lines to the console, for example "[Info] ExceptionInfo: Clearing 2 alarm(s)".
 * WriteIfEnabled skips any category in the disabled set.
 */
using System;
using System.Collections.Generic;

namespace TALTALOR.Common.Logging
{
    public enum LogCategory
    {
        Info,
        Major
    }

    public static class Log
    {
        /// <summary>
        /// Categories that WriteIfEnabled leaves out. All are enabled unless added here.
        /// </summary>
        public static readonly HashSet<LogCategory> mDisabledCategories = new HashSet<LogCategory>();

        public static void Write(LogCategory category, string source, string message)
        {
            Console.WriteLine("[" + category + "] " + source + ": " + message);
        }

        public static void WriteIfEnabled(LogCategory category, string source, string message)
        {
            if (!mDisabledCategories.Contains(category))
            {
                Write(category, source, message);
            }
        }

        public static void WriteExceptionCatch(string source, Exception exception)
        {
            // This goes through Write, not WriteIfEnabled, so caught exceptions are printed even
            // when Major is disabled.
            Write(LogCategory.Major, source, exception.GetType().Name + ": " + exception.Message);
        }
    }
}
