// Stands in for PowerShell 1/2's RunspaceInvoke, which PowerShell 7 dropped: runs script text in
// a runspace through the real PowerShell API. (.NET 10 only, as RunspaceConfiguration.cs.)
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    internal class RunspaceInvoke
    {
        private readonly Runspace runspace;

        public RunspaceInvoke(Runspace runspace)
        {
            this.runspace = runspace;
        }

        public Collection<PSObject> Invoke(string script)
        {
            using (PowerShell shell = PowerShell.Create())
            {
                shell.Runspace = runspace;
                return shell.AddScript(script).Invoke();
            }
        }
    }
}
