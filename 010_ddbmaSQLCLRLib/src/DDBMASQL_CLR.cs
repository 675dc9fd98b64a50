/*
 * Runs external command-line tools as SQL CLR stored procedures, streams their console output back
 * to the SQL client, and returns each tool's exit code. The tools are found in a "bin" folder
 * under an install path read from the registry. While the child runs, MessageCollector gathers its
 * stdout and stderr lines under a lock. RunExecutable drains that buffer every 500 ms and hands
 * each chunk to ProcessSqlRecords, which sends each non-blank line as a row of a one-column result
 * set. After the result set ends, the whole output is sent again as plain messages; failures go to
 * the client and to the Windows event log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlTypes;
using System.Data;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using Microsoft.SqlServer.Server;
using System.Text.RegularExpressions;

namespace ddbmaSQLCLRLib
{
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Empties the builder by setting Length before Capacity, because a Capacity below the
        /// current Length would throw.
        /// </summary>
        public static void Clear(this StringBuilder value)
        {
            value.Length = 0;
            value.Capacity = 0;
        }
    }

    /// <summary>
    /// Thread-safe buffer for a child process's output: event handlers append to it and the caller
    /// drains it in bounded chunks.
    /// </summary>
    internal class MessageCollector
    {
        /// <summary>
        /// Largest chunk taken from the buffer or sent in one piece, one under the 4000-character
        /// limit of SqlPipe.Send for strings.
        /// </summary>
        internal const int MaxSQLCtxPipeSendSize = 3999;

        /// <summary>
        /// Exposed so the caller can subscribe the same handler to both the stdout and stderr
        /// events.
        /// </summary>
        public DataReceivedEventHandler DataReceiver;
        private EventLog logger;

        private StringBuilder msgOut = new StringBuilder();
        private object thisLock = new Object();

        public int Length
        {
            get
            {
                int length = 0;
                lock (thisLock)
                {
                    length = msgOut.Length;
                }
                return length;
            }
        }

        /// <summary>
        /// Reading this property removes what it returns. With 5000 buffered characters, the first
        /// read returns 3999, the second 1001 and the third an empty string, so callers read until
        /// they get an empty string.
        /// </summary>
        public string Message
        {
            get
            {
                string messageOut = string.Empty;
                int copied = 0;
                lock (thisLock)
                {
                    if (msgOut.Length > 0)
                    {
                        copied = msgOut.Length < MessageCollector.MaxSQLCtxPipeSendSize ? msgOut.Length : MessageCollector.MaxSQLCtxPipeSendSize;
                        messageOut = msgOut.ToString(0, copied);
                        msgOut.Remove(0, copied);
                    }
                }
                return messageOut;
            }
        }

        public MessageCollector(EventLog logger)
        {
            this.logger = logger;
            DataReceiver = new DataReceivedEventHandler(OnDataReceived);
        }

        private void OnDataReceived(object Sender, DataReceivedEventArgs e)
        {
            try
            {
                lock (thisLock)
                {
                    // A null Data marks the end of a redirected stream and adds nothing.
                    if (e.Data != null)
                    {
                        // AppendLine keeps the lines separate, so stdout and stderr lines are
                        // interleaved in arrival order.
                        this.msgOut.AppendLine(e.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged instead of thrown, because this runs on a process event
                // thread.
                logger.WriteEntry(String.Format("Error: {0}", ex.ToString()), EventLogEntryType.Error);
            }
        }
    }
    
    public class DDBMASQL
    {
        const string APP_REG_PATH = "HKEY_LOCAL_MACHINE\\SOFTWARE\\RENRILIO\\DDBMSS";
        const string DDBMSQLSV_NAME = "ddbmsqlsv.exe";
        const string DDBMSQLRC_NAME = "ddbmsqlrc.exe";
        const string DDBMEXPTOOL_NAME = "ddbmexptool.exe";
        const string MSAGENTSV_NAME = "msagentsv.exe";
        const string MSAGENTRC_NAME = "msagentrc.exe";
        const string MSAGENTADMIN_NAME = "msagentadmin.exe";

        const string CONFIRMATION_FLAG = "-Y";
        const string APPLICATION_MODE_FLAG = "-n";
        const string APPLICATION_MODE_MSSQL = "mssql";

        static Regex operationalLogRegex = new Regex("^(?<message>.*)$", RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Reads "Path" from the registry key and appends "bin\", adding a backslash first if
        /// needed. For example, "C:\Tool" becomes "C:\Tool\bin\". If the value is missing or the
        /// read throws, it returns an empty string and the executable is started by its bare name.
        /// </summary>
        static string GetInstalledBinPath()
        {
            object value = null;
            string bin = string.Empty;

            try
            {
                value = Registry.GetValue(APP_REG_PATH, "Path", null);
            }
            catch
            {
                value = null;
            }

            bin = value != null ? value.ToString() : string.Empty;

            if (!String.IsNullOrEmpty(bin))
            {
                if (!bin.EndsWith("\\")) bin += "\\";
                bin += "bin\\";
            }

            return bin;
        }

        [SqlProcedure]
        public static Int32 RunBackup(String bkParam)
        {
            return RunExecutable("Backup", DDBMSQLSV_NAME, bkParam);
        }

        [SqlProcedure]
        public static Int32 RunRestore(String bkParam)
        {
            return RunExecutable("Restore", DDBMSQLRC_NAME, bkParam);
        }

        /// <summary>
        /// Appends the confirmation and application-mode flags, so "x" becomes "x -Y -n mssql".
        /// </summary>
        [SqlProcedure]
        public static Int32 RunDelete(String bkParam)
        {
            bkParam += " " + CONFIRMATION_FLAG;
            bkParam += " " + APPLICATION_MODE_FLAG + " " + APPLICATION_MODE_MSSQL;
            return RunExecutable("Delete", DDBMEXPTOOL_NAME, bkParam);
        }

        [SqlProcedure]
        public static Int32 RunPPBackup(String bkParam)
        {
            return RunExecutable("Backup", MSAGENTSV_NAME, bkParam);
        }

        [SqlProcedure]
        public static Int32 RunPPRestore(String bkParam, string stdin)
        {
            return RunExecutable("Restore", MSAGENTRC_NAME, bkParam, stdin);
        }

        /// <summary>
        /// Only the confirmation flag is appended here, without the mode flag used by RunDelete.
        /// </summary>
        [SqlProcedure]
        public static Int32 RunPPAdmin(String bkParam)
        {
            bkParam += " " + CONFIRMATION_FLAG;
            return RunExecutable("Admin", MSAGENTADMIN_NAME, bkParam);
        }

        /// <summary>
        /// Returns the child's exit code, or -1 if an exception occurs before the exit code is
        /// read.
        /// </summary>
        [SqlProcedure]
        private static Int32 RunExecutable(String operation, String executable, String bkParam, string stdin = null)
        {
            Int32 exitCode = -1;
            EventLog logger = new EventLog();
            logger.Source = "EMCDDBoostModules";
            string logMsg = string.Empty;
            StringBuilder processOutput = new StringBuilder();
            string fullExecName = GetInstalledBinPath() + executable;

            try
            {
                using (Process backupProcess = new Process())
                {
                    backupProcess.StartInfo.UseShellExecute = false;
                    backupProcess.StartInfo.RedirectStandardError = true;
                    backupProcess.StartInfo.RedirectStandardInput = true;
                    backupProcess.StartInfo.RedirectStandardOutput = true;
                    backupProcess.StartInfo.CreateNoWindow = true;
                    backupProcess.StartInfo.FileName = fullExecName;
                    backupProcess.StartInfo.Arguments = bkParam;

                    MessageCollector collector = new MessageCollector(logger);
                    backupProcess.ErrorDataReceived += new DataReceivedEventHandler(collector.DataReceiver);
                    backupProcess.OutputDataReceived += new DataReceivedEventHandler(collector.DataReceiver);

                    // This environment variable is set only when input will be piped to the child.
                    if (!string.IsNullOrEmpty(stdin))
                    {
                        backupProcess.StartInfo.EnvironmentVariables["NSR_CATCH_CHILD_STDOUT"] = "ON";
                    }

                    backupProcess.Start();
                    // Asynchronous reads start right after Start and before stdin is written, so
                    // the child's output is drained while it is still reading input.
                    backupProcess.BeginErrorReadLine();
                    backupProcess.BeginOutputReadLine();
                    if(!string.IsNullOrEmpty(stdin))
                    {
                        var utf8Encoder = new UTF8Encoding(false);
                        // Input is written as UTF-8 without a byte-order mark, and disposing the
                        // writer closes stdin so the child sees end of input.
                        using (var output = new StreamWriter(backupProcess.StandardInput.BaseStream, utf8Encoder)) { output.Write(stdin); output.Close(); }
                    }

                    // A single nvarchar(max) "Message" column; the same record object is refilled
                    // and sent for every row.
                    SqlMetaData[] columns = new SqlMetaData[1];
                    columns[0] = new SqlMetaData("Message", SqlDbType.NVarChar, -1);
                    SqlDataRecord record = new SqlDataRecord(columns);
                    SqlContext.Pipe.SendResultsStart(record);

                    // Polls every 500 ms so output reaches the client while the tool is still
                    // running, not only after it exits.
                    while (!backupProcess.HasExited)
                    {
                        backupProcess.WaitForExit(500);
                        // send logMsg to client
                        if (!string.IsNullOrEmpty(logMsg = collector.Message))
                        {
                            processOutput.Append(logMsg);
                            ProcessSqlRecords(logMsg, record);
                        }
                    }

                    // The untimed wait also lets the asynchronous stream readers finish, so the
                    // loop below can drain every remaining line before the result set is closed.
                    backupProcess.WaitForExit();
                    exitCode = backupProcess.ExitCode;

                    // send logMsg to client
                    while (!string.IsNullOrEmpty(logMsg = collector.Message))
                    {
                        processOutput.Append(logMsg);
                        ProcessSqlRecords(logMsg, record);
                    }

                    backupProcess.Close();
                    SqlContext.Pipe.SendResultsEnd();


                    // After the rows, the full output is also sent as messages, sliced into
                    // 3999-character pieces to stay within the Send limit.
                    while (processOutput.Length > MessageCollector.MaxSQLCtxPipeSendSize)
                    {
                        SqlContext.Pipe.Send(processOutput.ToString(0, MessageCollector.MaxSQLCtxPipeSendSize));
                        processOutput.Remove(0, MessageCollector.MaxSQLCtxPipeSendSize);
                    }

                    SqlContext.Pipe.Send(processOutput.ToString());
                }
            }
            catch (Exception e)
            {
                // An open result set is closed first so the error text can be sent as a message.
                if (SqlContext.Pipe.IsSendingResults)
                {
                    SqlContext.Pipe.SendResultsEnd();
                }
                SqlContext.Pipe.Send(e.ToString());
                logger.WriteEntry(String.Format("{0} command failed. Command: {1} {2},\r\n\r\nError: {3}", operation, fullExecName, bkParam, e.ToString()), EventLogEntryType.Error);
            }

            return exitCode;
        }

        /// <summary>
        /// Splits a chunk of output into pieces of at most 3999 characters and sends one row per
        /// non-blank line; empty or null input sends nothing.
        /// </summary>
        private static void ProcessSqlRecords(string logMsg, SqlDataRecord sqlRecord)
        {
            if (string.IsNullOrEmpty(logMsg))
            {
                return;
            }

            Action<string, SqlDataRecord> logMsgAction = delegate (string msg, SqlDataRecord sqlRec)
            {
                // In Multiline mode each line is one match. "." does not match "\n" but does match
                // "\r", so CRLF lines keep a trailing "\r". Blank and whitespace-only lines,
                // including the empty match after a final newline, are skipped.
                MatchCollection operationalMatches = operationalLogRegex.Matches(msg);

                foreach (Match match in operationalMatches)
                {
                    bool sendMessage = false;
                    Group messageGroup = match.Groups["message"];
                    if (messageGroup.Success)
                    {
                        if (!(string.IsNullOrEmpty(messageGroup.Value) || string.IsNullOrEmpty(messageGroup.Value.Trim())))
                        {
                            sqlRec.SetSqlString(0, new System.Data.SqlTypes.SqlString(messageGroup.Value));
                            sendMessage = true;
                        }
                        else
                        {
                            sqlRec.SetDBNull(0);
                        }
                    }
                    else
                    {
                        sqlRec.SetDBNull(0);
                    }

                    if (sendMessage)
                    {
                        SqlContext.Pipe.SendResultsRow(sqlRec);
                    }
                }
            };

            char[] whitespace = new char[] { ' ', '\r', '\n' };

            int i = 0;
            // Runs only while more than 3999 characters remain from i onward; shorter input goes
            // straight to the final call.
            while (i < logMsg.Length - MessageCollector.MaxSQLCtxPipeSendSize)
            {
                string logMsgLimited = logMsg.Substring(i, MessageCollector.MaxSQLCtxPipeSendSize);

                // Cuts the slice back to its last space, CR or LF so a line is not split mid-word.
                // For example, with 5000 characters and the last whitespace at index 3500, the
                // slice covers 0–3499 and i becomes 3500, leaving 1500 characters for the tail.
                int lastIndex = logMsgLimited.LastIndexOfAny(whitespace);
                // A match at index 0, or none at all, keeps the full 3999 characters, so i always
                // advances and the loop cannot stall on an empty slice.
                if (lastIndex > 0)
                {
                    logMsgLimited = logMsgLimited.Substring(0, lastIndex);
                }
                
                logMsgAction(logMsgLimited, sqlRecord);

                i += logMsgLimited.Length;
            }

            // Sends the remainder, which is at most 3999 characters and is the whole message when
            // the loop never ran.
            logMsgAction(logMsg.Substring(i), sqlRecord);
        }
    }
}
