using System.Collections.Generic;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// Builds the commands of one run, in the order they are to run; problems found go to errors.
    /// </summary>
    public abstract class CommandBuilder
    {
        public abstract Queue<Command> BuildCommands(List<string> errors);
    }
}
