using System;
using System.Linq;
using System.Management.Automation;
using BelneTro.BackupData;
using BelneTro.Properties;
using System.Diagnostics;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Permissions;
using BelneTro.MountData;
using Microsoft.Win32;

namespace BelneTro.Mount
{
    /// <summary>
    /// Two parameter sets: MountById takes a backup ID string, MountByBackup takes a backup object
    /// from the pipeline. Each record from the pipeline reaches ProcessRecord, and the mount itself
    /// runs once in EndProcessing.
    /// </summary>
    [Cmdlet(VerbsData.Mount, "ExchangeBackup", DefaultParameterSetName="MountById")]
    [OutputType(typeof(ExchangeMount[]))]
    public class MountBackupCmdlet : CommonMountRestoreCmdlet
    {
        /// <summary>
        /// Databases gathered across all pipeline records; EndProcessing filters this list by
        /// Identity before mounting.
        /// </summary>
        public List<ExchangeBackupDatabase> backupDatabasesToMount = new List<ExchangeBackupDatabase>();
        public List<string> datatabaseIdentities = new List<string>();
        /// <summary>
        /// Set once a backup object has filled the list, so a second piped backup is rejected as an
        /// attempt to mount several backups at once.
        /// </summary>
        private bool setListFromBackupObject = false;
        public string rootBackupID = null;
        public string rootBackupLevel = null;

        [Parameter(
            ParameterSetName = "MountById",
            Mandatory = true,
            ValueFromPipelineByPropertyName = true,
            HelpMessageResourceId = "MountBackupIDHelpMessage",
            HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public string BackupID { get; set; }

        [Parameter(
            ParameterSetName = "MountByBackup",
            Mandatory = true,
            ValueFromPipeline = true)]
        public ExchangeBackup Backup { get; set; }

        [Parameter(
            ValueFromPipelineByPropertyName = true,
            HelpMessageResourceId = "MountIdentityHelpMessage",
            HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public string[] Identity { get; set; }

        [Parameter(Mandatory = true, 
            ValueFromPipelineByPropertyName = true,
            HelpMessageResourceId = "ClientNameHelpMessage",
            HelpMessageBaseName = "BelneTro.Properties.Resources")]
        [Alias("C", "CN")]
        public override string ClientName { get; set; }

        /// <summary>
        /// Accepts 1 to 32767 days; zero and negative values are rejected by parameter binding.
        /// </summary>
        [ValidateRange(1, Int16.MaxValue)]
        [Parameter(
            ValueFromPipelineByPropertyName = true)]
        [Alias("DeleteDebugLogs", "DeleteLogs")]
        public override int DeleteDebugLogsInDays { get; set; }
        
        [Parameter(
            ValueFromPipelineByPropertyName = true)]
        [Alias("ExcludeCNResolution")]
        public override SwitchParameter ExcludeClientNameResolution { get; set; }

        /// <summary>
        /// Stops before any record is processed when maintenance mode is on, so nothing is mounted
        /// and no databases are collected.
        /// </summary>
        protected override void BeginProcessing()
        {
            //Check push upgrade maintenace mode flag
            ExchangePushUpgrade pu = new ExchangePushUpgrade();
            if(pu.CheckIsMaintancesModeEnabled())
            {
                //Push upgrade enabled maintenance mode. Hence not proceeding with mount.
                string errMsg = string.Format("Push upgrade enabled maintenance mode. Hence not proceeding with mount.");
                base.ThrowTerminatingError(new ErrorRecord(this.GetTerminatingException(errMsg), CommonCmdlet.errorCategoryPrefix, ErrorCategory.ResourceUnavailable, this));
            }
        }
        protected override void ProcessRecord()
        {
            // Add any additional identities specified
            if (Identity != null)
            {
                datatabaseIdentities.AddRange(Identity);
            }

            // Add identities from the backup model object
            if (this.Backup != null)
            {
                // Only one backup object may supply databases per call; a second one ends the
                // command with MountMultipleBackups.
                if (setListFromBackupObject)
                {
                    base.ThrowTerminatingError(new ErrorRecord(this.GetTerminatingException(Resources.MountMultipleBackups), "ExchangeFailure-MultipleBackupsToMount", ErrorCategory.InvalidArgument, this));
                }

                foreach (ExchangeBackupDatabase db in this.Backup.BackupDatabases)
                {
                    // Databases with no identity are skipped because Identity filtering and the
                    // save set lines both key on it.
                    if (!String.IsNullOrEmpty(db.Identity))
                    {
                        backupDatabasesToMount.Add(db);
                    }
                }

                // We don't want the user to specify any databases first and then add more from the object
                setListFromBackupObject = true;

                rootBackupID = this.Backup.BackupID;
                rootBackupLevel = this.Backup.Level;
            }
            else
            {
                // Set the ID here, if the user has specified the backupid. 
                if (BackupID != null)
                {
                    BaseJob.BackupIdentifier id = new BaseJob.BackupIdentifier(BackupID);
                    
                    // Block based backups cannot be mounted by ID alone; they need the backup
                    // object, whose databases carry the separate file and log backup IDs.
                    if ( id.IsBBBackup()) {
                         base.ThrowTerminatingError(new ErrorRecord(this.GetTerminatingException(Resources.MountBackupWithIDNotSupportedForBBB), "ExchangeFailure-BackupID", ErrorCategory.InvalidArgument, this));
                    }

					// Without Identity the whole backup is mounted by rootBackupID; this fails if
					// an earlier record already added databases or named another backup, so both
					// forms cannot be mixed.
					if (Identity == null)
					{
						// Can only do one backup set
						if(backupDatabasesToMount.Count != 0 || (rootBackupID != null && !String.Equals(rootBackupID, BackupID, StringComparison.OrdinalIgnoreCase))) {
							 base.ThrowTerminatingError(new ErrorRecord(this.GetTerminatingException(Resources.MountMultipleBackups), "ExchangeFailure-MultipleBackupsToMount", ErrorCategory.InvalidArgument, this));
						}

						rootBackupID = BackupID;
					}
					else
					{
						// Means we are trying to mount multiple backups as the list already contains something and not getting set from the backup object.
						if (rootBackupID != null)
						{
							base.ThrowTerminatingError(new ErrorRecord(this.GetTerminatingException(Resources.MountMultipleBackups), "ExchangeFailure-MultipleBackupsToMount", ErrorCategory.InvalidArgument, this));
						}

						foreach (string m in Identity)
						{
							// Each named database is paired with this BackupID so that WriteStdin
							// can fall back on the per database ID when no rootBackupID is set.
							backupDatabasesToMount.Add(new ExchangeBackupDatabase(m, BackupID));
						}
					}
                }
            }
        }

        protected override void EndProcessing()
        {
            // Data Domain parameters are checked first so that bad settings fail before the
            // registry lookup or any mount work.
            ValidateDataDomainParameters();
   
            // Check Databases
            if (datatabaseIdentities.Count > 0)
            {
                // If the list of databases to mount is not empty and has some databases that were not found, 
                // list all the databsases that are not found.

                List<string> missingIdentities = datatabaseIdentities.FindAll(id => backupDatabasesToMount.Count(db => db.Identity.Equals(id, StringComparison.OrdinalIgnoreCase)) == 0);
                // Names that match no database produce only a warning; the command fails only when
                // none of them match.
                if (missingIdentities.Count > 0)
                {
                    WriteWarning(String.Format(Resources.IdentitiesNotFound, String.Join(", ", missingIdentities.ToArray())));
                }

                // If the identities were provided, remove all the backup results that weren't in the list.
                backupDatabasesToMount.RemoveAll(db => !datatabaseIdentities.Any(s => s.Equals(db.Identity, StringComparison.OrdinalIgnoreCase)));

                // If the user specifies identities, and the backup object doesn't match any, bail out
                if (backupDatabasesToMount.Count == 0)
                {
                    base.ThrowTerminatingError(new ErrorRecord(new MountFailureException(Resources.MountMissingDatabases), "ExchangeFailure-NoDatabases", ErrorCategory.InvalidArgument, this));
                }
            }

            //Check Exchange
            RegistryKey exchangeKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ExchangeServer");
            // Exchange details are read only when the Exchange registry key exists; otherwise the
            // mount goes on and only a verbose note is written.
            if (exchangeKey != null)
            {
                GetExchangeDetails();
                exchangeKey.Close();
            }
            else
            {
                WriteVerbose(Resources.MountExchangeMissing);
            }

            //Check MsAgentRC    
            if (this.ExeFileName == null)
            {
                //If not set, use logic same as match save mount.
                this.ExeFileName = GetDDBMSSInstallDirectory() + "\\bin\\msagentrc.exe";
            }

            // Neither databases nor a backup ID were collected, so there is nothing to mount.
            if (backupDatabasesToMount.Count == 0 && rootBackupID == null)
            {
                base.ThrowTerminatingError(new ErrorRecord(new MountFailureException(Resources.MountMissingDatabases), "ExchangeFailure-NoDatabases", ErrorCategory.InvalidArgument, this));
            }

            //Process the Mount Job
            if (rootBackupID != null)
            {
                BaseJob.BackupIdentifier backupID = new BaseJob.BackupIdentifier(rootBackupID);
                // The type encoded in the backup ID picks the job: MsApp uses the msagentrc
                // process and BBB uses the mount service helper. Any other type ends the command.
                if (backupID.IsMsAppBackup())
                {
                    // Leaving this logging here for future debug capability
                    WriteDebug("Processing MsApp Mount");
                    ProcessCommand(new MountBackupJob(this));
                }
                else if (backupID.IsBBBackup())
                {
                    // Leaving this logging here for future debug capability
                    WriteDebug("Processing BBB Mount");
                    ProcessCommand(new MountBBBBackupJob(this));
                }
                else
                {
                    base.ThrowTerminatingError(new ErrorRecord(new MountFailureException(Resources.MountUnSupportedApplication), "ExchangeFailure-UnSupportedMount", ErrorCategory.InvalidArgument, this));
                } 
            }
            else
            {
                // Leaving this logging here for future debug capability
                WriteDebug("Processing MsApp Mount... no rootBackupID");
                // When no backup ID was kept, the databases carry their own IDs, so the MsApp job
                // is used by default.
                ProcessCommand(new MountBackupJob(this));
            }
        }

        /// <summary>
        /// Creates an MountFailureException based on the message passed.
        /// </summary>
        /// <param name="message">Message the exception should contain.</param>
        /// <returns>The new exception object.</returns>
        protected override Exception GetTerminatingException(string message)
        {
            return new MountFailureException(message);
        }

        /// <summary>
        /// Gets the exit failure message for when the process returns a bad exit code.
        /// </summary>
        /// <returns>The failure message.</returns>
        protected override string GetFailureMessage()
        {
            return Resources.MountExitFailure; 
        }
    }
}
