using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    /// <summary>
    /// A snapshot (full) backup of a database, restored by the snapshot restore agent.
    /// </summary>
    public class PPBackupVersion : BackupVersion
    {
        public PPBackupVersion(string instanceName, NWSqlDatabase database, NWSqlVersion nwVersion)
            : base(nwVersion.SaveSetName, nwVersion.SaveSetDescription, database, nwVersion.BackupLevel, nwVersion.BackupTime, nwVersion.ExpiryTime)
        {
            InstanceName = instanceName;
        }

        public bool IsCloudTiered { get; set; }

        public override void AddToCommandLine(RestoreCommandBuilder builder)
        {
            builder.AddVersion(this);
        }
    }
}
