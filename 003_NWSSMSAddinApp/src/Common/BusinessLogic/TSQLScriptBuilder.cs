/*
 * Turns one or more Command objects into a single T-SQL script that runs each command's stored
 * procedure in master and raises an error when a procedure returns non-zero. Build picks a
 * preamble and then appends the text that ToTSQL makes for each command, with blank lines between
 * them. No GO follows the preamble's DECLAREs, so every EXEC runs in the same batch and shares
 * @returnCode and @stdin. Through a ref flag, Build also tells the caller whether any single
 * command's text is longer than the command-line length limit from Utilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    internal class TSQLScriptBuilder
    {
        //Used when commands have no std input (uses NULL for @stdin)
        private const string PREAMABLE = @"
USE [master]
GO
DECLARE @returnCode int";

        //Used when a command has std input (params in a variable within Command)
        private const string STDIN_PREAMABLE = @"
USE [master]
GO
DECLARE @returnCode int
DECLARE @stdin NVARCHAR(MAX)";

        /// <summary>
        /// {0} is the procedure name and {1} is the argument string after it has gone through
        /// QuoteDatabaseIdentifier. The argument sits inside single quotes, so it must arrive
        /// already quoted for SQL.
        /// </summary>
        private const string TSQL_FORMAT =
@"
EXEC   @returnCode = dbo.{0} '{1}'
IF @returnCode <> 0
BEGIN
RAISERROR ('Fail!', 16, 1)
END";

        private const string TSQL_STDIN_FORMAT =
@"
EXEC   @returnCode = dbo.{0} '{1}', @stdin
IF @returnCode <> 0
BEGIN
RAISERROR ('Fail!', 16, 1)
END";

        /// <summary>
        /// Wraps the single command in an array so that both overloads share one path.
        /// </summary>
        public static string Build(Command command, ref bool scriptTooLong)
        {
            return Build(new Command[] { command }, ref scriptTooLong);
        }

        public static string Build(IEnumerable<Command> commands, ref bool scriptTooLong)
        {
            if (commands.Count() == 0)
            {
                return string.Empty;
            }
            else
            {
                StringBuilder builder = new StringBuilder();

                // One command with non-blank stdin is enough to declare @stdin for the whole
                // script; commands without stdin never reference it.
                bool isCommandWithStdInPresent =
                    commands.Count(command => !string.IsNullOrWhiteSpace(command.Stdin)) > 0;

                builder.AppendLine(isCommandWithStdInPresent ? STDIN_PREAMABLE : PREAMABLE);
                builder.AppendLine();

                foreach (Command command in commands)
                {
                    string script = ToTSQL(command);

                    // The flag is only ever raised and never cleared, so a true value passed in
                    // stays true. The limit is checked against each command's text, not against
                    // the whole script.
                    scriptTooLong = scriptTooLong ||
                        script.Length > Utilities.GetCmdArgLengthLimit();

                    builder.AppendLine(script);
                    builder.AppendLine();
                }

                // Trim strips the newline that each preamble starts with and the blank lines after
                // the last command.
                return builder.ToString().Trim();
            }
        }

        private static string ToTSQL(Command command)
        {
            if (string.IsNullOrWhiteSpace(command.Stdin))
            {
                return String.Format(TSQL_FORMAT, command.TSQLProcedure,
                    SQLUtilNS.SQLUtil.QuoteDatabaseIdentifier(command.GetArguments()));
            }
            else
            {
                StringBuilder stdInSettingBuilder = new StringBuilder();

                //Split the lines into separate terms to get around 4k nvarchar(max) SQL limit.
                //converts MSDB.dbo.table1
                //                 table2
                //                 table3
                //to 'MSDB.dbo.table1' + CHAR(10) + 'MSDB.dbo.table2' + CHAR(10) + 'MSDB.dbo.table3' + CHAR(10)
                using (StringReader reader = new StringReader(command.Stdin))
                {
                    bool firstLine = true;
                    stdInSettingBuilder.Append("SET @stdin = '");

                    // Each line is trimmed, quoted and joined to the others with +. For example,
                    // lines "a" and " b " give SET @stdin = 'a' + CHAR(10) + 'b' + CHAR(10); and a
                    // blank line adds '' + CHAR(10).
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        if (!firstLine)
                        {
                            stdInSettingBuilder.Append(" + '");
                        }

                        stdInSettingBuilder.Append(SQLUtilNS.SQLUtil.QuoteDatabaseIdentifier(line.Trim()));
                        stdInSettingBuilder.Append("' + CHAR(10)");
                        firstLine = false;
                    }
                    stdInSettingBuilder.Append(";");
                }

                // The SET statement comes before the EXEC, so each command with stdin reassigns
                // the shared @stdin just before its procedure reads it.
                stdInSettingBuilder.AppendLine(String.Format(TSQL_STDIN_FORMAT, command.TSQLProcedure,
                    SQLUtilNS.SQLUtil.QuoteDatabaseIdentifier(command.GetArguments())));

                return stdInSettingBuilder.ToString();
            }
        }
    }
}
