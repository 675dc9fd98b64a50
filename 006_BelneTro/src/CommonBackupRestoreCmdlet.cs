/*
 * Gives derived cmdlets stop handling: when the pipeline is stopped, a running job, if any, is
 * asked to cancel itself.
 */
using System.Diagnostics;

namespace BelneTro
{
    public abstract class CommonBackupRestoreCmdlet : CommonDDCmdlet
    {
        protected override void StopProcessing()
        {
            Trace.WriteLine("StopProcessing called");

            if (job != null)
            {
                // Let the job handle the cancelation.
                job.StopJob();
            }
        }
    }  
}
