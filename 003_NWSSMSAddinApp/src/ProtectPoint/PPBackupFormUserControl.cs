using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.Properties;
using SQLUtilNS;
using TeltaLia;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// The snapshot backup form: backs up the logs of the chosen databases of a local instance to
    /// the chosen PowerProtect DD Systems; its backup type reads the form's choices.
    /// </summary>
    public class PPBackupFormUserControl : CommandTabControl
    {
        public string SourceInstance { get; set; }
        public List<string> SourceDatabases { get; set; }
        public bool UseAAG { get; set; }
        public string AAGClusterName { get; set; }
        public List<DDRInfo> DataDomains { get; set; }
        public bool DeleteDebugLogEnabled { get; set; }
        public decimal DeleteDebugLogDays { get; set; }

        private readonly DDSelector ddSelector = new DDSelector { MultiSelectEnabled = true };
        private readonly ComboBox cbInstance = new ComboBox();
        private readonly CheckedListBox clbDatabases = new CheckedListBox { Height = 110, CheckOnClick = true };
        private readonly CheckBox chkDeleteDebugLog = new CheckBox { Text = "Delete debug logs older than (days):" };
        private readonly NumericUpDown numDebugLogDays = new NumericUpDown { Minimum = 1, Value = 7 };
        private readonly PPBackupType backupType;

        public PPBackupFormUserControl()
            : base(null, null)
        {
            backupType = new PPTransactionLogBackup(this);
            ExeName = backupType.ProcName;
            TsqlName = backupType.TsqlName;
            SuccessMessage = Resources.BackupCompleteMsg;
            FailureMessage = Resources.BackupFailedMsg;
            AddRow("PowerProtect DD Systems:", ddSelector);
            AddRow("SQL Server instance:", cbInstance);
            AddRow("Databases:", clbDatabases);
            AddRow("Backup type:", new Label { Text = backupType.Name });
            AddRow(null, chkDeleteDebugLog);
            AddRow("", numDebugLogDays);
            cbInstance.Items.AddRange(SQLUtil.GetAllSQLInstances().ToArray());
            cbInstance.SelectedIndexChanged += cbInstance_SelectedIndexChanged;
        }

        /// <summary>
        /// Lists the databases of the chosen instance, as SQL Server reports them.
        /// </summary>
        private void cbInstance_SelectedIndexChanged(object sender, EventArgs e)
        {
            clbDatabases.Items.Clear();
            try
            {
                clbDatabases.Items.AddRange(SQLUtil.GetSQLDatabases(cbInstance.Text).Where(db => db != TEMPDB_NAME).ToArray());
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        protected override bool BuildCommandLine(out string arguments, out string stdin)
        {
            arguments = stdin = string.Empty;
            SourceInstance = cbInstance.Text;
            SourceDatabases = clbDatabases.CheckedItems.Cast<string>().ToList();
            DataDomains = ddSelector.SelectedServers;
            DeleteDebugLogEnabled = chkDeleteDebugLog.Checked;
            DeleteDebugLogDays = numDebugLogDays.Value;
            if (SourceDatabases.Count == 0)
            {
                ShowError(Resources.SelectDBError);
                return false;
            }

            string command = backupType.BuildBasicCmdLine();
            if (command.Length == 0)
                return false;
            string error;
            try
            {
                error = backupType.ValidateBackupSettings();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            if (error != null)
            {
                ShowError(error);
                return false;
            }

            StringBuilder cli = new StringBuilder(command);
            string instanceSaveSet = backupType.BuildInstanceSaveSet();
            foreach (string database in SourceDatabases)
                cli.Append(" ").AppendArgumentForCLI("{0}", backupType.AppendDatabase(instanceSaveSet, database));
            arguments = cli.ToString();
            return true;
        }
    }
}
