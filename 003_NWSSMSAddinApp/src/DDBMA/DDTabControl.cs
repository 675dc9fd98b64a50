using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;

namespace NWSSMSAddinApp.DDBMA
{
    /// <summary>
    /// A tab that picks a PowerProtect DD System, then one of its clients, instances and
    /// databases from the backup index; each choice is kept as the storage's selection and loads
    /// the level below it.
    /// </summary>
    public class DDTabControl : CommandTabControl
    {
        protected readonly DDSelector ddSelector = new DDSelector();
        protected readonly ComboBox cbClient = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        protected readonly ComboBox cbInstance = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        protected readonly RestoreDatabaseDatabaseList dbList = new RestoreDatabaseDatabaseList { Height = 110 };

        public DDTabControl(string exeName, string tsqlName)
            : base(exeName, tsqlName)
        {
            AddRow("PowerProtect DD System:", ddSelector);
            AddRow("SQL Server host:", cbClient);
            AddRow("SQL Server instance:", cbInstance);
            AddRow("Databases:", dbList);
            ddSelector.ServerUpdated += ddSelector_ServerUpdated;
            cbClient.SelectedIndexChanged += cbClient_SelectedIndexChanged;
            cbInstance.SelectedIndexChanged += cbInstance_SelectedIndexChanged;
        }

        protected DDRInfo Server
        {
            get { return ddSelector.Server; }
        }

        protected NWClientResource Client
        {
            get { return cbClient.SelectedItem as NWClientResource; }
        }

        protected NWSqlInstance Instance
        {
            get { return cbInstance.SelectedItem as NWSqlInstance; }
        }

        /// <summary>
        /// Adds the list of the chosen database's versions, loaded when one database is chosen.
        /// </summary>
        protected RestoreDatabaseVersionList AddVersionList()
        {
            RestoreDatabaseVersionList versionList = new RestoreDatabaseVersionList();
            versionList.Columns.Add("Backup Level", 100);
            versionList.Columns.Add("Backup Time", 200);
            AddRow("Versions:", versionList);
            // The versions already held are shown when loading starts; loading blocks the window's
            // thread, so the display posted then runs once the loaded versions are in.
            Action<NWSqlDatabase> show = database => versionList.GetVersionToDisplay(database, Utilities.GetQueryPageSize(),
                v => new ListViewItem(new string[] { Utilities.ConvertBackupLeveltoString(v.BackupLevel), v.BackupTime.ToString() }));
            versionList.OnLoadingVersionsFromServer += (s, e) =>
            {
                NWSqlDatabase database = ((NWSqlDatabaseEventArgs)e).Database;
                show(database);
                BeginInvoke(new Action(() => show(database)));
            };
            dbList.SingleDatabaseSelected += (s, e) => versionList.LoadVersions();
            dbList.MultipleDatabaseSelected += (s, e) => versionList.Clear();
            return versionList;
        }

        /// <summary>
        /// Runs then on the window's thread once the load ran to completion.
        /// </summary>
        protected void WhenLoaded(Task load, Action then)
        {
            load.ContinueWith(t => then(), TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static void Fill(ComboBox comboBox, object[] items)
        {
            comboBox.Items.Clear();
            comboBox.Items.AddRange(items);
            if (items.Length > 0)
                comboBox.SelectedIndex = 0;
        }

        private void ddSelector_ServerUpdated(object sender, EventArgs e)
        {
            cbClient.Items.Clear();
            cbInstance.Items.Clear();
            dbList.Clear();
            DDRInfo server = Server;
            if (server != null)
                WhenLoaded(DataManager.LoadDDClientResources(server), () => Fill(cbClient, server.ClientResources.ToArray()));
        }

        private void cbClient_SelectedIndexChanged(object sender, EventArgs e)
        {
            cbInstance.Items.Clear();
            dbList.Clear();
            NWClientResource client = Client;
            Server.SelectedClientResource = client;
            WhenLoaded(DataManager.LoadNWInstances(Server, client), () => Fill(cbInstance, client.SqlInstances.ToArray()));
        }

        private void cbInstance_SelectedIndexChanged(object sender, EventArgs e)
        {
            dbList.Clear();
            NWSqlInstance instance = Instance;
            Client.SelectedSqlInstance = instance;
            WhenLoaded(DataManager.LoadNWDatabases(Server, Client, instance), () => dbList.Databases = instance.SqlDatabases);
        }
    }
}
