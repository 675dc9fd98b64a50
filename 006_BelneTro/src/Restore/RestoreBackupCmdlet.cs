/*
 * Defines a PowerShell cmdlet that restores database backups in three modes (normal, copy to
 * another database, and rollback). Each mode can be chosen either by backup id or by a backup
 * object taken from the pipeline. ProcessRecord runs once per input record and collects either a
 * list of databases in backupDatabasesToRestore or a single whole-backup id in rootBackupID,
 * refusing input that mixes backups. EndProcessing then fills in defaults such as the executable
 * path and point-in-time mode, validates what was collected, and hands the cmdlet to
 * RestoreBackupJob. That job reads these public fields and properties to build its command line
 * and standard input. BeginProcessing stops the command before any record is processed when
 * maintenance mode is reported.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using BelneTro.BackupData;
using BelneTro.Properties;
using System.IO;

namespace BelneTro.Restore
{
    /// <summary>
    /// There are six parameter sets, one for each mode and input style. When the bound parameters
    /// do not decide the set, rollback by id is assumed. High confirm impact makes the
    /// ShouldProcess call in EndProcessing prompt under the default confirm preference.
    /// </summary>
    [Cmdlet(VerbsData.Restore, "ExchangeBackup", ConfirmImpact = ConfirmImpact.High, SupportsShouldProcess = true,
    DefaultParameterSetName = "RollbackRestoreById")]
    public class RestoreBackupCmdlet : CommonMountRestoreCmdlet
    {
        /// <summary>
        /// Selects the recover mode the job sends for a copy restore: Alternate becomes
        /// alternate_db and Recovery becomes rdb.
        /// </summary>
        public enum CopyRestoreTargetTypes
        {
            Alternate,
            Recovery
        }

        /// <summary>
        /// Stays Alternate when RestoreTargetType is not supplied.
        /// </summary>
        private CopyRestoreTargetTypes restoreTargetType = RestoreBackupCmdlet.CopyRestoreTargetTypes.Alternate;
        private bool pointInTimeRestore;
        /// <summary>
        /// Records whether PointInTime was ever assigned, so EndProcessing can tell an explicit
        /// false from no value at all.
        /// </summary>
        private bool setPointInTimeRestore;
        /// <summary>
        /// Set once the first pipeline Backup object has been consumed; any later Backup object is
        /// then rejected.
        /// </summary>
        private bool setListFromBackupObject;
        /// <summary>
        /// Databases to restore, each paired with its own backup id. The list is filled across
        /// ProcessRecord calls and read by RestoreBackupJob.
        /// </summary>
        public List<ExchangeBackupDatabase> backupDatabasesToRestore = new List<ExchangeBackupDatabase>();
        /// <summary>
        /// Whole-backup id, taken from a Backup object or from a single BackupID given without
        /// Identity; it stays null until one is seen.
        /// </summary>
        public string rootBackupID = null;

        [Parameter(ParameterSetName = "NormalRestoreByBackup", Mandatory = true)]
        [Parameter(ParameterSetName = "NormalRestoreById", Mandatory = true)]
        [Alias("Restore")]
        public SwitchParameter NormalRestore { get; set; }

        [Parameter(ParameterSetName = "CopyRestoreById", Mandatory = true)]
        [Parameter(ParameterSetName = "CopyRestoreByBackup", Mandatory = true)]
        [Alias("Alternate")]
        public SwitchParameter CopyRestore { get; set; }

        [Parameter(ParameterSetName = "RollbackRestoreByBackup", Mandatory = true)]
        [Parameter(ParameterSetName = "RollbackRestoreById", Mandatory = true)]
        [Alias("LUNResync", "LUNRestore")]
        public SwitchParameter RollbackRestore { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("ExcludeCNResolution")]
        public override SwitchParameter ExcludeClientNameResolution { get; set; }

        /// <summary>
        /// Ids are either paired with Identity entries by position, or a single id applies to every
        /// listed identity (see ProcessRecord).
        /// </summary>
        [Parameter(ParameterSetName = "NormalRestoreById", Mandatory = true, ValueFromPipelineByPropertyName = true,
            HelpMessageBaseName = "BelneTro.Properties.Resources",
            HelpMessageResourceId = "RestoreBackupIDHelpMessage")]
        [Parameter(ParameterSetName = "RollbackRestoreById", Mandatory = true, ValueFromPipelineByPropertyName = true,
            HelpMessageBaseName = "BelneTro.Properties.Resources",
            HelpMessageResourceId = "RestoreBackupIDHelpMessage")]
        [Parameter(ParameterSetName = "CopyRestoreById", Mandatory = true, ValueFromPipelineByPropertyName = true,
            HelpMessageBaseName = "BelneTro.Properties.Resources",
            HelpMessageResourceId = "RestoreBackupIDHelpMessage")]
        public String[] BackupID { get; set; }

        [Parameter(ParameterSetName = "RollbackRestoreByBackup", ValueFromPipeline = true, Mandatory = true)]
        [Parameter(ParameterSetName = "NormalRestoreByBackup", ValueFromPipeline = true, Mandatory = true)]
        [Parameter(ParameterSetName = "CopyRestoreByBackup", ValueFromPipeline = true, Mandatory = true)]
        public ExchangeBackup Backup { get; set; }

        /// <summary>
        /// Optional filter in the normal and rollback sets but mandatory in the copy sets, where
        /// its entries line up with RestoreDatabaseIdentity.
        /// </summary>
        [Parameter(ParameterSetName = "NormalRestoreByBackup", ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = "NormalRestoreById", ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = "RollbackRestoreById", ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = "RollbackRestoreByBackup", ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = "CopyRestoreById", Mandatory = true, ValueFromPipelineByPropertyName = true,
            HelpMessageBaseName = "BelneTro.Properties.Resources",
            HelpMessageResourceId = "RestoreIdentityHelpMessage")]
        [Parameter(ParameterSetName = "CopyRestoreByBackup", Mandatory = true, ValueFromPipelineByPropertyName = true,
            HelpMessageBaseName = "BelneTro.Properties.Resources",
            HelpMessageResourceId = "RestoreIdentityHelpMessage")]
        public String[] Identity { get; set; }

        [Parameter(ParameterSetName = "RollbackRestoreById")]
        [Parameter(ParameterSetName = "RollbackRestoreByBackup")]
        public SwitchParameter Force { get; set; }
       
        /// <summary>
        /// Target names, assigned to the queued databases by position; VerifyParameters requires
        /// exactly one target per database.
        /// </summary>
        [Parameter(ParameterSetName = "CopyRestoreById", Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = "CopyRestoreByBackup", Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [Alias("RestoreDB", "Target","RDB", "RestoreDatabaseID")]
        public String[] RestoreDatabaseIdentity { get; set; }

        [Parameter(ParameterSetName = "CopyRestoreById")]
        [Parameter(ParameterSetName = "CopyRestoreByBackup")]
        public CopyRestoreTargetTypes RestoreTargetType
        {
            get { return restoreTargetType; }
            set { restoreTargetType = value; }
        }

        [Parameter]
        public String ExchangeServer { get; set; }

        [Parameter(ParameterSetName = "CopyRestoreById")]
        [Parameter(ParameterSetName = "NormalRestoreById")]
        [Parameter(ParameterSetName = "CopyRestoreByBackup")]
        [Parameter(ParameterSetName = "NormalRestoreByBackup")]
        [Alias("PIT")]
        public SwitchParameter PointInTime
        {
            get { return pointInTimeRestore; }
            // Any assignment, including an explicit false, marks the value as set, which turns off
            // the default EndProcessing applies.
            set
            {
                pointInTimeRestore = value;
                setPointInTimeRestore = true;
            }
        }

        /// <summary>
        /// Mandatory in every parameter set; RestoreBackupJob derives the default server name from
        /// it.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, 
            HelpMessageBaseName = "BelneTro.Properties.Resources",
            HelpMessageResourceId = "ClientNameHelpMessage")]
        [Alias("C", "CN")]
        public override String ClientName { get; set; }

        /// <summary>
        /// The job sends this as NSR_FC_HOSTNAME when it is not empty.
        /// </summary>
        [Parameter(ParameterSetName = "CopyRestoreById", ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = "CopyRestoreByBackup", ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = "NormalRestoreById", ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = "NormalRestoreByBackup", ValueFromPipelineByPropertyName = true)]
        [Alias("FibreChannelHost", "FCHost", "DDFCHost")]
        public String DataDomainFibreChannelHost { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("Eow")]
        public SwitchParameter EncryptionOverWire { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String SessionID { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String DdboostCompressedRestore { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String TaskToSaveSetMap { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String TaskSummary { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("El")]
        public String EncryptionLevel { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String TraceContext { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String ExchVersion { get; set; }
        

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String DataDomainPassword { get; set; }

        /// <summary>
        /// Accepts values from 1 to 32767 days.
        /// </summary>
        [Alias("DeleteDebugLogs", "DeleteLogs")]
        [ValidateRange(1, Int16.MaxValue)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public override int DeleteDebugLogsInDays { get; set; }

        protected override void BeginProcessing()
        {
            ExchangePushUpgrade pushUpgrade = new ExchangePushUpgrade();
            // Maintenance mode ends the command before any record is processed, because
            // ThrowTerminatingError stops the pipeline.
            if (pushUpgrade.CheckIsMaintancesModeEnabled())
            {
                string message = string.Format("Push upgrade enabled maintenance mode. Hence not proceeding with restore.");
                ThrowTerminatingError(new ErrorRecord(GetTerminatingException(message), errorCategoryPrefix, ErrorCategory.ResourceUnavailable,
                this));
            }
        }

        /// <summary>
        /// Runs once per bound input record, so the checks against backupDatabasesToRestore and
        /// rootBackupID catch conflicts between records as well as within a single record.
        /// </summary>
        protected override void ProcessRecord()
        {
            if (Backup != null)
            {
                // A second Backup object in the same pipeline is refused with the multiple-backups
                // error.
                if (setListFromBackupObject)
                {
                    ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.RestoreMultipleBackups), "ExchangeFailure-MultipleBackupsToRestore",
                        ErrorCategory.InvalidArgument, this));
                }
                // Every requested Identity must exist in the backup; the first missing one stops
                // the command.
                if (Identity != null)
                {
                    foreach (string id in Identity)
                    {
                        if (!Array.Exists<ExchangeBackupDatabase>(Backup.BackupDatabases, (ExchangeBackupDatabase db) => db.Identity == id))
                        {
                            ThrowTerminatingError(new ErrorRecord(GetTerminatingException(string.Format(Resources.RestoreIdentityNotInBackup, id)), "ExchangeFailure-MultipleBackupsToRestore",
                                ErrorCategory.InvalidArgument, this));
                        }
                    }
                }
                // Without Identity every database of the backup is queued; with Identity only the
                // named ones are queued. The queue follows the backup's own order, not the order
                // of Identity, and copy-restore targets are paired with the databases in that
                // queued order.
                foreach (ExchangeBackupDatabase db in Backup.BackupDatabases)
                {
                    if ((Identity != null) && (Array.Exists<String>(Identity, (string e) => e == db.Identity) == false))
                    {
                        continue;
                    }
                    backupDatabasesToRestore.Add(db);
                }
                setListFromBackupObject = true;
                // The backup's id is also kept, and a rollback restore uses it on every database
                // line.
                rootBackupID = Backup.BackupID;
            }
            else if (BackupID != null && BackupID.Length > 0)
            {
                if (Identity == null)
                {
                    // Without Identity only one id is accepted; it stands for the whole backup,
                    // and no database list is built.
                    if (BackupID.Length == 1)
                    {
                        // Refuses a whole-backup id once databases from earlier records are
                        // already queued, or once an earlier record gave another id.
                        if (backupDatabasesToRestore.Count > 0 || (rootBackupID != null && rootBackupID != BackupID[0]))
                        {
                            ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.RestoreMultipleBackups), "ExchangeFailure-MultipleBackupsToRestore",
                                ErrorCategory.InvalidArgument, this));
                        }
                        else
                        {
                            rootBackupID = BackupID[0];
                        }
                    }
                    else
                    {
                        // Several ids without Identity cannot be paired with databases, so they
                        // are refused.
                        ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.RestoreMultipleBackups), "ExchangeFailure-MultipleBackupsToRestore",
                            ErrorCategory.InvalidArgument, this));
                    }
                }
                else
                {
                    // Either one id is shared by all identities, or the ids pair with identities
                    // by index; for example, ids [b1, b2] with identities [db1, db2] queue db1
                    // from b1 and db2 from b2.
                    if (BackupID.Length == 1 || BackupID.Length == Identity.Length)
                    {
                        // Refused when an earlier record has already set a whole-backup id.
                        if(rootBackupID != null)
                        {
                            ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.RestoreMultipleBackups), "ExchangeFailure-MultipleBackupsToRestore",
                                ErrorCategory.InvalidArgument, this));
                        }
                        for(int i=0; i < Identity.Length; i++)
                        {
                            backupDatabasesToRestore.Add(new ExchangeBackupDatabase(Identity[i], BackupID.Length == 1 ? BackupID[0] : BackupID[i]));
                        }
                    }
                    else
                    {
                        // Any other count, such as 2 ids for 3 identities, is refused.
                        ThrowTerminatingError(new ErrorRecord(GetTerminatingException(Resources.RestoreWrongNumberOfIdentities), "ExchangeFailure-MultipleBackupsToRestore",
                            ErrorCategory.InvalidArgument, this));
                    }
                }
            }
        }
        /// <summary>
        /// Runs after all records are processed, so the defaults and validation see the complete
        /// restore list.
        /// </summary>
        protected override void EndProcessing()
        {
            // Without an explicit version GetExchangeDetails is called, and the job falls back to
            // ExchangeVersion when building the application path.
            if (String.IsNullOrEmpty(ExchVersion))
            {
                GetExchangeDetails();
            }
            if (ExeFileName == null)
            {
                // The default executable sits in the bin folder under the install directory.
                ExeFileName = GetDDBMSSInstallDirectory() + "\\bin\\msagentrc.exe";
            }
            // Point-in-time is on by default for rollback and normal restores and off for copy
            // restores; an explicit PointInTime value always wins.
            if (!setPointInTimeRestore)
            {
                if ((bool)RollbackRestore || (bool)NormalRestore)
                {
                    PointInTime = true;
                }
            }
            // Validation runs before ShouldProcess, so invalid input fails before any confirmation
            // prompt; with -WhatIf or a declined prompt, no job runs.
            VerifyParameters();
            if (ShouldProcess(cmdletNoun, "Restore"))
            {
                ProcessCommand(new RestoreBackupJob(this));                
            }
        }

        protected override Exception GetTerminatingException(string message)
        {
            return new RestoreFailureException(message);
        }
        protected override String GetFailureMessage()
        {
            return Resources.RestoreExitFailure;
        }

        /// <summary>
        /// The checks run in this order, and the first one that fails ends the command.
        /// </summary>
        private void VerifyParameters()
        {
            ValidateDataDomainParameters();

            if ((bool)CopyRestore)
            {
                // A copy restore needs exactly one target per queued database; for example, 2
                // queued databases need 2 RestoreDatabaseIdentity entries.
                if (RestoreDatabaseIdentity == null || RestoreDatabaseIdentity.Length != backupDatabasesToRestore.Count)
                {
                    ThrowTerminatingError(new ErrorRecord(new RestoreFailureException(Resources.RestoreMissingTargets), "ExchangeFailure-MissingTargets",
                   ErrorCategory.InvalidArgument, this));
                }
            }
            // This check runs after EndProcessing has filled in a default, so it also covers the
            // default path.
            if (!File.Exists(ExeFileName))
            {
                ThrowTerminatingError(new ErrorRecord(new FileNotFoundException(), "ExchangeFailure-MissingMSAgentRC",
                    ErrorCategory.ResourceUnavailable, this));
            }            
            // Either a database list or a whole-backup id must have been collected.
            if (backupDatabasesToRestore.Count == 0 && rootBackupID == null)
            {
                ThrowTerminatingError(new ErrorRecord(new RestoreFailureException(Resources.RestoreMissingDatabases), "ExchangeFailure-NoDatabases",
                        ErrorCategory.InvalidArgument, this)); 
            }
        }
    }
}
