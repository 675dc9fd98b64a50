using System;
using System.Drawing;
using System.Windows.Forms;
using RENRILIO.Harmony.UserConfig;

namespace UserConfigUI
{
    /// <summary>
    /// Shows a wait message while UserConfig.Init runs. Closes with OK, or with Abort when Init
    /// fails.
    /// </summary>
    public class FormInitializing : Form
    {
        private UserConfig m_userCfg;

        public FormInitializing()
        {
            Label messageLabel = new Label();
            messageLabel.Text = Properties.Resources.InitializingMessage;
            messageLabel.Dock = DockStyle.Fill;
            messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(messageLabel);
            ClientSize = new Size(320, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            Text = string.Format(Properties.Resources.AppTitle, UserConfig.ProductInstalled);
            Shown += new EventHandler(FormInitializing_Shown);
        }

        public void SetCfg(ref UserConfig cfg)
        {
            m_userCfg = cfg;
        }

        private void FormInitializing_Shown(object sender, EventArgs e)
        {
            Refresh();
            DialogResult = m_userCfg.Init() ? DialogResult.OK : DialogResult.Abort;
        }
    }
}
