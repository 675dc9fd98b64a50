/*
 * Contract for getting and setting the selected DataNode and saving or restoring the UI selection.
 */
using RENRILIO.RalsaFen.MarshalUtility;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public interface ISelectionManager
    {
        DataNode getSelection();
        void setSelection(DataNode node);
        void saveUISelection();
        void restoreUISelection();

    }
}
