using System.Threading;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// A session's worker thread. It waits on startWaitHandle, runs the function last set with
    /// setExecuteFunc, sets finishWaitHandle and waits again. The caller resets finishWaitHandle.
    /// </summary>
    public class BackGroundThread
    {
        public delegate void execute_func();

        public AutoResetEvent startWaitHandle = new AutoResetEvent(false);
        public ManualResetEvent finishWaitHandle = new ManualResetEvent(false);

        private execute_func func;
        private Thread thread;

        public BackGroundThread(string name)
        {
            thread = new Thread(Run);
            thread.Name = name;
            thread.IsBackground = true;
            thread.Start();
        }

        public bool isAlive { get { return thread.IsAlive; } }

        public ThreadState threadState { get { return thread.ThreadState; } }

        public void setExecuteFunc(execute_func f)
        {
            func = f;
        }

        public void abort()
        {
            thread.Abort();
        }

        public void join()
        {
            thread.Join();
        }

        private void Run()
        {
            while (true)
            {
                startWaitHandle.WaitOne();
                func();
                finishWaitHandle.Set();
            }
        }
    }
}
