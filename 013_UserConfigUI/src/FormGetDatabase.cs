using System;
using System.Drawing;
using System.Windows.Forms;
using RENRILIO.Harmony.UserConfig;

namespace UserConfigUI
{
    /// <summary>
    /// Asks which mailbox database the user's mailbox goes in; DatabaseName holds the choice.
    /// </summary>
    public class FormGetDatabase : Form
    {
        private ComboBox DatabaseCb = new ComboBox();

        public FormGetDatabase(ref UserConfig cfg, string userName)
        {
            Text = string.Format(Properties.Resources.AppTitle, UserConfig.ProductInstalled);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(360, 150);
            Controls.Add(new Label { Text = string.Format(Properties.Resources.ChooseDatabaseInfo1, userName), Location = new Point(12, 12), Size = new Size(336, 30) });
            Controls.Add(new Label { Text = Properties.Resources.ChooseDatabaseInfo2, Location = new Point(12, 44), Size = new Size(336, 20) });
            DatabaseCb.DropDownStyle = ComboBoxStyle.DropDownList;
            DatabaseCb.Location = new Point(12, 70);
            DatabaseCb.Size = new Size(336, 21);
            DatabaseCb.Items.AddRange(new System.Collections.Generic.List<string>(cfg.GetDatabases().Keys).ToArray());
            if (DatabaseCb.Items.Count > 0)
            {
                DatabaseCb.SelectedIndex = 0;
            }
            Controls.Add(DatabaseCb);
            Button okBtn = new Button { Text = Properties.Resources.OKBtn, DialogResult = DialogResult.OK, Location = new Point(192, 112) };
            Button cancelBtn = new Button { Text = Properties.Resources.CancelBtn, DialogResult = DialogResult.Cancel, Location = new Point(273, 112) };
            okBtn.Enabled = DatabaseCb.Items.Count > 0;
            Controls.Add(okBtn);
            Controls.Add(cancelBtn);
            AcceptButton = okBtn;
            CancelButton = cancelBtn;
        }

        public string DatabaseName
        {
            get { return DatabaseCb.Text; }
        }
    }
}
