using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using DNWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.ProtectPoint.UI
{
    /// <summary>
    /// Shows the chosen PowerProtect Data Manager appliance; "..." picks one of those stored in the lockbox.
    /// </summary>
    public class ECDMSelector : UserControl
    {
        public event EventHandler ApplianceUpdated;

        private readonly TextBox txtAppliance = new TextBox { ReadOnly = true, Location = new Point(0, 0), Width = 180, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
        private readonly Button btnAppliance = new Button { Text = "...", Location = new Point(185, 0), Size = new Size(28, 20), Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private ECDMAppliance appliance;

        public ECDMSelector()
        {
            Size = new Size(213, 21);
            Controls.Add(txtAppliance);
            Controls.Add(btnAppliance);
            btnAppliance.Click += btnAppliance_Click;
        }

        public ECDMAppliance Appliance
        {
            get { return appliance; }
            set
            {
                appliance = value;
                txtAppliance.Text = value == null ? string.Empty : value.IP;
                if (ApplianceUpdated != null)
                    ApplianceUpdated(this, EventArgs.Empty);
            }
        }

        private void btnAppliance_Click(object sender, EventArgs e)
        {
            using (ServerListDialog dialog = new ServerListDialog())
            {
                dialog.Text = Resources.ECDMList_Title;
                // VM mode stores every appliance under one fixed tenant, so the list and the add
                // form show the tenant only in the other modes.
                bool showTenant = Program.LaunchAppMode != AppMode.VM;
                dialog.ColumnHeaders = new ColumnHeader[]
                {
                    new ColumnHeader { Text = Resources.ECDMList_HostColumn, Width = 200 },
                    new ColumnHeader { Text = Resources.ECDMList_UserColumn, Width = 120 },
                    new ColumnHeader { Text = Resources.ECDMList_TenantColumn, Width = 100 }
                }.Take(showTenant ? 3 : 2).ToArray();
                foreach (ECDMAppliance item in PersistedSettings.ListECDMAppliances())
                    dialog.AddItem(new string[] { item.IP, item.USER_NAME, item.TENANT }, item, item.Equals(appliance));
                dialog.AddClicked += (s, args) =>
                {
                    using (AddECDMForm add = new AddECDMForm(showTenant))
                    {
                        if (add.ShowDialog(dialog) == DialogResult.OK)
                            dialog.AddItem(new string[] { add.appliance.IP, add.appliance.USER_NAME, add.appliance.TENANT }, add.appliance, true);
                    }
                };
                dialog.OKClicked += (s, args) =>
                {
                    Appliance = (ECDMAppliance)dialog.SelectedItem;
                    dialog.Close();
                };
                dialog.RemoveClicked += (s, args) => PersistedSettings.Remove((ECDMAppliance)dialog.SelectedItem);
                dialog.ShowDialog(this);
            }
        }
    }
}
