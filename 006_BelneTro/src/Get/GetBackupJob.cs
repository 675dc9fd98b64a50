/*
 * Runs the agent's "list" command with options taken from GetBackupCmdlet, asking for keyvalue
 * output. The inherited HandleMessage parses each output line into backup sets during RunProcess.
 * After the process ends, the last save set and backup set are flushed, and then Output is
 * completed.
 */
using System;
using System.Management.Automation;
using System.IO;
using System.Linq;

namespace BelneTro.Get
{
    /// <summary>
    /// Job that runs the list operation of the agent and outputs the backups it reports
    /// </summary>
    class GetBackupJob : CommonGetRemoveBackupJob
    {
        private GetBackupCmdlet getCmdlet;

        public GetBackupJob(GetBackupCmdlet cmdlet) : base(cmdlet)
        {
            this.getCmdlet = cmdlet;
        }

        protected override Exception GetException(string value)
        {
            return new GetFailureException(value);
        }

        protected override void DoOperation()
        {
            AddCommandOption("list");
            if (getCmdlet.DebugLevel > 0)
                AddCommandOption("--debug", getCmdlet.DebugLevel.ToString());
            // Before and After are sent as Unix timestamps; the cmdlet already treats unspecified
            // times as local.
            if (getCmdlet.Before != null)
                AddCommandOption("--before", DateToUnixTimestamp(getCmdlet.Before.Value));
            if (getCmdlet.After != null)
                AddCommandOption("--after", DateToUnixTimestamp(getCmdlet.After.Value));
            // A zero or negative limit adds no option.
            if (getCmdlet.Limit > 0)
                AddCommandOption("--limit", getCmdlet.Limit.ToString());
            if (getCmdlet.LockBoxPath != null)
            {
                AddCommandOption("--lockbox", getCmdlet.LockBoxPath);
            }
            AddCommandOption("--ddhost", String.Join(",", getCmdlet.DataDomainHost));
            AddCommandOption("--ddpath", String.Join(",", getCmdlet.DataDomainHostPath));
            AddCommandOption("--dduser", String.Join(",", getCmdlet.DataDomainUser));
            AddCommandOption("--excludeClientNameResolution", (bool)getCmdlet.ExcludeClientNameResolution ? "TRUE" : "FALSE");
            AddCommandOption("--client", getCmdlet.ClientName);            
            
            AddCommandOption("--format", "keyvalue");
            if (getCmdlet.BackupViaBlockBasedBackup)
                AddCommandOption("--appid", "nmm_bbb");
            AddCommandOption("--exchangeList","exchangeList");
            RunProcess(getCmdlet.ExeFileName);

            // The last save set has no following VERSION to close it.
            CloseSaveSet();

            // Must follow CloseSaveSet so the last database reaches the set before it is written.
            CloseCurrentBackupSet();
            Output.Complete();
        }

        protected override void WriteStdin(StreamWriter stream)
        {
            // We are not delivering anything in the stdin file
        }
    }
}
