/*
 * Appends each message as a timestamped line to a text file.
 */
using System;
using System.IO;

namespace STHLogging.implementation
{
    public class FileLogger : ILogger
    {
        private readonly string path;

        public FileLogger(string path)
        {
            this.path = path;
        }

        public Log.LOGLEVEL LogLevel { get; set; } = Log.LOGLEVEL.INFO;

        public void log(Log.LOGLEVEL level, string message)
        {
            lock (this)
            {
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + ": " + message + Environment.NewLine);
            }
        }
    }
}
