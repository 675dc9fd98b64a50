/*
 * Builds the command line and save-set names for a ProtectPoint transaction-log backup, and checks
 * the selected databases before it runs. The save set starts from the source instance, and each
 * database name is appended to it after escaping. The command line is put together from the parent
 * control's Data Domain selections, options and application mode. Validation walks the selected
 * databases and stops at the first one that fails the full-backup query.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using TeltaLia;

using SQLUtilNS;

using NWSSMSAddinApp.DDBMA;
using NWSSMSAddinApp.Properties;
using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// Transaction-log flavour of PPBackupType; all its settings are read from the parent form
    /// control passed to the constructor.
    /// </summary>
    class PPTransactionLogBackup : PPBackupType
    {
        public PPTransactionLogBackup(PPBackupFormUserControl parent)
            : base(parent, Resources.TransactionLog, Resources.DDDirectBackupProcName, Resources.DDDirectBackupTsqlName)
        {
        }

        /// <summary>
        /// A named instance such as "HOST\INST" yields SavesetRoot + "$" + the name SQLUtil
        /// extracts + ":"; a default instance yields SavesetRoot + ":".
        /// </summary>
        public override string BuildInstanceSaveSet()
        {
            string instanceName = Parent.SourceInstance;
            string saveSet = Properties.Resources.SavesetRoot;

            if (instanceName.Contains('\\'))
            {
                saveSet += "$" + SQLUtil.GetInstanceNameFromPath(instanceName);
            }

            saveSet += ":";

            return saveSet;
        }

        public override string AppendDatabase(string instanceSaveSet, string database)
        {
            // Escaping keeps special characters in the database name from breaking the save-set
            // string.
            return instanceSaveSet + Utilities.EscapeSpecialCharacters(database);
        }

        public override string BuildBasicCmdLine()
        {
            // An empty return string means the command could not be built, after the user has
            // already seen an error box.
            StringBuilder command = new StringBuilder();
            bool isDDBoostOverFC = false;

            // Build up the command.
            DDBackupFormUserControl.AppendClientName(command, Parent.UseAAG, Parent.AAGClusterName, Parent.SourceInstance);
            AddCommonOptions(command);
            // Log-level "incr" marks this as a log backup rather than a full one.
            command.Append(" -l incr");


            // For multiple data domains, put a comma between names. dd-test-00, dd-test-01 and dd-test-02
            if (Parent.DataDomains != null && Parent.DataDomains.Count > 1)
            {
                // All three lists are projected from the same collection in the same order, so the
                // nth host, user and storage unit stay together.
                command.Append(string.Format(" -a \"NSR_DFA_SI_DD_HOST={0}\"", string.Join(",", Parent.DataDomains.Select(domain => domain.IP))));
                command.Append(string.Format(" -a \"NSR_DFA_SI_DD_USER={0}\"", string.Join(",", Parent.DataDomains.Select(domain => domain.USER_NAME))));
                command.Append(string.Format(" -a \"NSR_DFA_SI_DEVICE_PATH={0}\"", string.Join(",", Parent.DataDomains.Select(domain => domain.STORAGE_UNIT))));
            }
            else if (Parent.DataDomains != null && Parent.DataDomains.Count == 1)
            {
                command.Append(string.Format(" -a \"NSR_DFA_SI_DD_HOST={0}\"", Parent.DataDomains[0].IP));
                command.Append(string.Format(" -a \"NSR_DFA_SI_DD_USER={0}\"", Parent.DataDomains[0].USER_NAME));
                command.Append(string.Format(" -a \"NSR_DFA_SI_DEVICE_PATH={0}\"", Parent.DataDomains[0].STORAGE_UNIT));
            }
            else
            {
                // Data Domain is a main part is the command line. Give an error if not provided.
                MessageBox.Show(Parent, Properties.Resources.NoDDSelectedError, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Stops before any further options are added, so no partial command is returned.
                return string.Empty;
            }

            command.Append(string.Format(" -a \"NSR_DFA_SI_DD_LOCKBOX_PATH={0}\"", DDBMAUtil.GetLBPath()));
            // A single Fibre Channel domain is enough to switch the whole command to the Fibre
            // Channel interface.
            if (Parent.DataDomains != null && Parent.DataDomains.Count >= 1)
            {
                foreach (var currentDomain in Parent.DataDomains)
                {
                    if (currentDomain.USE_FC())
                    {
                        isDDBoostOverFC = true;
                        break;
                    }
                }
            }

            if (isDDBoostOverFC)
            {
                //need to handle FC, load FCString
                command.Append(string.Format(" -a \"Data Domain interface=Fibre Channel\""));
                // Domains not on Fibre Channel add an empty entry so positions match the host
                // list; with two domains where only the second uses FC, the value is "," followed
                // by its service name.
                command.Append(string.Format(" -a \"NSR_FC_HOSTNAME={0}\"",
                    string.Join(",", Parent.DataDomains.Select(domain => domain.USE_FC() ? domain.FC_SERVICE_NAME : ""))));
            }

            // Skip full backups.
            command.Append(string.Format(" -a \"SKIP_BACKUP_PROMOTION=TRUE\""));

            // Don't promote simple databases
            command.Append(string.Format(" -a \"SKIP_SIMPLE_DATABASE=TRUE\""));

            // Don't try to process databases that can't be backed up right now.
            command.Append(string.Format(" -a \"NSR_SKIP_NON_BACKUPABLE_STATE_DB=TRUE\""));

            // must add AAG database for PP AAG backup, since PP will always do transaction log backup if there is full backup

            command.Append(string.Format(" -a \"NSR_INCLUDE_AAG_DATABASE=AnyReplica\""));

            // Check if VMDK Transport Mode should be enabled.
            if (Program.LaunchAppMode == AppMode.VM)
            {
                command.Append(" -a ").AppendArgumentForCLI("VM_DIRECT=TRUE");
            }

            if (Parent.DeleteDebugLogEnabled)
            {
                // Parent.DeleteDebugLogDays is passed as the number of days of debug logs to keep.
                command.Append(" -a ").AppendArgumentForCLI("PURGE_DEBUGLOG_DAYS={0}", Parent.DeleteDebugLogDays);
            }

            return command.ToString();
        }

        public override string ValidateBackupSettings()
        {
            // A null return means every selected database passed; otherwise the message for the
            // first failing database is returned.
            foreach (string db in Parent.SourceDatabases)
            {
                // A database without a full backup can't have its log backed up.
                if (SQLUtil.QuerySQLForRestoreAfterFullBackup(Parent.SourceInstance, db, "", ""))
                {
                    string message = string.Format(Properties.Resources.MissingFull, db);

                    // Databases after the first failing one are not checked.
                    return message;
                }
            }

            return null;
        }
    }
}
