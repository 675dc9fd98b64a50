using System.Threading;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.ProtectPoint.UI;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// The snapshot restore form: browses the snapshot backups of a client on the chosen
    /// PowerProtect DD System and restores the chosen version with the chosen restore method.
    /// </summary>
    public class PPRestoreFormUserControl : CommandTabControl
    {
        private readonly PPVersionBrowser versionBrowser = new PPVersionBrowser { Height = 280 };
        private readonly RestoreMethodSelector methodSelector = new RestoreMethodSelector { Height = 140 };
        private readonly TextBox txtRestoreAs = new TextBox();
        private readonly Label lblDDServer = new Label { AutoSize = true };
        private readonly Label lblInstance = new Label { AutoSize = true };
        private readonly PPVersionBrowserController controller;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public PPRestoreFormUserControl()
            : base(Resources.PPDirectRestoreProcName, Resources.PPDirectRestoreTsqlName)
        {
            methodSelector.isVMDirect = Program.LaunchAppMode == AppMode.VM;
            AddRow(null, versionBrowser);
            AddRow("Restore from:", lblDDServer);
            AddRow("Instance:", lblInstance);
            AddRow("Restore as:", txtRestoreAs);
            AddRow(null, methodSelector);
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

        protected override CommandBuilder CreateBuilder()
        {
            NWSqlInstance instance = versionBrowser.SelectedInstance;
            if (versionBrowser.SelectedDataDomain == null)
            {
                ShowError(Resources.SelectDDServerError);
                return null;
            }
            if (instance == null || versionBrowser.SelectedDatabases.Count != 1)
            {
                ShowError(Resources.SelectDBError);
                return null;
            }

            PPRestoreCommandBuilder builder = new PPRestoreCommandBuilder
            {
                RestoreTech = methodSelector.Technology, DevicePool = methodSelector.DevicePool, DeviceGroup = methodSelector.DeviceGroup,
                StaticImagePool = methodSelector.StaticImagePool, VmaxStorageGroup = methodSelector.VmaxStorageGroup,
                ECDMAppliance = methodSelector.Appliance, RestoreFromDD = methodSelector.RestoreFromDD,
                SourceHost = versionBrowser.SelectedClient.Name, SourceInstance = instance.Name, DestInstance = instance.Name,
                DestDatabase = txtRestoreAs.Text.Trim()
            };
            if (versionBrowser.SelectedVersion != null)
                new PPBackupVersion(instance.Name, versionBrowser.SelectedDatabases[0], versionBrowser.SelectedVersion).AddToCommandLine(builder);
            return builder;
        }
    }
}
