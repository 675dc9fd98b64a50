/*
 * Reads the full command line and the first parsed argument, the program name, from
 * System.Environment.
 */
using LannoNex.BrandSelector.Domain.Abstract;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class EnvironmentCmdLineProvider : ICmdLineProvider
    {
        public string GetExeName()
        {
            return System.Environment.GetCommandLineArgs()[0];
        }

        public string GetFullCommandLine()
        {
            return System.Environment.CommandLine;
        }
    }
}
