/*
 * Finds the directory holding the product's binaries by reading an install path from a fixed key
 * under HKEY_LOCAL_MACHINE, with the value name taken from the resources.
 */
using System;

namespace RENRILIO.RalsaFen.PlugInUtility
{
    public static class NwRegistry
    {
        public static string GetNsrBinPath()
        {
            object v = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Legato\RalsaFen",
               Properties.Resources.Reg_Key_Path, null);
            // A missing key, a missing value or a non-string value all come through as null here,
            // and each is reported as not installed.
            if (String.IsNullOrEmpty(v as String))
            {
                throw new Exception(Properties.Resources.Ralsafen_Not_Installed);
            }
            string binPath = System.IO.Path.Combine(v as String, Properties.Resources.Reg_Key_Bin);
            // The result always ends in a separator, so a file name can be appended directly.
            binPath += System.IO.Path.DirectorySeparatorChar;
            return binPath;
        }
    }
}
