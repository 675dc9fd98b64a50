/*
 * Runs the agent's "dismount" command for the mount paths and snapshot IDs gathered by
 * DismountBackupCmdlet, adding Data Domain host, path, user and an optional lockbox path; the base
 * class runs the process and parses its output.
 */
using System;
using System.Management.Automation;

namespace BelneTro.DismountBackup
{
    /// <summary>
    /// Job that runs the dismount operation of the agent for the collected mount paths and snapshot IDs
    /// </summary>
    public class DismountBackupJob : CommonGetMountDismountJob
    {
        private DismountBackupCmdlet dismountCmdlet;

        public DismountBackupJob(DismountBackupCmdlet cmdlet) : base(cmdlet)
        {
            dismountCmdlet = cmdlet;
        }

        protected override void AddOperationArguments()
        {
            // Each list becomes one comma-joined option, and an empty list adds none.
            AddArgumentSet("bypath", dismountCmdlet.fullMountPathSet);
            AddArgumentSet("byssid", dismountCmdlet.fullVSSIDSet);
            AddCommandOption("--ddhost", String.Join(",", dismountCmdlet.DataDomainHost));
            AddCommandOption("--ddpath", String.Join(",", dismountCmdlet.DataDomainHostPath));
            AddCommandOption("--dduser", String.Join(",", dismountCmdlet.DataDomainUser));
            if (dismountCmdlet.LockBoxPath != null)
            {
                AddCommandOption("--lockbox", dismountCmdlet.LockBoxPath);
            }
        }

        protected override string GetCommandName()
        {
            return "dismount";
        }
    }
}
