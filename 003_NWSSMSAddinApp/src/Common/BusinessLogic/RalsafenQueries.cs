using System;
using System.Collections.Generic;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// Queries of the backup server itself (its server list and its pools), which go over the
    /// server's RPC interface.
    /// </summary>
    internal static class RalsafenQueries
    {
        public static List<string> GetNWServerList()
        {
            throw new NotSupportedException("Listing backup servers needs the backup server's RPC interface.");
        }

        public static List<string> GetBackupPools(string server)
        {
            throw new NotSupportedException("Listing the pools of " + server + " needs the backup server's RPC interface.");
        }
    }
}
