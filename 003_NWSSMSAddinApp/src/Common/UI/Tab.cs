namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// One page of the main window: its caption and the control that runs its job.
    /// </summary>
    public class Tab
    {
        public string name;
        public AbstractBackupRestoreControl TabControl;
    }
}
