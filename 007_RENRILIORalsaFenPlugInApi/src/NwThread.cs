using System.Threading;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// A named background thread for one long job, such as a search.
    /// </summary>
    public class NwThread
    {
        private Thread thread;

        public NwThread(ThreadStart start, string name)
        {
            thread = new Thread(start);
            thread.Name = name;
            thread.IsBackground = true;
        }

        public void start()
        {
            thread.Start();
        }

        public void abort()
        {
            thread.Abort();
        }
    }
}
