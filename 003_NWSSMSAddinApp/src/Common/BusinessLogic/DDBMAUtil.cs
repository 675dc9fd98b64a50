using System.IO;
using Microsoft.Win32;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// Paths of the installed module: the lockbox lives in its config folder, the lockbox library
    /// in its bin folder. The install path is the Path value of HKLM\SOFTWARE\RENRILIO\DDBMSS.
    /// </summary>
    public static class DDBMAUtil
    {
        private const string APP_REG_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\DDBMSS";

        private static string InstallPath
        {
            get
            {
                string path = Registry.GetValue(APP_REG_PATH, "Path", null) as string;
                if (string.IsNullOrEmpty(path))
                {
                    throw new DirectoryNotFoundException(Properties.Resources.InstallPathNotFound);
                }
                return path;
            }
        }

        public static string GetLBPath()
        {
            return Path.Combine(InstallPath, Properties.Resources.ConfigFolderName);
        }

        public static string GetLBLibPath()
        {
            return Path.Combine(InstallPath, Properties.Resources.BinFolderName);
        }
    }
}
