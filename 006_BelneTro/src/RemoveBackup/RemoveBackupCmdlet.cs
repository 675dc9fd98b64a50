/*
 * A PowerShell cmdlet that removes Exchange backups. It gathers backup IDs during the pipeline and
 * runs the removal once at the end. BeginProcessing halts the command when a push upgrade has put
 * the system in maintenance mode. ProcessRecord turns each piped ExchangeBackup object or explicit
 * ID string into an ID in backupsToRemove. EndProcessing validates the Data Domain parameters,
 * resolves the agent executable, asks for confirmation and hands the cmdlet to one
 * RemoveBackupJob.
 */
using System;
using System.Management.Automation;
using System.Collections.Generic;
using BelneTro.BackupData;
using BelneTro.Properties;

namespace BelneTro.RemoveBackup
{
    /// <summary>
    /// ConfirmImpact High makes ShouldProcess prompt under the default confirm preference unless
    /// -Confirm:$false is given.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "ExchangeBackup", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High, DefaultParameterSetName = "RollbackRestoreById")]
    [OutputType(typeof(ExchangeBackup[]))]
    public class RemoveBackupCmdlet : CommonBackupRestoreCmdlet
    {
        #region parameters

        [Alias("CN", "C")]
		[Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessageResourceId = "ClientNameHelpMessage",
			HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public override string ClientName { get; set; }

        [Parameter(ParameterSetName = "RemoveById", Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessageResourceId = "RestoreBackupIDHelpMessage", 
            HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public string[] BackupID { get; set; }

        [Parameter(ParameterSetName = "RemoveByBackup", ValueFromPipeline = true, Mandatory = true)]
        public ExchangeBackup[] Backup { get; set; }
     	
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("IgnoreErrors")]
        public SwitchParameter IgnoreDeletionErrors { get; set; }
		
        [Parameter(ValueFromPipelineByPropertyName = false)]
        [Alias("SelfServiceDelete")]
        public SwitchParameter SelfServiceDeleteEnable { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string SessionID { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string TraceContextRemove { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ZmqConfigFile { get; set; }
		
        /// <summary>
        /// Collects IDs across every ProcessRecord call; duplicates are kept, and nothing is
        /// removed until EndProcessing.
        /// </summary>
        public List<string> backupsToRemove = new List<string>();
		private string CONFIG = "config";
		private string CONFIGINFO = "configinfo.db";


        protected override Exception GetTerminatingException(string message)
        {
            return new RemoveFailureException(message);
        }

        protected override string GetFailureMessage()
        {
            return Resources.GetFailureMessage;
        }
		
        #endregion

        #region overrides
        protected override void BeginProcessing()
        {
            ExchangePushUpgrade pushUpgrade = new ExchangePushUpgrade();
            // A terminating error here stops the command before any pipeline input is read.
            if (pushUpgrade.CheckIsMaintancesModeEnabled())
            {
                string message = String.Format("Push upgrade enabled maintenance mode. Hence not proceeding with Remove-ExchangeBackup.");
                this.ThrowTerminatingError(
                new ErrorRecord(GetTerminatingException(message), errorCategoryPrefix, ErrorCategory.ResourceUnavailable, this));
            }
        }
		
        public void GetConfigInfoDBPath(out string installLocation)
        {
            // No separator is inserted before "config", so the result is the install directory
            // text followed directly by config\configinfo.db.
            installLocation = GetDDBMSSInstallDirectory() + CONFIG + @"\" + CONFIGINFO;
        }
		
        protected override void ProcessRecord()
        {
            if (Backup != null)
            {
                foreach (ExchangeBackup backup in Backup)
                {
                    // Backups with neither an ID nor any databases are skipped without a message.
                    if (!string.IsNullOrEmpty(backup.BackupID) || (backup.BackupDatabases != null && backup.BackupDatabases.Length > 0))
                    {
                        // The backup's own ID wins; otherwise the first database's BackupID stands
                        // in for the whole backup.
                        backupsToRemove.Add(string.IsNullOrEmpty(backup.BackupID) ? backup.BackupDatabases[0].BackupID : backup.BackupID);
                    }
                }
            }

            if (BackupID != null)
            {
                foreach (string id in BackupID)
                {
                    backupsToRemove.Add(id);

                }
            }

        }

        protected override void EndProcessing()
        {
            ValidateDataDomainParameters();

            // The default msagentadmin.exe path is used only when ExeFileName is still unset at
            // this point.
            if (ExeFileName == null)
            {
                ExeFileName = GetDDBMSSInstallDirectory() + @"\bin\msagentadmin.exe";
            }

            // One confirmation covers every collected ID; under -WhatIf or a declined prompt no
            // job is created.
            if (ShouldProcess(cmdletNoun, "Remove"))
            {
                ProcessCommand(new RemoveBackupJob(this));
            }

        }
      #endregion
    }
}
