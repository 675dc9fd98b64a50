using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MountService.Common;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint.Model;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.DDBMA
{
    /// <summary>
    /// The table restore form: mounts the chosen full backup of one database in the mount folder
    /// through the mount service, so its tables can be read from the files there; Dismount takes
    /// the mount away again.
    /// </summary>
    public class DDTableRestoreFormUserControl : DDTabControl
    {
        private readonly RestoreDatabaseVersionList versionList;
        private readonly TextBox txtMountFolder = new TextBox();
        private readonly TableRestoreMount mount = new TableRestoreMount();
        private string mountName;

        public DDTableRestoreFormUserControl()
            : base(null, null)
        {
            versionList = AddVersionList();
            AddRow("Mount folder:", txtMountFolder);
            Button btnDismount = new Button { Text = "Dismount", AutoSize = true };
            btnDismount.Click += btnDismount_Click;
            AddRow("", btnDismount);
            txtMountFolder.Text = UIPersistentStorage.Singleton.PPTableRestorePrefs.MountFolder;
        }

        public override void btnRun_Click(object sender, EventArgs e)
        {
            PPTableRestoreSettings prefs = UIPersistentStorage.Singleton.PPTableRestorePrefs;
            prefs.MountFolder = txtMountFolder.Text.Trim();
            NWSqlVersion version = versionList.SelectedItems.FirstOrDefault();
            string message = null;
            if (Instance == null || dbList.SelectedDatabases.Count != 1)
                message = Resources.TableRestoreSelectDatabase;
            else if (version == null)
                message = Resources.TableRestoreNoBackupVersion;
            else if (version.BackupLevel == BackupLevel.Logs)
                message = Resources.TableRestoreLogsWarning;
            else if (prefs.MountFolder.Length == 0)
                message = Resources.TableRestoreEmptyMountFolderWarning;
            else
            {
                // The table-level check looks the instance's host up in DNS first.
                try
                {
                    if (!Utilities.GLRCapabilityCheck(Client.Name, Server.IP))
                        message = Resources.TableRestoreGLRWarning;
                    else if (mount.IsMountVDIComponent(version.SaveSetName))
                        message = Resources.MountPointAlreadyMounted;
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                }
            }
            if (message != null)
            {
                ShowError(message);
                return;
            }

            // The backup's save set description is its save set id; the timeout is in hours.
            MountInfo info = new MountInfo(Client.Name, Server.IP, version.SaveSetName, new string[0], string.Empty,
                new[] { version.SaveSetName }, new[] { version.RalsafenBackupTime.ToString() }, new[] { version.BackupLevel.ToString().ToLower() },
                new[] { version.SaveSetDescription }, new string[1]);
            uint timeout = (uint)(prefs.MountTimeout * 60 * 60 * 1000);
            string[] paths = { prefs.MountFolder };
            string error = null;
            BasePluginMainForm mainForm = (BasePluginMainForm)ParentForm;
            mainForm.SetRunningState(true);
            Task.Factory.StartNew(() => mount.MountVDIComponent(info, timeout, false, ref paths, ref error)).ContinueWith(t =>
            {
                if (t.Result)
                {
                    mountName = info.Name;
                    StdoutDest.AppendText("\r\n" + info.Name + " mounted at " + paths[0]);
                }
                else
                    StderrDest.AppendText("\r\n" + error);
                mainForm.SetRunningState(false);
                MessageBox.Show(this, t.Result ? Resources.MountServiceSuccess : Resources.MountServieFailedMsg, Program.MessageBoxCaption,
                    MessageBoxButtons.OK, t.Result ? MessageBoxIcon.Information : MessageBoxIcon.Error);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void btnDismount_Click(object sender, EventArgs e)
        {
            string error = null;
            if (mountName != null && mount.DismountVDIComponent(mountName, ref error))
            {
                StdoutDest.AppendText("\r\n" + mountName + " dismounted");
                mountName = null;
                MessageBox.Show(this, Resources.DisMountServiceSuccess, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                ShowError(error ?? Resources.DismountWarning);
        }
    }
}
