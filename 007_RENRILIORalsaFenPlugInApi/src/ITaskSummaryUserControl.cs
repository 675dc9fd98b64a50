/*
 * Contract exposing a tool strip's text and the visibility and enabled state of an
 * advanced-recover button.
 */
using System.Windows.Forms;
using RENRILIO.RalsaFen.PlugInUtility;
using RENRILIO.RalsaFen.MarshalUtility;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public interface ITaskSummaryUserControl
    {
        string ToolStripText { get; set; }
        bool AdvancedRecoverButtonVisible { get; set; }
        bool AdvancedRecoverButtonEnable { get; set; }
    }
}
