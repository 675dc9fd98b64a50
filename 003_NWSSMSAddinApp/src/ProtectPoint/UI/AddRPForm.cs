using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint.Model;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.ProtectPoint.UI
{
    /// <summary>
    /// Asks for a RecoverPoint server and its credentials and stores them in the lockbox.
    /// </summary>
    public class AddRPForm : CredentialsDialog
    {
        public RecoverPointServer rpServer;

        private readonly TextBox txtHost, txtUser, txtPassword;

        public AddRPForm()
        {
            Text = "Add RecoverPoint Server";
            txtHost = AddField("Host:");
            txtUser = AddField("User:");
            txtPassword = AddField("Password:", true);
        }

        protected override bool Save()
        {
            if (!Filled(txtHost, Resources.EnterRPError) || !Filled(txtUser, Resources.EnterUserError) || !Filled(txtPassword, Resources.EnterPassError))
                return false;
            RecoverPointServer rp = new RecoverPointServer(txtHost.Text.Trim(), txtUser.Text.Trim());
            if (!PersistedSettings.Add(rp, txtPassword.Text))
                return false;
            rpServer = rp;
            return true;
        }
    }
}
