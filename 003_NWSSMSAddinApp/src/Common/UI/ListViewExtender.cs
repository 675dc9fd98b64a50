using System.Drawing;
using System.Windows.Forms;

namespace NWSSMSAddinApp.Common.UI
{
    /// <summary>
    /// Attaches custom-drawn columns to a list view; the columns draw with its list view and font.
    /// </summary>
    public class ListViewExtender
    {
        public ListViewExtender(ListView listView)
        {
            ListView = listView;
        }

        public ListView ListView { get; private set; }

        public Font Font
        {
            get { return ListView.Font; }
        }
    }
}
