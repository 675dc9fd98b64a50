using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    /// <summary>
    /// A transaction log backup taken after a snapshot backup: restoring it first restores FullBackup.
    /// </summary>
    public class PPLogBackup : VDIBackupVersion
    {
        public PPLogBackup(string instanceName, NWSqlDatabase database, NWSqlVersion nwVersion)
            : base(instanceName, database, nwVersion)
        {
        }

        public PPBackupVersion FullBackup { get; set; }
    }
}
