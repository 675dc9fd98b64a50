/*
 * Appends timestamped, level-tagged lines to a per-process log file. StartLogging opens the file
 * in append mode and writes a START banner. EndLogging writes an END banner and closes the file.
 * Before StartLogging succeeds, and after EndLogging, every message is formatted but then dropped,
 * because PrintMsg returns when no file is open. Debug-level messages are written only when
 * StartLogging was given true. Errors while writing messages are swallowed, so logging never
 * throws into callers.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace BreadCrumbGenerator
{
    public class Logger
    {
        private const string LOG_MSG_BORDER = "--------------------------------------------------------------------------------------------------------";

        /// <summary>
        /// Null when logging is not active; PrintMsg and EndLogging both test this to decide
        /// whether to write.
        /// </summary>
        private StreamWriter m_logFile;
        private string m_exeName;
        private bool m_debugLogging;
        /// <summary>
        /// Set in the constructor from %ProgramW6432%; StartLogging joins it with the resource log
        /// directory name.
        /// </summary>
        private string programFilesPath = string.Empty;

        /**
        * Constructor.
        */
        public Logger()
        {
            programFilesPath = System.Environment.ExpandEnvironmentVariables("%ProgramW6432%");
        }

        public void DebugMsg(string msg)
        {
            try
            {
                if (m_debugLogging)
                {
                    PrintMsg("Debug", msg);
                }
            }
            catch (Exception)
            {
            }
        }

        /**
         * Generates an end-of-function debug message.
         * msg - the message.
         */
        public void EndFcnMsg(string msg)
        {
            DebugMsg("--- " + msg);
        }

        /**
       * End logging.
       */
        public void EndLogging()
        {
            if (m_logFile == null)
                return;

            m_logFile.WriteLine(LOG_MSG_BORDER);
            m_logFile.WriteLine(string.Format("----- END {0} {1} ", m_exeName, DateTime.Now));
            m_logFile.WriteLine(LOG_MSG_BORDER);
            m_logFile.Close();
            // Clearing the writer makes a second EndLogging call return early and makes later
            // messages drop silently instead of writing to a closed stream.
            m_logFile = null;
        }

        public void ErrorMsg(string msg)
        {
            PrintMsg("ERROR", msg);
        }

        public void InfoMsg(string msg)
        {
            PrintMsg("Info", msg);
        }

        /**
       * Generates a start-of-function debug message.
       * msg - the message.
       */
        public void StartFcnMsg(string msg)
        {
            DebugMsg("+++ " + msg);
        }

        public void StartFcnMsg(string msg, string fcnDescription)
        {
            DebugMsg("+++ " + msg);
            InfoMsg(fcnDescription);
        }

        /**
         * Start logging.
         * Returns: true on success, false otherwise.
         */
        public bool StartLogging()
        {
            return StartLogging(false);
        }

        /**
         * Start logging.
         * debugModeOn - whether debug mode is on or off.
         * Returns: true on success, false otherwise.
         */
        public bool StartLogging(bool debugModeOn)
        {
            try
            {
                m_exeName = Process.GetCurrentProcess().ProcessName;
                m_debugLogging = debugModeOn;

                // The file is named after the running process, e.g. "BreadCrumbGenerator.log". It
                // is a relative path, so it lands in the current directory unless the log
                // directory exists.
                string logFilePath = m_exeName + ".log";
                string logDir = Path.Combine(programFilesPath, Properties.Resources.LogDirectory);
                if (Directory.Exists(logDir))
                {
                    logFilePath = string.Format(@"{0}\{1}", logDir, logFilePath);
                }

                // The true argument appends to an existing log. AutoFlush pushes each line to disk
                // at once, so lines survive even if EndLogging is never called.
                m_logFile = new StreamWriter(logFilePath, true);
                m_logFile.AutoFlush = true;
                m_logFile.WriteLine(LOG_MSG_BORDER);
                m_logFile.WriteLine(string.Format("----- START {0} {1} ", m_exeName, DateTime.Now));
                m_logFile.WriteLine(LOG_MSG_BORDER);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occurred: {0}", ex.Message);
                // Leaves the logger inactive, so later messages are discarded rather than
                // throwing.
                m_logFile = null;
                return false;
            }
        }

        public void WarningMsg(string msg)
        {
            PrintMsg("Warning", msg);
        }

        private void PrintMsg(string level, string msg)
        {
            try
            {
                string time, fullMessage;

                DateTime dt = DateTime.Now;

                // FFF drops trailing zero fractional digits, so the time stamp width varies from
                // line to line.
                time = dt.ToString("yyyy-MM-dd HH:mm:ss.FFF");

                // Produces lines such as "<time> <process name> Info: <msg>", with the level word
                // taken from the caller.
                fullMessage = string.Format("{0} {1} {2}: {3}", time, m_exeName, level, msg);
                
                if (m_logFile == null)
                    return;

                m_logFile.WriteLine(fullMessage);
            }
            catch (Exception)
            {
            }
        }
    }
}
