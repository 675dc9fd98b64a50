/*
 * Event data for a node change, carrying the NodeStateChange action, a message string and an
 * arbitrary result object. All three are fixed at construction and exposed read-only.
 */
using System;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public class NodeChangeEventArgs : EventArgs
    {
        private PlugInConstants.NodeStateChange node_action;
        private String err_message;
        private Object result;

        public NodeChangeEventArgs(PlugInConstants.NodeStateChange action, String message,
                           Object obj)
        {
            node_action = action;
            err_message = message;
            result = obj;
        }

        public PlugInConstants.NodeStateChange action
        {
            get { return node_action; }
        }

        public String message
        {
            get { return err_message; }
        }

        public Object data
        {
            get { return result; }
        }
    }
}
