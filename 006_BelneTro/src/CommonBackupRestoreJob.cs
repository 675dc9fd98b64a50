/*
 * Adds a helper that writes one save-set selection line to the agent's standard input. It builds
 * the line in its own StringBuilder, so none of it joins the command-line argument list. The
 * option list it inherits is passed through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text;
using System.IO;

namespace BelneTro
{
	public abstract class CommonBackupRestoreJob : CommonDDJob
	{
		private CommonBackupRestoreCmdlet backupRestoreCmdlet;
		public CommonBackupRestoreJob (CommonBackupRestoreCmdlet cmdlet) : base(cmdlet) {
			backupRestoreCmdlet = cmdlet;
		}

		/// <summary>
		/// Returns the list built by CommonDDJob unchanged.
		/// </summary>
		protected override List<string> BuildAOptionList ()
		{
			List<string> optionList = base.BuildAOptionList();
			return optionList;
		}

		protected void WriteSaveSetLine(StreamWriter stream, string set, string identity,
                                        string restoreIdentity, string exchVersion)
		{
			StringBuilder saveset = new StringBuilder();
			// A set of "latest", in any letter case, adds no -t option; any other value goes after
			// -t. set must not be null, because Equals is called on it.
			if (!set.Equals("latest", StringComparison.InvariantCultureIgnoreCase))
				AddCommandOption("-t", set, saveset);
			if (!string.IsNullOrEmpty(restoreIdentity))
				AddCommandKeyValueOption("-A", "NSR_EXCH_TARGET_DB_NAME", restoreIdentity, saveset);
			AddCommandKeyValueOption ("-A", "NSR_EXCH2010_DB_STATE", "STANDALONE", saveset);
			AddCommandKeyValueOption("-A", "NSR_BACKUP_LEVEL", "full", saveset);

			// Example: exchVersion "V1" and identity "DB1" end the path in "V1\DB1\", and a null
			// identity gives "V1\". An empty exchVersion falls back to the cmdlet's
			// ExchangeVersion.
			var applicationStrBuilder = new StringBuilder("APPLICATIONS:\\Microsoft Exchange ");
			if (!string.IsNullOrEmpty(exchVersion)) {
			    applicationStrBuilder.Append(exchVersion);
			} else {
			    applicationStrBuilder.Append(backupRestoreCmdlet.ExchangeVersion);
			}
			if ( identity != null ) {
				applicationStrBuilder.Append("\\");
                applicationStrBuilder.Append(identity);
            }
			applicationStrBuilder.Append("\\");
			AddCommandOption(applicationStrBuilder.ToString(), saveset );
			WriteDebug ( "Restore input: " + saveset.ToString() );
			stream.WriteLine ( saveset.ToString() );
		}
	}
}
