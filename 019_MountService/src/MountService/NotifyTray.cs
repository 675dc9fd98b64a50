using System;
using System.Drawing;
using System.Windows.Forms;

namespace MountService
{
    /// <summary>
    /// The tray icon shown while timed mounts are up; its message loop runs on the monitor thread.
    /// Choosing "End mounts" ends the loop, which ends the mounts.
    /// </summary>
    public class NotifyTray : ApplicationContext
    {
        private readonly NotifyIcon mIcon = new NotifyIcon();

        public NotifyTray(MonitorThread mt)
        {
            mIcon.Icon = SystemIcons.Information;
            mIcon.Text = "Mount Service: mounts end at " + mt.ExpireTime.ToLocalTime().ToString("HH:mm:ss");
            mIcon.ContextMenu = new ContextMenu(new[] { new MenuItem("End mounts", (s, e) => ExitThread()) });
            mIcon.Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mIcon.Visible = false;
                mIcon.Dispose();
                ExitThread();
            }
            base.Dispose(disposing);
        }
    }
}
