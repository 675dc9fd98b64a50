/*
 * Runs the eseutil executable found under the Exchange install path read from the registry, and
 * returns what it printed. Execute builds one quoted command line from the option flags set by
 * SetOption and the caller's parameters, waits up to a minute, and fills a caller-supplied
 * dictionary of keys with values taken from matching output lines. ExecuteRecovery passes only the
 * given parameters, waits up to ten minutes and hands back the raw output with the command line in
 * front. Both methods wrap any failure in a new Exception whose message starts with a resource
 * text.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace EseUtilsHelper
{
    internal class EseUtil
    {
        /// <summary>
        /// Full path of the executable, resolved in the constructor; every run of either method
        /// starts this file.
        /// </summary>
        private string _eseUtilPath;
        /// <summary>
        /// Bitwise OR of EseUtilOptions; stays 0, adding no switches, until SetOption is called,
        /// and it carries over to later Execute calls on the same instance.
        /// </summary>
        private EseUtilOptions _options;
        private bool _exchange2010Server = true;

        /// <summary>
        /// Resource strings meant as dictionary keys for Execute; each key is matched as a
        /// substring of an output line.
        /// </summary>
        public class Attributes
        {
            public static readonly string ReplayRequireLogs = Properties.Resources.LogRequired;
            public static readonly string NextLogGeneration = Properties.Resources.NextLogGeneration;
        }

        /// <summary>
        /// Resolves the executable path during construction, so creating an instance throws when
        /// neither registry key is set or the executable is missing.
        /// </summary>
        public EseUtil(bool exchange2010Server)
        {
            _exchange2010Server = exchange2010Server;
            if (_eseUtilPath == null)
            {
                _eseUtilPath = GetEseUtilPath();
            }
        }

        private string GetEseUtilPath()
        {
            // Tries the 2010 registry key first and reads the second key only when the first
            // yields no value.
            object installPath = Registry.GetValue(Properties.Resources.Exchange_REGISTRY_KEY_2010, Properties.Resources.ExchangePathAttribute, null);
            if (installPath == null)
            {
                installPath = Registry.GetValue(Properties.Resources.Exchange_REGISTRY_KEY_201X, Properties.Resources.ExchangePathAttribute, null);
                if (installPath == null)
                {
                    throw new Exception(Properties.Resources.FailedToGetEseutilPath);
                }
            }

            // Plain concatenation: no path separator is inserted between the install path and the
            // relative executable path.
            String eseUtilPath = String.Concat(installPath, Properties.Resources.Eseutil_exePath);
            // Checking existence here makes a missing executable fail at construction rather than
            // at Process.Start.
            if (!File.Exists(eseUtilPath))
            {
                throw new Exception(Properties.Resources.eseutil_not_found);
            }
            return eseUtilPath;
        }

        /// <summary>
        /// Replaces any earlier options instead of merging them, so flags must be combined with |
        /// before the call.
        /// </summary>
        public void SetOption(EseUtilOptions opt)
        {
            _options = opt;
        }

        public void Execute(List<string> parametersList, Dictionary<string, string> outputAttributes)
        {
            String eseOutput = String.Empty;
            StringBuilder arguments = new StringBuilder();
            // Each flag present adds its own resource-defined switch, in this fixed order, ahead
            // of all parameters.
            if ((_options & EseUtilOptions.DumpDatabaseHeader) == EseUtilOptions.DumpDatabaseHeader)
            {
                arguments.Append(" " + Properties.Resources.TransLogNotCommitted);
            }
            if ((_options & EseUtilOptions.DumpLogFileHeader) == EseUtilOptions.DumpLogFileHeader)
            {
                arguments.Append(" " + Properties.Resources.TransLogCheckDamaged);
            }
            if ((_options & EseUtilOptions.SuppressLogo) == EseUtilOptions.SuppressLogo)
            {
                arguments.Append(" " + Properties.Resources.EseUtilSuppressLogo);
            }
            // Each parameter is quoted on its own so that spaces or quotes inside a path keep it a
            // single argument.
            foreach (string parameter in parametersList)
            {
                arguments.Append(" " + QuoteArgument(parameter));
            }

            Process process = null;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(_eseUtilPath, arguments.ToString());
                startInfo.RedirectStandardOutput = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Redirecting standard output requires UseShellExecute to be false.
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                process = Process.Start(startInfo);
                StreamReader outputReader = process.StandardOutput;
                // Reading starts before the wait so the child cannot block on a full output pipe
                // while this thread waits for it to exit.
                Task<string> outputTask = outputReader.ReadToEndAsync();
                // Waits at most 60 seconds; if the process is still running its output is not used,
                // eseOutput stays empty and the parsing below throws for any requested key.
                process.WaitForExit(60000);
                if (process.HasExited)
                {
                    if (process.ExitCode == 0)
                    {
                        eseOutput = outputTask.Result;
                    }
                    else
                    {
                        // A nonzero exit code throws with the tool's own output as the message;
                        // the catch below adds its prefix.
                        throw new Exception(outputTask.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(" " + Properties.Resources.FailedWhileExecutingEseutil + ex.Message);
            }
            finally
            {
                // Kills a process that outlived the timeout, or was still running when an
                // exception occurred, so no eseutil instance is left behind.
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                }
            }

            try
            {
                char[] lineSeparators = new char[] { '\r', '\n' };
                string[] lines = null;
                if (!String.IsNullOrEmpty(eseOutput))
                {
                    lines = eseOutput.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);
                }

                if (lines != null)
                {
                    foreach (string line in lines)
                    {
                        // Because of the break, each line fills only the first key it contains; a
                        // later line containing the same key overwrites the earlier value.
                        foreach (string key in outputAttributes.Keys)
                        {
                            if (line.Contains(key))
                            {
                                // When the line contains a space followed by the Colon resource,
                                // the stored value is the text between the first and second ':'
                                // character, e.g. "A: B: C" yields " B"; otherwise the whole line
                                // is stored.
                                if (line.Contains(" " + Properties.Resources.Colon))
                                {
                                    outputAttributes[key] = line.Split(':')[1];
                                    break;
                                }
                                outputAttributes[key] = line;
                                break;
                            }
                        }
                    }
                }

                // Keys must be passed in with null values; a key still null here means no line
                // matched it, and the whole call fails. Empty or timed-out output leaves every key
                // null.
                foreach (string key in outputAttributes.Keys)
                {
                    if (outputAttributes[key] == null)
                    {
                        throw new Exception(Properties.Resources.NoValueSet + key);
                    }
                }
            }
            catch (Exception ex)
            {
                // Also wraps the missing-key exception above, so callers see one parse-failure
                // message.
                throw new Exception(" " + Properties.Resources.Parsing_eseutil_failed + ex.Message);
            }
        }

        /// <summary>
        /// Unlike Execute, ignores _options and parses nothing. eseOutput starts with the argument
        /// string and a newline and then receives all standard output; an exception's message
        /// carries the argument string.
        /// </summary>
        public int ExecuteRecovery(List<string> parametersList, out string eseOutput)
        {
            eseOutput = String.Empty;
            StringBuilder arguments = new StringBuilder();
            foreach (string parameter in parametersList)
            {
                arguments.Append(" " + QuoteArgument(parameter));
            }
            eseOutput = arguments.ToString() + "\n";

            Process process = null;
            StreamReader outputReader = null;
            Task<string> outputTask = null;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(_eseUtilPath, arguments.ToString());
                startInfo.RedirectStandardOutput = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                process = Process.Start(startInfo);
                outputReader = process.StandardOutput;
                outputTask = outputReader.ReadToEndAsync();
                // Ten-minute limit; a process still running after it is killed in the finally
                // block.
                process.WaitForExit(600000);
                if (process.HasExited && process.ExitCode != 0)
                {
                    throw new Exception(outputTask.Result);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(eseOutput + Properties.Resources.FailedWhileExecutingEseutil + ex.Message);
            }
            finally
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                }
                if (outputTask != null)
                {
                    // Result blocks until the output stream ends, which happens once the process
                    // exits or is killed.
                    eseOutput = eseOutput + outputTask.Result;
                }
            }
            // Nonzero exit codes throw above, so a run that finishes in time returns 0 here.
            return process.ExitCode;
        }

        /// <summary>
        /// Quotes one argument by the Windows command-line rules. Backslashes are counted, not
        /// copied, until the next character decides how many to emit. Examples: C:\dir\ becomes
        /// "C:\dir\\", a"b becomes "a\"b", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string argument)
        {
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in argument ?? String.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Before a quote, n backslashes become 2n+1 so the quote stays literal; before any
                // other character they stay n.
                quoted.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                quoted.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped.
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }
    }
}
