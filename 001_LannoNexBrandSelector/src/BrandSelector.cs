using LannoNex.BrandSelector.Domain.Abstract;
using LannoNex.BrandSelector.Domain.Concrete;
using System;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace LannoNex.BrandSelector
{
    class BrandSelector
    {
        private enum LocationProviderType
        {
            GeoId,
            CodePage,
            Language,
            UserLcid,
            Fake
        }

        static ICurrentLocationProvider locationProvider;
        static IBrandForLocationSelector brandSelector;
        //Holds a dictionary of (brand number => installer) pairs, read from a config section (which normally resides in the config file BrandSelector.exe.config)
        static Dictionary<string, string> installers;
        //Holds a dictionary of (brand number => location) pairs, read from a config section (which normally resides in the config file BrandSelector.exe.config)
        static Dictionary<int, string> brandToLocationRouting;

        static ICmdLineProvider cmdLineProvider = new EnvironmentCmdLineProvider();

        /// <summary>
        /// The main method which is called first by Windows.
        /// 
        /// It uses the appropriate BrandSelector subsystem (defined in the app.config file) in order to run the correct installer
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                SetLocationProviderBasedOnConfig();

                // The location provider has to be chosen first, because the selector is built
                // around it.
                brandSelector = new BrandForLocationSelector(locationProvider);
                InitializeInstallerConfiguration();
                Environment.ExitCode = RunAppropriateInstallerAndGetExitCode();
            }
            catch (Exception ex)
            {
                // Any failure in setup or in running the installer ends here; Environment.ExitCode
                // is then set to 1 and the process exits with 1. Only the message is kept, and it
                // overwrites setup.log in the working directory.
                Environment.ExitCode = 1;
                File.WriteAllText("setup.log", ex.Message);
            }
        }

        #region private methods
        private static int RunAppropriateInstallerAndGetExitCode()
        {
            InstallerRunner installerRunner = new InstallerRunner(installers, brandToLocationRouting, brandSelector, cmdLineProvider);
            int exitCode = installerRunner.RunAppropriateInstallerAndGetExitCode();

            // The file is written before returning, so it is already on disk when Main sets the
            // exit code.
            WriteExitCodeToFileIfPossible(exitCode);

            return exitCode;
        }

        private static void WriteExitCodeToFileIfPossible(int exitCode)
        {
            string fileNameToWriteExitCodeTo = GetExitCodeFileNameFromConfig();

            // A missing or empty "exitCodeFile" setting means no file. Otherwise the name is
            // joined to the temp folder, e.g. "rc.txt" gives %TEMP%\rc.txt holding the code as
            // text, such as "2".
            if (fileNameToWriteExitCodeTo != null && !fileNameToWriteExitCodeTo.Equals(String.Empty))
            {
                File.WriteAllText(Path.Combine(Path.GetTempPath(),fileNameToWriteExitCodeTo), exitCode.ToString());
            }
        }

        private static string GetExitCodeFileNameFromConfig()
        {
            string fileNameToWriteExitCodeTo = string.Empty;
            // A failed settings read leaves the empty string, so no exit code file is written.
            try
            {
                fileNameToWriteExitCodeTo = ConfigurationManager.AppSettings["exitCodeFile"];
            }
            catch
            {
            }

            return fileNameToWriteExitCodeTo;
        }

        private static void GetInstallersFromConfig()
        {
            // If the section is absent or not a Hashtable, a null is passed on and reading its
            // Count throws, which Main catches.
            installers = HashtableToDictionary<string, string>(ConfigurationManager.GetSection("Installers") as Hashtable);
        }

        private static void GetBrandToLocationRoutingFromConfig()
        {
            brandToLocationRouting = HashtableToDictionary<int, string>(ConfigurationManager.GetSection("BrandToLocationRouting") as Hashtable);
        }

        private static LocationProviderType GetLocationProviderTypeFromConfig()
        {
            LocationProviderType locationProviderType = LocationProviderType.GeoId; 
            try
            {
                // An unknown, missing or differently cased "loactionProvider" value makes
                // Enum.Parse throw, so the GeoId default stays in effect.
                locationProviderType = (LocationProviderType)Enum.Parse(typeof(LocationProviderType), ConfigurationManager.AppSettings["loactionProvider"]);
            }
            catch
            {
            }

            return locationProviderType;
        }

        private static void SetLocationProviderBasedOnConfig()
        {
            LocationProviderType locationProviderType = GetLocationProviderTypeFromConfig();

            switch (locationProviderType)
            {
                case LocationProviderType.GeoId:
                    locationProvider = new CurentUserGeoIdProvider();
                    break;

                case LocationProviderType.CodePage:
                    locationProvider = new CodePageProvider();
                    break;

                case LocationProviderType.Language:
                    locationProvider = new LanguageProvider();
                    break;

                case LocationProviderType.UserLcid:
                    locationProvider = new CurrentUserLcidProvider();
                    break;

                case LocationProviderType.Fake:
                    locationProvider = new FakeLocationProvider();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// CopyS (in the true sense) key/values from the hashtable argument into a new dictionary. 
        /// Also casts the key/values into the types <K,V> supplied to the method
        /// </summary>
        private static Dictionary<K, V> HashtableToDictionary<K, V>(Hashtable hashtable)
        {
            Dictionary<K, V> newDictionary = new Dictionary<K, V>(hashtable.Count);
            foreach (DictionaryEntry keyValue in hashtable)
            {
                // Convert.ChangeType turns config strings into the target types, e.g. key "3"
                // becomes int 3 for the routing map. A non-numeric key throws, and two keys that
                // convert to the same value (such as "3" and "03") make Add throw.
                newDictionary.Add((K)Convert.ChangeType(keyValue.Key, typeof(K)), (V)Convert.ChangeType(keyValue.Value, typeof(V)));
            }

            return newDictionary;
        }

        private static void InitializeInstallerConfiguration()
        {
            // Both maps come from the config file and are read before any installer runs.
            GetInstallersFromConfig();
            GetBrandToLocationRoutingFromConfig();
        }
        #endregion
    }
}
