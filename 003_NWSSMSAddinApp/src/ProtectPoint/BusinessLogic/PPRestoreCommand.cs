using System;
using NWSSMSAddinApp.Common.BusinessLogic;

namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    /// <summary>
    /// A snapshot restore: its arguments are fixed when it is built, the versions to restore go to its stdin.
    /// </summary>
    public class PPRestoreCommand : Command
    {
        public PPRestoreCommand(string command, string tsql, string arguments, String stdin)
            : base(command, tsql, () => arguments, stdin)
        {
        }
    }
}
