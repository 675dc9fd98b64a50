namespace RENRILIO
{
    /// <summary>
    /// The Exchange 2007 shell helpers the native Exchange agent calls through COM.
    /// </summary>
    public interface IExchange2007ManagementShellv2
    {
        bool CheckSGCopySuspended(string sgFullName, bool bRecovery);
        bool isSGCircularLoggingEnabled(string SG);
        string IsSGDBMounted(string sgName, string serverName, out bool isMounted);
        string IsSGDBMounted(string sgName, string serverName, string adminUserName, string adminPassWord, out bool isMounted);
        string[] GetStorageGroupsForBackup(string strServer);
    }
}
