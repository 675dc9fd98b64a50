/*
 * Checks on a background worker whether an account is set up correctly. It checks that the account
 * exists, that its password is valid and never expires, that it has a mailbox and the required
 * group memberships, that it has local admin rights on each server picked in a server dialog, and
 * that the registry data on the constructor's server matches. ValidateBtn_Click gathers the name,
 * servers and password, disables the controls and starts the worker. PerformValidation counts
 * failures in a local tally while posting progress lines. ValidationCompleted reports any
 * exception and turns the controls back on.
 */
#region TltEM_ConfigEM_Plugin

#region NAVIGATION
/****
****@ <-- search for this to navigate and view information
****
**** Quickmarks 
****  [SN] Summary
****  [IN] Includes
****  [DD] Module defined data declarations
****  [FD] Function declarations
****
**** Outline - open with outline view for relatively quick navigation
****
****  [IN] INCLUDES
****  [GS] GLOBAL DATA STRUCTURES (structs and unions)
****  [GD] GLOBAL DATA DECLARATIONS
****  [GC] GLOBAL CLASSES
****  [MS] MODULE STATIC VARIABLES (declaration and description)
****  [DD] MODULE FUNCTION DECLARATIONS (declaration and description)
****
***/
#endregion
#endregion
// **************************************************************** [IN] INCLUDES

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace UserConfigUI
{
    public partial class FormValidate : FormResultsBase
    {
        /// <summary>
        /// The one server whose registry data is compared; every other selected server only gets a
        /// warning in that step.
        /// </summary>
        private string m_serverName;
        private string m_userName;
        /// <summary>
        /// Set from the server dialog only when it closes with OK, so it stays null until the first
        /// successful pick and keeps the last pick after a cancel.
        /// </summary>
        private Dictionary<string, string> m_selectedServers;

        public FormValidate(ref RENRILIO.Harmony.UserConfig.UserConfig cfg, string serverName)
            : base(ref cfg)
        {
            m_serverName = serverName;
            // Resource texts are assigned after InitializeComponent, which creates the controls
            // and gives them placeholder texts that these lines overwrite.
            InitializeComponent();
            // The app title is formatted with the installed product first, then placed with the
            // dialog title into the sub-dialog format.
            Text = String.Format(Properties.Resources.SubDialogTitle, String.Format(Properties.Resources.AppTitle,
                RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled), Properties.Resources.ValidateUserDialogTitle);
            UserNameLabel.Text = Properties.Resources.UserNameLabel;
            PasswordLabel.Text = Properties.Resources.PasswordLabel;
            ValidateBtn.Text = Properties.Resources.ValidateBtn;
            BackBtn.Text = Properties.Resources.BackBtn;
            ExitBtn.Text = Properties.Resources.ExitBtn;
            // Must follow InitializeComponent, since ResultsTb is null before it runs.
            m_displayTextBox = ResultsTb;
        }


        private void BackBtn_Click(object sender, EventArgs e)
        {
            HandleBackBtn();
        }

        // [DD] DD004
        private int CheckLocalAdminMembership(string samName)
        {
            // Returns how many selected servers lack local admin rights for samName, posting each
            // server as it is checked. Only the keys of m_selectedServers are used. For example,
            // with three servers where one fails, it returns 1, and an empty selection returns 0.
            PostProgressInfo(Properties.Resources.StatusValidateLocalAdmin);
            int retval = 0;

            foreach (KeyValuePair<string, string> item in m_selectedServers)
            {
                string server = item.Key;
                if (m_userCfg.IsUserLocalAdminOfServer(samName, server))
                {
                    PostProgressInfo(String.Format(Properties.Resources.ItemListPrefixFormat, server));
                    continue;
                }
                PostProgressError(String.Format(Properties.Resources.ErrorNotLocalAdmin, server));
                retval++;
            }
            
            return retval;
        }

        // [FD] FD004

        private void EnableControls(bool enable)
        {
            UserNameTb.Enabled = enable;
            PasswordTb.Enabled = enable;
            ValidateBtn.Enabled = enable;
            BackBtn.Enabled = enable;
            ExitBtn.Enabled = enable;
            // The busy flag is the inverse of enable, so it is true exactly while the controls are
            // off during a run.
            m_isWorking = (!enable);
        }

        private void ExitBtn_Click(object sender, EventArgs e)
        {
            HandleExitBtn();
        }

        private void FormValidate_FormClosing(object sender, FormClosingEventArgs e)
        {
            HandleFormClosing(ref e);
        }

        private void PasswordTb_TextChanged(object sender, EventArgs e)
        {
            // Both TextChanged handlers recompute this, so the button follows whatever
            // TestEditFields says about the two boxes after each edit.
            ValidateBtn.Enabled = TestEditFields(UserNameTb, PasswordTb);
        }

        // [DD] DD003
        private void PerformValidation(object sender, DoWorkEventArgs e)
        {
            // Runs as the worker's DoWork handler, off the UI thread. The password comes in
            // through e.Argument rather than from PasswordTb.
            m_userCfg.LogInfoMsg("*** Validating user " + m_userName + " ***");
            string info = string.Empty;
            string password = (string)e.Argument;
            int bad = 0;

            PostProgressInfo(String.Format(Properties.Resources.StatusCheckingForRoleGroup, RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
            // A missing role group is only a warning and does not add to bad.
            if (!m_userCfg.NWRoleGroupExists())
            {
                PostProgressWarning(String.Format(Properties.Resources.ErrorRoleGroupMissing, RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
            }
            string samName = string.Empty;
            string dn = string.Empty;
            if (m_userCfg.DoesUserExist(m_userName, ref samName, ref dn))
            {
                // The LastError text is appended even on success, on its own line.
                PostProgressInfo(Properties.Resources.StatusUserExists + '\n' + m_userCfg.LastError);
            }
            else
            {
                PostProgressError(Properties.Resources.ErrorUserDoesNotExist);
                bad++;
            }
            // Later checks depend on samName and dn from DoesUserExist, so they are skipped when
            // the user was not found.
            if (0 == bad)
            {
                PostProgressInfo(Properties.Resources.StatusPasswordNeverExpires);
                // Both this and the password test run even if the first fails, so one pass can add
                // two failures.
                if (!m_userCfg.CheckAndSetPasswordExpiration(dn))
                {
                    PostProgressError(Properties.Resources.ErrorPasswordNeverExpires);
                    bad++;
                }
                if (!m_userCfg.IsPasswordValid(samName, password))
                {
                    PostProgressError(String.Format(Properties.Resources.ErrorInvalidPasswordForUser, m_userName));
                    bad++;
                }
            }
            // Mailbox, membership, admin and registry checks run only if every earlier check
            // passed.
            if (0 == bad)
            {
                PostProgressInfo(Properties.Resources.StatusCheckingMailbox);
                if (!m_userCfg.DoesUserMailboxExist(m_userName))
                {
                    PostProgressError(String.Format(Properties.Resources.ErrorMailboxNotFound, m_userName));
                    bad++;
                }
                PostProgressInfo(Properties.Resources.StatusCheckingMemberships);
                // Any number of missing groups counts as one failure here.
                if (!VerifyGroupMemberships(dn, password))
                {
                    bad++;
                }
                // Local admin rights are checked with the SAM name from DoesUserExist, while the
                // membership check above gets the distinguished name. Each selected server that
                // fails adds one to bad.
                bad += CheckLocalAdminMembership(samName);
                string user = string.Empty;
                string pwd = string.Empty;
                string domain = string.Empty;
                
                PostProgressInfo(Properties.Resources.StatusValidatingRegistration);
                
                foreach (KeyValuePair<string, string> item in m_selectedServers)
                {
                    string server = item.Key;
                    // Only the server named in the constructor has its registry read; a failed
                    // read adds one to bad, while a mismatch in user, password or domain only
                    // warns.
                    if (server == m_serverName)
                    {
                        PostProgressInfo(String.Format(Properties.Resources.ItemListPrefixFormat,
                            server));
                        
                        if (m_userCfg.GetExchangeRegistryData(ref user, ref pwd, ref domain, server))
                        {
                            if (!user.Equals(m_userName, StringComparison.OrdinalIgnoreCase) ||
                                !pwd.Equals(password, StringComparison.OrdinalIgnoreCase) ||
                                !domain.Equals(m_userCfg.GetCurrentDomain(), StringComparison.OrdinalIgnoreCase))
                            {
                                PostProgressWarning(Properties.Resources.WarningRegisteredMismatch);
                            }
                        }
                        else
                        {
                            bad++;
                            PostProgressError(String.Format(Properties.Resources.ErrorGettingExchangeData,
                                m_userCfg.LastError));
                        }
                    }
                    else
                    {
                        PostProgressWarning(String.Format(Properties.Resources.WarningNotCheckingRemoteRegistry,
                            server));
                    }
                }
                // The coexistence check and CheckContentSubmitters only post messages here;
                // neither changes bad.
                if (m_userCfg.IsCoexistenceExchange(m_userName))
                {
                    PostProgressWarning(Properties.Resources.WarningUser);
                }
                CheckContentSubmitters();  // [FD] FD005
            }
            // Any nonzero tally gives the final error. For example, one server without admin
            // rights plus a failed registry read gives bad = 2 and the error line.
            if (bad > 0)
            {
                PostProgressError(String.Format(Properties.Resources.ErrorUserIncorrectlyConfigured, m_userName));
            }
            else
            {
                PostProgressInfo(String.Format(Properties.Resources.StatusUserCorrectlyConfigured, m_userName));
            }
        }

        private void UserNameTb_TextChanged(object sender, EventArgs e)
        {
            ValidateBtn.Enabled = TestEditFields(UserNameTb, PasswordTb);
        }

        // [DD] DD001
        private void ValidateBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Enter also lands here because this button is the form's AcceptButton, so empty
                // fields are checked again.
                if (String.IsNullOrEmpty(UserNameTb.Text) || String.IsNullOrEmpty(PasswordTb.Text))
                {
                    MessageBox.Show(Properties.Resources.ErrorUserNamePasswordRequired, Properties.Resources.AppErrorTitle);
                    return;
                }
                
                // The user name is captured before the server dialog and the worker start, so
                // both use the name from the moment the button was clicked.
                m_userName = UserNameTb.Text;
                using (FormGetServers fgServers = new FormGetServers(ref m_userCfg, m_userName,
                    Properties.Resources.ValidateUserDialogTitle))
                {
                    // Disposing the dialog at the end of the using block is fine, since
                    // SelectedServers is already stored in m_selectedServers. A cancel returns
                    // before any worker is created.
                    fgServers.ResetUncheckedServers(false);
                    fgServers.StartPosition = FormStartPosition.CenterParent;
                    DialogResult result = fgServers.ShowDialog(this);
                    if (DialogResult.OK == result)
                    {
                        m_selectedServers = fgServers.SelectedServers;
                    }
                    else
                    {
                        return;
                    }
                }

                // set up the background thread to actually do the validation
                m_worker = new BackgroundWorker();
                m_worker.WorkerReportsProgress = true;
                m_worker.DoWork += new DoWorkEventHandler(PerformValidation);
                m_worker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
                m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ValidationCompleted);
                // Controls are turned off before the run starts, so no second click can start a
                // parallel run.
                EnableControls(false);
                ResultsTb.Clear();
                // The password is read here on the UI thread and handed to the worker as its
                // argument.
                m_worker.RunWorkerAsync(PasswordTb.Text);
            }
            catch (Exception ex)
            {
                // This catches only failures while setting up; errors raised inside
                // PerformValidation arrive in ValidationCompleted as e.Error.
                PostProgressError("Exception: " + ex.Message);
            }
        }

        // [DD] DD002
        private void ValidationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the UI thread, so the controls and ResultsTb can be
            // changed directly here.
            m_worker.Dispose();
            m_worker = null;
            if (e.Error != null)
            {
                PostProgressError("Exception: " + e.Error.Message);
            }
            ResultsTb.AppendText("\n");
            ResultsTb.AppendText(Properties.Resources.StatusValidationCompleted);
            m_userCfg.LogInfoMsg(Properties.Resources.StatusValidationCompleted);
            EnableControls(true);
        }

        // [FD] FD003
        private bool VerifyGroupMemberships(string userDn, string password)
        {
            bool valid = true;
            List<string> badGroups = new List<string>();
            if (m_userCfg.AreGroupMembershipsValid(userDn, password, ref badGroups))
            {
                PostProgressInfo(Properties.Resources.StatusValidMemberships);
            }
            else
            {
                PostProgressError(Properties.Resources.ErrorMissingMemberships);
                valid = false;
                foreach (string s in badGroups)
                {
                    // Each group that failed the check is listed under the error, indented, and
                    // followed by a blank line.
                    PostProgressInfo("          " + s);
                }
                PostProgressBlankLine();
            }
            return valid;
        }
    }
}
