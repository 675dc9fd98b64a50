/*
 * Lets the user change the password of the account recorded in the registry data and store the new
 * password back there. On load the recorded user and domain are read and shown, and the form
 * closes if no user is recorded. The update button stays disabled until all three password boxes
 * hold text. Clicking it runs UpdateExchangeData with the controls disabled; that method checks
 * that the account exists, that the new password matches its confirmation, and that the current
 * password is accepted by the directory or equals the stored registry password. Depending on those
 * checks it may change the directory password, then saves the new password to the registry data,
 * logging progress to ResultsTb through the base class.
 */
using System;
using System.Windows.Forms;
using RENRILIO.Harmony.UserConfig;

namespace UserConfigUI
{
    public partial class FormUpdateAdmin : FormResultsBase
    {
        /// <summary>
        /// Filled from the registry data on load and used as the account name for every lookup and
        /// save in UpdateExchangeData.
        /// </summary>
        private string m_username = string.Empty;
        private string m_domain = string.Empty;
        private string m_serverName = string.Empty;

        public FormUpdateAdmin( ref UserConfig cfg ) : base (ref cfg)
        {
            // Machine name passed as the server argument to both registry reads and to the final
            // save.
            m_serverName = Environment.MachineName;
            InitializeComponent();

            this.Text = String.Format(Properties.Resources.SubDialogTitle,
               String.Format(Properties.Resources.AppTitle, UserConfig.ProductInstalled),
               Properties.Resources.UpdatePswdDialogTitle);

            RegisteredUserLabel.Text = Properties.Resources.RegisteredUserLabel;
            Password_1_Label.Text = Properties.Resources.PasswordLabel;
            Password_2_Label.Text = Properties.Resources.NewPasswordLabel;
            Password_3_Label.Text = Properties.Resources.ConfirmPasswordLabel;
            UpdateAdminBtn.Text = Properties.Resources.UpdateAdminBtn;
            // Starts disabled because all three password boxes are empty; HandleTextChanged
            // enables it once they are filled.
            UpdateAdminBtn.Enabled = false;
            BackBtn.Text = Properties.Resources.BackBtn;
            ExitBtn.Text = Properties.Resources.ExitBtn;

            // set member variable for base class
            m_displayTextBox = ResultsTb;
            this.CenterToParent();

        }

        private void BackBtn_Click(object sender, EventArgs e)
        {
            HandleBackBtn();
        }

        /// <summary>
        /// Locks the inputs and all three buttons while an update runs, so the update cannot be
        /// started twice and the form cannot be left partway through.
        /// </summary>
        private void EnableControls(bool enable)
        {
            Password_1_Tb.Enabled = enable;
            Password_2_Tb.Enabled = enable;
            Password_3_Tb.Enabled = enable;
            UpdateAdminBtn.Enabled = enable;
            BackBtn.Enabled = enable;
            ExitBtn.Enabled = enable;
        }

        private void ExitBtn_Click(object sender, EventArgs e)
        {
            HandleExitBtn();
        }

        private void FormUpdateAdmin_Load(object sender, EventArgs e)
        {
            m_username = string.Empty;
            m_domain = string.Empty;
            // Receives the stored password, which this form does not show on load.
            string dontCare = string.Empty;

            // the registered user
            if (m_userCfg.GetExchangeRegistryData(ref m_username, ref dontCare, ref m_domain, m_serverName))
            {
                RegisteredUserTb.Text = string.Format("{0}@{1}", m_username, m_domain);
            }
            else
            {
                MessageBox.Show(string.Format(Properties.Resources.ErrorNotRegistered, UserConfig.ProductInstalled),
                    string.Format(Properties.Resources.AppTitle, UserConfig.ProductInstalled));
                LogMessage(Properties.Resources.ExchangeRegistryError);
                LogMessage(m_userCfg.LastError);
                // With no recorded user the form closes during Load, after logging the registry
                // error and the last error text.
                Close();
            }
        }

        private void HandleTextChanged(object sender, EventArgs e)
        {
            // Re-evaluated on each text change in any of the three password boxes.
            UpdateAdminBtn.Enabled = TestEditFields();
        }

        private void UpdateAdminBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // UpdateExchangeData mostly logs its errors and returns; only thrown exceptions
                // reach the catch, and finally re-enables the controls in every case.
                EnableControls(false);
                UpdateExchangeData();
            }
            catch (Exception ex)
            {
                PostProgressError("Exception: " + ex.Message);
            }
            finally
            {
                EnableControls(true);
            }
        }

        private bool TestEditFields()
        {
            // Checks emptiness only: a box holding just spaces counts as filled, and comparing the
            // passwords is left to UpdateExchangeData.
            if ( (string.IsNullOrEmpty(Password_1_Tb.Text)) ||
                (string.IsNullOrEmpty(Password_2_Tb.Text)) ||
                (string.IsNullOrEmpty(Password_3_Tb.Text)) ) 
            {
                return false;
            }
            return true;
        }

        private void UpdateExchangeData()
        {
            // first lookup the account and see if it exists
            // if it does, fill in the password field and for the exchange acccount
            string samName = string.Empty;
            string dontCareDn = string.Empty;
            // The lookup supplies samName, which every later password check and the change use;
            // the distinguished name is ignored.
            if (!m_userCfg.DoesUserExist(m_username, ref samName, ref dontCareDn))
            {
                LogErrorMsg(Properties.Resources.ErrorUserDoesNotExist + '\n' +
                    m_userCfg.LastError);
                return;
            }

            LogMessage(Properties.Resources.StatusUserExists);

            // Password_2 holds the new password and Password_3 its confirmation; they are compared
            // with the default Equals, which is ordinal and case-sensitive.
            string newPassword = Password_2_Tb.Text;
            string confirmPassword = Password_3_Tb.Text;

            // if they entered different passwords
            if (!newPassword.Equals(confirmPassword))
            {
                LogErrorMsg(Properties.Resources.ErrorInvalidPasswords);
                return;
            }

            bool changePassword = false;
            string currentPassword = Password_1_Tb.Text;

            // see if the entered password matches the password in the registry
            if (m_userCfg.IsPasswordValid(samName, currentPassword))
            {
                // The directory accepted the current password, so the directory password will be
                // changed from it to the new one.
                changePassword = true;
            }
            else
            {
                // Fallback for when the directory rejects the current password: the entered
                // password is compared with the password stored in the registry data instead.
                string dontCare = string.Empty;
                string regPassword = string.Empty;
                string dontCare2 = string.Empty;

                if (m_userCfg.GetExchangeRegistryData(ref dontCare, ref regPassword, ref dontCare2, m_serverName))
                {
                    // This comparison ignores case, unlike the new-versus-confirm check above.
                    if (currentPassword.Equals(regPassword, StringComparison.OrdinalIgnoreCase))
                    {
                        // we know this password is right,so blindly set the new password in the registry
                        if (m_userCfg.IsPasswordValid(samName, confirmPassword))
                        {
                            // The directory already accepts the new password, so changePassword
                            // stays false and only the registry data is updated below.
                            LogWarningMsg(Properties.Resources.StatusUpdatingRegisteredPassword);
                        }
                        else
                        {
                            // update the password because it is different than what is in the
                            // directory and what was entered
                            LogWarningMsg(Properties.Resources.WarningUpdatingPassword);
                            changePassword = true;
                        }
                    }
                    else
                    {
                        // The entered password matches neither the directory nor the registry
                        // data, so nothing is changed or saved.
                        LogErrorMsg(string.Format(Properties.Resources.ErrorInvalidPasswordForUser,
                            m_username));
                        return;
                    }
                }
                else
                {
                    LogErrorMsg(Properties.Resources.ExchangeRegistryError + '\n' +
                        m_userCfg.LastError);
                    return;
                }
            }

            // Reached only when the current password was accepted by the directory or matched the
            // registry copy.
            LogMessage(Properties.Resources.StatusPasswordValidated);

            // need to update the password
            if (changePassword)
            {
                // ChangePassword receives the domain, samName, the entered current password and
                // the new password; on failure the method returns before the save, so the registry
                // data stays as it was.
                if (!m_userCfg.ChangePassword(m_domain, samName, currentPassword, newPassword))
                {
                    LogErrorMsg(Properties.Resources.ErrorPasswordChangeFailed);
                    if (!string.IsNullOrEmpty(m_userCfg.LastError))
                    {
                        LogErrorMsg(m_userCfg.LastError);
                    }
                    return;
                }
                LogMessage(Properties.Resources.StatusPasswordChanged);
            }

            // Every path that reaches this line saves the new password, whether or not the
            // directory password was changed. For example, if the directory accepts the current
            // password, ChangePassword runs and then the data is saved; if the registry copy
            // matches and the directory already accepts the new password, nothing is changed and
            // the data is saved.
            if (m_userCfg.SaveExchangeRegistryData(m_username, newPassword, m_domain, m_serverName))
            {
                LogMessage(Properties.Resources.StatusExchangeDataSaved);
            }
            else
            {
                LogErrorMsg(string.Format(Properties.Resources.ErrorSaveExchangeData,
                    m_userCfg.LastError));
            }
        }
    }
}
