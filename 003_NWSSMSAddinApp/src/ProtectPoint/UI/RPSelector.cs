/*
 * A user control for picking a server. A read-only text box shows the chosen server's IP, and the
 * "..." button opens a modal ServerListDialog filled from PersistedSettings. The dialog's OK, Add,
 * Remove and lockbox-path events are routed back to handlers here, and those handlers act on the
 * dialog passed in as sender. Choosing OK assigns Server, which refreshes the text box and raises
 * ServerUpdated for the hosting form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.BusinessLogic;
using DNWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint.Model;

namespace NWSSMSAddinApp.ProtectPoint.UI
{
    /// <summary>
    /// Makes ServerUpdated the event the forms designer wires when the control is double-clicked.
    /// </summary>
    [DefaultEvent("ServerUpdated")]
    public class RPSelector : UserControl
    {
        #region Fields
        public event EventHandler ServerUpdated;

        /// <summary>
        /// Null means no server is chosen, and the text box then shows an empty string.
        /// </summary>
        private RecoverPointServer m_server;

        private System.Windows.Forms.Button btnRPServer;
        private System.Windows.Forms.TextBox txtRPServer;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Properties
        public RecoverPointServer Server
        {
            get { return m_server; }
            // Every assignment raises ServerUpdated, even when the value is null or unchanged.
            set
            {
                m_server = value;
                txtRPServer.Text = m_server == null ? string.Empty : m_server.IP;
                RaiseServerUpdated();
            }
        }
        #endregion

        #region Constructor
        public RPSelector()
        {
            InitializeComponent();
        }
        #endregion

        #region Private methods
        private void RaiseServerUpdated()
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a NullReferenceException.
            EventHandler handler = ServerUpdated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion

        #region Event handlers
        private void btnRPServer_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once ShowDialog returns, along with the handlers
            // attached to this instance.
            using (ServerListDialog dialog = new ServerListDialog())
            {
                dialog.Text = NWSSMSAddinApp.Properties.Resources.RecoverPointList_Title;
                dialog.OKClicked += new EventHandler(OKClicked);
                dialog.AddClicked += new EventHandler(AddClicked);
                dialog.RemoveClicked += new EventHandler(RemoveClicked);
                dialog.LockboxPathChanged += new EventHandler(LockboxPathChanged);

                dialog.OKEnabled = true;

                // The two columns match the two strings AddItem builds for each row: IP first,
                // then user name.
                dialog.ColumnHeaders = new ColumnHeader[]
                {
                    new ColumnHeader {Text = NWSSMSAddinApp.Properties.Resources.RecoverPointList_HostColumn, Width = 247},
                    new ColumnHeader {Text = NWSSMSAddinApp.Properties.Resources.RecoverPointList_UserColumn, Width = 158}
                };

                ReloadServers(dialog);

                // Blocks until the dialog closes, for example when OKClicked calls Close.
                dialog.ShowDialog();
            }
        }

        private void ReloadServers(ServerListDialog dialog)
        {
            foreach (RecoverPointServer rpServer in PersistedSettings.ListRecoverPointServers())
                AddItem(rpServer, dialog, false);
        }

        private void AddItem(RecoverPointServer rpServer, ServerListDialog dialog, bool selected)
        {
            string[] item = new string[] { rpServer.IP, rpServer.USER_NAME };
            dialog.AddItem(item, rpServer, selected);
        }

        private void OKClicked(object sender, EventArgs eventArgs)
        {
            ServerListDialog dialog = (ServerListDialog)sender;
            // If nothing is selected, the cast yields null, so Server is cleared and the text box
            // empties.
            Server = (RecoverPointServer)dialog.SelectedItem;
            dialog.Close();
        }

        private void AddClicked(object sender, EventArgs eventArgs)
        {
            using (AddRPForm addRp = new AddRPForm())
            {
                // A cancelled add form leaves the list unchanged.
                if (addRp.ShowDialog() != DialogResult.OK)
                    return;

                // The new server is added to the dialog as the selected row; sender is the dialog
                // because this handler is attached only to it.
                AddItem(addRp.rpServer, (ServerListDialog)sender, true);
            }
        }

        private void RemoveClicked(object sender, EventArgs eventArgs)
        {
            ServerListDialog dialog = (ServerListDialog)sender;
            // Removes the selected server from the persisted store.
            PersistedSettings.Remove((RecoverPointServer)dialog.SelectedItem);
        }

        private void LockboxPathChanged(object sender, EventArgs eventArgs)
        {
            // Fills the dialog again from PersistedSettings after the lockbox path changes.
            ReloadServers((ServerListDialog)sender);
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnRPServer = new System.Windows.Forms.Button();
            this.txtRPServer = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnRPServer
            // 
            this.btnRPServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRPServer.Location = new System.Drawing.Point(320, 0);
            this.btnRPServer.Name = "btnRPServer";
            this.btnRPServer.Size = new System.Drawing.Size(28, 20);
            this.btnRPServer.TabIndex = 2;
            this.btnRPServer.Text = "...";
            this.btnRPServer.UseVisualStyleBackColor = true;
            this.btnRPServer.Click += new System.EventHandler(this.btnRPServer_Click);
            // 
            // txtRPServer
            // 
            this.txtRPServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRPServer.Location = new System.Drawing.Point(0, 0);
            this.txtRPServer.Name = "txtRPServer";
            this.txtRPServer.ReadOnly = true;
            this.txtRPServer.Size = new System.Drawing.Size(314, 20);
            this.txtRPServer.TabIndex = 3;
            // 
            // RPSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtRPServer);
            this.Controls.Add(this.btnRPServer);
            this.Name = "RPSelector";
            this.Size = new System.Drawing.Size(348, 21);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
