using System.Drawing;
using System.Resources;

namespace ObsaVo
{
    /// <summary>
    /// The captions and labels of the add-in's toolbar, menu and command (Resource1.resx), and the
    /// command's icon (BackupIcon.bmp).
    /// </summary>
    internal static class Resource1
    {
        private static readonly ResourceManager resourceMan = new ResourceManager("ObsaVo.Resource1", typeof(Resource1).Assembly);

        internal static string ToolbarCaption { get { return resourceMan.GetString("ToolbarCaption"); } }
        internal static string MainMenuCaption { get { return resourceMan.GetString("MainMenuCaption"); } }
        internal static string DDLabel { get { return resourceMan.GetString("DDLabel"); } }
        internal static string PPLabel { get { return resourceMan.GetString("PPLabel"); } }
        internal static string VMLabel { get { return resourceMan.GetString("VMLabel"); } }

        internal static Bitmap BackupIcon
        {
            get { return new Bitmap(typeof(Resource1).Assembly.GetManifestResourceStream("ObsaVo.BackupIcon.bmp")); }
        }
    }
}
