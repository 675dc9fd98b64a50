using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Text;

namespace BelneTro
{
    /// <summary>
    /// Common code for the Get-ExchangeBackupMount and Dismount-ExchangeBackupMount commands
    /// </summary>
    public abstract class CommonGetMountDismountJob : ExecutableJob
    {
        BelneTro.MountData.MountMessageParser parser = new BelneTro.MountData.MountMessageParser();

        /// <summary>
        /// Constructs a CommonGetMountDismountJob instance
        /// </summary>
        /// <param name="cmdlet">The Cmdlet instance for logging</param>
        public CommonGetMountDismountJob(CommonCmdlet cmdlet) : base(cmdlet)
        {
        }
        
        /// <summary>
        /// The main logic of the job.  Executes the external process doing the read then processes the
        /// output into PowerShell engine.
        /// </summary>
        protected override void DoOperation()
        {
            // The agent subcommand must come first, before any option.
            AddCommandOption(GetCommandName());
            if (cmdlet.DebugLevel > 0)
                AddCommandOption("--debug", cmdlet.DebugLevel.ToString());
            // The key/value format is what the shared message parser reads.
            AddCommandOption("--format", "keyvalue");
            AddOperationArguments();
            RunProcess(cmdlet.ExeFileName);
            // Flushes any entry the parser still holds once the process has ended.
            parser.Close(Output);
        }

        /// <summary>
        /// Add a set of values to the command line using the same key
        /// </summary>
        /// <param name="parameterName">The key to use for all values</param>
        /// <param name="list">The set of values to use with that key</param>
        protected void AddArgumentSet(string parameterName, List<string> list)
        {
            if (list != null && list.Count > 0)
            {
                // Values are joined as "a,b,c" under one option, and an empty or null list adds no
                // option.
                bool needsSeparator = false;
                StringBuilder builder = new StringBuilder();
                foreach (string value in list)
                {
                    if (needsSeparator)
                        builder.Append(",");
                    needsSeparator = true;
                    builder.Append(value);
                }
                AddCommandOption("--" + parameterName, builder.ToString());
            }
        }

        /// <summary>
        /// Implementation of the base method.  Since all the information is passed on the command line, we
        /// don't need to do any writing to stdin
        /// </summary>
        /// <param name="stream">A stream associated with the stdout file</param>
        protected override void WriteStdin(StreamWriter stream)
        {
        }

        /// <summary>
        /// Handles a single message received from the MSAgentAdmin process.
        /// </summary>
        /// <param name="message">message to write out, excluding the fd (e.g. "1 ")</param>
        /// <returns>true, not used for stop process</returns>
        protected override bool HandleMessage(string message)
        {
            return parser.HandleMessage(message, Output);
        }

        protected abstract void AddOperationArguments();

        protected abstract string GetCommandName();
    }
}
