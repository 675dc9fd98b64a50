using System;
using MountService;

namespace MountCl
{
    /// <summary>
    /// Receives the mount service's events and prints them.
    /// </summary>
    class MountEventSink : IMountEvent
    {
        public void OnMount(string name)
        {
            Console.WriteLine("Event: OnMount " + name);
        }

        public void OnDisMount(string name)
        {
            Console.WriteLine("Event: OnDisMount " + name);
        }

        public void OnShutdown()
        {
            Console.WriteLine("Event: OnShutdown");
        }
    }
}
