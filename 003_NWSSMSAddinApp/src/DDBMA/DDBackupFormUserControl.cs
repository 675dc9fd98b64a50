using System.Text;
using System.Windows.Forms;
using SQLUtilNS;

namespace NWSSMSAddinApp.DDBMA
{
    /// <summary>
    /// The backup form: how a backup names the client it backs up.
    /// </summary>
    public class DDBackupFormUserControl : UserControl
    {
        /// <summary>
        /// Adds "-c client": the availability group's cluster name when backing up through the
        /// group, else the host (or virtual server) of the source instance.
        /// </summary>
        public static void AppendClientName(StringBuilder command, bool useAAG, string aagClusterName, string sourceInstance)
        {
            string client = useAAG ? aagClusterName : sourceInstance.Contains(@"\") ? SQLUtil.GetServerNameFromPath(sourceInstance) : sourceInstance;
            command.AppendFormat("-c {0}", client);
        }
    }
}
