using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.IO;

namespace BelneTro.DismountBackup
{
    /// <summary>
    /// Cmdlet that dismounts Data Domain snapshots, identified either by their mount paths or by
    /// mount objects.
    /// </summary>
    [Cmdlet("Dismount", "ExchangeBackupMount", SupportsShouldProcess = true, DefaultParameterSetName = "ByMountPath")]
    [OutputType(typeof(BelneTro.MountData.ExchangeMount))]
    public class DismountBackupCmdlet : CommonDDCmdlet
    {
        /// <summary>
        /// One or more locations where the Data Domain snapshot are exposed.
        /// </summary>
        [Alias("Path")]
        [Parameter(ParameterSetName = "ByMountPath", ValueFromPipelineByPropertyName = true, Mandatory = true, HelpMessageResourceId = "MountPathHelpMessage", HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public string[] MountPath { get; set; }

        /// <summary>
        /// One or more objects identifying the snapshot to destroy
        /// </summary>
        [Parameter(ParameterSetName = "ByMountObject", ValueFromPipeline = true, Mandatory = true, HelpMessageResourceId = "MountHelpMessage", HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public BelneTro.MountData.ExchangeMount[] Mount { get; set; }

        /// <summary>
        /// The name of the Exchange client to search for in the backup catalog.  This might be different
        /// the name of the computer the cmdlet is run on.
        /// </summary>
        public override string ClientName { get; set; }

        /// <summary>
        /// Mount paths collected from the pipeline
        /// </summary>
        public List<string> fullMountPathSet = new List<string>();

        /// <summary>
        /// Snapshot IDs collected from the pipeline
        /// </summary>
        public List<string> fullVSSIDSet = new List<string>();

        /// <summary>
        /// Converts a message into an exception that the subclass can return as a PowerShell terminating error
        /// </summary>
        /// <param name="message">message to use in the exception</param>
        /// <returns>Implementation of the subclass exception</returns>
        protected override Exception GetTerminatingException(string message)
        {
            return new DismountFailureException(message);
        }

        /// <summary>
        /// Provides debug data for this cmdlet to include in the standard debug file
        /// </summary>
        /// <returns>A failure specific message</returns>
        protected override String GetFailureMessage()
        {
            return BelneTro.Properties.Resources.GetFailureMessage;
        }

        protected override void BeginProcessing()
        {
            ExchangePushUpgrade pushUpgrade = new ExchangePushUpgrade();

            // Checked before any input is read, so no dismount runs while maintenance mode is on.
            if (pushUpgrade.CheckIsMaintancesModeEnabled())
            {
                 string message = String.Format("Push upgrade enabled maintenance mode. Hence not proceeding with dismount.");
                 ThrowTerminatingError(new ErrorRecord(GetTerminatingException(message), errorCategoryPrefix, ErrorCategory.ResourceUnavailable, this));
            }
        }

        /// <summary>
        /// Called once per pipeline input; values accumulate so a single agent run dismounts them
        /// all in EndProcessing.
        /// </summary>
        protected override void ProcessRecord()
        {
            if (MountPath != null)
            {
                foreach (string mountPath in MountPath)
                {
                    fullMountPathSet.Add(mountPath);
                }
            }
            if (Mount != null)
            {
                foreach (BelneTro.MountData.ExchangeMount mount in Mount)
                {
                    // Mount objects without a snapshot ID are skipped silently.
                    if (!String.IsNullOrEmpty(mount.SnapshotID))
                    {
                        fullVSSIDSet.Add(mount.SnapshotID);
                    }
                }
            }
        }
        
        protected override void EndProcessing()
        {
            // Validation happens once, after all pipeline input is collected.
            ValidateDataDomainParameters();

            GetExchangeDetails();

            if (ExeFileName == null)
                ExeFileName = GetDDBMSSInstallDirectory() + @"\bin\msagentadmin.exe";

            if (ShouldProcess("ExchangeBackupMount", "Dismount"))
            {
                // When nothing was collected the agent is never started, and the command then
                // produces no output.
                if ((fullMountPathSet.Count > 0) || (fullVSSIDSet.Count > 0))
                    ProcessCommand(new DismountBackupJob(this));
            }
        }
    }
}
