using System;
using System.Collections.Generic;
using System.Management.Automation;

namespace BelneTro
{
    /// <summary>
    /// Provides tasks common to all cmdlets related to block based backup
    /// </summary>
    public abstract class BBBJob : BaseJob
    {

        protected CommonDDCmdlet commonDDCmdlet;

        /// <summary>
        /// Constructs a BBBJob instance
        /// </summary>
        /// <param name="cmdlet">The Cmdlet instance for logging</param>
        public BBBJob(CommonDDCmdlet cmdlet)
        {
            // Both fields refer to the same object; commonDDCmdlet keeps the Data Domain typed
            // view.
            this.cmdlet = cmdlet;
            this.commonDDCmdlet = cmdlet;
        }

        /// <summary>
        /// Because most jobs involves simple callouts to PowerShell functions that execute them,
        /// we do not keep track of the the PowerShell instance executing the job.  However we
        /// need to provide a valid implementation for StopJob.  This one does does nothing.
        /// </summary>
        public override void StopJob()
        {
        }


        protected string BuildAOption(string key, string value)
        {
            return key + "=" + value;
        }
        
        protected virtual List<string> BuildAOptionList()
        {
            List<string> result = new List<string>();
            // Entries take the form "KEY=value"; multi-valued host, path and user settings are
            // joined with commas.
            result.Add(BuildAOption("NSR_DFA_SI_DD_USER", String.Join(",", commonDDCmdlet.DataDomainUser)));

            // The lockbox entry is left out entirely when no path is set, rather than sent empty.
            if (!(String.IsNullOrEmpty(commonDDCmdlet.LockBoxPath)))
            {
                result.Add(BuildAOption("NSR_DFA_SI_DD_LOCKBOX_PATH", commonDDCmdlet.LockBoxPath));
            }

            result.Add(BuildAOption("NSR_DFA_SI_DD_HOST", String.Join(",", commonDDCmdlet.DataDomainHost)));
            result.Add(BuildAOption("NSR_DFA_SI_DEVICE_PATH", String.Join(",", commonDDCmdlet.DataDomainHostPath)));

            return result;
        }

    }
}
