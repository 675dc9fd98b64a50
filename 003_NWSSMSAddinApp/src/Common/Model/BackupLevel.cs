namespace NWSSMSAddinApp.Common.Model
{
    public enum BackupLevel
    {
        Unknown,
        Full,
        Differential,
        Logs
    }
}
