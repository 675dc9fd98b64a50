/*
 * Decides maintenance mode only by whether a fixed-name marker file exists under a tmp folder,
 * which is found by climbing directories from the running assembly.
 */
using System;

namespace BelneTro
{
    /// <summary>
    /// Exchange Push Upgrade Helper Class.
    /// </summary>
    public class ExchangePushUpgrade
    {
        /// <summary>
        /// Checks whether maintances mode is enabled on datazone
        /// </summary>
        /// <returns>If maintances mode is enabled, return true.</returns>
        public Boolean CheckIsMaintancesModeEnabled()
        {
            string tmpDirPath = string.Empty;
            bool returnValWhenMaintancesEnabled = false;
            string assemblyLocationPath = null;

            assemblyLocationPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            if (assemblyLocationPath == null)
            {
                tmpDirPath = System.IO.Directory.GetCurrentDirectory();
            }
            else
            {
                // This step climbs one parent and the loop climbs two more, three in all. For an
                // assembly in C:\a\b\c\d the check is C:\a\tmp\ plus the marker name. The
                // current-directory branch climbs only the loop's two.
                tmpDirPath = System.IO.Path.GetDirectoryName(assemblyLocationPath);
            }

            for (int i = 0; i <= 1; i++)
            {
                tmpDirPath = System.IO.Path.GetDirectoryName(tmpDirPath);
            }

            // If climbing passes a drive root, GetDirectoryName returns null and the concatenation
            // then gives a path starting with \tmp.
            tmpDirPath += @"\tmp\6D0F012F_D689_4B8B_BE06_7EE9ED1CDE5E";

            if (System.IO.File.Exists(tmpDirPath))
            {
                returnValWhenMaintancesEnabled = true;
            }

            return returnValWhenMaintancesEnabled;
        }
    }
}
