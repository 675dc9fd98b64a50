using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.DDBMA;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.Properties;
using RENRILIO.RalsaFen.PlugInUtility;
using TeltaLia;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// The settings of a restore and the parts every restore builder shares: validation, the
    /// tail-log backup taken before the restore, and the streamed (VDI) restore of single versions.
    /// </summary>
    public abstract class RestoreCommandBuilder : CommandBuilder
    {
        public enum Option
        {
            Recovery,
            NoRecovery
        }

        private readonly List<string[]> fileRelocations = new List<string[]>();

        public string SourceInstance { get; set; }
        public string DestInstance { get; set; }
        public string SourceDatabase { get; set; }
        public string DestDatabase { get; set; }
        public string SourceHost { get; set; }
        /// <summary>
        /// The PowerProtect DD System the streamed backups are on, named to the tail-log backup and the restores.
        /// </summary>
        public DDRInfo DataDomain { get; set; }
        public string PreferredInstance { get; set; }
        public string SelectedInstanceForRestore { get; set; }
        public bool IsRestoreNow { get; set; }
        public bool IsLiveMount { get; set; }
        public bool Relocate { get; set; }
        public bool TailLogBackup { get; set; }
        public bool TailLogSkipBackupPromotion { get; set; }
        public bool TailLogSkipSimpleDatabase { get; set; }
        public bool TailLogSkipNonBackupableState { get; set; }
        public string TailLogIncludeAAGDatabase { get; set; }
        public bool DeleteDebugLog { get; set; }
        public decimal DeleteDebugLogDays { get; set; }
        public string FlatFileRestorePath { get; set; }
        public Option RecoveryState { get; set; }
        public bool UseRestoreStartTime { get; set; }
        public DateTime RestoreStartTime { get; set; }
        public bool VerifyOnly { get; set; }

        protected abstract List<BackupVersion> GetAllVersions();

        public virtual void AddVersion(VDIBackupVersion version)
        {
        }

        public virtual void AddVersion(PPBackupVersion version)
        {
        }

        public void ClearRelocations()
        {
            fileRelocations.Clear();
        }

        public void AddRelocation(string logicalName, string osPath, string destPath)
        {
            fileRelocations.Add(new string[] { logicalName, osPath, destPath });
        }

        /// <summary>
        /// Joins source-to-destination pairs into one value: 'source'='destination', ...
        /// </summary>
        public static string BuildRelocationMappings(Dictionary<string, string> mappings)
        {
            return string.Join(",", mappings.Select(m => string.Format("'{0}'='{1}'", m.Key.Replace("'", "''"), m.Value.Replace("'", "''"))));
        }

        protected void ValidateCommonRestoreSettings(List<BackupVersion> versions, List<string> errors)
        {
            if (versions.Count == 0)
            {
                errors.Add(Resources.SelectABackup);
            }
        }

        protected void ValidateVDIRestoreSettings(List<VDIBackupVersion> versions, List<string> errors)
        {
            if (!string.IsNullOrWhiteSpace(DestDatabase) && versions.Select(v => v.Database.Name).Distinct().Count() > 1)
            {
                errors.Add(Resources.DuplicateRenameTarget);
            }
        }

        /// <summary>
        /// Adds the options every restore of this builder takes: the start time of a point-in-time
        /// restore (when asked) and verify-only.
        /// </summary>
        protected void AddCommonParameters(string flag, StringBuilder cli, bool addStartTime)
        {
            if (addStartTime && UseRestoreStartTime)
            {
                cli.AppendFormat(" {0} RESTORE_START_TIME={1}", flag, NwTime.ConvertDateTimeToUnixTime(RestoreStartTime.ToUniversalTime()));
            }
            if (VerifyOnly)
            {
                cli.AppendFormat(" {0} NSR_SQL_VERIFY_ONLY=TRUE", flag);
            }
        }

        /// <summary>
        /// When a tail-log backup is asked for, queues a log backup of the source databases before the restores.
        /// </summary>
        protected void AppendTailLogBackup(string sourceHost, List<BackupVersion> versions, Queue<Command> commands, List<string> errors)
        {
            if (!TailLogBackup || versions.Count == 0)
            {
                return;
            }

            StringBuilder cli = new StringBuilder();
            cli.AppendFormat("-c {0} -l incr", sourceHost);
            if (DataDomain != null) DDBackupFormUserControl.AppendDataDomain(cli, DataDomain);
            if (TailLogSkipBackupPromotion) cli.Append(" -a \"SKIP_BACKUP_PROMOTION=TRUE\"");
            if (TailLogSkipSimpleDatabase) cli.Append(" -a \"SKIP_SIMPLE_DATABASE=TRUE\"");
            if (TailLogSkipNonBackupableState) cli.Append(" -a \"NSR_SKIP_NON_BACKUPABLE_STATE_DB=TRUE\"");
            if (!string.IsNullOrWhiteSpace(TailLogIncludeAAGDatabase)) cli.AppendFormat(" -a \"NSR_INCLUDE_AAG_DATABASE={0}\"", TailLogIncludeAAGDatabase);
            foreach (string indexPath in versions.Select(v => v.IndexPath).Distinct())
            {
                cli.Append(" ").AppendArgumentForCLI(indexPath.Replace(":/", ":"));
            }
            commands.Enqueue(new NWRestoreCommand(Resources.DDDirectBackupProcName, Resources.DDDirectBackupTsqlName, cli.ToString(), null));
        }

        /// <summary>
        /// Queues one streamed restore a version, with the rename, relocations and recovery state set on this builder.
        /// </summary>
        protected void AppendVDIRestore(List<VDIBackupVersion> versions, Queue<Command> commands, List<string> errors)
        {
            foreach (VDIBackupVersion version in versions)
            {
                StringBuilder cli = new StringBuilder();
                cli.AppendFormat("-c {0}", SourceHost);
                if (DataDomain != null) DDBackupFormUserControl.AppendDataDomain(cli, DataDomain);
                AddCommonParameters("-a", cli, true);
                if (!UseRestoreStartTime)
                {
                    cli.AppendFormat(" -t {0}", NwTime.ConvertDateTimeToUnixTime(version.BackupTime.ToUniversalTime()));
                }
                if (RecoveryState == Option.NoRecovery)
                {
                    cli.Append(" -S norecover");
                }
                if (!string.IsNullOrWhiteSpace(DestInstance) && DestInstance != SourceInstance)
                {
                    cli.Append(" -a ").AppendArgumentForCLI("INSTANCE_TO={0}", DestInstance);
                }
                if (!string.IsNullOrWhiteSpace(DestDatabase) && DestDatabase != version.Database.Name)
                {
                    cli.Append(" -a ").AppendArgumentForCLI("RENAME_TO={0}", DestDatabase);
                }
                if (Relocate && fileRelocations.Count > 0)
                {
                    cli.Append(" -a ").AppendArgumentForCLI("RELOCATE_TO={0}", BuildRelocationMappings(fileRelocations.ToDictionary(r => r[1], r => r[2])));
                }
                cli.Append(" ").AppendArgumentForCLI(version.IndexPath);
                commands.Enqueue(new NWRestoreCommand(Resources.DDDirectRestoreProcName, Resources.DDDirectRestoreTsqlName, cli.ToString(), null));
            }
        }
    }
}
