using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// Runs the tasks queued to it on the thread pool, at most a given number at a time (one by default).
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        private readonly LinkedList<Task> tasks = new LinkedList<Task>();
        private readonly int maxDegreeOfParallelism;
        private int running = 0;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism = 1)
        {
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        protected override void QueueTask(Task task)
        {
            lock (tasks)
            {
                tasks.AddLast(task);
                if (running < maxDegreeOfParallelism)
                {
                    running++;
                    ThreadPool.UnsafeQueueUserWorkItem(_ => RunQueued(), null);
                }
            }
        }

        private void RunQueued()
        {
            while (true)
            {
                Task task;
                lock (tasks)
                {
                    if (tasks.Count == 0)
                    {
                        running--;
                        return;
                    }
                    task = tasks.First.Value;
                    tasks.RemoveFirst();
                }
                TryExecuteTask(task);
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (tasks)
            {
                return new List<Task>(tasks);
            }
        }
    }
}
