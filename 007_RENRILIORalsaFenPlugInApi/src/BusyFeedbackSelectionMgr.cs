namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// The selection of a busy feedback: none, and nothing to save or restore.
    /// </summary>
    public class BusyFeedbackSelectionMgr : ISelectionManager
    {
        public DataNode getSelection() { return null; }
        public void setSelection(DataNode node) { }
        public void saveUISelection() { }
        public void restoreUISelection() { }
    }
}
