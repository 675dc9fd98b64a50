/*
 * Lets the user pick a restore point for a database. The selected database's version list is
 * passed to a RestorePointInTimeSlider dialog. If the user confirms, the chosen time is written
 * into the wrapped RestoreTime control's PointInTime. Any exception is shown in a message box
 * owned by that control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.Common.UI
{
    public class RestoreTimeController
    {
        RestoreTime restoreTime;

        public RestoreTime RestoreTime
        {
            get { return restoreTime; }
            private set { restoreTime = value; }
        }

        public RestoreTimeController(RestoreTime restoreTime)
        {
            this.RestoreTime = restoreTime;
        }

        public void SelectRestoreTime(NWSqlDatabase selectedDatabase, bool excludeDifferential)
        {
            // A null database returns early and leaves the current PointInTime unchanged.
            if (selectedDatabase == null)
                return;

            try
            {

                List<NWSqlVersion> versions = selectedDatabase.Versions;

                using (RestorePointInTimeSlider dlgPointInTime = new RestorePointInTimeSlider(versions, excludeDifferential))
                {
                    // If the dialog is cancelled, the previous point in time stays as it was.
                    if (dlgPointInTime.ShowDialog() == DialogResult.OK)
                        RestoreTime.PointInTime = dlgPointInTime.dtRestoreTime;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(RestoreTime, ex.Message, Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
