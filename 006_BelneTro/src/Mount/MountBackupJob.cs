using System;
using System.Data.SQLite;
using System.IO;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Management.Automation;
using MountService.Common;


using BelneTro.BackupData;
using BelneTro.MountData;
using BelneTro.Properties;

namespace BelneTro.Mount
{
    /// <summary>
    /// Mounts an MsApp backup by running msagentrc, sending the save set lines on stdin and turning
    /// the job status into ExchangeMount objects.
    /// </summary>
    class MountBackupJob : CommonMountRestoreJob
    {
        private MountBackupCmdlet mountCmdlet;
        private MountMessageParser parser = new MountMessageParser();

        public MountBackupJob(MountBackupCmdlet cmdlet)
            : base(cmdlet)
        {
            mountCmdlet = cmdlet;
        }

        protected override void DoOperation()
        {
            // Get the base options
            BuildCommonCommandLineArgs();

            AddCommandOption("-W", PipeName);
            // "@-" and "-" tell the process to read its A options and its inputs from stdin, which
            // WriteStdin supplies.
            AddCommandOption("-A", "@-");
            AddCommandOption("-I", "-");
            AddCommandOption("APPLICATIONS:\\Microsoft Exchange " + mountCmdlet.ExchangeVersion);

            RunProcess(mountCmdlet.ExeFileName);
        }
        
        /// <summary>
        /// Builds the A options used for mount.
        /// </summary>
        /// <returns>List of A options.</returns>
        protected override List<String> BuildAOptionList()
        {
            List<String> aOptionList = base.BuildAOptionList();

            // Since we will always be mounting with VSS type backups, set the NSR_SNAP_TYPE & NSR_RESTORE_TYPE
            aOptionList.Add(BuildAOption("NSR_SNAP_TYPE", "vss"));
            aOptionList.Add(BuildAOption("NSR_RESTORE_TYPE", "mount"));

            if ((bool)mountCmdlet.ExcludeClientNameResolution)
            {
                aOptionList.Add(BuildAOption("EXCLUDE_CLIENT_NAME_RESOLUTION", "TRUE"));
            }

            return aOptionList;
        }

        protected override void WriteStdin(StreamWriter stream)
        {
            base.WriteStdin(stream);

            // An empty database list with a root ID means the whole backup is mounted as a single
            // save set.
            if (mountCmdlet.backupDatabasesToMount.Count == 0 && mountCmdlet.rootBackupID != null)
            {
                // If the identity list was null, that means we restore the whole backup, not just a few databases
                WriteSaveSetLine(stream, mountCmdlet.rootBackupID, null, null, null);
            }
            else
            {
                // Loop through the identities and set them as save set lines for the job.
                // If we don't list all of the databases, then only the EDB files will be copied
                // out of the backup. The logs are required.
                string backupID;

                foreach (ExchangeBackupDatabase db in mountCmdlet.backupDatabasesToMount)
                {
                    // The root ID, when present, overrides each database's own ID so that every
                    // line points at the same backup.
                    if (mountCmdlet.rootBackupID != null)
                    {
                        backupID = mountCmdlet.rootBackupID;
                    }
                    else
                    {
                        backupID = db.BackupID;
                    }
                    WriteSaveSetLine(stream, backupID, db.Identity, null, null);
                }
            }
            WriteDebug("Completed sending mount information");
            // The blank line ends the input for the process.
            stream.WriteLine();
        }

        protected override bool HandleMessage(string message)
        {
            // Returning false leaves every message unhandled here, so results come only from
            // ProcessJobStatus.
            return false;
        }

        protected override void ProcessJobStatus(Dictionary<string, List<string>> jobStatus)
        {
            // A null result from incomplete status is dropped, so a job may produce no output.
            ExchangeMount mount = parser.CreateMountFromDictionary(jobStatus);
            if (mount != null)
            {
                Output.Add(new PSObject(mount));
            }
        }
    }
}
