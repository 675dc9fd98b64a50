using System.Collections.Generic;
using System.Windows.Forms;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// The volume restore form: the snapshot sets it offers for restore.
    /// </summary>
    public class PPVolumeRestoreFormUserControl : UserControl
    {
        /// <summary>
        /// The volumes one snapshot set holds.
        /// </summary>
        public class SnapshotSet
        {
            public List<Volume> Volumes { get; set; }
        }
    }
}
