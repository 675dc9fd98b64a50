/*
 * Adds the settings shared by the storage-target jobs: a -c client option on the command line and
 * a block of KEY=value lines for standard input. Each override first takes the base class's result
 * and then appends to it, so the base entries come first.
 */
using System.Collections.Generic;
using System.IO.Pipes;

namespace BelneTro
{
	public abstract class CommonDDJob : ExecutableJob
	{
		protected CommonDDCmdlet commonDDCmdlet;
		public CommonDDJob(CommonDDCmdlet cmdlet) : base(cmdlet) {
			commonDDCmdlet = cmdlet;
		}

		protected override void BuildCommonCommandLineArgs ()
		{
			base.BuildCommonCommandLineArgs ();
			// The client option is added only when a name is set, after the base class's -D and -v
			// options.
			if (commonDDCmdlet.ClientName != null ) {
                AddCommandOption("-c", commonDDCmdlet.ClientName);
            }
		}

		protected override List<string> BuildAOptionList ()
		{
			List<string> optionList = base.BuildAOptionList();
			// Multi-valued settings are each joined with commas into one value. The user, host and
			// device path entries are always written, the others only when set. A debug-log day
			// count of zero counts as unset.
			optionList.Add(BuildAOption("NSR_DFA_SI_DD_USER", string.Join(",", commonDDCmdlet.DataDomainUser)));
			if (!string.IsNullOrEmpty(commonDDCmdlet.LockBoxPath))
				optionList.Add(BuildAOption("NSR_DFA_SI_DD_LOCKBOX_PATH", commonDDCmdlet.LockBoxPath));
			optionList.Add(BuildAOption("NSR_DFA_SI_DD_HOST", string.Join(",", commonDDCmdlet.DataDomainHost)));
			optionList.Add(BuildAOption("NSR_DFA_SI_DEVICE_PATH", string.Join(",", commonDDCmdlet.DataDomainHostPath)));
			if (commonDDCmdlet.DeleteDebugLogsInDays != 0)
				optionList.Add(BuildAOption("DELETE_DEBUG_LOGS_DAYS", commonDDCmdlet.DeleteDebugLogsInDays.ToString()));
			if (!string.IsNullOrEmpty(commonDDCmdlet.ParentSessionID))
				optionList.Add(BuildAOption("PARENT_SESSION_ID", commonDDCmdlet.ParentSessionID));
			if (!string.IsNullOrEmpty(commonDDCmdlet.ZmqFile))
				optionList.Add(BuildAOption("ZMQ_CONFIG_FILE", commonDDCmdlet.ZmqFile));
			return optionList;
		}
	}
}
