using System;
using System.Collections.Generic;

namespace MountService
{
    /// <summary>
    /// Tells every live Mount object, and so its clients, that the service is shutting down.
    /// Objects are held weakly, so a registered Mount can still be collected.
    /// </summary>
    public static class MountEventNotifier
    {
        private static readonly List<WeakReference> sSources = new List<WeakReference>();

        public static void Register(IMountEventSource source)
        {
            lock (sSources)
            {
                sSources.RemoveAll(w => !w.IsAlive);
                sSources.Add(new WeakReference(source));
            }
        }

        public static void SendShutdownEvent()
        {
            List<WeakReference> sources;
            lock (sSources)
            {
                sources = new List<WeakReference>(sSources);
            }
            foreach (WeakReference w in sources)
            {
                IMountEventSource source = w.Target as IMountEventSource;
                if (source != null)
                {
                    source.SendShutdownEvent();
                }
            }
        }
    }
}
