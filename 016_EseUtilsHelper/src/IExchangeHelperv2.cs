/*
 * Interface with a fixed GUID for COM interop, declaring the two log-range queries;
 * ExchangeHelperv2's Execute methods lie outside it.
 */
using System;
using System.Runtime.InteropServices;


namespace EseUtilsHelper
{
    [GuidAttribute("A6C38C81-DF6F-430D-925F-5CF0C6F0F800")]
    public interface IExchangeHelperv2
    {
        String GetLastGeneratedLogFileName(bool exchange2010Server, String databaseLogPath, out int minVal, out int maxVal);

        void GetReplayLogs(bool exchange2010Server, String edbname, out int minVal, out int maxVal);
    }
}
