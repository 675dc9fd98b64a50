/*
 * Chooses an installer executable for the current location and runs it with this process's
 * arguments, returning the installer's exit code. The brand selector resolves a brand from the
 * routing table. That brand is then looked up in the installers dictionary to get the executable.
 * The command-line processor strips this program's own name from the arguments forwarded to the
 * installer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LannoNex.BrandSelector.Domain.Abstract;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class InstallerRunner
    {
        private Dictionary<string, string> installersConfiguration;
        private Dictionary<int, string> brandToLocationRouting;

        private IBrandForLocationSelector brandSelector;
        private CmdLineProcessor cmdLineProcessor;

        /// <summary>
        /// No argument is null-checked here, so a null dictionary or selector only surfaces when it
        /// is first used to resolve an installer.
        /// </summary>
        public InstallerRunner(Dictionary<string, string> installersConfiguration,
                               Dictionary<int, string> brandToLocationRouting,
                               IBrandForLocationSelector brandSelector,
                               ICmdLineProvider cmdLineProvider)
        {
            this.installersConfiguration = installersConfiguration;
            this.brandSelector = brandSelector;
            this.brandToLocationRouting = brandToLocationRouting;
            cmdLineProcessor = new CmdLineProcessor(cmdLineProvider);
        }

        /// <summary>
        /// Blocks until the started installer exits. Failures while resolving the installer or its
        /// arguments happen before the try block and propagate unchanged. Only failures in starting
        /// or waiting are rewrapped, with the command in the message.
        /// </summary>
        public int RunAppropriateInstallerAndGetExitCode()
        {
            int exitCode = 0;

            var installerToRun = GetInstallerToRun();
            var cmmdLine = cmdLineProcessor.GetCmdLineToPassToInstaller();

            try
            {
                var process = Process.Start(installerToRun, cmmdLine);
                process.WaitForExit();

                exitCode = process.ExitCode;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Error running the cmd: {0} {1}. Error: {2}", installerToRun, cmmdLine, ex.Message));
            }

            return exitCode;
        }

        public string GetInstallerToRun()
        {
            string installerToRun = String.Empty;
            // Get the Brand based on the trusted location
            var brandName = brandSelector.GetBrandForCurrentLocation(brandToLocationRouting);

            // Look up the configured installer exe name for the selected Brand
            if (installersConfiguration.ContainsKey(brandName))
            {
                installerToRun = installersConfiguration[brandName];
            }
            else
            {
                throw new ApplicationException(
                    string.Format("Cannot find installer configuration for the returned brand name: {0}.", brandName));
            }

            return installerToRun;
        }
    }
}
