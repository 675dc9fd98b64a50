using System;
using System.Drawing;
using System.Windows.Forms;

namespace MountService
{
    /// <summary>
    /// The tray icon shown while timed mounts are up; its message loop runs on the monitor thread.
    /// Choosing "End mounts" ends the loop, which ends the mounts. Windows Forms objects are used on
    /// the thread that made them only, so a Dispose from another thread (the timer's) is handed to it.
    /// </summary>
    public class NotifyTray : ApplicationContext
    {
        private readonly NotifyIcon mIcon = new NotifyIcon();
        private readonly Control mThreadControl = new Control();

        public NotifyTray(MonitorThread mt)
        {
            mIcon.Icon = SystemIcons.Information;
            mIcon.Text = "Mount Service: mounts end at " + mt.ExpireTime.ToLocalTime().ToString("HH:mm:ss");
            mIcon.ContextMenu = new ContextMenu(new[] { new MenuItem("End mounts", (s, e) => ExitThread()) });
            mIcon.Visible = true;
            mThreadControl.CreateControl();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mThreadControl.InvokeRequired)
            {
                mThreadControl.BeginInvoke((MethodInvoker)Dispose);
                return;
            }
            if (disposing)
            {
                mIcon.Visible = false;
                mIcon.Dispose();
                mThreadControl.Dispose();
                ExitThread();
            }
            base.Dispose(disposing);
        }
    }
}
