using System;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.DDBMA
{
    /// <summary>
    /// The restore form: restores the chosen backup version of one database, under another name
    /// when one is given, optionally after a tail-log backup.
    /// </summary>
    public class DDRestoreFormUserControl : DDTabControl
    {
        private readonly RestoreDatabaseVersionList versionList = new RestoreDatabaseVersionList { Height = 170 };
        private readonly TextBox txtRestoreAs = new TextBox();
        private readonly CheckBox chkTailLog = new CheckBox { Text = "Back up the tail of the log first" };

        public DDRestoreFormUserControl()
            : base(Resources.DDDirectRestoreProcName, Resources.DDDirectRestoreTsqlName)
        {
            versionList.Columns.Add("Backup Level", 100);
            versionList.Columns.Add("Backup Time", 200);
            AddRow("Versions:", versionList);
            AddRow("Restore as:", txtRestoreAs);
            AddRow("", chkTailLog);
            // The versions already held are shown when loading starts; loading blocks the window's
            // thread, so the display posted then runs once the loaded versions are in.
            versionList.OnLoadingVersionsFromServer += (s, e) =>
            {
                NWSqlDatabase database = ((NWSqlDatabaseEventArgs)e).Database;
                ShowVersions(database);
                BeginInvoke(new Action(() => ShowVersions(database)));
            };
            dbList.SingleDatabaseSelected += (s, e) => versionList.LoadVersions();
            dbList.MultipleDatabaseSelected += (s, e) => versionList.Clear();
        }

        protected override bool UsesBuilder
        {
            get { return true; }
        }

        private void ShowVersions(NWSqlDatabase database)
        {
            versionList.GetVersionToDisplay(database, Utilities.GetQueryPageSize(),
                v => new ListViewItem(new string[] { Utilities.ConvertBackupLeveltoString(v.BackupLevel), v.BackupTime.ToString() }));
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

            DDRestoreCommandBuilder builder = new DDRestoreCommandBuilder
            {
                SourceHost = Client.Name, SourceInstance = Instance.Name, DestInstance = Instance.Name,
                DestDatabase = txtRestoreAs.Text.Trim(), TailLogBackup = chkTailLog.Checked
            };
            foreach (NWSqlVersion version in versionList.SelectedItems)
                new VDIBackupVersion(Instance.Name, database, version).AddToCommandLine(builder);
            return builder;
        }
    }
}
