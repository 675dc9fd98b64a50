using System.Windows.Forms;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.ProtectPoint
{
    /// <summary>
    /// The snapshot restore form: restores the chosen version of one database, under another name
    /// when one is given.
    /// </summary>
    public class PPRestoreFormUserControl : PPVersionTabControl
    {
        private readonly TextBox txtRestoreAs = new TextBox();

        public PPRestoreFormUserControl()
        {
            methodSelector.isVMDirect = Program.LaunchAppMode == AppMode.VM;
            AddRow("Restore as:", txtRestoreAs);
            AddRow(null, methodSelector);
        }

        protected override CommandBuilder CreateBuilder()
        {
            PPRestoreCommandBuilder builder = CreatePPBuilder();
            if (builder == null)
                return null;
            builder.DestInstance = builder.SourceInstance;
            builder.DestDatabase = txtRestoreAs.Text.Trim();
            return AddSelectedVersion(builder);
        }
    }
}
