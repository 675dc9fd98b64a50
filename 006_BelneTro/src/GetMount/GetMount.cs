/*
 * Implements the Get-ExchangeBackupMount PowerShell cmdlet, which collects backup IDs, mount paths
 * and snapshot IDs and hands them to a job that builds command arguments. BeginProcessing halts
 * with a terminating error when maintenance mode is reported. ProcessRecord runs for each pipeline
 * input and appends values to three public lists. EndProcessing loads Exchange details, fills in a
 * default executable path if none is set, then creates GetMountJob and passes it to
 * ProcessCommand. The job reads the lists to add its argument sets, so it must be created only
 * after every record has been processed, as EndProcessing does.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Text;
using BelneTro.BackupData;
using BelneTro.MountData;
using BelneTro.Properties;
using System.Runtime.Serialization;

namespace BelneTro.GetMount
{
    #region Cmdlet Implementation
    /// <summary>
    /// The Exchange backup job cmdlets.
    /// </summary>
    [OutputType(new System.Type[] { typeof(BelneTro.MountData.ExchangeMount[]) })]
    [Cmdlet(VerbsCommon.Get, "ExchangeBackupMount")]
    public class GetMountCmdlet : CommonCmdlet
    {
        /// <summary>
        /// Path recovery option.
        /// </summary>
        [Parameter()]
        public string[] MountPath
        {
            get;
            set;
        }

        /// <summary>
        /// Backup ID information.
        /// </summary>
        [Parameter()]
        public string[] BackupID
        {
            get;
            set;
        }

        /// <summary>
        /// Backup object information.
        /// </summary>
        [Parameter()]
        public ExchangeBackup[] Backup
        {
            get;
            set;
        }

        [Parameter()]
        public string[] SnapshotID
        {
            get;
            set;
        }

        // These lists grow across every ProcessRecord call and are never cleared here, so a value
        // supplied twice appears twice. They are public so that GetMountJob can read them.
        public System.Collections.Generic.List<string> fullMountPathSet = new System.Collections.Generic.List<string>();
        public System.Collections.Generic.List<string> fullBackupIDSet = new System.Collections.Generic.List<string>();
        public System.Collections.Generic.List<string> fullSnapshotIDSet = new System.Collections.Generic.List<string>();


        protected override Exception GetTerminatingException(string message)
        {
            return new GetMountFailureException(message);
        }

        protected override string GetFailureMessage()
        {
            return Resources.GetFailureMessage;
        }

        protected override void BeginProcessing()
        {
            ExchangePushUpgrade upgrade = new ExchangePushUpgrade();
            if (upgrade.CheckIsMaintancesModeEnabled())
            {
                string message = string.Format("Push upgrade enabled maintenance mode. Hence not proceeding with Mount-ExchangeBackup.");
                // ThrowTerminatingError stops the cmdlet here, so ProcessRecord and EndProcessing
                // never run when maintenance mode is enabled.
                this.ThrowTerminatingError(new ErrorRecord(this.GetTerminatingException(message), errorCategoryPrefix, ErrorCategory.ResourceUnavailable, this));
            }
        }

        protected override void ProcessRecord()
        {
            if (this.Backup != null)
            {
                // Read through the Backup objects and build up the BackupID list
                foreach (ExchangeBackup backup in this.Backup)
                {
                    // A backup's own BackupID takes priority, and only the first database's ID is
                    // used as a fallback. For example, a backup with a null BackupID and databases
                    // A and B contributes only A's ID. A backup with neither contributes nothing.
                    if (backup.BackupID != null)
                    {
                        this.fullBackupIDSet.Add(backup.BackupID);
                    }
                    else if (backup.BackupDatabases != null && backup.BackupDatabases.Length > 0)
                    {
                        this.fullBackupIDSet.Add(backup.BackupDatabases[0].BackupID);
                    }
                    
                }
            }

            // Within one record, IDs passed directly are added after any IDs taken from Backup
            // objects.
            if (this.BackupID != null)
            {
                foreach (string backupID in this.BackupID)
                {
                    this.fullBackupIDSet.Add(backupID);
                }
            }
            
            if (this.MountPath != null)
            {
                foreach (string mountPath in this.MountPath)
                {
                    this.fullMountPathSet.Add(mountPath);
                }
            }

            if (this.SnapshotID != null)
            {
                foreach (string snapshotID in this.SnapshotID)
                {
                    this.fullSnapshotIDSet.Add(snapshotID);
                }
            }

        }

        protected override void EndProcessing()
        {
            this.GetExchangeDetails();


            // The default applies only when the caller has not already set ExeFileName. It appends
            // "\bin\msagentadmin.exe" to the install directory returned by
            // GetDDBMSSInstallDirectory.
            if (this.ExeFileName == null)
            {
                this.ExeFileName = this.GetDDBMSSInstallDirectory() + "\\bin\\msagentadmin.exe";
            }

            // The job is built last because its arguments come from the lists filled by
            // ProcessRecord.
            this.ProcessCommand(new GetMountJob(this));
        }
    }
    #endregion

    #region Exception Class

    /// <summary>
    /// Exception class for the cmdlets.
    /// </summary>
    [Serializable]
    public class GetMountFailureException : Exception
    {
        string failureMessage;

        public GetMountFailureException(string message)
        {
            this.failureMessage = message;
        }

        protected GetMountFailureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The failure message is restored under the same key that GetObjectData writes, so it
            // survives a serialization round trip.
            this.failureMessage = info.GetString("failureMessage");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("failureMessage", this.failureMessage);
        }

        public override string Message
        {
            get
            {
                // When the exception was built from serialized data that carried no message, the
                // base message is used instead.
                if (this.failureMessage == null)
                {
                    return base.Message;
                }

                return this.failureMessage;
            }
        }
    }
    #endregion
    public class GetMountJob : CommonGetMountDismountJob
    {
        private GetMountCmdlet mountCmdlet;

        public GetMountJob(GetMountCmdlet cmdlet) : base(cmdlet)
        {
            this.mountCmdlet = cmdlet;
        }

        protected override void AddOperationArguments()
        {

            // Each list is passed with its own option name: backup IDs as "bybackupid", paths as
            // "bypath", and snapshot IDs as "byssid".
            this.AddArgumentSet("bybackupid", this.mountCmdlet.fullBackupIDSet);
            this.AddArgumentSet("bypath", this.mountCmdlet.fullMountPathSet);
            this.AddArgumentSet("byssid", this.mountCmdlet.fullSnapshotIDSet);

         }

        protected override string GetCommandName()
        {
            // "mounts" is the command name that the base job uses for this operation.
            return "mounts";
        }
    }
}
