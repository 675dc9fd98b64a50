/*
 * Reads, writes and deletes the DWORD value BREADCRUMB_DISCOVERY_STATUS under a subkey of
 * HKEY_LOCAL_MACHINE, whose path comes from the resources, and converts dates to Unix seconds. The
 * two query methods read the same value and differ only in which BreadCrumbDiscoveryStatus code
 * makes them return true. All four registry methods log through the given Logger, catch every
 * exception, and report failure as false, so callers never see a registry error. Program.Main
 * calls IsDiscoveryInProgress before it opens the main form.
 */
using Microsoft.Win32;
using System;

namespace BreadCrumbGenerator
{
    static class Helper
    {
        public static bool IsDiscoveryInProgress(Logger logger)
        {
            bool discovery_in_progress = false;
            try
            {
                logger.InfoMsg("Checking if breadcrumb discovery is in progress");
                // A missing subkey, a missing value, a value of 0, a value other than 1, or an
                // exception all give false here.
                string reg_key = Properties.Resources.Breadcrumb_Discovery_Status_Registry_Path;
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_key, false))
                {
                    if (key != null)
                    {
                        logger.InfoMsg("Registry subkey present:" + reg_key);
                        Object v = key.GetValue("BREADCRUMB_DISCOVERY_STATUS");
                        if (v == null)
                        {
                            discovery_in_progress = false;
                            logger.InfoMsg("Discovery has not yet started");
                            return discovery_in_progress;
                        }
                        // GetValue returns a boxed int for a DWORD value; a value of another
                        // registry kind makes this cast throw InvalidCastException, which the
                        // catch logs before returning false.
                        int regValueInt = (int)v;
                        if (regValueInt != 0)
                        {
                            // For example, a stored 2 logs "has completed" and returns false, and
                            // a stored 5 does the same.
                            if (regValueInt == (int)BreadCrumbDiscoveryStatus.DISCOVERYINPROGRESS)
                            {
                                logger.InfoMsg("Breadcrumb discovery is in Progress");
                                discovery_in_progress = true;
                            }
                            else
                            {
                                logger.InfoMsg("Breadcrumb discovery has completed");
                            }
                        }
                    }
                    else
                    {
                        logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + Properties.Resources.RegKeyNotPresent);
                        discovery_in_progress = false;
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
            }
            return discovery_in_progress;
        }
        /// <summary>
        /// Mirrors IsDiscoveryInProgress, but true only when the stored value equals
        /// DISCOVERYCOMPLETE (2); a stored 1, or any other nonzero value, logs "in progress" and
        /// returns false.
        /// </summary>
        public static bool IsDiscoveryCompleted(Logger logger)
        {
            bool discovery_complete = false;
            try
            {
                logger.InfoMsg("Checking if breadcrumb discovery is completed");
                string reg_key = Properties.Resources.Breadcrumb_Discovery_Status_Registry_Path;
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_key, false))
                {
                    if (key != null)
                    {
                        logger.InfoMsg("Registry subkey present:" + reg_key);
                        Object v = key.GetValue("BREADCRUMB_DISCOVERY_STATUS");
                        if (v == null)
                        {
                            discovery_complete = false;
                            logger.InfoMsg("Discovery has not yet started");
                            return discovery_complete;

                        }
                        int regValueInt = (int)v;
                        if (regValueInt != 0)
                        {
                            if (regValueInt == (int)BreadCrumbDiscoveryStatus.DISCOVERYCOMPLETE)
                            {
                                logger.InfoMsg("Breadcrumb discovery has completed");
                                discovery_complete = true;
                            }
                            else
                            {
                                logger.InfoMsg("Breadcrumb discovery is in progress");
                            }
                        }
                    }
                    else
                    {
                        logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + Properties.Resources.RegKeyNotPresent);
                        discovery_complete = false;
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
            }
            return discovery_complete;
        }
        /// <summary>
        /// Only updates an existing subkey: if the subkey is absent nothing is written and false is
        /// returned.
        /// </summary>
        public static bool setDiscoveryStatus(Logger logger, uint value)
        {
            bool upated = false;
            try
            {
                logger.InfoMsg("Checking if breadcrumb discovery is in progress");
                string reg_key = Properties.Resources.Breadcrumb_Discovery_Status_Registry_Path;
                // The key is opened read-only and serves only to confirm the subkey exists and to
                // supply its full name.
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_key, false))
                {
                    if (key != null)
                    {
                        logger.InfoMsg("Registry subkey present:" + reg_key);
                        // The write goes through the static Registry.SetValue, not the read-only
                        // handle. key.ToString() gives the full path starting with
                        // HKEY_LOCAL_MACHINE, which SetValue accepts.
                        Microsoft.Win32.Registry.SetValue(key.ToString(), "BREADCRUMB_DISCOVERY_STATUS", value, RegistryValueKind.DWord);
                        logger.InfoMsg(String.Format("Registry key is updated to: {0}", value));
                        upated = true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
            }
            return upated;
        }
        public static bool deleteDiscoveryStatus(Logger logger)
        {
            bool deleted = false;
            try
            {
                logger.InfoMsg("Checking if breadcrumb discovery is in progress");
                string reg_key = Properties.Resources.Breadcrumb_Discovery_Status_Registry_Path;
                // Opened writable because DeleteValue needs write access. If the subkey is
                // missing, key is null and the next line throws; the catch then logs it and
                // returns false.
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_key, true))
                {
                    // This overload throws ArgumentException when the value does not exist, so
                    // deleting an already-absent status returns false.
                    key.DeleteValue("BREADCRUMB_DISCOVERY_STATUS");
                    logger.InfoMsg("Registry value is deleted");
                    deleted = true;
                }
            }
            catch (Exception e)
            {
                logger.ErrorMsg(Properties.Resources.Error_Message_Caption + ":" + e.Message);
            }
            return deleted;
        }
        public static Int64 ConvertDateTimeToUnixTime(DateTime date_time)
        {
            DateTime unix_epoch_time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan span = date_time.Subtract(unix_epoch_time);
            // The cast truncates toward zero. For example, 1970-01-01 00:01:30.9 gives 90, and
            // dates before 1970 give negative values.
            Int64 unix_time = (Int64)(span.TotalSeconds);

            return unix_time;
        }
    }
}
