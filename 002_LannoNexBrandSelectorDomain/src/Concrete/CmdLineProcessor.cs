/*
 * Builds the arguments to forward to an installer from this process's command line.
 */
using LannoNex.BrandSelector.Domain.Abstract;

namespace LannoNex.BrandSelector.Domain.Concrete
{
    public class CmdLineProcessor
    {
        private ICmdLineProvider cmdLineProvider;

        public CmdLineProcessor(ICmdLineProvider cmdLineProvider)
        {
            this.cmdLineProvider = cmdLineProvider;
        }

        public string GetCmdLineToPassToInstaller()
        {
            string exeName = cmdLineProvider.GetExeName();
            // Every occurrence of the exe name is removed, then leading quotes, then whitespace:
            // "C:\a\setup.exe" /q becomes /q.
            return cmdLineProvider.GetFullCommandLine()
                                  .Replace(exeName, "")
                                  .TrimStart("\"\"".ToCharArray())
                                  .Trim();
        }
    }
}
