using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.ProtectPoint.Model;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// The instant access form (VM mode): mounts the chosen version of one database live through
    /// the data manager, under another name when one is given, with the history, mount timeout
    /// (in days), data manager and recovery state kept in PPInstantAccessPrefs.
    /// </summary>
    public class PPInstantAccessFormUserControl : PPRestoreFormUserControl
    {
        /// <summary>
        /// The main window calls this when the tab is shown: the browser and the data manager take
        /// the kept settings.
        /// </summary>
        public override void UpdateUI()
        {
            PPInstantAccessSettings prefs = UIPersistentStorage.Singleton.PPInstantAccessPrefs;
            versionBrowser.DaysOfBackupHistory = prefs.DaysOfHistory;
            if (methodSelector.Appliance == null && prefs.ECDMAppliance != null)
                methodSelector.setAppliance(prefs.ECDMAppliance);
        }

        protected override CommandBuilder CreateBuilder()
        {
            PPRestoreCommandBuilder builder = (PPRestoreCommandBuilder)base.CreateBuilder();
            if (builder == null)
                return null;
            PPInstantAccessSettings prefs = UIPersistentStorage.Singleton.PPInstantAccessPrefs;
            prefs.ECDMAppliance = methodSelector.Appliance;
            builder.RestoreType = PPRestoreType.LiveMount;
            builder.IsLiveMount = true;
            builder.MountTimeout = (int)prefs.MountTimeout;
            builder.RecoveryState = (RestoreCommandBuilder.Option)prefs.SelectedRecoveryStateIndex;
            return builder;
        }
    }
}
