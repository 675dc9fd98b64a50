using System.Management.Automation;

namespace BelneTro
{
    /// <summary>
    /// Common cmdlet parameters for Mount-ExchangeBackup and Restore-ExchangeBackup
    /// </summary>
    public abstract class CommonMountRestoreCmdlet : CommonBackupRestoreCmdlet
    {
        /// <summary>
        /// Should mounts rely solely on the Data Domain or allow access to files in the snapshot while they are
        /// being initialized.
        /// </summary>
        [Alias("RESTORE_FROM_DD_ONLY", "MountFromDataDomain")]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public virtual SwitchParameter RestoreFromDataDomain { get; set; }
    }
}
