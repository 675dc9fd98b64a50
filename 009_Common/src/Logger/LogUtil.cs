using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Logger
{
    /// <summary>
    /// Levelled logger: each line carries the time, level, thread and calling file.member, and is
    /// written to the file LogMsgUtil keeps open. Error and InfoEx are written at every level.
    /// </summary>
    public static class LogUtil
    {
        public enum eLogLevel { MIN, WARN, INFO, DEBUG, TRACE }

        public static eLogLevel LogLevel = eLogLevel.MIN;

        /// <summary>
        /// Adds the start time to the log file's name, so each run keeps its own file.
        /// </summary>
        public static bool TimeStampFileName = false;

        /// <summary>
        /// Set by ParseRegistryAndEnv: start a new file rather than append, and echo to the console.
        /// </summary>
        public static bool Overwrite = false;
        public static bool ConsoleOn = false;

        /// <summary>
        /// A debug level from the environment (DEBUG_LEVEL=0..4) raises the level set in code.
        /// </summary>
        public static void ParseRegistryAndEnv(bool bOverwrite, bool bConsoleOn)
        {
            Overwrite = bOverwrite;
            ConsoleOn = bConsoleOn;
            int level;
            if (int.TryParse(Environment.GetEnvironmentVariable("DEBUG_LEVEL"), out level))
            {
                ParseDebugLevelValue(level);
            }
        }

        /// <summary>
        /// debug=N from a client's options: 0 is MIN, 4 and above TRACE.
        /// </summary>
        public static void ParseDebugLevelValue(int level)
        {
            LogLevel = (eLogLevel)Math.Max(0, Math.Min(level, (int)eLogLevel.TRACE));
        }

        public static void InitInfo()
        {
            InfoEx("Process=" + AppDomain.CurrentDomain.FriendlyName + " Pid=" + System.Diagnostics.Process.GetCurrentProcess().Id + " LogLevel=" + LogLevel);
        }

        public static void Trace(string msg, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Write(eLogLevel.TRACE, "TRACE", msg, member, file);
        }

        public static void Debug(string msg, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Write(eLogLevel.DEBUG, "DEBUG", msg, member, file);
        }

        public static void Info(string msg, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Write(eLogLevel.INFO, "INFO", msg, member, file);
        }

        public static void InfoEx(string msg, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Write(eLogLevel.MIN, "INFO", msg, member, file);
        }

        public static void Warn(string msg, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Write(eLogLevel.WARN, "WARN", msg, member, file);
        }

        public static void Error(string msg, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Write(eLogLevel.MIN, "ERROR", msg, member, file);
        }

        public static void Error(Exception e, [CallerMemberName] string member = "", [CallerFilePath] string file = "")
        {
            Write(eLogLevel.MIN, "ERROR", e.ToString(), member, file);
        }

        private static void Write(eLogLevel level, string tag, string msg, string member, string file)
        {
            if (level > LogLevel)
            {
                return;
            }
            // The caller's file name without folder or extension, whichever separators it was built with.
            string caller = Path.GetFileNameWithoutExtension(file.Replace('\\', '/'));
            string line = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " [" + tag + "] [" + Thread.CurrentThread.ManagedThreadId + "] " + caller + "." + member + ": " + msg;
            LogMsgUtil.Write(line);
            if (ConsoleOn)
            {
                Console.Error.WriteLine(line);
            }
        }
    }
}
