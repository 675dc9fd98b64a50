using System.Collections.Generic;
using System.IO;
using System.Linq;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;

namespace TeltaLia
{
    /// <summary>
    /// The file systems currently mounted at or below a path.
    /// </summary>
    public static class MountInformation
    {
        public static List<string> GetActiveMountsList(string path)
        {
            var root = new FilesystemPath(path);
            return DriveInfo.GetDrives().Select(d => d.Name).Where(name => new FilesystemPath(name).StartsWith(root)).ToList();
        }
    }
}
