using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

// One scratch install for the whole run: a private Mono registry and backup catalog, the agent
// stand-in installed under <Dir>/bin, named as the install path in the registry.
static class TestHost
{
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "sqltools-" + Guid.NewGuid().ToString("N"));
    public static readonly string CatalogFile = Path.Combine(Dir, "catalog.tsv");

    static TestHost()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
        Environment.SetEnvironmentVariable("BACKUP_CATALOG", CatalogFile);
        Process.Start("sh", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.sh") + " " + Path.Combine(Dir, "bin")).WaitForExit();
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\DDBMSS", "Path", Dir);
    }

    // Waits up to 10 s for the file to hold the text (agents outlive the procedures that start them).
    public static string WaitFor(string file, string text, bool present = true)
    {
        string content = "";
        for (int i = 0; i < 100; i++, Thread.Sleep(100))
            if (File.Exists(file) && (content = File.ReadAllText(file)).Contains(text) == present)
                break;
        return content;
    }
}
