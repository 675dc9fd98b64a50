using System.Threading;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Runs a recovery for a session on its own thread, TaskThread, which the session waits for
    /// on exit.
    /// </summary>
    public abstract class RecoverHandlerBase
    {
        public Thread TaskThread { get; protected set; }
    }
}
