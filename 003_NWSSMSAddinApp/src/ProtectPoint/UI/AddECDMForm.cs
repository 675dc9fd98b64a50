using System;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.ProtectPoint.UI
{
    /// <summary>
    /// Asks for a PowerProtect Data Manager appliance and its credentials and stores them in the
    /// lockbox; with showTenant it asks for the tenant as well.
    /// </summary>
    public class AddECDMForm : CredentialsDialog
    {
        public ECDMAppliance appliance;

        private readonly TextBox txtHost, txtPort, txtUser, txtPassword, txtTenant;

        public AddECDMForm(bool showTenant)
        {
            Text = "Add PowerProtect Data Manager";
            txtHost = AddField("Host:");
            txtPort = AddField("Port:");
            txtUser = AddField("User:");
            txtPassword = AddField("Password:", true);
            if (showTenant)
                txtTenant = AddField("Tenant:");
        }

        protected override bool Save()
        {
            long port;
            if (!Filled(txtHost, Resources.EnterECDMApplianceError) || !Filled(txtPort, Resources.EnterValidHttpPort))
                return false;
            if (!long.TryParse(txtPort.Text.Trim(), out port) || port < 1 || port > 65535)
                throw new ArgumentException(Resources.EnterValidHttpPort);
            if (!Filled(txtUser, Resources.EnterUserError) || !Filled(txtPassword, Resources.EnterPassError))
                return false;
            ECDMAppliance dm = new ECDMAppliance
            {
                IP = txtHost.Text.Trim(), PORT = port, USER_NAME = txtUser.Text.Trim(), TENANT = txtTenant == null ? string.Empty : txtTenant.Text.Trim()
            };
            if (!PersistedSettings.Add(dm, txtPassword.Text))
                return false;
            appliance = dm;
            return true;
        }
    }
}
