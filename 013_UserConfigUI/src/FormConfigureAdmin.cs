/*
 * Collects an admin account name, password and optional mailbox database on a Windows Forms
 * dialog, then runs the account setup on a BackgroundWorker so the dialog stays responsive.
 * ConfigureAdminBtn_Click copies the inputs into member strings, disables the controls and starts
 * PerformConfiguration. That method ensures the role group, creates or checks the user, grants
 * local admin rights and group memberships, adds a mailbox and saves registry data. On failure it
 * removes a mailbox this run created, or else deletes a user it created. For a database prompt,
 * the worker posts a special progress code, and ProgressChanged opens a picker on the UI thread
 * while the worker polls a mutex-guarded name. ConfigurationCompleted disposes the worker, prints
 * the result from m_status and re-enables the controls.
 */
namespace UserConfigUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Defines the <see cref="FormConfigureAdmin" />
    /// </summary>
    public class FormConfigureAdmin : FormResultsBase
    {
        #region Fields
        /// <summary>
        /// Defines the components
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer controls, created and wired to their handlers by InitializeComponent; they are
        /// null until the constructor calls it.
        /// </summary>
        private System.Windows.Forms.ComboBox DatabaseCb;
        private System.Windows.Forms.Button ConfigureAdminBtn;
        private System.Windows.Forms.Label DatabaseLabel;
        private System.Windows.Forms.TextBox PasswordConfirmTb;
        private System.Windows.Forms.Label ConfirmPasswordLabel;
        private System.Windows.Forms.TextBox PasswordTb;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.TextBox UserNameTb;
        private System.Windows.Forms.Label UserNameLabel;
        private System.Windows.Forms.Button BackBtn;
        private System.Windows.Forms.Button ExitBtn;
        private System.Windows.Forms.RichTextBox ResultsTb;
        private System.Windows.Forms.GroupBox ActionGb;
        private System.Windows.Forms.RadioButton ActionUseExistingAdminRB;
        private System.Windows.Forms.RadioButton ActionCreateAdminRB;
        private System.Windows.Forms.CheckBox SkipADChk;
        private System.Windows.Forms.CheckBox ContentSubmittersChk;

        /// <summary>
        /// Target server from the constructor, used for the local admin checks and passed to the
        /// registry load and save.
        /// </summary>
        private string m_serverName = string.Empty;
        /// <summary>
        /// Copied from UserNameTb on the UI thread by ConfigureAdminBtn_Click before the worker
        /// starts; Load may also fill it from saved registry data.
        /// </summary>
        private string m_userName = string.Empty;
        /// <summary>
        /// m_samName and m_userDn are filled through ref parameters by CreateNewUser or
        /// ConfigureExistingUser, and later steps such as AddToLocalAdmins and ResetGroups depend
        /// on them; PerformConfiguration resets both to empty at the start of each run.
        /// </summary>
        private string m_samName = string.Empty;
        private string m_userDn = string.Empty;
        private string m_password = string.Empty;
        /// <summary>
        /// Empty for the use-existing action, so only a new user's password check receives a real
        /// confirmation value.
        /// </summary>
        private string m_passwordConfirm = string.Empty;
        /// <summary>
        /// Set in Load, either from saved registry data or from the current domain, and written
        /// back by SaveExchangeRegistryData.
        /// </summary>
        private string m_domain = string.Empty;
        /// <summary>
        /// Empty means CreateMailboxForUser must prompt for a database; the create action fills it
        /// from the combo box text.
        /// </summary>
        private string m_dbName = string.Empty;

        /// <summary>
        /// Outcome of the last run, set by PerformConfiguration and read by ConfigurationCompleted
        /// to choose the status text.
        /// </summary>
        private bool m_status = true;
        /// <summary>
        /// Guards m_pickedDbName, which the worker thread reads and the UI thread writes during the
        /// database prompt.
        /// </summary>
        private Mutex m_dbnameLock = new Mutex();
        /// <summary>
        /// Empty means the UI thread has not answered the database prompt yet; it ends up holding
        /// either a picked name or m_cancelled.
        /// </summary>
        private string m_pickedDbName = string.Empty;
        /// <summary>
        /// Marker stored in m_pickedDbName when the database dialog closes without OK; it is
        /// compared by value in CreateMailboxForUser.
        /// </summary>
        private readonly string m_cancelled = "*GETDBNAMECANCELLED*";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FormConfigureAdmin"/> class.
        /// </summary>
        /// <param name="cfg">The cfg<see cref="RENRILIO.Harmony.UserConfig.UserConfig"/></param>
        /// <param name="serverName">The serverName<see cref="string"/></param>
        public FormConfigureAdmin(ref RENRILIO.Harmony.UserConfig.UserConfig cfg, string serverName) : base(ref cfg)
        {
            m_serverName = serverName;

            // Must run before the resource texts below, because the controls do not exist until
            // InitializeComponent creates them.
            this.InitializeComponent();

            // The product name is inserted into both the app title and the dialog title, and
            // SubDialogTitle then combines those two strings.
            this.Text = string.Format(Properties.Resources.SubDialogTitle,
                                      string.Format(Properties.Resources.AppTitle,RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled),
                                      string.Format(Properties.Resources.ConfigureAdminDialogTitle,RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
            this.ActionGb.Text = Properties.Resources.ActionLabel;
            this.ActionCreateAdminRB.Text = Properties.Resources.ActionCreateLabel;
            this.ActionUseExistingAdminRB.Text = Properties.Resources.ActionUseExistingLabel;
            this.UserNameLabel.Text = Properties.Resources.UserNameLabel;
            this.PasswordLabel.Text = Properties.Resources.PasswordLabel;
            this.ConfirmPasswordLabel.Text = Properties.Resources.ConfirmPasswordLabel;
            this.DatabaseLabel.Text = Properties.Resources.DatabaseLabel;
            this.ConfigureAdminBtn.Text = Properties.Resources.ConfigureBtn;
            this.BackBtn.Text = Properties.Resources.BackBtn;
            this.ExitBtn.Text = Properties.Resources.ExitBtn;
            this.SkipADChk.Text = Properties.Resources.SkipADChk;
            this.SkipADChk.Checked = false;
            // Decides whether the content submitters checkbox is shown, which depends on the
            // Exchange version and whether the group exists.
            SetContentSubmittersCheckbox();

            // ResultsTb is given to the base class here, and ConfigurationCompleted also writes
            // the final status line into it directly.
            m_displayTextBox = this.ResultsTb;
            this.CenterToParent();
        }
        #endregion

        #region Methods
        #region Event Handlers
        /// <summary>
        /// Defines the <see cref="DbData" />
        /// </summary>
        private struct DbData
        {
            #region Fields
            /// <summary>
            /// Defines the DatabaseName
            /// </summary>
            public string DatabaseName;
            /// <summary>
            /// Defines the ServerName
            /// </summary>
            public string ServerName;
            #endregion

            #region Constructors
            /// <summary>
            /// Combo box item pairing a database name with its server; the value pairs come from
            /// GetDatabases in FormConfigureAdmin_Shown.
            /// </summary>
            public DbData(string dbName, string srvName)
            {
                this.DatabaseName = dbName;
                this.ServerName = srvName;
            }
            #endregion

            #region Methods
            /// <summary>
            /// The ToString
            /// </summary>
            /// <returns>The <see cref="string"/></returns>
            public override string ToString()
            {
                // The combo box shows each item's ToString, so only the database name is listed,
                // and DatabaseCb.Text yields the name that becomes m_dbName.
                return this.DatabaseName;
            }
            #endregion
        }

        /// <summary>
        /// The ActionCreateAdminRB_CheckedChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void ActionCreateAdminRB_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons raise CheckedChanged when the selection switches, and each
            // handler recomputes visibility from ActionCreateAdminRB.
            VisibleOnChecked();
        }

        /// <summary>
        /// The ActionUseExistingAdminRB_CheckedChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void ActionUseExistingAdminRB_CheckedChanged(object sender, EventArgs e)
        {
            VisibleOnChecked();
            // Runs when this button becomes checked and when it becomes unchecked, so the skip
            // option is cleared on every switch of action; a hidden skip box therefore stays
            // unchecked while the create action is selected.
            this.SkipADChk.Checked = false;
        }

        /// <summary>
        /// The AddToLocalAdmins
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        private bool AddToLocalAdmins()
        {
            // Uses m_samName, so it must run after CreateNewUser or ConfigureExistingUser has
            // filled it; an account that is already a local admin counts as success.
            PostProgressInfo(Properties.Resources.AddingToLocalAdmins);

            try
            {
                if (!m_userCfg.IsUserLocalAdminOfServer(m_samName, m_serverName))
                {
                    if (m_userCfg.AddUserToLocalAdmins(m_samName, m_serverName) == false)
                    {
                        PostProgressError(string.Format(Properties.Resources.ErrorAddToLocalAdmins, m_serverName));
                        return false;
                    }
                }

                // Lists the server as an item in the progress output once the user is, or already
                // was, a local admin there.
                PostProgressInfo(string.Format(Properties.Resources.ItemListPrefixFormat, m_serverName));
            }
            catch (Exception e)
            {
                // An exception is reported and followed by an attempt to remove the local admin
                // entry; returning false makes PerformConfiguration throw and roll back.
                PostProgressInfo(string.Format(Properties.Resources.AddingLocalAdminFailed, m_serverName));
                PostProgressError(e.Message);
                m_userCfg.RemoveUserFromLocalAdmins(m_userName, m_serverName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The BackBtn_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void BackBtn_Click(object sender, System.EventArgs e)
        {
            HandleBackBtn();
        }

        /// <summary>
        /// The ConfigurationCompleted
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="RunWorkerCompletedEventArgs"/></param>
        private void ConfigurationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after PerformConfiguration returns; the worker is disposed and
            // cleared, so the next click builds a fresh one.
            m_worker.Dispose();
            m_worker = null;

            this.ResultsTb.AppendText("\n");
            // m_status was set by PerformConfiguration, true after a successful registry save and
            // false after any caught exception.
            this.ResultsTb.AppendText(m_status ? Properties.Resources.StatusConfigSuccessful : Properties.Resources.StatusConfigFailed);

            m_userCfg.LogInfoMsg(m_status ? Properties.Resources.StatusConfigSuccessful : Properties.Resources.StatusConfigFailed);

            // Re-checks the content submitters option, since this run may have created the group,
            // which hides the checkbox again.
            SetContentSubmittersCheckbox();
            EnableControls(true);

            if (SkipADChk.Checked)
            {
                SkipADChk.Enabled = SkipADChk.Checked;
            }

            // Clearing m_isWorking lets FormConfigureAdmin_FormClosing allow the form to close
            // again.
            m_isWorking = false;
        }

        /// <summary>
        /// The ConfigureAdminBtn_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="eventsArgs">The eventsArgs<see cref="EventArgs"/></param>
        private void ConfigureAdminBtn_Click(object sender, System.EventArgs eventsArgs)
        {
            // The confirmation is only asked when the AD steps will run and the role group is
            // missing; Cancel returns before any worker exists, so the controls stay enabled.
            if (!SkipADChk.Checked && !m_userCfg.NWRoleGroupExists())
            {
                DialogResult dialogResult = MessageBox.Show(string.Format(Properties.Resources.OkToCreateRoleGroup,RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled),
                                                            string.Format(Properties.Resources.AppTitle, RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled),
                                                            MessageBoxButtons.OKCancel);
                if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
            }

            // A new worker per click; progress reporting must be on because both status messages
            // and the database prompt travel through ReportProgress.
            m_worker = new BackgroundWorker();
            m_worker.WorkerReportsProgress = true;
            m_worker.DoWork += new DoWorkEventHandler(this.PerformConfiguration);
            m_worker.ProgressChanged += new ProgressChangedEventHandler(this.ProgressChanged);
            m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.ConfigurationCompleted);
            // Disabling first blocks input changes during the run and sets m_isWorking, which
            // stops the form from closing.
            EnableControls(false);

            // Inputs are copied here on the UI thread; for the use-existing action the database
            // name is cleared, so a user without a mailbox gets the database picker.
            m_userName = UserNameTb.Text;
            m_password = PasswordTb.Text;
            if (ActionCreateAdminRB.Checked)
            {
                m_dbName = DatabaseCb.Text;
                m_passwordConfirm = PasswordConfirmTb.Text;
            }
            else
            {
                m_dbName = string.Empty;
                m_passwordConfirm = string.Empty;
            }
            this.ResultsTb.Clear();
            // Starts PerformConfiguration on a pool thread; ConfigurationCompleted follows when it
            // returns.
            m_worker.RunWorkerAsync();
        }

        /// <summary>
        /// The ConfigureExistingUser
        /// </summary>
        private void ConfigureExistingUser()
        {
            // Each failed check throws with a resource message that PerformConfiguration catches.
            // The order is: user exists (fills m_samName and m_userDn), enable the account, set
            // the password to never expire on m_userDn, and validate the password against the SAM
            // name.
            if (false == (string.IsNullOrEmpty(UserNameTb.Text) || (string.IsNullOrEmpty(PasswordTb.Text))))
            {
                if (m_userCfg.DoesUserExist(UserNameTb.Text, ref m_samName, ref m_userDn))
                {
                    PostProgressInfo(string.Format(Properties.Resources.StatusIsUserEnabled, UserNameTb.Text));
                    if (m_userCfg.EnableUser(UserNameTb.Text))
                    {
                        PostProgressInfo(Properties.Resources.StatusPasswordNeverExpires);
                        if (!m_userCfg.CheckAndSetPasswordExpiration(m_userDn))
                        {
                            throw new Exception(Properties.Resources.ErrorPasswordNeverExpires);
                        }

                        if (!m_userCfg.IsPasswordValid(m_samName,m_password))
                        {
                            throw new Exception(string.Format(Properties.Resources.ErrorInvalidPasswordForUser, m_userName));
                        }
                    }
                    else
                    {
                        throw new Exception(Properties.Resources.ErrorEnableUser);
                    }
                }
                else
                {
                    throw new Exception(Properties.Resources.ErrorUserDoesNotExist);
                }
            }
            else
            {
                throw new Exception(Properties.Resources.ErrorUserNamePasswordRequired);
            }
        }

        /// <summary>
        /// The CreateMailboxForUser
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        private bool CreateMailboxForUser()
        {
            PostProgressInfo(Properties.Resources.StatusCheckingMailbox);
            // An existing mailbox is kept as it is, without asking for a database. The method
            // returns true only for a mailbox this run created, the one a rollback may remove.
            if (m_userCfg.DoesUserMailboxExist(m_userName))
            {
                return false;
            }

            // For the create action this holds the combo box text; an empty combo, for example
            // when GetDatabases returned no entries, leads to the prompt.
            if (string.IsNullOrEmpty(m_dbName))
            {
                string dbname = string.Empty;
                // Clearing the shared name before the request matters: a name left over from an
                // earlier prompt would end the polling loop at once.
                SetDbName(dbname);
                // This progress code is not a percentage. ProgressChanged treats it as a request to
                // show the database picker on the UI thread.
                m_worker.ReportProgress((int)MessageLevels.PromptForDBName, string.Empty);

                // An empty m_pickedDbName means the UI thread has not answered yet, so the worker polls
                // every 100 ms. The loop ends only when the dialog stores a database name or the
                // cancel sentinel.
                while ((dbname = GetDbName()) == string.Empty)
                {
                    Thread.Sleep(100);
                }

                // A cancelled prompt returns false, so no mailbox is created and the rollback in
                // PerformConfiguration will not try to remove one.
                if (dbname == m_cancelled)
                {
                    return false;
                }

                m_dbName = dbname;
            }

            string aliasName = string.Empty;
            // CreateMailbox fills aliasName, which is only used in the success message.
            if (m_userCfg.CreateMailbox(m_dbName, m_userName, ref aliasName))
            {
                PostProgressInfo(string.Format(Properties.Resources.StatusMailboxCreated, aliasName, m_dbName));
            }
            else
            {
                // The throw happens before PerformConfiguration assigns createMailbox, which stays
                // false, so the rollback falls through to deleting a newly created user instead.
                throw new Exception(Properties.Resources.ErrorMailboxCreation);
            }

            return true;
        }

        /// <summary>
        /// The CreateNewUser
        /// </summary>
        private void CreateNewUser()
        {
            PostProgressInfo(string.Format(Properties.Resources.StatusCheckingIfUSerExists, m_userName));
            // An existing name stops the run before the password is checked, so nothing has been
            // created yet and addedNewUser is still false.
            if (m_userCfg.DoesUserExist(m_userName))
            {
                throw new Exception(string.Format(Properties.Resources.StatusUserAlreadyExists, m_userName, RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
            }

            PostProgressInfo(Properties.Resources.StatusValidatingPassword);
            // Both the password and its confirmation are passed; a failure throws before any
            // account is made.
            if (!m_userCfg.IsPasswordAcceptable(m_password, m_passwordConfirm))
            {
                throw new Exception(Properties.Resources.ErrorInvalidPasswords);
            }

            // Create the user
            PostProgressInfo(Properties.Resources.StatusCreatingUser);
            // Fills m_samName and m_userDn, which AddToLocalAdmins and ResetGroups use later in
            // the run.
            if (!m_userCfg.CreateUser(m_userName, m_password, ref m_samName, ref m_userDn))
            {
                throw new Exception(Properties.Resources.ErrorCreateUser);
            }

            // A differing SAM name is only a warning; later steps use m_samName where they need it
            // and the run continues.
            if (m_userName != m_samName)
            {
                PostProgressWarning(string.Format(Properties.Resources.WarningSamNameDifferent,m_samName,m_userName));
            }
        }

        /// <summary>
        /// The CreateNWRoleGroup
        /// </summary>
        private void CreateNWRoleGroup()
        {
            // Does nothing beyond the check when the role group already exists; a failed creation
            // throws with GroupExchangeAdminRoles in the message.
            PostProgressInfo(string.Format(Properties.Resources.StatusCheckingForRoleGroup, RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
            if (!m_userCfg.NWRoleGroupExists())
            {
                PostProgressInfo(string.Format(Properties.Resources.StatusCreatingRoleGroup, RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
                if (false == m_userCfg.CreateNWRoleGroup())
                {
                    throw new Exception(string.Format(Properties.Resources.ErrorUnableToCreateRoleGroup, RENRILIO.Harmony.UserConfig.UserConfig.GroupExchangeAdminRoles));
                }
            }
        }

        /// <summary>
        /// The EnableControls
        /// </summary>
        /// <param name="enable">The enable<see cref="bool"/></param>
        private void EnableControls(bool enable)
        {
            // Called with false before a run and true after it; every field and button listed here
            // follows the same flag.
            UserNameTb.Enabled = enable;
            PasswordTb.Enabled = enable;
            PasswordConfirmTb.Enabled = enable;
            DatabaseCb.Enabled = enable;
            ContentSubmittersChk.Enabled = enable;
            SkipADChk.Enabled = enable;
            ConfigureAdminBtn.Enabled = enable;
            BackBtn.Enabled = enable;
            ExitBtn.Enabled = enable;
            // m_isWorking mirrors the disabled state and is what blocks closing the form.
            m_isWorking = !enable;
        }

        /// <summary>
        /// The ExitBtn_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void ExitBtn_Click(object sender, System.EventArgs e)
        {
            HandleExitBtn();
        }

        /// <summary>
        /// The FormConfigureAdmin_FormClosing
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="FormClosingEventArgs"/></param>
        private void FormConfigureAdmin_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the worker runs, the close is cancelled and a warning is shown instead.
            if (m_isWorking)
            {
                MessageBox.Show(Properties.Resources.WarningIsWorking, Properties.Resources.AppErrorTitle);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The FormConfigureAdmin_Load
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void FormConfigureAdmin_Load(object sender, System.EventArgs e)
        {
            // With saved registry data the use-existing action is preselected and the name filled
            // in; setting Checked raises CheckedChanged, which updates visibility. The saved
            // password goes only into m_password, not into PasswordTb.
            if (m_userCfg.GetExchangeRegistryData(ref m_userName, ref m_password, ref m_domain, m_serverName))
            {
                ActionUseExistingAdminRB.Checked = true;
                UserNameTb.Text = m_userName;
            }
            else
            {
                // Default is create
                ActionCreateAdminRB.Checked = true;
                UserNameTb.Text = string.Empty;
                PasswordTb.Text = string.Empty;
                PasswordConfirmTb.Text = string.Empty;
                // The current domain is kept so SaveExchangeRegistryData can store it with the new
                // account.
                m_domain = m_userCfg.GetCurrentDomain();
            }
        }

        /// <summary>
        /// The FormConfigureAdmin_Shown
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void FormConfigureAdmin_Shown(object sender, System.EventArgs e)
        {
            // Fills the database list once the form is shown and preselects the first entry, so
            // the create action defaults to that database; an empty dictionary leaves the combo
            // box empty.
            Dictionary<string, string> dbs = m_userCfg.GetDatabases();
            foreach (KeyValuePair<string, string> db in dbs)
            {
                DatabaseCb.Items.Add(new DbData(db.Key, db.Value));
            }
            if (DatabaseCb.Items.Count > 0)
            {
                DatabaseCb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The GetDbName
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        private string GetDbName()
        {
            // While ProgressChanged holds the mutex for the whole dialog, WaitOne here blocks, so
            // the worker's poll waits until an answer is stored.
            string dbname = string.Empty;

            m_dbnameLock.WaitOne();
            dbname = m_pickedDbName;
            m_dbnameLock.ReleaseMutex();

            return dbname;
        }

        /// <summary>
        /// The PerformConfiguration
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="DoWorkEventArgs"/></param>
        private void PerformConfiguration(object sender, DoWorkEventArgs e)
        {
            // Both checkboxes are read once at the start, and the run follows those values
            // throughout.
            bool addNewUser = this.ActionCreateAdminRB.Checked;
            bool skipAD = this.SkipADChk.Checked;

            if (addNewUser)
            {
                m_userCfg.LogInfoMsg("*** Creating new admin - " + m_userName + " ***");
            }
            else
            {
                m_userCfg.LogInfoMsg("*** Configuring existing admin - " + m_userName + " ***");
            }

            string message = string.Empty;
            bool addedNewUser = false;
            bool createMailbox = false;

            try
            {
                // Cleared so values from a previous run cannot reach the group or local admin
                // steps.
                m_samName = string.Empty;
                m_userDn = string.Empty;

                // Any failure from here on is caught below, sets m_status to false and triggers
                // the rollback.
                if (string.IsNullOrEmpty(UserNameTb.Text) || string.IsNullOrEmpty(PasswordTb.Text))
                {
                    throw new Exception(Properties.Resources.ErrorUserNamePasswordRequired);
                }

                // With skipAD set, every step up to and including mailbox creation is skipped and
                // only the registry data is saved.
                if (skipAD == false)
                {
                    CreateNWRoleGroup();

                    // The content submitters group is only created for Exchange 2007 or later when
                    // the checkbox is ticked; a failure only adds a warning.
                    if ((int)m_userCfg.ExchangeVersion >= (int)RENRILIO.Harmony.UserConfig.UserConfig.ExchangeVersions.ex2007 &&
                        ContentSubmittersChk.Checked)
                    {
                        if (m_userCfg.CreateContentSubmittersGroup())
                        {
                            PostProgressInfo(Properties.Resources.StatusContentSubmittersCreated);
                        }
                        else
                        {
                            PostProgressWarning(string.Format("{0}\n{1}",Properties.Resources.WarningContentSubmittersNotCreated, m_userCfg.LastError));
                        }
                    }

                    if (addNewUser)
                    {
                        CreateNewUser();
                        // Set only after CreateNewUser returns, so a failure inside it never leads
                        // to deleting an account.
                        addedNewUser = true;
                    }
                    else
                    {
                        ConfigureExistingUser();
                    }

                    if (m_userCfg.IsCoexistenceExchange(m_userName))
                    {
                        PostProgressBlankLine();
                        PostProgressWarning(Properties.Resources.WarningUser);
                        PostProgressBlankLine();
                    }

                    // Throws here so the caught error path reports it and rolls back like any
                    // other failure.
                    if (!AddToLocalAdmins())
                    {
                        throw new Exception(Properties.Resources.ErrorAddToLocalAdmins);
                    }

                    PostProgressInfo(Properties.Resources.StatusAddingMemberships);
                    // On success the resulting memberships are listed one item per line.
                    if (!m_userCfg.ResetGroups(m_userDn, m_password))
                    {
                        throw new Exception(string.Format(Properties.Resources.ErrorAddToGroups,RENRILIO.Harmony.UserConfig.UserConfig.ProductInstalled));
                    }
                    else
                    {
                        List<string> groupNames = m_userCfg.GroupMemberships();
                        foreach (string s in groupNames)
                        {
                            PostProgressInfo(string.Format(Properties.Resources.ItemListPrefixFormat,s));
                        }
                    }

                    // False for a mailbox the user already had, or when the user cancels the
                    // database prompt; the run then continues to registration.
                    createMailbox = CreateMailboxForUser();
                }

                PostProgressInfo(Properties.Resources.StatusRegisteringUser);

                // The registry save runs in both paths; a failure throws with LastError in the
                // message, and so can still roll back a mailbox or user created earlier.
                if (m_userCfg.SaveExchangeRegistryData(m_userName, m_password, m_domain, m_serverName) == false)
                {
                    message = string.Format("{0} - {1}", Properties.Resources.ErrorSaveExchangeData, m_userCfg.LastError);
                    throw new Exception(message);
                }
                else
                {
                    m_status = true;
                }
            }
            catch (Exception e1)
            {
                // LastError is appended to every error because the failing step may only report a
                // generic message.
                string exceptionStr = string.Format("{0}\n{1}", e1.Message, m_userCfg.LastError);
                PostProgressError(exceptionStr);

                // Rollback
                if (createMailbox)
                {
                    // Only one rollback runs: a created mailbox takes precedence. For example, if
                    // a new user gets a mailbox and the registry save then fails, the mailbox is
                    // removed but the user is kept.
                    PostProgressInfo(string.Format(Properties.Resources.StatusRemovingMailbox, m_userName));
                    if (!m_userCfg.RemoveMailbox(m_userName))
                    {
                        PostProgressWarning(Properties.Resources.WarningRemovingMailbox);
                    }
                }
                else if (addedNewUser)
                {
                    PostProgressInfo(string.Format(Properties.Resources.StatusDeletingUser, m_userName));
                    if (!m_userCfg.DeleteUser(m_userName))
                    {
                        PostProgressWarning(Properties.Resources.WarningDeletingUser);
                    }
                }

                // Read by ConfigurationCompleted, which shows the failure status.
                m_status = false;
                PostProgressError(string.Format(Properties.Resources.ErrorCreateUser, m_userName));
            }
        }

        /// <summary>
        /// The ProgressChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="ProgressChangedEventArgs"/></param>
        protected override void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // PromptForDBName comes from CreateMailboxForUser. It opens the database picker here because
            // only the UI thread may show forms. Other codes go to the base class for normal
            // progress text.
            if (e.ProgressPercentage == (int)MessageLevels.PromptForDBName)
            {
                // The mutex is held across the modal dialog, so the polling worker blocks in
                // GetDbName until the answer is stored. Acquiring and releasing both happen on the
                // UI thread, as a mutex requires.
                m_dbnameLock.WaitOne();
                try
                {
                    using (FormGetDatabase fgd = new FormGetDatabase(ref m_userCfg, this.m_userName))
                    {
                        fgd.StartPosition = FormStartPosition.CenterParent;
                        DialogResult result = fgd.ShowDialog(this);
                        if (result == DialogResult.OK)
                        {
                            // The dialog's chosen name ends the worker's polling loop; any result
                            // other than OK stores the cancel marker instead.
                            m_pickedDbName = fgd.DatabaseName;
                        }
                        else
                        {
                            m_pickedDbName = m_cancelled;
                        }
                    }
                }
                finally
                {
                    // Released in finally so the worker is not left blocked if the dialog throws.
                    m_dbnameLock.ReleaseMutex();
                }
            }
            else
            {
                base.ProgressChanged(sender, e);
            }
        }

        /// <summary>
        /// The SetContentSubmittersCheckbox
        /// </summary>
        private void SetContentSubmittersCheckbox()
        {
            // Hidden and unchecked first, so the box only appears, pre-checked, for Exchange 2007
            // or later when the group is missing; otherwise PerformConfiguration sees it
            // unchecked.
            ContentSubmittersChk.Visible = false;
            ContentSubmittersChk.Checked = false;
            if ((int)m_userCfg.ExchangeVersion >= (int)RENRILIO.Harmony.UserConfig.UserConfig.ExchangeVersions.ex2007 &&
                !m_userCfg.ContentSubmittersGroupExists())
            {
                ContentSubmittersChk.Text = Properties.Resources.ContentSubmittersChk;
                ContentSubmittersChk.Checked = true;
                ContentSubmittersChk.Visible = true;
            }
        }

        /// <summary>
        /// The SetDbName
        /// </summary>
        /// <param name="dbname">The dbname<see cref="string"/></param>
        private void SetDbName(string dbname)
        {
            // Called from the worker to clear the answer before a new prompt.
            m_dbnameLock.WaitOne();
            m_pickedDbName = dbname;
            m_dbnameLock.ReleaseMutex();
        }

        /// <summary>
        /// The VisibleOnChecked
        /// </summary>
        private void VisibleOnChecked()
        {
            // Confirmation and database fields show only for the create action, and the skip
            // option shows only for the use-existing action.
            var addNewUser = ActionCreateAdminRB.Checked;

            ConfirmPasswordLabel.Visible = addNewUser;
            PasswordConfirmTb.Visible = addNewUser;
            DatabaseLabel.Visible = addNewUser;
            DatabaseCb.Visible = addNewUser;

            //Active Directory settings
            SkipADChk.Visible = !addNewUser;
        }
        #endregion

        #region Setup
        /// <summary>
        /// The Dispose
        /// </summary>
        /// <param name="disposing">The disposing<see cref="bool"/></param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is only disposed on an explicit Dispose, not during
            // finalization; the base dispose always runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConfigureAdmin));
            this.ConfigureAdminBtn = new System.Windows.Forms.Button();
            this.ActionGb = new System.Windows.Forms.GroupBox();
            this.ActionUseExistingAdminRB = new System.Windows.Forms.RadioButton();
            this.ActionCreateAdminRB = new System.Windows.Forms.RadioButton();
            this.ResultsTb = new System.Windows.Forms.RichTextBox();
            this.BackBtn = new System.Windows.Forms.Button();
            this.ExitBtn = new System.Windows.Forms.Button();
            this.DatabaseCb = new System.Windows.Forms.ComboBox();
            this.DatabaseLabel = new System.Windows.Forms.Label();
            this.PasswordConfirmTb = new System.Windows.Forms.TextBox();
            this.ConfirmPasswordLabel = new System.Windows.Forms.Label();
            this.PasswordTb = new System.Windows.Forms.TextBox();
            this.PasswordLabel = new System.Windows.Forms.Label();
            this.UserNameTb = new System.Windows.Forms.TextBox();
            this.UserNameLabel = new System.Windows.Forms.Label();
            this.SkipADChk = new System.Windows.Forms.CheckBox();
            this.ContentSubmittersChk = new System.Windows.Forms.CheckBox();
            this.ActionGb.SuspendLayout();
            this.SuspendLayout();
            // 
            // ConfigureAdminBtn
            // 
            this.ConfigureAdminBtn.Location = new System.Drawing.Point(267, 96);
            this.ConfigureAdminBtn.Name = "ConfigureAdminBtn";
            this.ConfigureAdminBtn.Size = new System.Drawing.Size(106, 23);
            this.ConfigureAdminBtn.TabIndex = 8;
            this.ConfigureAdminBtn.Text = "<&Configure>";
            this.ConfigureAdminBtn.UseVisualStyleBackColor = true;
            this.ConfigureAdminBtn.Click += new System.EventHandler(this.ConfigureAdminBtn_Click);
            // 
            // ActionGb
            // 
            this.ActionGb.Controls.Add(this.ActionUseExistingAdminRB);
            this.ActionGb.Controls.Add(this.ActionCreateAdminRB);
            this.ActionGb.Location = new System.Drawing.Point(22, 13);
            this.ActionGb.Name = "ActionGb";
            this.ActionGb.Size = new System.Drawing.Size(351, 50);
            this.ActionGb.TabIndex = 14;
            this.ActionGb.TabStop = false;
            this.ActionGb.Text = "<Action>";
            // 
            // ActionUseExistingAdminRB
            // 
            this.ActionUseExistingAdminRB.AutoSize = true;
            this.ActionUseExistingAdminRB.Location = new System.Drawing.Point(179, 20);
            this.ActionUseExistingAdminRB.Name = "ActionUseExistingAdminRB";
            this.ActionUseExistingAdminRB.Size = new System.Drawing.Size(125, 17);
            this.ActionUseExistingAdminRB.TabIndex = 1;
            this.ActionUseExistingAdminRB.TabStop = true;
            this.ActionUseExistingAdminRB.Text = "<Use &existing admin>";
            this.ActionUseExistingAdminRB.UseVisualStyleBackColor = true;
            this.ActionUseExistingAdminRB.CheckedChanged += new System.EventHandler(this.ActionUseExistingAdminRB_CheckedChanged);
            // 
            // ActionCreateAdminRB
            // 
            this.ActionCreateAdminRB.AutoSize = true;
            this.ActionCreateAdminRB.Location = new System.Drawing.Point(25, 20);
            this.ActionCreateAdminRB.Name = "ActionCreateAdminRB";
            this.ActionCreateAdminRB.Size = new System.Drawing.Size(122, 17);
            this.ActionCreateAdminRB.TabIndex = 0;
            this.ActionCreateAdminRB.TabStop = true;
            this.ActionCreateAdminRB.Text = "<&Create new admin>";
            this.ActionCreateAdminRB.UseVisualStyleBackColor = true;
            this.ActionCreateAdminRB.CheckedChanged += new System.EventHandler(this.ActionCreateAdminRB_CheckedChanged);
            // 
            // ResultsTb
            // 
            this.ResultsTb.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ResultsTb.BackColor = System.Drawing.SystemColors.Window;
            this.ResultsTb.Location = new System.Drawing.Point(22, 353);
            this.ResultsTb.Name = "ResultsTb";
            this.ResultsTb.ReadOnly = true;
            this.ResultsTb.Size = new System.Drawing.Size(350, 500);
            this.ResultsTb.TabIndex = 12;
            this.ResultsTb.Text = "";
            // 
            // BackBtn
            // 
            this.BackBtn.Location = new System.Drawing.Point(282, 203);
            this.BackBtn.Name = "BackBtn";
            this.BackBtn.Size = new System.Drawing.Size(75, 23);
            this.BackBtn.TabIndex = 9;
            this.BackBtn.Text = "<&Back>";
            this.BackBtn.UseVisualStyleBackColor = true;
            this.BackBtn.Click += new System.EventHandler(this.BackBtn_Click);
            // 
            // ExitBtn
            // 
            this.ExitBtn.Location = new System.Drawing.Point(282, 241);
            this.ExitBtn.Name = "ExitBtn";
            this.ExitBtn.Size = new System.Drawing.Size(75, 23);
            this.ExitBtn.TabIndex = 10;
            this.ExitBtn.Text = "<E&xit>";
            this.ExitBtn.UseVisualStyleBackColor = true;
            this.ExitBtn.Click += new System.EventHandler(this.ExitBtn_Click);
            // 
            // DatabaseCb
            // 
            this.DatabaseCb.FormattingEnabled = true;
            this.DatabaseCb.Location = new System.Drawing.Point(22, 242);
            this.DatabaseCb.Name = "DatabaseCb";
            this.DatabaseCb.Size = new System.Drawing.Size(224, 21);
            this.DatabaseCb.TabIndex = 7;
            // 
            // DatabaseLabel
            // 
            this.DatabaseLabel.AutoSize = true;
            this.DatabaseLabel.Location = new System.Drawing.Point(19, 226);
            this.DatabaseLabel.Name = "DatabaseLabel";
            this.DatabaseLabel.Size = new System.Drawing.Size(65, 13);
            this.DatabaseLabel.TabIndex = 6;
            this.DatabaseLabel.Text = "<&Database>";
            // 
            // PasswordConfirmTb
            // 
            this.PasswordConfirmTb.Location = new System.Drawing.Point(22, 194);
            this.PasswordConfirmTb.Name = "PasswordConfirmTb";
            this.PasswordConfirmTb.PasswordChar = '*';
            this.PasswordConfirmTb.Size = new System.Drawing.Size(224, 20);
            this.PasswordConfirmTb.TabIndex = 5;
            // 
            // ConfirmPasswordLabel
            // 
            this.ConfirmPasswordLabel.AutoSize = true;
            this.ConfirmPasswordLabel.Location = new System.Drawing.Point(19, 177);
            this.ConfirmPasswordLabel.Name = "ConfirmPasswordLabel";
            this.ConfirmPasswordLabel.Size = new System.Drawing.Size(103, 13);
            this.ConfirmPasswordLabel.TabIndex = 4;
            this.ConfirmPasswordLabel.Text = "<&Confirm Password>";
            // 
            // PasswordTb
            // 
            this.PasswordTb.Location = new System.Drawing.Point(22, 145);
            this.PasswordTb.Name = "PasswordTb";
            this.PasswordTb.PasswordChar = '*';
            this.PasswordTb.Size = new System.Drawing.Size(224, 20);
            this.PasswordTb.TabIndex = 3;
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Location = new System.Drawing.Point(19, 128);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(65, 13);
            this.PasswordLabel.TabIndex = 2;
            this.PasswordLabel.Text = "<&Password>";
            // 
            // UserNameTb
            // 
            this.UserNameTb.Location = new System.Drawing.Point(22, 96);
            this.UserNameTb.Name = "UserNameTb";
            this.UserNameTb.Size = new System.Drawing.Size(224, 20);
            this.UserNameTb.TabIndex = 1;
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.AutoSize = true;
            this.UserNameLabel.Location = new System.Drawing.Point(19, 79);
            this.UserNameLabel.Name = "UserNameLabel";
            this.UserNameLabel.Size = new System.Drawing.Size(72, 13);
            this.UserNameLabel.TabIndex = 0;
            this.UserNameLabel.Text = "<&User Name>";
            // 
            // SkipADChk
            // 
            this.SkipADChk.AutoSize = true;
            this.SkipADChk.Location = new System.Drawing.Point(22, 301);
            this.SkipADChk.Name = "SkipADChk";
            this.SkipADChk.Size = new System.Drawing.Size(208, 17);
            this.SkipADChk.TabIndex = 15;
            this.SkipADChk.Text = "<Skip Active Directory Authentication>";
            this.SkipADChk.UseVisualStyleBackColor = true;
            // 
            // ContentSubmittersChk
            // 
            this.ContentSubmittersChk.AutoSize = true;
            this.ContentSubmittersChk.Checked = true;
            this.ContentSubmittersChk.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ContentSubmittersChk.Location = new System.Drawing.Point(22, 330);
            this.ContentSubmittersChk.Name = "ContentSubmittersChk";
            this.ContentSubmittersChk.Size = new System.Drawing.Size(231, 17);
            this.ContentSubmittersChk.TabIndex = 16;
            this.ContentSubmittersChk.Text = "<Create \'ContentSubmitters\' security group>";
            this.ContentSubmittersChk.UseVisualStyleBackColor = true;
            // 
            // FormConfigureAdmin
            // 
            this.AcceptButton = this.ConfigureAdminBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(394, 785);
            this.Controls.Add(this.ContentSubmittersChk);
            this.Controls.Add(this.SkipADChk);
            this.Controls.Add(this.ActionGb);
            this.Controls.Add(this.ResultsTb);
            this.Controls.Add(this.BackBtn);
            this.Controls.Add(this.ExitBtn);
            this.Controls.Add(this.DatabaseCb);
            this.Controls.Add(this.ConfigureAdminBtn);
            this.Controls.Add(this.DatabaseLabel);
            this.Controls.Add(this.PasswordConfirmTb);
            this.Controls.Add(this.ConfirmPasswordLabel);
            this.Controls.Add(this.PasswordTb);
            this.Controls.Add(this.PasswordLabel);
            this.Controls.Add(this.UserNameTb);
            this.Controls.Add(this.UserNameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConfigureAdmin";
            this.Text = "<App Title - Configure admin user>";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormConfigureAdmin_FormClosing);
            this.Load += new System.EventHandler(this.FormConfigureAdmin_Load);
            this.Shown += new System.EventHandler(this.FormConfigureAdmin_Shown);
            this.ActionGb.ResumeLayout(false);
            this.ActionGb.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
