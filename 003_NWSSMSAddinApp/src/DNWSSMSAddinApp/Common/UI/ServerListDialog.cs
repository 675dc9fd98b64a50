using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DNWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// Lists stored servers for the user to pick, add or remove; the selector that opens it does
    /// the work in its event handlers. Remove takes the row away after its handlers ran.
    /// </summary>
    public class ServerListDialog : Form
    {
        public event EventHandler OKClicked;
        public event EventHandler AddClicked;
        public event EventHandler RemoveClicked;
        public event EventHandler SelectionChanged;
        public event EventHandler LockboxPathChanged;

        private readonly ListView lvServers = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Location = new Point(8, 8), Size = new Size(440, 200), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
        private readonly Button btnAdd = new Button { Text = "Add...", Location = new Point(8, 216), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        private readonly Button btnRemove = new Button { Text = "Remove", Location = new Point(88, 216), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
        private readonly Button btnOK = new Button { Text = "OK", Location = new Point(292, 216), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(372, 216), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

        public ServerListDialog()
        {
            ClientSize = new Size(456, 248);
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { lvServers, btnAdd, btnRemove, btnOK, btnCancel });
            CancelButton = btnCancel;
            btnOK.Click += (s, e) => Raise(OKClicked);
            btnAdd.Click += (s, e) => Raise(AddClicked);
            btnRemove.Click += (s, e) =>
            {
                if (lvServers.SelectedItems.Count == 0)
                    return;
                Raise(RemoveClicked);
                lvServers.Items.Remove(lvServers.SelectedItems[0]);
            };
            lvServers.SelectedIndexChanged += (s, e) => Raise(SelectionChanged);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public bool OKEnabled
        {
            get { return btnOK.Enabled; }
            set { btnOK.Enabled = value; }
        }

        public bool MultiSelectEnabled
        {
            get { return lvServers.MultiSelect; }
            set { lvServers.MultiSelect = value; }
        }

        public ColumnHeader[] ColumnHeaders
        {
            set
            {
                lvServers.Columns.Clear();
                lvServers.Columns.AddRange(value);
            }
        }

        public object SelectedItem
        {
            get { return lvServers.SelectedItems.Cast<ListViewItem>().Select(item => item.Tag).FirstOrDefault(); }
        }

        public ListView.SelectedListViewItemCollection SelectedItems
        {
            get { return lvServers.SelectedItems; }
        }

        public void AddItem(string[] columns, object tag, bool selected)
        {
            ListViewItem item = new ListViewItem(columns) { Tag = tag };
            lvServers.Items.Add(item);
            item.Selected = selected;
        }
    }
}
