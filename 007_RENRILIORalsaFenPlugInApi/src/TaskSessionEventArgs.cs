/*
 * Event data carrying a task state, a message string and an arbitrary result object, each set once
 * in the constructor and exposed only through read-only properties.
 */
using System;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public class TaskSessionEventArgs : System.EventArgs
    {
        public TaskSessionEventArgs(PlugInConstants.TaskState action, string message, object obj)
        {
            task_state = action;
            err_message = message;
            result = obj;
        }

        private string err_message;

        public PlugInConstants.TaskState action
        {
            get
            {
                return task_state;
            }
        }

        public string message
        {
            get
            {
                return err_message;
            }
        }

        /// <summary>
        /// Returns whatever object was passed as the constructor's third argument; receivers must
        /// cast it themselves.
        /// </summary>
        public object data
        {
            get
            {
                return result;
            }
        }

        private object result;
        private PlugInConstants.TaskState task_state;
    }
}
