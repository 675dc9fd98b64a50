using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// Picks a point in time between the oldest and the newest of the given backups (differential
    /// backups left out when asked); OK leaves the choice in dtRestoreTime.
    /// </summary>
    public class RestorePointInTimeSlider : Form
    {
        public DateTime dtRestoreTime;

        public RestorePointInTimeSlider(List<NWSqlVersion> versions, bool excludeDifferential)
        {
            List<DateTime> times = versions.Where(v => !excludeDifferential || v.BackupLevel != BackupLevel.Differential).Select(v => v.BackupTime).ToList();
            if (times.Count == 0)
                throw new ArgumentException(Properties.Resources.NoVersionsError);
            DateTime first = times.Min();
            int seconds = (int)(times.Max() - first).TotalSeconds;

            Label lblTime = new Label { Location = new Point(8, 56), AutoSize = true };
            TrackBar slider = new TrackBar { Location = new Point(8, 8), Width = 380, Minimum = 0, Maximum = seconds, Value = seconds, TickStyle = TickStyle.None };
            slider.ValueChanged += (s, e) => lblTime.Text = (dtRestoreTime = first.AddSeconds(slider.Value)).ToString(AbstractBackupRestoreControl.DateTimePickerFormat);
            dtRestoreTime = first.AddSeconds(seconds);
            lblTime.Text = dtRestoreTime.ToString(AbstractBackupRestoreControl.DateTimePickerFormat);

            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(232, 84) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 84) };
            Controls.AddRange(new Control[] { slider, lblTime, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(396, 116);
            Text = "Point in time";
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
