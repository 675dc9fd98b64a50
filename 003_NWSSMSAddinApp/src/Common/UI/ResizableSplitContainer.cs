using System.Windows.Forms;

namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// A split container whose splitter the user drags to resize both panels.
    /// </summary>
    public class ResizableSplitContainer : SplitContainer
    {
    }
}
