using System.Collections.Generic;
using System.Linq;
using NWSSMSAddinApp.Common.BusinessLogic;

namespace NWSSMSAddinApp.DDBMA
{
    /// <summary>
    /// Restores streamed (VDI) backups from a PowerProtect DD System: the tail-log backup when
    /// asked, then one restore a version.
    /// </summary>
    public class DDRestoreCommandBuilder : RestoreCommandBuilder
    {
        private readonly List<VDIBackupVersion> versions = new List<VDIBackupVersion>();

        public override void AddVersion(VDIBackupVersion version)
        {
            versions.Add(version);
        }

        protected override List<BackupVersion> GetAllVersions()
        {
            return versions.Cast<BackupVersion>().ToList();
        }

        public override Queue<Command> BuildCommands(List<string> errors)
        {
            Queue<Command> commands = new Queue<Command>();
            ValidateCommonRestoreSettings(GetAllVersions(), errors);
            ValidateVDIRestoreSettings(versions, errors);
            if (errors.Count > 0)
                return commands;

            AppendTailLogBackup(SourceHost, GetAllVersions(), commands, errors);
            AppendVDIRestore(versions, commands, errors);
            return commands;
        }
    }
}
