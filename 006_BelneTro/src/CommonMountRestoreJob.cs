using System.Collections.Generic;
using System.Management.Automation;

namespace BelneTro
{
    /// <summary>
    /// Common code for the Mount-ExchangeBackup and Restore-ExchangeBackup commands
    /// </summary>
    public abstract class CommonMountRestoreJob : CommonBackupRestoreJob
    {
        private CommonMountRestoreCmdlet mountRestoreCmdlet;

        /// <summary>
        /// Constructs a CommonMountRestoreJob instance
        /// </summary>
        /// <param name="cmdlet">The Cmdlet instance for logging</param>
        public CommonMountRestoreJob(CommonMountRestoreCmdlet cmdlet) : base(cmdlet)
        {
            mountRestoreCmdlet = cmdlet;
        }

        protected override List<string> BuildAOptionList()
        {
            List<string> result = base.BuildAOptionList();
            // Added after the base entries; the agent receives "YES" or "NO", never empty.
            result.Add(BuildAOption("RESTORE_FROM_DD_ONLY", (bool)mountRestoreCmdlet.RestoreFromDataDomain ? "YES" : "NO"));
            return result;
        }
    }
}
