using System;
using System.Drawing;
using System.Windows.Forms;

namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// A dialog of labelled text boxes for one server's address and credentials. OK closes it only
    /// when Save stores the entry.
    /// </summary>
    public class CredentialsDialog : Form
    {
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true };

        public CredentialsDialog()
        {
            Button btnOK = new Button { Text = "OK" };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Height = 32 };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOK });
            btnOK.Click += (s, e) =>
            {
                try
                {
                    if (Save())
                        DialogResult = DialogResult.OK;
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show(this, ex.Message, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(380, 60);
            StartPosition = FormStartPosition.CenterParent;
        }

        protected TextBox AddField(string label, bool secret = false)
        {
            TextBox box = new TextBox { Width = 220, UseSystemPasswordChar = secret };
            fields.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(box);
            ClientSize = new Size(ClientSize.Width, ClientSize.Height + 27);
            return box;
        }

        /// <summary>
        /// False, after telling the user what to enter, when the box is empty.
        /// </summary>
        protected bool Filled(TextBox box, string message)
        {
            if (box.Text.Trim().Length > 0)
                return true;
            MessageBox.Show(this, message, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            box.Focus();
            return false;
        }

        protected virtual bool Save()
        {
            return true;
        }
    }
}
