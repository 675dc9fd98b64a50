using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.ProtectPoint.Model;
using NWSSMSAddinApp.ProtectPoint.MSAgentAdmin;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// The volume restore form: the chosen version's snapshot set is restored whole, to the
    /// database's original location or over a local database whose files lie on the same layout
    /// of volumes.
    /// </summary>
    public class PPVolumeRestoreFormUserControl : PPVersionTabControl
    {
        /// <summary>
        /// The volumes one snapshot set holds.
        /// </summary>
        public class SnapshotSet
        {
            public List<Volume> Volumes { get; set; }
        }

        private readonly Label lblSnapshotSet = new Label { AutoSize = true };
        private readonly ComboBox cbTarget = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private VolumeRestoreTargetSelector targetSelector;
        private bool confirm;

        public PPVolumeRestoreFormUserControl()
        {
            AddRow("Snapshot set:", lblSnapshotSet);
            AddRow("Restore to:", cbTarget);
            AddRow(null, methodSelector);
            versionBrowser.VersionSelected += versionBrowser_VersionSelected;
        }

        /// <summary>
        /// Finds the snapshot set of the chosen version among the backups listed at its time, and
        /// offers the original location and the local databases it can restore over.
        /// </summary>
        private void versionBrowser_VersionSelected(object sender, EventArgs e)
        {
            NWSqlVersion version = versionBrowser.SelectedVersion;
            cbTarget.Items.Clear();
            lblSnapshotSet.Text = string.Empty;
            if (version == null || versionBrowser.SelectedDatabases.Count != 1)
                return;

            NWSqlDatabase database = versionBrowser.SelectedDatabases[0];
            BackupRecordAccumulator accumulator = new BackupRecordAccumulator();
            new MSAgentAdminProcess().ListByTimeRange(versionBrowser.SelectedClient.Name, versionBrowser.SelectedDataDomain,
                version.BackupTime.AddSeconds(-1), version.BackupTime.AddSeconds(1), accumulator);
            List<BackupRecord> records = accumulator.GetBackupRecords();
            BackupRecord record = records.FirstOrDefault(r => r.DatabaseName == database.Name && r.InstanceName == versionBrowser.SelectedInstance.Name);
            if (record == null)
                return;
            SnapshotSet snapshotSet = new SnapshotSet
            {
                Volumes = records.Where(r => r.SnapshotSetId == record.SnapshotSetId).SelectMany(r => r.Volumes).Distinct().ToList()
            };
            lblSnapshotSet.Text = record.SnapshotSetId + " (" + string.Join(", ", snapshotSet.Volumes.SelectMany(v => v.MountPaths)) + ")";

            cbTarget.Items.Add(VolumeRestoreTarget.OriginalLocation);
            cbTarget.SelectedIndex = 0;
            try
            {
                if (targetSelector == null)
                    targetSelector = new VolumeRestoreTargetSelector();
                cbTarget.Items.Clear();
                cbTarget.Items.AddRange(targetSelector.FindRestoreTargets(snapshotSet, database).ToArray());
                cbTarget.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        public override void btnRun_Click(object sender, EventArgs e)
        {
            confirm = true;
            try
            {
                base.btnRun_Click(sender, e);
            }
            finally
            {
                confirm = false;
            }
        }

        protected override CommandBuilder CreateBuilder()
        {
            PPRestoreCommandBuilder builder = CreatePPBuilder();
            if (builder == null)
                return null;
            VolumeRestoreTarget target = cbTarget.SelectedItem as VolumeRestoreTarget;
            if (target == null || (targetSelector != null && !targetSelector.Validate(new[] { target })))
            {
                ShowError(Resources.InvalidVolumeRestoreTargets);
                return null;
            }
            PPVolumeRestoreSettings prefs = UIPersistentStorage.Singleton.PPVolumeRestorePrefs;
            if (confirm && prefs.ConfirmRestore && MessageBox.Show(this, Resources.ConfirmVolumeRestore, Program.MessageBoxCaption,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return null;

            builder.DestInstance = target.Instance ?? builder.SourceInstance;
            builder.DestDatabase = target.Name ?? string.Empty;
            // Each backup file goes to the folder of the local file it lands on.
            NWSqlDatabase database = versionBrowser.SelectedDatabases[0];
            foreach (KeyValuePair<FileAndVolume, FileAndVolume> mapping in target.RestoreMappings)
                builder.AddRelocation(database, database.Files.First(f => new FilesystemPath(f.OSPath) == mapping.Key.File),
                    mapping.Value.File.GetDirectoryName().ToString());
            return AddSelectedVersion(builder);
        }
    }
}
