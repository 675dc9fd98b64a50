using System.Collections.Generic;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// The snapshot backup form: what its backup types read from it.
    /// </summary>
    public class PPBackupFormUserControl : UserControl
    {
        public string SourceInstance { get; set; }
        public List<string> SourceDatabases { get; set; }
        public bool UseAAG { get; set; }
        public string AAGClusterName { get; set; }
        public List<DDRInfo> DataDomains { get; set; }
        public bool DeleteDebugLogEnabled { get; set; }
        public decimal DeleteDebugLogDays { get; set; }
    }
}
