using System;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.Properties;
using NWSSMSAddinApp.ProtectPoint;

namespace NWSSMSAddinApp.DDBMA
{
    /// <summary>
    /// The restore form: restores the chosen backup version of one database, under another name
    /// when one is given, optionally after a tail-log backup.
    /// </summary>
    public class DDRestoreFormUserControl : DDTabControl
    {
        private readonly RestoreDatabaseVersionList versionList;
        private readonly TextBox txtRestoreAs = new TextBox();
        private readonly CheckBox chkTailLog = new CheckBox { Text = "Back up the tail of the log first" };

        public DDRestoreFormUserControl()
            : base(Resources.DDDirectRestoreProcName, Resources.DDDirectRestoreTsqlName)
        {
            versionList = AddVersionList();
            AddRow("Restore as:", txtRestoreAs);
            AddRow("", chkTailLog);
        }

        protected override bool UsesBuilder
        {
            get { return true; }
        }

        protected override CommandBuilder CreateBuilder()
        {
            NWSqlDatabase database = Utilities.GetSelectedSqlDatabase();
            if (Server == null)
            {
                ShowError(Resources.SelectDDServerError);
                return null;
            }
            if (Instance == null || dbList.SelectedDatabases.Count != 1)
            {
                ShowError(Resources.SelectDBError);
                return null;
            }

            // The streamed (VDI) restore of the snapshot modes' builder; without another name the
            // database keeps its own.
            string restoreAs = txtRestoreAs.Text.Trim();
            PPRestoreCommandBuilder builder = new PPRestoreCommandBuilder
            {
                SourceHost = Client.Name, SourceInstance = Instance.Name, DestInstance = Instance.Name, DataDomain = Server,
                DestDatabase = restoreAs.Length > 0 ? restoreAs : database.Name, TailLogBackup = chkTailLog.Checked
            };
            foreach (NWSqlVersion version in versionList.SelectedItems)
                new VDIBackupVersion(Instance.Name, database, version).AddToCommandLine(builder);
            return builder;
        }
    }
}
