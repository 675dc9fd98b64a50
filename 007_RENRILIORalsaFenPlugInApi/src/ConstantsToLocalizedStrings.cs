/*
 * Turns plug-in constants into display text from the localized resources. GetTaskString maps
 * Backup and Recover to their resource strings and any other task value to the Unknown string, and
 * StartRecover returns the start-recover text.
 */
using RENRILIO.RalsaFen.PlugInUtility;
using RENRILIO.RalsaFen.PlugInApi.Properties;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public class ConstantsToLocalizedStrings
    {
        public static string	GetTaskString(PlugInConstants.Task task)
        {
            switch (task)
            {
                case PlugInConstants.Task.Backup:
                    return Resources.Backup;
                case PlugInConstants.Task.Recover:
                    return Resources.Recover;
                default:
                    return Resources.Unknown;
            }
        }
        public static string	StartRecover()
        {
            return Resources.Start_Recover;
        }
    }
}
