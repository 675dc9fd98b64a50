/*
 * Serves as the start window that sends the user to configuring, updating or validating an admin
 * account, and it owns the UserConfig instance shared by the session. Each of the three action
 * buttons first runs InitializeUserConfig, which creates or finishes initializing that instance
 * through a modal dialog and checks local admin membership. The button then opens the matching
 * child form through CallForm while the start window is hidden. The same instance is passed by
 * reference to each child form and is released with Done when the window closes or a failure ends
 * the application. A debug flag, set from an environment variable or toggled by Alt+F12, is given
 * to the UserConfig constructor.
 */
using System;
using System.Windows.Forms;
using RENRILIO.Harmony.UserConfig;

namespace UserConfigUI
{
    public partial class FormStart : Form
    {
        /// <summary>
        /// Stays null until the first action click, which is why the closing and error paths test
        /// it before calling Done.
        /// </summary>
        private UserConfig m_userCfg;
        /// <summary>
        /// Read only when the UserConfig instance is constructed, so toggling it after that
        /// instance exists changes the on-screen indicator but not the instance already created.
        /// </summary>
        private bool m_debugEnabled;
        private string m_serverName = string.Empty;

        public FormStart()
        {
            InitializeComponent();

            // Runs before ProductInstalled is read to build the title and the first label text.
            UserConfig.FindProductInstalled();
            Text = string.Format(Properties.Resources.AppTitle, UserConfig.ProductInstalled);
            InfoLabel1.Text = string.Format(Properties.Resources.InfoLabel1, UserConfig.ProductInstalled); 
            InfoLabel2.Text = Properties.Resources.InfoLabel2;

            ConfigureAdminBtn.Text = Properties.Resources.ConfigureAdminBtn;
            ValidateUserBtn.Text = Properties.Resources.ValidateUserBtn;
            UpdateAdminBtn.Text = Properties.Resources.UpdateAdminBtn;
            ExitBtn.Text = Properties.Resources.ExitBtn;

            KeyPreview = true;    // We'll manually handle Alt+F12 to turn on debug mode
            CenterToScreen();
            m_serverName = Environment.MachineName;

            // Only the exact value "1" turns debug on; any other value, or an unset variable,
            // leaves it off.
            string val = Environment.GetEnvironmentVariable("NWCONFIGDEBUG");
            if (val == "1")
            {
                m_debugEnabled = true;
                DebugIndicatorTb.Text = "*";  // put debug indicator in the UI
            }
        }

        protected override void WndProc(ref Message m)
        {
            // If another instance is run, Windows has caused the OS to broadcast a message so we
            // can let the first instance know that the user is trying to invoke the app again.
            if (m.Msg == NativeMethods.WM_SHOWME)
                ShowMe();
            // The message still goes to the base handler after ShowMe, so default processing is
            // not skipped.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Hides this window while the child dialog runs modally with this window as its owner. A
        /// child that returns Abort ends the whole application by closing this window with an OK
        /// result, which also runs FormStartClosing; any other result brings the start window back.
        /// </summary>
        private void CallForm(Form form)
        {
            this.Hide();
            form.StartPosition = FormStartPosition.CenterParent;
            DialogResult outcome = form.ShowDialog(this);
            if (outcome == DialogResult.Abort)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                Show();
            }
        }

        private void ConfigureAdminBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Must succeed before the child form is created, since the child receives
                // m_userCfg and the log call below uses it; a failure throws and lands in the
                // catch below.
                InitializeUserConfig();
                using (FormConfigureAdmin formAdmin = new FormConfigureAdmin(ref m_userCfg, m_serverName))
                {
                    m_userCfg.LogInfoMsg("*** Calling Configure Admin User ***");
                    CallForm(formAdmin);
                }

            }
            catch (Exception ex)
            {
                // Any failure in initialization or in the child form is shown once, and then the
                // application ends after the configuration object is released.
                MessageBox.Show(ex.Message, string.Format(Properties.Resources.AppErrorTitle, UserConfig.ProductInstalled));
                if (m_userCfg != null) m_userCfg.Done();
                Application.Exit();
            }
        }

        private void ExitBtn_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void FormStart_KeyUp(object sender, KeyEventArgs events)
        {
            // Each Alt+F12 release flips the flag and the asterisk indicator together, so the two
            // stay in step.
            if (events.KeyCode == Keys.F12 && events.Alt)
            {
                m_debugEnabled = !m_debugEnabled;  // toggle
                if (m_debugEnabled)
                {
                    DebugIndicatorTb.Text = "*";
                }
                else
                {
                    DebugIndicatorTb.Text = "";
                }
            }
        }

        private void FormStartClosing(object sender, FormClosingEventArgs events)
        {
            if (m_userCfg != null)
            {
                // Releases the configuration object whenever this window closes, including the
                // close triggered by a child that returns Abort.
                m_userCfg.Done();
            }
            base.OnClosing(events);
        }

        private void InitializeUserConfig()
        {
            // Skips everything, including the admin-group check, once an instance has finished
            // initializing, so the dialog appears only until one initialization succeeds.
            if ((m_userCfg != null) && m_userCfg.IsInitialized)
                return;

            using (FormInitializing form = new FormInitializing())
            {
                // An existing but uninitialized instance is reused rather than replaced, so a
                // retry works on the same object.
                if (m_userCfg == null)
                {
                    m_userCfg = new UserConfig(m_debugEnabled);
                }

                form.SetCfg(ref m_userCfg);
                form.StartPosition = FormStartPosition.CenterParent;
                DialogResult outcome = form.ShowDialog(this);
                if (outcome == DialogResult.Abort)
                {
                    // Abort from the initializing dialog becomes an exception, so the calling
                    // click handler shows it and exits.
                    throw new Exception(Properties.Resources.ErrorInitialization);
                }
            }

            // only to be in the Local Admin group
            if (!m_userCfg.IsUserLocalAdmin())
            {
                throw new Exception(Properties.Resources.ErrorNotInLocalAdminGroup);
            }
        }

        /// <summary>
        /// Restores the application window and brings it to the front by toggling TopMost.
        /// </summary>
        private void ShowMe()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }

            // get our current "TopMost" value (ours is false)
            bool top = TopMost;

            // make our form jump to the top of everything
            TopMost = true;
            // set it back to whatever it was
            TopMost = top;
        }

        private void UpdateAdminBtn_Click(object sender, EventArgs e)
        {
            try
            {
                InitializeUserConfig();
                using (FormUpdateAdmin formAdmin = new FormUpdateAdmin(ref m_userCfg))
                {
                    m_userCfg.LogInfoMsg("*** Calling Update Admin ***");
                    CallForm(formAdmin);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, string.Format(Properties.Resources.AppErrorTitle, UserConfig.ProductInstalled));
                if (m_userCfg != null) m_userCfg.Done();
                Application.Exit();
            }
        }

        private void ValidateUserBtn_Click(object sender, EventArgs e)
        {
            try
            {
                InitializeUserConfig();
                using (FormValidate formAdmin = new FormValidate(ref m_userCfg, m_serverName))
                {
                    m_userCfg.LogInfoMsg("*** Calling Validate User ***");
                    CallForm(formAdmin);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, string.Format(Properties.Resources.AppErrorTitle, UserConfig.ProductInstalled));
                if (m_userCfg != null) m_userCfg.Done();
                Application.Exit();
            }
        }
    }
}
