/*
 * Represents a backup version for VDI restores and adds itself to a restore command line through
 * the builder's AddVersion.
 */
using MountService.Common;
using NWSSMSAddinApp.Common.Model;
using System;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    public class VDIBackupVersion : BackupVersion
    {

        public VDIBackupVersion(string instanceName, NWSqlDatabase database, NWSqlVersion nwVersion)
            : base(nwVersion.SaveSetName, nwVersion.SaveSetDescription, database, nwVersion.BackupLevel, nwVersion.BackupTime, nwVersion.ExpiryTime)
        {
        }

        /// <summary>
        /// Builds a version with an empty saveset name and description, an Unknown level, and the
        /// current time as both backup and expiry time.
        /// </summary>
        public VDIBackupVersion(string instanceName, NWSqlDatabase database)
            : base(String.Empty, String.Empty, database, BackupLevel.Unknown, DateTime.Now, DateTime.Now)
        {
        }

        public override void AddToCommandLine(RestoreCommandBuilder builder)
        {
            builder.AddVersion(this);
        }
    }
}
