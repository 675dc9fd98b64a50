using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// A tab of the main window: its fields on top, the program's output and errors below, and
    /// "Copy T-SQL" giving the script that runs the same commands through the CLR procedures. A
    /// tab with one command builds it in BuildCommandLine; a restore tab returns its builder from
    /// CreateBuilder and its commands run one after another.
    /// </summary>
    public class CommandTabControl : AbstractBackupRestoreControl
    {
        private readonly TableLayoutPanel fields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, AutoSize = true };
        private readonly RichTextBox rtStdout = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
        private readonly RichTextBox rtStderr = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
        private readonly Button btnScript = new Button { Text = "Copy T-SQL", AutoSize = true, Dock = DockStyle.Top };
        private RestoreCommandExecutor executor;

        public CommandTabControl(string exeName, string tsqlName)
            : base(exeName, tsqlName)
        {
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            AutoScroll = true;
            btnScript.Click += btnScript_Click;
            SplitContainer output = new ResizableSplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            output.Panel1.Controls.Add(rtStdout);
            output.Panel2.Controls.Add(rtStderr);
            Controls.Add(output);
            Controls.Add(btnScript);
            Controls.Add(fields);
            rtStdout.TextChanged += rtMonitor_TextChanged;
            rtStderr.TextChanged += rtMonitor_TextChanged;
            StdoutDest = rtStdout;
            StderrDest = rtStderr;
        }

        /// <summary>
        /// Adds a labelled field; without a label the control takes the whole row.
        /// </summary>
        protected void AddRow(string label, Control control)
        {
            control.Dock = DockStyle.Fill;
            if (label != null)
                fields.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            fields.Controls.Add(control);
            if (label == null)
                fields.SetColumnSpan(control, 2);
        }

        /// <summary>
        /// The output keeps room to be read; where the fields leave too little of it, the tab scrolls.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            AutoScrollMinSize = new System.Drawing.Size(0, fields.Height + btnScript.Height + 160);
            base.OnLayout(e);
        }

        protected void ShowError(string message)
        {
            MessageBox.Show(this, message, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The builder of a restore tab, filled from the form, or null after telling the user what is missing.
        /// </summary>
        protected virtual CommandBuilder CreateBuilder()
        {
            return null;
        }

        protected virtual bool UsesBuilder
        {
            get { return false; }
        }

        public override void btnRun_Click(object sender, EventArgs e)
        {
            if (!UsesBuilder)
            {
                base.btnRun_Click(sender, e);
                return;
            }
            CommandBuilder builder = CreateBuilder();
            if (builder == null)
                return;

            BasePluginMainForm mainForm = (BasePluginMainForm)ParentForm;
            mainForm.SetRunningState(true);
            executor = new RestoreCommandExecutor(builder);
            executor.OnLogCommand += command => rtStdout.AppendText("\r\n" + command);
            executor.OnDataReceived += (s, data) =>
            {
                if (!String.IsNullOrWhiteSpace(data.Data))
                    BeginInvoke(new Action(() => rtStdout.AppendText("\r\n" + data.Data)));
            };
            Action<List<string>> refuse = errors =>
            {
                executor = null;
                mainForm.SetRunningState(false);
                ShowError(string.Join(Environment.NewLine, errors));
            };
            executor.OnValidationErrors += refuse;
            executor.OnRestoreFinished += (message, icon) => BeginInvoke(new Action(() =>
            {
                executor = null;
                MessageBox.Show(this, message, Program.MessageBoxCaption, MessageBoxButtons.OK, icon);
                mainForm.SetRunningState(false);
            }));
            try
            {
                executor.Run();
            }
            catch (Exception ex)
            {
                // A check the builder asks of SQL Server failed (its connection error).
                refuse(new List<string> { ex.Message });
            }
        }

        public override void btnCancel_Click(object sender, EventArgs e)
        {
            RestoreCommandExecutor running = executor;
            if (running != null)
                running.Stop();
            base.btnCancel_Click(sender, e);
        }

        private void btnScript_Click(object sender, EventArgs e)
        {
            List<Command> commands;
            if (UsesBuilder)
            {
                CommandBuilder builder = CreateBuilder();
                if (builder == null)
                    return;
                List<string> errors = new List<string>();
                try
                {
                    commands = builder.BuildCommands(errors).ToList();
                }
                catch (Exception ex)
                {
                    errors.Add(ex.Message);
                    commands = null;
                }
                if (errors.Count > 0)
                {
                    ShowError(string.Join(Environment.NewLine, errors));
                    return;
                }
            }
            else
            {
                string arguments, stdin;
                if (!BuildCommandLine(out arguments, out stdin))
                    return;
                commands = new List<Command> { new NWRestoreCommand(ExeName, TsqlName, arguments, stdin) };
            }

            bool scriptTooLong = false;
            string script = TSQLScriptBuilder.Build(commands, ref scriptTooLong);
            if (scriptTooLong)
            {
                ShowError(Resources.CmdLineIsTooLong);
                return;
            }
            rtStdout.Text = script;
            Clipboard.SetText(script);
        }
    }
}
