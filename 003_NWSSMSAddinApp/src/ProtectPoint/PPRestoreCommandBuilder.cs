/*
 * Turns selected backups into a queue of SQL Server restore commands over two paths: appliance
 * restores kept in ppRestores and streamed restores kept in vdiVersions. Callers add versions
 * through the AddVersion overloads, set the public options and then call BuildCommands.
 * BuildCommands validates, queues a tail-log backup, pulls in the full backups that log backups
 * depend on, and then emits one appliance command plus the streamed commands. Per-database file
 * moves live in the relocations dictionary. That dictionary decides whether a streamed restore can
 * be batched and also feeds the RELOCATE_TO mappings.
 */
using RENRILIO.RalsaFen.PlugInUtility;
using TeltaLia;
using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.ProtectPoint.UI;
using NWSSMSAddinApp.Properties;
using SQLUtilNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// Holds state between AddVersion calls and BuildCommands; the base class supplies the shared
    /// restore settings such as DestInstance, DestDatabase and the relocation helpers used below.
    /// </summary>
    public class PPRestoreCommandBuilder : RestoreCommandBuilder
    {
        /// <summary>
        /// Default data and log directories of the destination instance, fetched on the first
        /// BuildDefaultPathsForInstance call and reused by every later call on this builder.
        /// </summary>
        private SQLDefaultPath m_sqlDefPaths;
        //Protect Point specific options:
        //Data Domain
        public string DevicePool { get; set; }
        public string DeviceGroup { get; set; }
        //Restore type
        public PPRestoreType RestoreType { get; set; }
        /// <summary>
        /// When set, it is passed after -W on the appliance command line.
        /// </summary>
        public string MountInfoFile { get; set; }
        //Avamar
        public ECDMAppliance ECDMAppliance { get; set; }
        /// <summary>
        /// Defaults to 4 in the constructor; it is scaled into DM_MOUNT_TIMEOUT only in VM launch
        /// mode.
        /// </summary>
        public int MountTimeout { get; set; }
        public bool RestoreFromDD { get; set; }
        public bool ExcludeClientNameResolution { get; set; }
        // VMAX options
        public string StaticImagePool { get; set; }
        public string VmaxStorageGroup { get; set; }
        /// <summary>
        /// The restore storage technology
        /// </summary>
        public Technology RestoreTech { get; set; }

        public bool IsAAGRestore { get; set; }


        /// <summary>
        /// One appliance restore. NoRecovery is false for versions added directly and true for full
        /// backups pulled in by ResolveHybridRestores, so those fulls leave the database open for
        /// further restores.
        /// </summary>
        private struct PPRestore
        {
            public PPRestore(PPBackupVersion version, bool noRecovery)
            {
                Version = version;
                NoRecovery = noRecovery;
            }
            public PPBackupVersion Version;
            public bool NoRecovery;
        };
        /// <summary>
        /// ResolveHybridRestores appends to this list during BuildCommands, so its count can grow
        /// after the caller has added versions.
        /// </summary>
        private List<PPRestore> ppRestores = new List<PPRestore>();
        private List<VDIBackupVersion> vdiVersions = new List<VDIBackupVersion>();
        /// <summary>
        /// Explicit file moves keyed by database and then by file, with a destination directory as
        /// the value; any entry for a database sends its streamed restore down the one-at-a-time
        /// relocated path.
        /// </summary>
        private Dictionary<NWSqlDatabase, Dictionary<NWSqlDatabaseFile, string>> relocations = new Dictionary<NWSqlDatabase, Dictionary<NWSqlDatabaseFile, string>>();
        /// <summary>
        /// Fixed at construction as an underscore plus the current UTC time in Unix seconds, so
        /// every instant-access name built by this builder shares one suffix, e.g. database Sales
        /// becomes Sales_InstantAccess followed by that suffix.
        /// </summary>
        private String epochTime = "_" + RENRILIO.RalsaFen.PlugInUtility.NwTime.ConvertDateTimeToUnixTime(DateTime.Now.ToUniversalTime()).ToString();

        public PPRestoreCommandBuilder()
        {
            // These three flags tune which databases the tail-log backup queued in BuildCommands
            // will skip.
            TailLogSkipBackupPromotion = true;
            TailLogSkipSimpleDatabase = true;
            TailLogSkipNonBackupableState = true;
            MountTimeout = 4;

            // Outside VM launch mode, the tail-log backup may also target availability group
            // databases on any replica.
            if (Program.LaunchAppMode != AppMode.VM) { TailLogIncludeAAGDatabase = "AnyReplica"; }
        }

        /// <summary>
        /// Returns a new list on each call, with appliance versions first and then streamed ones.
        /// </summary>
        protected override List<BackupVersion> GetAllVersions()
        {
            List<BackupVersion> list = new List<BackupVersion>();
            list.AddRange(ppRestores.Select(ppRestore => ppRestore.Version));
            list.AddRange(vdiVersions);
            return list;
        }

        public override Queue<Command> BuildCommands(List<String> errors)
        {
            // All validation runs before anything is queued; if any check adds an error, an empty
            // queue comes back and no tail-log backup is attempted.
            ValidateCommonRestoreSettings(GetAllVersions(), errors);
            ValidateVDIRestoreSettings(vdiVersions, errors);
            if (IsRestoreNow && IsAAGRestore) ValidateAAGRestoreSettings(vdiVersions, errors);

            Queue<Command> commands = new Queue<Command>();
            if (errors.Count > 0) { return commands; }

            // GetAllVersions is read before ResolveHybridRestores runs, so the full backups added
            // there play no part in the tail-log decision.
            AppendTailLogBackup(SourceHost, GetAllVersions(), commands, errors);
            ResolveHybridRestores(errors); //This must occur before the VDI restore items to set the UseRestoreStartTime variable
            // Streamed (VDI) versions alone, as in DD mode, queue no appliance restore.
            if (ppRestores.Count > 0) AppendPPRestore(commands, errors);

            // Versions with no rename, no instance change and no explicit relocation go into a
            // single streamed restore call.
            List<VDIBackupVersion> notRenamedOrRelocatedVersions = vdiVersions.Where(NotRenamedOrRelocated).ToList();
            AppendVDIRestore(notRenamedOrRelocatedVersions, commands, errors);

            // These versions are restored one at a time below, because each needs its own
            // DestDatabase and relocation set in the shared base state.
            List<VDIBackupVersion> renamedOrRelocatedVersions = vdiVersions.Except(notRenamedOrRelocatedVersions).ToList();
            if (renamedOrRelocatedVersions.Count > 0)
            {
                // With exactly one renamed version outside VM mode, renaming onto a database name
                // that already exists on the destination instance is reported as an error.
                if (renamedOrRelocatedVersions.Count == 1 && Program.LaunchAppMode != AppMode.VM)
                {
                    VDIBackupVersion version = renamedOrRelocatedVersions.Single();
                    if (version.Database.Name != DestDatabase)
                    {
                        HashSet<string> destDatabases = SQLUtil.FindExistingDatabaseNames(DestInstance);
                        if (destDatabases.Contains(DestDatabase))
                        {
                            errors.Add(string.Format(Resources.TargetAlreadyExists, version.Database.Name, DestDatabase));
                        }
                    }
                }

                foreach (VDIBackupVersion version in renamedOrRelocatedVersions)
                {
                    // With several appliance restores, DestDatabase is rewritten per version: live
                    // mounts get an instant-access name with the shared epoch suffix, and other
                    // restores get the source name.
                    if (ppRestores.Count > 1)
                    {
                      if (IsLiveMount)
                      {
                        DestDatabase = String.Concat(version.Database.Name, "_InstantAccess", epochTime); 
                      }
                      else
                      {
                        DestDatabase = version.Database.Name;
                      }
                    }
                    Dictionary<NWSqlDatabaseFile, string> dbRelocations;
                    if (!relocations.TryGetValue(version.Database, out dbRelocations))
                    {
                        dbRelocations = new Dictionary<NWSqlDatabaseFile, string>();
                    }

                    // A move to another instance with no explicit relocations falls back to that
                    // instance's default data and log directories.
                    if (!SourceInstance.Equals(DestInstance) && dbRelocations.Count == 0)
                    {
                        if (!BuildDefaultPathsForInstance(DestInstance, version.Database, out dbRelocations, ref errors))
                            errors.Add(string.Format(Resources.RelocationpathsError, DestInstance));

                    }

                    var selectedInstanceForRestore = SelectedInstanceForRestore;
                    // A bare host name becomes a default-instance name before the virtual server
                    // check, e.g. SQLHOST becomes SQLHOST\MSSQLSERVER.
                    var dbInstanceName = string.IsNullOrEmpty(PreferredInstance) ? SourceInstance : PreferredInstance;
                    if (!dbInstanceName.Contains("\\"))
                    {
                        dbInstanceName += @"\MSSQLSERVER";
                    }

                    // In VM launch mode, when the destination uses auto-seeding for the selected
                    // instance and the source is not a virtual server, default paths replace any
                    // relocations found above.
                    if (!SQLUtil.IsSQLVirtualServerInstance(dbInstanceName) && SQLUtil.IsAAGWithAutoSeeding(DestInstance, selectedInstanceForRestore) && Program.LaunchAppMode == AppMode.VM)
                    {
                        if (!BuildDefaultPathsForInstance(DestInstance, version.Database, out dbRelocations, ref errors))
                            errors.Add(string.Format(Resources.RelocationpathsError, DestInstance));
                    }

                    Relocate = true;
                    // Clears the base-class relocation list so entries from the previous version
                    // do not carry into this version's command.
                    ClearRelocations();
                    foreach (NWSqlDatabaseFile databaseFile in version.Database.Files)
                    {
                        string databaseFileName = databaseFile.FileName;
                        string destPath;
                        // A relocation value is a directory and the file keeps its name, e.g.
                        // D:\old\sales.mdf with directory E:\data becomes E:\data\sales.mdf; files
                        // with no entry stay at their original path.
                        if (dbRelocations.TryGetValue(databaseFile, out destPath))
                        {
                            string fileName = System.IO.Path.GetFileName(databaseFile.OSPath);
                            destPath = System.IO.Path.Combine(destPath, fileName);
                        }
                        else
                        {
                            destPath = databaseFile.OSPath;
                        }

                        AddRelocation(databaseFileName, databaseFile.OSPath, destPath);
                    }
                    // Wraps the version in a one-item list so AppendVDIRestore builds a command
                    // with the relocation state just set.
                    List<VDIBackupVersion> listOfOneAndOnlyOneVersion = new List<VDIBackupVersion>(new VDIBackupVersion[] { version });
                    AppendVDIRestore(listOfOneAndOnlyOneVersion, commands, errors);

                }
            }
            return commands;
        }
        /// <summary>
        /// Registers one explicit file move for a database and creates its inner dictionary on
        /// first use; adding the same file twice for one database throws from Dictionary.Add.
        /// </summary>
        public void AddRelocation(NWSqlDatabase db, NWSqlDatabaseFile file, String destPath)
        {
            Dictionary<NWSqlDatabaseFile, string> dbRelocations;
            if (!relocations.TryGetValue(db, out dbRelocations))
            {
                dbRelocations = new Dictionary<NWSqlDatabaseFile, string>();
                relocations.Add(db, dbRelocations);
            }

            dbRelocations.Add(file, destPath);
        }

        /// <summary>
        /// DestDatabase is a single value, so once it is set every streamed version counts as
        /// renamed.
        /// </summary>
        private bool NotRenamedOrRelocated(VDIBackupVersion version)
        {
            // A blank DestInstance, or one equal to SourceInstance, counts as the same instance.
            return String.IsNullOrWhiteSpace(DestDatabase) 
                && (String.IsNullOrWhiteSpace(DestInstance) 
                    || DestInstance.Equals(SourceInstance))
                && !relocations.ContainsKey(version.Database); 
        }

        /// <summary>
        /// Builds one appliance command from two parts: protectPointCLI holds options shared by all
        /// backups, and msqlRestoreCommands holds one line per entry in ppRestores. The command is
        /// enqueued even when errors were added along the way, so callers must check the errors
        /// list.
        /// </summary>
        public void AppendPPRestore(Queue<Command> commands, List<string> errors)
        {
            if (ppRestores.Count == 0) { errors.Add(Resources.SelectABackup); }

            StringBuilder protectPointCLI = new StringBuilder();
            String cliArgument;
            switch (RestoreTech)
            {
                case ProtectPoint.UI.Technology.VMAX:
                    if (!String.IsNullOrWhiteSpace(VmaxStorageGroup))
                    {
                        protectPointCLI.Append(" -A ").AppendArgumentForCLI("VMAX_FASTX_RESTORE_SG={0}", VmaxStorageGroup);
                    }
                    if (!String.IsNullOrWhiteSpace(StaticImagePool))
                    {
                        protectPointCLI.Append(" -A ").AppendArgumentForCLI("OVERRIDE_STATIC_IMAGE_POOL={0}", StaticImagePool);
                    }
                    break;
                case ProtectPoint.UI.Technology.DataDomain:
                    // Pool and group are required together; if either is blank, an error is
                    // recorded and neither is added.
                    if (String.IsNullOrWhiteSpace(DevicePool) || String.IsNullOrWhiteSpace(DeviceGroup))
                    {
                        errors.Add(Resources.EnterVDiskGroupPoolInfo);
                    }
                    else
                    {
                        protectPointCLI.Append(" -A ").AppendArgumentForCLI("RESTORE_DEVICE_POOL={0}", DevicePool);
                        protectPointCLI.Append(" -A ").AppendArgumentForCLI("RESTORE_DEVICE_GROUP={0}", DeviceGroup);
                    }
                    if (!String.IsNullOrWhiteSpace(StaticImagePool))
                    {
                        protectPointCLI.Append(" -A ").AppendArgumentForCLI("OVERRIDE_STATIC_IMAGE_POOL={0}", StaticImagePool);
                    }
                    break;
                case ProtectPoint.UI.Technology.eCDM:
                    if (ECDMAppliance == null)
                    {
                        errors.Add(Resources.EntereCDMInfo);
                    }
                    else
                    {
                        // In VM launch mode, MountTimeout is multiplied by 60, or by 60*24 for
                        // live mounts; with the default of 4 that gives DM_MOUNT_TIMEOUT=240 or
                        // 5760.
                        if (Program.LaunchAppMode == AppMode.VM)
                        {
                            protectPointCLI.Append(" -A ").AppendFormat("VM_DIRECT=TRUE");
                            if (RestoreType == PPRestoreType.LiveMount)
                            {
                                protectPointCLI.Append(" -A ").AppendFormat("DM_MOUNT_TIMEOUT={0}", MountTimeout * 60 * 24);
                            }
                            else
                            {
                                protectPointCLI.Append(" -A ").AppendFormat("DM_MOUNT_TIMEOUT={0}", MountTimeout * 60);
                            }
                        }
                        protectPointCLI.Append(" -A ").AppendFormat("DM_HOST={0}", ECDMAppliance.IP);
                        protectPointCLI.Append(" -A ").AppendFormat("DM_PORT={0}", ECDMAppliance.PORT);
                        if (!String.IsNullOrWhiteSpace(ECDMAppliance.USER_NAME))
                        {
                            protectPointCLI.Append(" -A ").AppendFormat("DM_USER={0}", ECDMAppliance.USER_NAME);
                            // The tenant is sent only together with a user name, and only outside
                            // VM launch mode.
                            if (!String.IsNullOrWhiteSpace(ECDMAppliance.TENANT) && Program.LaunchAppMode != AppMode.VM)
                            {
                                protectPointCLI.Append(" -A ").AppendFormat("DM_TENANT={0}", ECDMAppliance.TENANT);
                            }
                        }
                    }
                    break;
                default:
                    throw new InvalidOperationException("Unexpected restore technology: " + RestoreTech);
            }

            protectPointCLI.Append(String.Format(" -c {0}", SourceHost));
            if (DeleteDebugLog)
            {
                protectPointCLI.Append(" -A ").AppendArgumentForCLI("DELETE_DEBUG_LOGS_DAYS={0}", DeleteDebugLogDays);
                // This flag is reset after its first use, so the debug-log cleanup option goes
                // into only one command built by this builder.
                DeleteDebugLog = false;
            }
            AddCommonParameters("-A", protectPointCLI, true);
            if (RestoreFromDD)
            {
                protectPointCLI.Append(" -A ").AppendArgumentForCLI("RESTORE_FROM_DD_ONLY=YES");
            }
            if (ExcludeClientNameResolution)
            {
                protectPointCLI.Append(" -A ").AppendArgumentForCLI("EXCLUDE_CLIENT_NAME_RESOLUTION=True");
            }
            if (!String.IsNullOrWhiteSpace(FlatFileRestorePath))
            {
                protectPointCLI.Append(" -A NSR_SQL_RECOVER_MODE=alt_location");
                if (FlatFileRestorePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    FlatFileRestorePath += System.IO.Path.DirectorySeparatorChar;
                }
                protectPointCLI.AppendFormat(" -A NSR_SQL_TARGET_DIR=\"{0}\"", FlatFileRestorePath);
            }
            if (!String.IsNullOrWhiteSpace(MountInfoFile))
            {
                protectPointCLI.Append(" -W ").AppendArgumentForCLI(MountInfoFile);
            }

            // An unknown restore type throws before any per-backup line is built.
            switch (RestoreType)
            {
                case PPRestoreType.Regular:
                    cliArgument = "regular";
                    break;
                case PPRestoreType.Mount:
                    cliArgument = "mount";
                    break;
                case PPRestoreType.LiveMount:
                    cliArgument = "live_mount";
                    break;
                default:
                    throw new InvalidOperationException("Unexpected restore type: " + RestoreType);
            }
            protectPointCLI.AppendFormat(" -A NSR_RESTORE_TYPE={0} -I -", cliArgument);

            StringBuilder msqlRestoreCommands = new StringBuilder();
            bool useFirstRelocation = true; //A horrible hack for now that signals whether to prompt or not.
            bool askedUserForOverride = false;
            
            foreach (PPRestore restore in ppRestores)
            {
                PPBackupVersion version = restore.Version;
                // Each line starts with the backup time after -t, given as Unix seconds in UTC.
                long restoreTime = NwTime.ConvertDateTimeToUnixTime(version.BackupTime.ToUniversalTime());
                msqlRestoreCommands.AppendFormat("    -t {0}", restoreTime);

                // Cloud-tiered backups are reported as errors, but their line is still written.
                if(restore.Version.IsCloudTiered)
                {
                  errors.Add(Resources.DBCloudTieredError);
                }

                // When the whole restore or a pulled-in full backup is set to NoRecovery, the
                // database stays open for the log restores that follow.
                if (RecoveryState == RestoreCommandBuilder.Option.NoRecovery || restore.NoRecovery)
                {
                    msqlRestoreCommands.AppendFormat(" -A ADDITIONAL_RESTORES=yes");
                }

                // A single backup is renamed only when DestDatabase is set and differs from the
                // source name; with several backups, only live mounts are renamed.
                if (ppRestores.Count == 1)
                {
                    if (!String.IsNullOrWhiteSpace(DestDatabase) && DestDatabase != version.Database.Name)
                    {
                        msqlRestoreCommands.Append(" -A ").AppendArgumentForCLI("RENAME_TO={0}", DestDatabase);
                    }
                }
                else
                {
                    if (ppRestores.Count > 1 && RestoreType == PPRestoreType.LiveMount)
                    {
                        var renameTo = version.Database.Name + "_InstantAccess" + epochTime;
                        // The overwrite prompt appears at most once per call. It is shown when the
                        // generated name already exists on the destination, or when the lookup
                        // returns no names at all.
                        if (!askedUserForOverride)
                        {
                            HashSet<string> destDatabases = SQLUtil.FindExistingDatabaseNames(DestInstance);
                            if (destDatabases.Contains(renameTo) || destDatabases.Count == 0)
                            {
                                askedUserForOverride = true;
                                string msg = "The existing databases will be overwritten. Click OK to start the instant access.";
                                if (
                                  MessageBox.Show(Form.ActiveForm, msg, Program.MessageBoxCaption,
                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                                  != DialogResult.OK)
                                {
                                    errors.Add(Resources.InstantAccessCancelledMsg);
                                    // Leaves the loop, so the backups after this one get no line
                                    // in the command.
                                    break;
                                }
                            }
                        }
                        msqlRestoreCommands.Append(" -A ").AppendArgumentForCLI("RENAME_TO={0}", renameTo);
                    }
                }

                // INSTANCE_TO is added whenever a destination instance is given and it differs
                // from the instance the backup came from.
                if (!String.IsNullOrWhiteSpace(DestInstance) && DestInstance != version.InstanceName)
                {
                    msqlRestoreCommands.Append(" -A ").AppendArgumentForCLI("INSTANCE_TO={0}", DestInstance);
                }

                Dictionary<NWSqlDatabaseFile, string> dbRelocations;
                // Non-live-mount restores to another instance without explicit relocations get
                // default paths. The warning is shown until the user accepts it once, and later
                // databases then reuse that answer without a prompt; a refusal records an error
                // and stores nothing.
                if (RestoreType != PPRestoreType.LiveMount && 
                  (!String.IsNullOrWhiteSpace(DestInstance) && DestInstance != version.InstanceName))
                {
                    if (!relocations.TryGetValue(version.Database, out dbRelocations))
                    {
                        BuildDefaultPathsForInstance(DestInstance, version.Database, out dbRelocations, ref errors);
                        if (useFirstRelocation && MessageBox.Show(Form.ActiveForm, Resources.DefaultPathsWarning, Program.MessageBoxCaption,
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                            != DialogResult.OK)
                        {
                            errors.Add(Resources.NoFilePathsSelected);
                        }
                        else
                        {
                            // Stored in the shared dictionary so that the mapping step below picks
                            // it up.
                            relocations.Add(version.Database, dbRelocations);
                            useFirstRelocation = false;                                
                        }
                    }
                }

                if (relocations.TryGetValue(restore.Version.Database, out dbRelocations))
                {
                    Dictionary<String, string> file2Dest = new Dictionary<String, string>();
                    foreach (KeyValuePair<NWSqlDatabaseFile, string> relocation in dbRelocations)
                    {
                        // Trailing separators are trimmed from each destination before
                        // BuildRelocationMappings joins the source paths and destinations, e.g.
                        // E:\data\ becomes E:\data.
                        string destPath = relocation.Value.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
                        string sourcePath = relocation.Key.OSPath;
                        file2Dest.Add(sourcePath, destPath);
                    }
                    String restoreMappings = RestoreCommandBuilder.BuildRelocationMappings(file2Dest);
                    msqlRestoreCommands.Append(" -A ").AppendArgumentForCLI(String.Format("RELOCATE_TO={0}", restoreMappings));
                }

                // The backup's index path ends the line, and each backup gets its own line.
                msqlRestoreCommands.Append(" ").AppendArgumentForCLI(version.IndexPath);
                msqlRestoreCommands.AppendLine();
            }
            string protectPointCommand = protectPointCLI.ToString();
            string msqlCommands = msqlRestoreCommands.ToString();
            Command command = new PPRestoreCommand(Resources.PPDirectRestoreProcName, Resources.PPDirectRestoreTsqlName, protectPointCommand, msqlCommands);

            commands.Enqueue(command);
        }

            /// <summary>
            /// For each streamed log backup of type PPLogBackup, queues its full backup as an
            /// appliance restore with NoRecovery, so the full is restored first and the logs are
            /// applied after it. It also adds to ppRestores, which is why it must run before the
            /// ppRestores.Count check in BuildCommands.
            /// </summary>
            private void ResolveHybridRestores(List<string> errors)
            {
                List<DateTime> transactionLogTimes = new List<DateTime>();
                foreach (VDIBackupVersion version in vdiVersions.FindAll(version => BackupLevel.Logs == version.BackupLevel && version is PPLogBackup))
                {
                    PPBackupVersion ppFullBackup = ((PPLogBackup)version).FullBackup;
                    if (ppFullBackup == null)
                    {
                        // A log backup whose full backup is unknown only records an error; the
                        // remaining log backups are still resolved.
                        errors.Add(string.Format(Resources.PPFullBackupNotFound, version));
                    }
                    else
                    {
                        PPRestore restore = new PPRestore(ppFullBackup, true);
                        ppRestores.Add(restore);
                        transactionLogTimes.Add(ppFullBackup.BackupTime);
                    }
                }

                if (transactionLogTimes.Count > 0)
                {
                    // A start time chosen by the user cannot be kept here, because the log restore
                    // has to start just after the full backup.
                    if (UseRestoreStartTime)
                    {
                        errors.Add(Resources.PPStartTimeUnsupported);
                    }
                    // The latest full backup time plus one second wins, e.g. fulls at 10:00:00 and
                    // 10:05:00 give a start time of 10:05:01.
                    UseRestoreStartTime = true;
                    RestoreStartTime = transactionLogTimes.Max().AddSeconds(1); //Very unfortunate, but PP expects an epoch time greater than the full time to start the recovery
                }

                // Verify-only is refused whenever any appliance restore is present, including the
                // ones just pulled in.
                if (VerifyOnly)
                {
                    if (ppRestores.Count > 0)
                    {
                        errors.Add(Resources.PPVerificationNotSupported);
                    }
                }
            }

            /// <summary>
            /// Streamed versions are kept in the order added, with no duplicate check.
            /// </summary>
            public override void AddVersion(VDIBackupVersion version)
            {
                vdiVersions.Add(version);
            }

            /// <summary>
            /// Versions added directly restore with recovery unless RecoveryState asks for no
            /// recovery.
            /// </summary>
            public override void AddVersion(PPBackupVersion version)
            {
                ppRestores.Add(new PPRestore(version, false));
            }

            /// <summary>
            /// Maps each file of db to a default directory of DestInstance. Files in the
            /// Resources.DatabaseFiles group or any other named group go to the data directory,
            /// while files with no group or in the Resources.LogFiles group go to the log
            /// directory. If the lookup or mapping throws, it records the exception text and
            /// returns false, and dbRelocations then holds only the files mapped before the
            /// failure.
            /// </summary>
            private bool BuildDefaultPathsForInstance(string DestInstance, NWSqlDatabase db, out Dictionary<NWSqlDatabaseFile, string> dbRelocations, ref List<String> errors)
            {
              // A blank instance is reported, but the method still goes on to the lookup.
              if (string.IsNullOrEmpty(DestInstance)) errors.Add(Resources.SelectDestInstanceError);

                dbRelocations = new Dictionary<NWSqlDatabaseFile, string>();

                try
                {
                    if (null == m_sqlDefPaths)
                    {
                        m_sqlDefPaths = SQLUtil.GetSQLDefaultPaths(DestInstance, "", "");
                    }

                    foreach (NWSqlDatabaseFile file in db.Files)
                    {
                        if (file.FileGroupName == Resources.DatabaseFiles)
                        {
                            dbRelocations.Add(file, m_sqlDefPaths.data);
                        }
                        else if (string.IsNullOrEmpty(file.FileGroupName) || file.FileGroupName == Resources.LogFiles)
                        {
                            dbRelocations.Add(file, m_sqlDefPaths.log);
                        }
                        else
                        {
                            dbRelocations.Add(file, m_sqlDefPaths.data);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    errors.Add(string.Format(Resources.DefaultPathEx, ex.ToString()));
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Only checks and adds errors, and queues nothing. With several versions, each source
            /// database name is checked for availability group membership on DestInstance, and at
            /// most one error is added. With one or no versions, DestDatabase is checked instead.
            /// </summary>
            private void ValidateAAGRestoreSettings(List<VDIBackupVersion> versions, List<string> errors)
            {
                if (versions.Count > 1)//more than on dbs restore
                {
                    foreach (VDIBackupVersion version in versions)
                    {
                        if (SQLUtil.IsDbInAAG(DestInstance, version.Database.Name))
                        {
                            errors.Add(Resources.DbInAAGNotRestoreErr);
                            break;
                        }
                    }
                }
                else
                {
                    if (SQLUtil.IsDbInAAG(DestInstance, DestDatabase))
                    {
                      errors.Add(Resources.DbInAAGNotRestoreErr);
                    }
                }
            }


        }
}
