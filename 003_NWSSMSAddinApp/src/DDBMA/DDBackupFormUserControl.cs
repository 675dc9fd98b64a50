using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Properties;
using SQLUtilNS;
using TeltaLia;

namespace NWSSMSAddinApp.DDBMA
{
    /// <summary>
    /// The backup form: backs up the chosen databases of an instance to the chosen PowerProtect
    /// DD System at the chosen level.
    /// </summary>
    public class DDBackupFormUserControl : DDTabControl
    {
        private readonly ComboBox cbLevel = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        public DDBackupFormUserControl()
            : base(Resources.DDDirectBackupProcName, Resources.DDDirectBackupTsqlName)
        {
            cbLevel.Items.AddRange(new object[] { "full", "diff", "incr" });
            cbLevel.SelectedIndex = 0;
            AddRow("Backup level:", cbLevel);
            SuccessMessage = Resources.BackupCompleteMsg;
            FailureMessage = Resources.BackupFailedMsg;
        }

        /// <summary>
        /// Adds "-c client": the availability group's cluster name when backing up through the
        /// group, else the host (or virtual server) of the source instance.
        /// </summary>
        public static void AppendClientName(StringBuilder command, bool useAAG, string aagClusterName, string sourceInstance)
        {
            string client = useAAG ? aagClusterName : sourceInstance.Contains(@"\") ? SQLUtil.GetServerNameFromPath(sourceInstance) : sourceInstance;
            command.AppendFormat("-c {0}", client);
        }

        /// <summary>
        /// Adds the PowerProtect DD System's host, user and storage unit, and the lockbox.
        /// </summary>
        public static void AppendDataDomain(StringBuilder command, DDRInfo server)
        {
            command.AppendFormat(" -a \"NSR_DFA_SI_DD_HOST={0}\" -a \"NSR_DFA_SI_DD_USER={1}\" -a \"NSR_DFA_SI_DEVICE_PATH={2}\" -a \"NSR_DFA_SI_DD_LOCKBOX_PATH={3}\"",
                server.IP, server.USER_NAME, server.STORAGE_UNIT, DDBMAUtil.GetLBPath());
        }

        protected override bool BuildCommandLine(out string arguments, out string stdin)
        {
            arguments = stdin = string.Empty;
            List<NWSqlDatabase> databases = dbList.SelectedDatabases;
            if (Server == null)
            {
                ShowError(Resources.SelectDDServerError);
                return false;
            }
            if (Instance == null || databases.Count == 0)
            {
                ShowError(Resources.SelectDBError);
                return false;
            }

            StringBuilder command = new StringBuilder();
            AppendClientName(command, false, null, Client.Name);
            command.AppendFormat(" -l {0}", cbLevel.SelectedItem);
            AppendDataDomain(command, Server);
            string saveSet = Resources.SavesetRoot + (Instance.Name.Contains(@"\") ? "$" + SQLUtil.GetInstanceNameFromPath(Instance.Name) : "") + ":";
            foreach (NWSqlDatabase database in databases)
                command.Append(" ").AppendArgumentForCLI("{0}", saveSet + Utilities.EscapeSpecialCharacters(database.Name));
            arguments = command.ToString();
            return true;
        }
    }
}
