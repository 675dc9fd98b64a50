using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Exchange.Tests
{
    // One machine for all tests: Mono-layout registry, backup catalog, Exchange mailbox folders
    // and the agent stand-ins installed under the product's path, all in a temporary folder.
    static class Host
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "exchange-tests-" + Environment.ProcessId);
        public static readonly string Install = Path.Combine(Root, "ddbmss") + "/";
        public static readonly string Mailbox = Path.Combine(Root, "exchange", "Mailbox");
        public static readonly string Module = Path.Combine(AppContext.BaseDirectory, "BelneTro.dll");
        public const string Dd = "$dd = @{DataDomainHost='dd1'; DataDomainHostPath='/su1'; DataDomainUser='ddu'}; ";

        static Host()
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("BACKUP_CATALOG", Path.Combine(Root, "catalog", "catalog.tsv"));
            Environment.SetEnvironmentVariable("CRYPT32_KEY_FILE", Path.Combine(Root, "machine.key"));
            foreach (string db in new[] { "DB1", "DB2" })
            {
                Directory.CreateDirectory(Path.Combine(Mailbox, db));
                File.WriteAllText(Path.Combine(Mailbox, db, db + ".edb"), "pages of " + db);
                File.WriteAllText(Path.Combine(Mailbox, db, "E00.log"), "log of " + db);
            }
            string agents = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/agents/bin/Debug/net48"));
            Process.Start("sh", new[] { Path.Combine(agents, "install.sh"), Install, @"\bin\" }).WaitForExit();
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RENRILIO\DDBMSS").SetValue("Path", Install);
            RegistryKey setup = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\ExchangeServer\v15\Setup");
            setup.SetValue("MsiProductMajor", 15);
            setup.SetValue("MsiProductMinor", 1);
            setup.SetValue("MsiInstallPath", Path.GetDirectoryName(Mailbox));
        }

        // Runs a script with the module imported; a terminating error is thrown.
        public static Collection<PSObject> Run(string script)
        {
            return Run(script, out _);
        }

        public static Collection<PSObject> Run(string script, out PSDataStreams streams)
        {
            PowerShell ps = PowerShell.Create();
            ps.AddScript("$ErrorActionPreference = 'Stop'; Import-Module '" + Module + "'; " + Dd + script);
            streams = ps.Streams;
            return ps.Invoke();
        }

        public static string Fails(string script)
        {
            return Assert.ThrowsAny<Exception>(() => Run(script)).Message;
        }

        // A stand-in agent printing the given stdout lines, for the -ExeFileName parameter.
        public static string FakeAgent(string name, params string[] lines)
        {
            string output = Path.Combine(Root, name + ".out"), script = Path.Combine(Root, name);
            File.WriteAllLines(output, lines);
            File.WriteAllText(script, "#!/bin/sh\ncat >/dev/null\ncat '" + output + "'\n");
            Process.Start("chmod", new[] { "+x", script }).WaitForExit();
            return script;
        }

        public static string[] Catalog(string client)
        {
            string file = Environment.GetEnvironmentVariable("BACKUP_CATALOG");
            return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Contains("\tclient=" + client + "\t")).ToArray() : new string[0];
        }
    }
}
