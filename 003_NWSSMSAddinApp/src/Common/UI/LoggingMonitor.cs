using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// Shows the program's trace output while logging is enabled.
    /// </summary>
    public class LoggingMonitor : UserControl
    {
        private readonly TextBox txtLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
        private TraceListener listener;

        public LoggingMonitor()
        {
            Controls.Add(txtLog);
            Visible = false;
        }

        public bool LoggingEnabled
        {
            get { return listener != null; }
            set
            {
                if (value == LoggingEnabled)
                    return;
                if (value)
                {
                    listener = new TextWriterTraceListener(new BoxWriter(txtLog));
                    Trace.Listeners.Add(listener);
                }
                else
                {
                    Trace.Listeners.Remove(listener);
                    listener = null;
                }
            }
        }

        private class BoxWriter : StringWriter
        {
            private readonly TextBox box;

            public BoxWriter(TextBox box)
            {
                this.box = box;
            }

            public override void Write(string value)
            {
                if (box.IsHandleCreated)
                    box.BeginInvoke(new MethodInvoker(() => box.AppendText(value)));
            }

            public override void Write(char value)
            {
                Write(value.ToString());
            }
        }
    }
}
