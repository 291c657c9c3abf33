/*
 * The program's logging: every message goes to each logger in LoggerList whose level it reaches.
 */
using System.Collections.Generic;

namespace STHLogging
{
    public static class Log
    {
        public enum LOGLEVEL { DEBUG, INFO, ERROR, FATAL };

        public static List<ILogger> LoggerList { get; } = new List<ILogger>();

        public static void logDebug(string message) { log(LOGLEVEL.DEBUG, message); }

        public static void logInfo(string message) { log(LOGLEVEL.INFO, message); }

        public static void logError(string message) { log(LOGLEVEL.ERROR, message); }

        public static void logFatal(string message) { log(LOGLEVEL.FATAL, message); }

        private static void log(LOGLEVEL level, string message)
        {
            ILogger[] loggers;
            lock (LoggerList)
            {
                loggers = LoggerList.ToArray();
            }
            foreach (var logger in loggers)
            {
                if (level >= logger.LogLevel)
                {
                    logger.log(level, message);
                }
            }
        }
    }

    /// <summary>
    /// A target of Log: it writes the messages at or above its LogLevel.
    /// </summary>
    public interface ILogger
    {
        Log.LOGLEVEL LogLevel { get; set; }
        void log(Log.LOGLEVEL level, string message);
    }
}
