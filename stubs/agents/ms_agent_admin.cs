// Stand-in for ms_agent_admin.exe as the breadcrumb generator runs it, over the backup catalog:
//   generate_breadcrumb --apptype A --after T --lockbox L --output DIR --client C --ddhost H
//       --ddpath P --dduser U --ddmodel M
//     writes DIR/C/H_P.breadcrumb: the source's switches, then one line a save set of client C
//     (of app type A, where the record names one) taken at or after Unix time T. A client the
//     catalog does not hold is an error.
//   discover_breadcrumbs: writes the client, host and device of every save set, once each, to
//     breadcrumb_discovery.txt beside the catalog, then sets the discovery status DWORD under
//     HKLM\SYSTEM\CurrentControlSet\services\AgentBackupDiscovery to 2 (complete). It takes
//     5 seconds, as Mono keeps a registry change in memory for 3 seconds before writing it out,
//     so the caller's "in progress" mark reaches the disk first and does not overwrite this one.
//   list_discovered: prints that file.
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static partial class Tools
{
    static int ms_agent_admin(string[] args)
    {
        var opt = new Dictionary<string, string>();
        for (int i = 1; i + 1 < args.Length; i += 2)
            opt[args[i].TrimStart('-')] = args[i + 1];
        string discovered = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Catalog.FilePath)), "breadcrumb_discovery.txt");
        switch (args.Length > 0 ? args[0] : "")
        {
            case "generate_breadcrumb":
                var records = Catalog.Load().Where(r => r["client"].Equals(opt["client"], StringComparison.OrdinalIgnoreCase)).ToList();
                if (records.Count == 0)
                {
                    Console.Error.WriteLine("no backups of client " + opt["client"]);
                    return 1;
                }
                long after = long.Parse(opt["after"]);
                var lines = opt.Select(kv => kv.Key + "=" + kv.Value).ToList();
                lines.AddRange(records
                    .Where(r => long.Parse(r["time"]) >= after && (!r.ContainsKey("app") || r["app"].Equals(opt["apptype"], StringComparison.OrdinalIgnoreCase)))
                    .Select(r => string.Join("\t", r.Select(kv => kv.Key + "=" + kv.Value))));
                string folder = Path.Combine(opt["output"], opt["client"]);
                Directory.CreateDirectory(folder);
                File.WriteAllLines(Path.Combine(folder, (opt["ddhost"] + "_" + opt["ddpath"]).Replace('/', '_').Replace('\\', '_') + ".breadcrumb"), lines);
                return 0;
            case "discover_breadcrumbs":
                File.WriteAllLines(discovered, Catalog.Load()
                    .Select(r => string.Join("\t", new[] { "client", "host", "device" }.Select(k => r.ContainsKey(k) ? r[k] : "")))
                    .Distinct());
                System.Threading.Thread.Sleep(5000);
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\AgentBackupDiscovery", "BREADCRUMB_DISCOVERY_STATUS", 2, RegistryValueKind.DWord);
                return 0;
            case "list_discovered":
                Console.Write(File.ReadAllText(discovered));
                return 0;
        }
        Console.Error.WriteLine("usage: ms_agent_admin generate_breadcrumb|discover_breadcrumbs|list_discovered [--switch value]...");
        return 2;
    }
}
