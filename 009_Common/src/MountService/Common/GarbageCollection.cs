using System;
using System.Threading;

namespace MountService.Common
{
    /// <summary>
    /// Runs a collection and the pending finalizers every interval on its own thread, so objects
    /// the clients have released are finalized and the server can see that none are left.
    /// </summary>
    public class GarbageCollection
    {
        private readonly int mInterval;
        private readonly ManualResetEvent mStop = new ManualResetEvent(false);
        private readonly ManualResetEvent mStopped = new ManualResetEvent(false);

        public GarbageCollection(int interval)
        {
            this.mInterval = interval;
        }

        public void GCWatch()
        {
            while (!mStop.WaitOne(mInterval))
            {
                GCFinalize();
            }
            mStopped.Set();
        }

        public void StopThread()
        {
            mStop.Set();
        }

        public void WaitForThreadToStop()
        {
            mStopped.WaitOne();
        }

        public void GCFinalize()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
