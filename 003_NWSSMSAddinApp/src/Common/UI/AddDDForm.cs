using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// Asks for a PowerProtect DD System and its credentials and stores them in the lockbox; with
    /// showVDISK it asks for the vdisk user as well.
    /// </summary>
    public class AddDDForm : CredentialsDialog
    {
        public DDRInfo ddrInfo;

        private readonly TextBox txtHost, txtStorageUnit, txtUser, txtPassword, txtFCService, txtVdiskUser, txtVdiskPassword;

        public AddDDForm(bool showVDISK)
        {
            Text = "Add PowerProtect DD System";
            txtHost = AddField("Host:");
            txtStorageUnit = AddField("Storage unit:");
            txtUser = AddField("User:");
            txtPassword = AddField("Password:", true);
            txtFCService = AddField("FC service name:");
            if (showVDISK)
            {
                txtVdiskUser = AddField("Vdisk user:");
                txtVdiskPassword = AddField("Vdisk password:", true);
            }
        }

        protected override bool Save()
        {
            if (!Filled(txtHost, Resources.EnterDDError) || !Filled(txtStorageUnit, Resources.EnterSUError) || !Filled(txtUser, Resources.EnterUserError)
                || !Filled(txtPassword, Resources.EnterPassError) || (txtVdiskUser != null && txtVdiskUser.Text.Trim().Length > 0 && !Filled(txtVdiskPassword, Resources.EnterVdiskPassError)))
                return false;
            DDRInfo dd = new DDRInfo
            {
                IP = txtHost.Text.Trim(), STORAGE_UNIT = txtStorageUnit.Text.Trim(), USER_NAME = txtUser.Text.Trim(), FC_SERVICE_NAME = txtFCService.Text.Trim(),
                VDISK_ENABLED = txtVdiskUser != null && txtVdiskUser.Text.Trim().Length > 0, VDISK_USER_NAME = txtVdiskUser == null ? string.Empty : txtVdiskUser.Text.Trim()
            };
            if (!PersistedSettings.Add(dd, dd.USE_FC(), txtPassword.Text, txtVdiskPassword == null ? null : txtVdiskPassword.Text))
                return false;
            ddrInfo = dd;
            return true;
        }
    }
}
