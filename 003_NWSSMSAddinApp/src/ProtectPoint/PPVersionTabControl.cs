using System.Threading;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.ProtectPoint.UI;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// A snapshot restore tab: browses the snapshot backups of a client on the chosen
    /// PowerProtect DD System and restores a version of one database with the chosen restore
    /// method (added by the tab below its own fields).
    /// </summary>
    public class PPVersionTabControl : CommandTabControl
    {
        protected readonly PPVersionBrowser versionBrowser = new PPVersionBrowser { Height = 280 };
        protected readonly RestoreMethodSelector methodSelector = new RestoreMethodSelector();
        private readonly Label lblDDServer = new Label { AutoSize = true };
        private readonly Label lblInstance = new Label { AutoSize = true };
        private readonly PPVersionBrowserController controller;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public PPVersionTabControl()
            : base(Resources.PPDirectRestoreProcName, Resources.PPDirectRestoreTsqlName)
        {
            AddRow(null, versionBrowser);
            AddRow("Restore from:", lblDDServer);
            AddRow("Instance:", lblInstance);
            controller = new PPVersionBrowserController(versionBrowser);
            versionBrowser.DataDomainSelected += (s, e) => controller.ReloadClientList(DataManager, lblDDServer, cancel.Token);
            versionBrowser.ShowVersionsClicked += (s, e) => controller.ReloadVersions(DataManager, cancel.Token);
            versionBrowser.InstanceSelected += (s, e) => controller.UpdateDisplayedDatabases(lblInstance, cancel.Token);
            versionBrowser.DatabasesSelected += (s, e) => controller.UpdateDisplayedVersions(DataManager, cancel.Token);
        }

        protected override bool UsesBuilder
        {
            get { return true; }
        }

        /// <summary>
        /// Tells the user what is missing (null), or the form's source and restore method.
        /// </summary>
        protected PPRestoreCommandBuilder CreatePPBuilder()
        {
            if (versionBrowser.SelectedDataDomain == null)
            {
                ShowError(Resources.SelectDDServerError);
                return null;
            }
            if (versionBrowser.SelectedInstance == null || versionBrowser.SelectedDatabases.Count != 1)
            {
                ShowError(Resources.SelectDBError);
                return null;
            }
            return new PPRestoreCommandBuilder
            {
                RestoreTech = methodSelector.Technology, DevicePool = methodSelector.DevicePool, DeviceGroup = methodSelector.DeviceGroup,
                StaticImagePool = methodSelector.StaticImagePool, VmaxStorageGroup = methodSelector.VmaxStorageGroup,
                ECDMAppliance = methodSelector.Appliance, RestoreFromDD = methodSelector.RestoreFromDD,
                SourceHost = versionBrowser.SelectedClient.Name, SourceInstance = versionBrowser.SelectedInstance.Name
            };
        }

        /// <summary>
        /// Adds the chosen version, if any, once the builder has its destination.
        /// </summary>
        protected PPRestoreCommandBuilder AddSelectedVersion(PPRestoreCommandBuilder builder)
        {
            if (versionBrowser.SelectedVersion != null)
                new PPBackupVersion(versionBrowser.SelectedInstance.Name, versionBrowser.SelectedDatabases[0], versionBrowser.SelectedVersion).AddToCommandLine(builder);
            return builder;
        }
    }
}
