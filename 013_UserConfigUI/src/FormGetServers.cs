using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RENRILIO.Harmony.UserConfig;

namespace UserConfigUI
{
    /// <summary>
    /// Lets the user pick Exchange servers of this server's version; SelectedServers maps the
    /// checked server names to their distinguished names.
    /// </summary>
    public class FormGetServers : Form
    {
        private CheckedListBox ServersLb = new CheckedListBox();
        private Label ResetUncheckedLabel = new Label();
        private Dictionary<string, string> m_servers;

        public FormGetServers(ref UserConfig cfg, string userName, string title)
        {
            Text = string.Format(Properties.Resources.SubDialogTitle, string.Format(Properties.Resources.AppTitle, UserConfig.ProductInstalled), title);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(360, 300);
            Controls.Add(new Label { Text = string.Format(Properties.Resources.ChooseServerInfo1, userName), Location = new Point(12, 12), Size = new Size(336, 30) });
            Controls.Add(new Label { Text = Properties.Resources.ChooseServerInfo2, Location = new Point(12, 44), Size = new Size(336, 20) });
            ServersLb.Location = new Point(12, 68);
            ServersLb.Size = new Size(250, 160);
            ServersLb.CheckOnClick = true;
            m_servers = cfg.GetServersDistinguishedNames();
            foreach (string server in m_servers.Keys)
            {
                ServersLb.Items.Add(server, true);
            }
            Controls.Add(ServersLb);
            Button checkAllBtn = new Button { Text = Properties.Resources.CheckAllBtn, Location = new Point(273, 68) };
            Button uncheckAllBtn = new Button { Text = Properties.Resources.UncheckAllBtn, Location = new Point(273, 100) };
            checkAllBtn.Click += delegate { CheckAll(true); };
            uncheckAllBtn.Click += delegate { CheckAll(false); };
            Controls.Add(checkAllBtn);
            Controls.Add(uncheckAllBtn);
            ResetUncheckedLabel.Text = Properties.Resources.ResetUncheckedLabel;
            ResetUncheckedLabel.Location = new Point(12, 234);
            ResetUncheckedLabel.Size = new Size(336, 28);
            Controls.Add(ResetUncheckedLabel);
            Button okBtn = new Button { Text = Properties.Resources.OKBtn, DialogResult = DialogResult.OK, Location = new Point(192, 268) };
            Button cancelBtn = new Button { Text = Properties.Resources.CancelBtn, DialogResult = DialogResult.Cancel, Location = new Point(273, 268) };
            Controls.Add(okBtn);
            Controls.Add(cancelBtn);
            AcceptButton = okBtn;
            CancelButton = cancelBtn;
        }

        /// <summary>
        /// Whether unchecked servers are reset; shows the note that says so.
        /// </summary>
        public void ResetUncheckedServers(bool reset)
        {
            ResetUncheckedLabel.Visible = reset;
        }

        public Dictionary<string, string> SelectedServers
        {
            get
            {
                Dictionary<string, string> selected = new Dictionary<string, string>();
                foreach (string server in ServersLb.CheckedItems)
                {
                    selected[server] = m_servers[server];
                }
                return selected;
            }
        }

        private void CheckAll(bool check)
        {
            for (int i = 0; i < ServersLb.Items.Count; i++)
            {
                ServersLb.SetItemChecked(i, check);
            }
        }
    }
}
