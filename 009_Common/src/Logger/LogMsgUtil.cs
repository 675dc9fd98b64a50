using System;
using System.IO;

namespace Logger
{
    /// <summary>
    /// Keeps the log file LogUtil writes to: [LOG_DIR or the temp folder]/[process name][_time].log.
    /// Nothing is written while it is closed.
    /// </summary>
    public static class LogMsgUtil
    {
        private static readonly object sLock = new object();
        private static StreamWriter sWriter;

        public static string FileName { get; private set; }

        public static void Open()
        {
            lock (sLock)
            {
                Close();
                string dir = Environment.GetEnvironmentVariable("LOG_DIR");
                string name = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
                if (LogUtil.TimeStampFileName)
                {
                    name += DateTime.Now.ToString("_yyyyMMdd_HHmmss");
                }
                FileName = Path.Combine(String.IsNullOrEmpty(dir) ? Path.GetTempPath() : dir, name + ".log");
                sWriter = new StreamWriter(FileName, !LogUtil.Overwrite) { AutoFlush = true };
            }
        }

        /// <summary>
        /// Opens the log if it is not open yet; an open log stays as it is.
        /// </summary>
        public static void OpenEx()
        {
            lock (sLock)
            {
                if (sWriter == null)
                {
                    Open();
                }
            }
        }

        public static void Close()
        {
            lock (sLock)
            {
                if (sWriter != null)
                {
                    sWriter.Dispose();
                    sWriter = null;
                }
            }
        }

        internal static void Write(string line)
        {
            lock (sLock)
            {
                if (sWriter != null)
                {
                    sWriter.WriteLine(line);
                }
            }
        }
    }
}
