/*
 * A user control that shows the chosen server's IP, or a comma-joined IP list in multi-select
 * mode, in a read-only text box. Its button opens a ServerListDialog of persisted servers. The
 * click handler wires the dialog's events to this control's handlers, picks a column layout from
 * the app mode and ShowVDISK, fills rows through ReloadServers and AddItem, then shows the dialog
 * modally. Each change of Server is saved to UIPersistentStorage and raises ServerUpdated.
 * MultiSelectEnabled and ShowVDISK must be set before the button is clicked to affect the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Properties;
using System.ComponentModel;
using DNWSSMSAddinApp.Common.UI;

namespace NWSSMSAddinApp.Common.UI
{
	[DefaultEvent("ServerUpdated")]
	public partial class DDSelector : UserControl
	{
        /// <summary>
        /// Raised by the Server setter only when a different reference is assigned, and after every
        /// multi-select OK that has at least one selected row, even if no new server was added.
        /// </summary>
        [Description("Fired when a new PowerProtect DD System is selected"), Category("Action")]
        public event EventHandler ServerUpdated;
		public DDSelector()
		{
			InitializeComponent();
		}

        private void RaiseServerUpdated()
        {
            // Copying the delegate to a local keeps a handler that unsubscribes between the null
            // check and the call from causing a null invocation.
            EventHandler handler = ServerUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

		/// <summary>
		/// Backing field for Server; the setter compares by reference, so assigning an equal but
		/// distinct DDRInfo still counts as a change.
		/// </summary>
		private DDRInfo m_server;

		private void btnDDServer_Click(object sender, EventArgs e)
		{
			// The handlers are attached to this dialog instance only, and the using block disposes
			// it once ShowDialog returns.
			using (ServerListDialog dialog = new ServerListDialog())
			{
				dialog.Text = Resources.DataDomainList_Title;

				dialog.OKClicked += OKClicked;
				dialog.AddClicked += AddClicked;
				dialog.RemoveClicked += RemoveClicked;
				dialog.SelectionChanged += SelectionChanged;
				dialog.LockboxPathChanged += LockboxPathChanged;

                // OK starts disabled, and SelectionChanged enables it once a row is selected.
                dialog.OKEnabled = false;
                dialog.MultiSelectEnabled = MultiSelectEnabled;

				// In VM mode ShowVDISK is set to false on the control itself. It therefore stays
				// false for later opens, for AddItem rows and for AddDDForm.
				if (Program.LaunchAppMode == AppMode.VM)
                {
                    ShowVDISK = false;

					dialog.ColumnHeaders = new ColumnHeader[]
					{
                        new ColumnHeader() { Text = Resources.DataDomainList_HostColumn, Width = 110 },
                        new ColumnHeader() { Text = Resources.DataDomainList_StorageUnitColumn, Width = 105 },						
                        new ColumnHeader() { Text = Resources.DataDomainList_UserColumn, Width = 105 },															
                    };
				}
                // If ShowVDISK then append the VDISK credentials column
                else if (ShowVDISK)
                {
                    // Five columns, so the VDISK user name that AddItem appends lands in the last
                    // column.
                    dialog.ColumnHeaders = new ColumnHeader[]
                    {
                        new ColumnHeader() { Text = Resources.DataDomainList_HostColumn, Width = 105 },
                        new ColumnHeader() { Text = Resources.DataDomainList_StorageUnitColumn, Width = 73 },
                        new ColumnHeader() { Text = Resources.DataDomainList_UserColumn, Width = 43 },
                        new ColumnHeader() { Text = Resources.DataDomainList_FibreChannelServiceColumn, Width = 98 },
                        new ColumnHeader() { Text = Resources.DataDomainList_VDiskColumn, Width = 57 },
                    };
                }                
                else
                {
                    dialog.ColumnHeaders = new ColumnHeader[]
                    {
                        new ColumnHeader() { Text = Resources.DataDomainList_HostColumn, Width = 105 },
                        new ColumnHeader() { Text = Resources.DataDomainList_StorageUnitColumn, Width = 73 },
                        new ColumnHeader() { Text = Resources.DataDomainList_UserColumn, Width = 100 },
                        new ColumnHeader() { Text = Resources.DataDomainList_FibreChannelServiceColumn, Width = 98 },
                    };
                }

				// Rows are loaded before the modal call; ShowDialog blocks until the dialog
				// closes, for example through OKClicked.
				ReloadServers(dialog);
                dialog.ShowDialog();
			}
		}

		/// <summary>
		/// The setter does nothing for the same reference. Otherwise it writes the IP to the text
		/// box only in single-select mode, since in multi-select mode the text is managed by the
		/// SelectedServers paths. It then persists the value and raises ServerUpdated.
		/// </summary>
		public DDRInfo Server
		{
			get
            {
                return this.m_server;
            }
			set
			{
				if (!object.ReferenceEquals(this.m_server, value))
				{
					this.m_server = value;
                    if (MultiSelectEnabled == false)
                    {
                        this.txtDDServer.Text = this.m_server == null ? string.Empty : this.m_server.IP;
                    }

					// Save settings
					UIPersistentStorage.Singleton.SelectedServer = value;
					RaiseServerUpdated();
				}
			}
		}

        [Description("Allow users to enter VDISK credentials"), Category("Behaviour")]
        public Boolean ShowVDISK { get; set; }

        private List<DDRInfo> m_SelectedServers = new List<DDRInfo>();
        /// <summary>
        /// The getter returns the live list, which OKClicked clears in place. The setter makes the
        /// first element Server, or sets Server to null for an empty list, then overwrites the
        /// text. For example, [A, B] gives Server A and text "A-ip,B-ip". A null list leaves Server
        /// and the text unchanged.
        /// </summary>
        public List<DDRInfo> SelectedServers
        {
            get
            {
                return m_SelectedServers;
            }
            set
            {
                this.m_SelectedServers = value;
                if (this.m_SelectedServers != null && this.m_SelectedServers.Count >= 1)
                {
                    Server = this.m_SelectedServers[0];
                }
                else if (this.m_SelectedServers != null && this.m_SelectedServers.Count == 0)
                {
                    Server = null;
                }
                if (this.m_SelectedServers != null)
                    this.txtDDServer.Text = string.Join(",", this.SelectedServers.Select(domain => domain.IP));
            }
        }

        public Boolean MultiSelectEnabled { get; set; }

        /// <summary>
        /// Adds every persisted server as an unselected row, then refreshes the text box for the
        /// current mode. It runs when the dialog opens and on each lockbox path change.
        /// </summary>
        void ReloadServers(ServerListDialog dialog)
        {
            foreach (DDRInfo dataDomain in PersistedSettings.ListDataDomainServers())
            {
                AddItem(dataDomain, dialog, false);
                
            }
            if (MultiSelectEnabled)
            {
                this.txtDDServer.Text = string.Join(",", this.SelectedServers.Select(domain => domain.IP));
            }
            else
            {
                this.txtDDServer.Text = this.m_server == null ? string.Empty : this.m_server.IP;
            }
        }

        /// <summary>
        /// Row values follow the column order chosen in btnDDServer_Click. The DDRInfo goes along
        /// with the row so that the handlers can cast the dialog's selection back to DDRInfo.
        /// </summary>
        void AddItem(DDRInfo ddrInfo, ServerListDialog dialog, Boolean selected)
        {
            String[] items;
            if (ShowVDISK)
            {
                items = new string[] { ddrInfo.IP, ddrInfo.STORAGE_UNIT, ddrInfo.USER_NAME, ddrInfo.FC_SERVICE_NAME, ddrInfo.VDISK_USER_NAME };
            }
            else
            {
                items = new string[] { ddrInfo.IP, ddrInfo.STORAGE_UNIT, ddrInfo.USER_NAME, ddrInfo.FC_SERVICE_NAME };
            }
			dialog.AddItem(items, ddrInfo, selected);

        }

        /// <summary>
        /// The list is cleared first, then Server takes the dialog's single SelectedItem. In
        /// multi-select mode every selected row is added afterward. Confirming the same server
        /// again in single-select mode raises no event, because the setter sees the same reference.
        /// </summary>
        void OKClicked(object sender, EventArgs eventArgs)
		{
			ServerListDialog dialog = (ServerListDialog)sender;
			if (this.SelectedServers != null)
            {
                this.SelectedServers.Clear();
            }
            Server = (DDRInfo)dialog.SelectedItem;
            ListView.SelectedListViewItemCollection ddServers = dialog.SelectedItems;

            if (MultiSelectEnabled)
            {
                if (ddServers.Count >= 1)
                {
                    PPMultipleDDSelected(ddServers);
                }
            }

			dialog.Close();

		}

        private void PPMultipleDDSelected(System.Windows.Forms.ListView.SelectedListViewItemCollection DDServers)
        {
            foreach (ListViewItem item in DDServers)
            {
                DDRInfo DDServer = (DDRInfo)item.Tag;
                // Don't Add a domain server that was already added.
                if (SelectedServers.Exists(datadomain => datadomain.IP == DDServer.IP) == false)
                { SelectedServers.Add(DDServer); }
            }
            this.txtDDServer.Text = string.Join(",", this.SelectedServers.Select(domain => domain.IP));
            RaiseServerUpdated();
        }

		/// <summary>
		/// The sender is the dialog. If AddDDForm is cancelled nothing changes; on OK the new
		/// server is added as a selected row.
		/// </summary>
		void AddClicked(object sender, EventArgs eventArgs)
		{
            using (AddDDForm addDD = new AddDDForm(ShowVDISK))
			{               
				if (addDD.ShowDialog() != DialogResult.OK)
					return;
                AddItem(addDD.ddrInfo, (ServerListDialog)sender, true);
			}
		}

		/// <summary>
		/// The selected server is removed from PersistedSettings, and from SelectedServers in
		/// multi-select mode. Server is cleared only if it is the same reference as the removed
		/// item.
		/// </summary>
		void RemoveClicked(object sender, EventArgs eventArgs)
		{
			ServerListDialog dialog = (ServerListDialog)sender;
            PersistedSettings.Remove((DDRInfo)dialog.SelectedItem);
            if (MultiSelectEnabled)
            {
                SelectedServers.Remove((DDRInfo)dialog.SelectedItem);
                this.txtDDServer.Text = string.Join(",", this.SelectedServers.Select(domain => domain.IP));
            }
            if (object.ReferenceEquals(this.Server, (DDRInfo)dialog.SelectedItem))
            {
                Server = null;
                this.txtDDServer.Text = string.Empty;
            }  
		}

		/// <summary>
		/// OK stays enabled only while some row is selected.
		/// </summary>
		void SelectionChanged(object sender, EventArgs eventArgs)
		{
			ServerListDialog dialog = (ServerListDialog)sender;
			dialog.OKEnabled = dialog.SelectedItem != null;
		}

		/// <summary>
		/// A lockbox path change reloads the rows from persisted settings.
		/// </summary>
		void LockboxPathChanged(object sender, EventArgs eventArgs)
		{
			ReloadServers((ServerListDialog)sender);
		}
	}
}
