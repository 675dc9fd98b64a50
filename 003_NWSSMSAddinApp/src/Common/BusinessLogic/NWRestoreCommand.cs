using System;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// A command whose arguments are fixed when it is built.
    /// </summary>
    public class NWRestoreCommand : Command
    {
        public NWRestoreCommand(string command, string tsql, string arguments, String stdin)
            : base(command, tsql, () => arguments, stdin)
        {
        }
    }
}
