// Stands in for PowerShell 1/2's RunspaceConfiguration, which PowerShell 7 dropped: a snap-in
// added is the module of that name beside this assembly, imported into the real InitialSessionState
// the runspace is made from. (.NET 10 only: the Mono stand-in's project around it compiles it empty.)
using System.Collections.Generic;
using System.IO;

namespace System.Management.Automation.Runspaces
{
    internal class RunspaceConfiguration
    {
        private readonly List<string> modules = new List<string>();

        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }

        public void AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            string module = Path.Combine(Path.GetDirectoryName(typeof(RunspaceConfiguration).Assembly.Location), name + ".psm1");
            if (!File.Exists(module))
                throw new PSArgumentException("The Windows PowerShell snap-in '" + name + "' is not installed on this computer.");
            modules.Add(module);
        }

        public static implicit operator InitialSessionState(RunspaceConfiguration configuration)
        {
            // Opened and run on the caller's thread, where PowerShell 1/2 loaded snap-ins: a caller
            // opening it from a static constructor would otherwise wait on its own resolve handler.
            InitialSessionState state = InitialSessionState.CreateDefault();
            state.ThreadOptions = PSThreadOptions.UseCurrentThread;
            state.ImportPSModule(configuration.modules.ToArray());
            return state;
        }
    }
}
