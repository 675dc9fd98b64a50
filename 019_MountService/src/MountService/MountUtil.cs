using System;
using System.Linq;
using MountService.Common;

namespace MountService
{
    /// <summary>
    /// Checks of the clients' input and queries across all plug-ins.
    /// </summary>
    public static class MountUtil
    {
        /// <summary>
        /// Timeouts of timed mounts, in ms: 0 means no timeout; others are kept within these bounds.
        /// </summary>
        public const uint MinTimeout = 10 * 1000;
        public const uint MaxTimeout = 24 * 60 * 60 * 1000;

        /// <summary>
        /// Finds "debug=N" in the options (e.g. "/debug=2/json/consoleOn").
        /// </summary>
        public static bool ParseOptionsForDebugLevel(string[] options, ref int debugLevel)
        {
            foreach (string option in options ?? new string[0])
            {
                int at = option.IndexOf("debug=", StringComparison.OrdinalIgnoreCase);
                if (at >= 0)
                {
                    string digits = new string(option.Substring(at + 6).TakeWhile(char.IsDigit).ToArray());
                    if (int.TryParse(digits, out debugLevel))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool ValidateInputParams(string client, string server, string name, string[] options, string passPhrases,
            string backupName, string backupTime, string backupLevel, string ssId, ref string errMessage)
        {
            return ValidateInputParams(client, server, name, options, passPhrases,
                new[] { backupName }, new[] { backupTime }, new[] { backupLevel }, new[] { ssId }, ref errMessage);
        }

        /// <summary>
        /// A mount needs a client, a name and at least one save set id, with one backup name, time
        /// and level for each.
        /// </summary>
        public static bool ValidateInputParams(string client, string server, string name, string[] options, string passPhrases,
            string[] backupNames, string[] backupTimes, string[] backupLevels, string[] ssIds, ref string errMessage)
        {
            if (String.IsNullOrEmpty(client))
            {
                errMessage = "Invalid client";
            }
            else if (String.IsNullOrEmpty(name))
            {
                errMessage = "Invalid name";
            }
            else if (ssIds == null || ssIds.Length == 0 || ssIds.Any(String.IsNullOrEmpty))
            {
                errMessage = "Invalid save set ids";
            }
            else if (backupNames == null || backupTimes == null || backupLevels == null ||
                backupNames.Length != ssIds.Length || backupTimes.Length != ssIds.Length || backupLevels.Length != ssIds.Length)
            {
                errMessage = "One backup name, time and level is needed for each save set id";
            }
            else
            {
                return true;
            }
            return false;
        }

        public static void SetValidTimeoutInMinMax(ref uint timeOut)
        {
            if (timeOut > 0)
            {
                timeOut = Math.Min(Math.Max(timeOut, MinTimeout), MaxTimeout);
            }
        }

        public static bool IsMount()
        {
            return PlugInManager.Instance.PlugIns.Any(p => p.IsMount());
        }

        /// <summary>
        /// Dismounts every plug-in that has mounts; false when any of them fails.
        /// </summary>
        public static bool DisMountAll()
        {
            bool retVal = true;
            foreach (IMountPlugin plugin in PlugInManager.Instance.PlugIns.Where(p => p.IsMount()))
            {
                retVal &= plugin.DisMountAll();
            }
            return retVal;
        }

        public static bool GetAllMountPoints(IMountPlugin plugin, out string mountPoints)
        {
            mountPoints = plugin.GetMountPoints().ToXml();
            return true;
        }

        public static bool GetAllMountPoints(out string mountPoints)
        {
            MountPoints all = new MountPoints();
            foreach (IMountPlugin plugin in PlugInManager.Instance.PlugIns)
            {
                all.MountInfoList.AddRange(plugin.GetMountPoints().MountInfoList);
            }
            mountPoints = all.ToXml();
            return true;
        }
    }
}
