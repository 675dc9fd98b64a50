/*
 * Class with a fixed GUID for COM interop that creates a new EseUtil for each call. GetReplayLogs
 * dumps a database header and extracts the required log generation range. Execute and
 * ExecuteRecovery forward to EseUtil with the flag true and no options set.
 * GetLastGeneratedLogFileName is not supported and always throws.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace EseUtilsHelper
{
    [GuidAttribute("EEC3B42A-03E5-4ADE-B38D-2EB93A558142")]
    public class ExchangeHelperv2 : IExchangeHelperv2
    {
        public String GetLastGeneratedLogFileName(bool exchange2010Server, String databaseLogPath, out int minVal, out int maxVal)
        {
            throw new NotSupportedException();
        }

        public void GetReplayLogs(bool exchange2010Server, String edbname, out int minVal, out int maxVal)
        {
            minVal = -1;
            maxVal = -1;
            // Checks the file before starting the external tool, so a bad path fails with its own
            // message.
            if (!File.Exists(edbname))
            {
                 throw new Exception(" "+Properties.Resources.InvalidDBFilePath);
            }

            List<string> parameterList = new List<string>();
            parameterList.Add(edbname);

            Dictionary<String, String> outputAttributes = new Dictionary<string, string>();
            // Key registered with a null value, so EseUtil.Execute throws if no output line
            // contains it.
            outputAttributes.Add(EseUtil.Attributes.ReplayRequireLogs, null);

            EseUtil eseUtil = new EseUtil(exchange2010Server);
            // The switches for both flags come before the quoted database path.
            eseUtil.SetOption(EseUtilOptions.DumpDatabaseHeader | EseUtilOptions.SuppressLogo);

            eseUtil.Execute(parameterList, outputAttributes);

            if (outputAttributes[EseUtil.Attributes.ReplayRequireLogs] != null)
            {
                int colonIndex = outputAttributes[EseUtil.Attributes.ReplayRequireLogs].IndexOf(":");
                int openParenIndex = outputAttributes[EseUtil.Attributes.ReplayRequireLogs].IndexOf("(");
                // Takes the text from after the first ':' (from the start when there is none) to
                // one character past the '('. For a stored value " 1-3 (x)" there is no colon, so
                // colonIndex is -1, openParenIndex is 5, and Substring(0, 7) gives " 1-3 (x".
                String logRangeString = outputAttributes[EseUtil.Attributes.ReplayRequireLogs].Substring(colonIndex + 1, (openParenIndex - colonIndex) + 1);


                // Splitting that on '-' gives " 1" and "3 (x"; the second is cut at its first
                // space, so minVal is 1 and maxVal is 3. Convert.ToInt32 accepts the leading
                // space.
                minVal = Convert.ToInt32(logRangeString.Split('-')[0]);
                maxVal = Convert.ToInt32((logRangeString.Split('-')[1]).Split(' ')[0]);
            }
        }

        public void Execute(List<string> parametersList, Dictionary<string, string> outputAttributes)
        {
            // No SetOption call here, so only the caller's parameters reach the command line.
            EseUtil eseUtil = new EseUtil(true);
            eseUtil.Execute(parametersList, outputAttributes);
        }

        public int ExecuteRecovery(List<string> parametersList, out string eseOutput)
        {
            eseOutput = String.Empty;
            EseUtil eseUtil = new EseUtil(true);
            return eseUtil.ExecuteRecovery(parametersList, out eseOutput);
        }
    }
}
