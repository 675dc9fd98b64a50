using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// Starts the data manager's loads: those the user started and those run in the background,
    /// each traced by its description; Reset forgets the ones still running.
    /// </summary>
    internal static class NWTask
    {
        private static readonly List<Task> running = new List<Task>();

        public static Task StartUITask(Action action, string description, CancellationToken token)
        {
            return Start(action, "UI task " + description, token);
        }

        public static Task StartBackgroundTask(Action action, string description, CancellationToken token)
        {
            return Start(action, "Background task " + description, token);
        }

        public static void Reset()
        {
            lock (running)
            {
                running.Clear();
            }
        }

        private static Task Start(Action action, string description, CancellationToken token)
        {
            Task task = Task.Factory.StartNew(() =>
            {
                Trace.WriteLine("Started " + description);
                action();
                Trace.WriteLine("Finished " + description);
            }, token);
            lock (running)
            {
                running.Add(task);
            }
            task.ContinueWith(t => { lock (running) { running.Remove(t); } });
            return task;
        }
    }
}
