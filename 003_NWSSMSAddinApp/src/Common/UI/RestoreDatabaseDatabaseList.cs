using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// Lists the backed up databases of an instance. The rows the user selects become the
    /// databases' Selected flags, and one of three events tells how many are selected.
    /// </summary>
    public class RestoreDatabaseDatabaseList : UserControl
    {
        public event EventHandler SingleDatabaseSelected;
        public event EventHandler MultipleDatabaseSelected;
        public event EventHandler NoDatabaseSelected;

        private readonly ListView lvDatabases = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill };

        public RestoreDatabaseDatabaseList()
        {
            lvDatabases.Columns.Add("Database Name", 300);
            lvDatabases.SelectedIndexChanged += lvDatabases_SelectedIndexChanged;
            Controls.Add(lvDatabases);
        }

        public List<NWSqlDatabase> Databases
        {
            get { return lvDatabases.Items.Cast<ListViewItem>().Select(item => (NWSqlDatabase)item.Tag).ToList(); }
            set
            {
                Clear();
                lvDatabases.Items.AddRange(value.Select(db => new ListViewItem(db.Name) { Tag = db }).ToArray());
            }
        }

        public List<NWSqlDatabase> SelectedDatabases
        {
            get { return lvDatabases.SelectedItems.Cast<ListViewItem>().Select(item => (NWSqlDatabase)item.Tag).ToList(); }
        }

        public void Clear()
        {
            lvDatabases.Items.Clear();
        }

        private void lvDatabases_SelectedIndexChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvDatabases.Items)
                ((NWSqlDatabase)item.Tag).Selected = item.Selected;

            int count = lvDatabases.SelectedItems.Count;
            EventHandler handler = count == 0 ? NoDatabaseSelected : count == 1 ? SingleDatabaseSelected : MultipleDatabaseSelected;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
