namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Tells the host, through the session's task state, that a long job started and ended.
    /// </summary>
    public class BusyFeedbackHandler : NonThreadEventHandler
    {
        public BusyFeedbackHandler(TaskSession taskSession, ISelectionManager selectionManager)
            : base("Busy", null, 0, -1, taskSession, selectionManager)
        {
        }

        public void BroadcastBusy()
        {
            taskSession.SetTaskState(PlugInConstants.TaskState.running, null, Node);
        }

        public void BroadcastFinished(PlugInConstants.TaskState state)
        {
            taskSession.SetTaskState(state, null, Node);
        }
    }
}
