// Stand-in for ddbmsqlsv, the SQL Server backup agent: each save set named on the command line
// ("MSSQL:<db>" or "MSSQL$<instance>:<db>") becomes a catalog record of client -c, level -l (full
// by default) with the -a KEY=value attributes; SQL Server isn't here, so no data is read.
// Catalog keys added: app (mssql), instance, db, host, device, user, attrs (the -a list).
using System;
using System.Collections.Generic;
using System.Linq;

static partial class Tools
{
    static int ddbmsqlsv(string[] args)
    {
        var names = new List<string>();
        var flags = SqlAgentArgs(args, names);
        var attrs = flags.ContainsKey('a') ? flags['a'] : new List<string>();
        if (names.Count == 0 || !flags.ContainsKey('c'))
            throw new Exception("usage: ddbmsqlsv -c <client> [-l full|diff|incr] [-a KEY=value]... MSSQL[$instance]:<db>...");
        foreach (string name in names)
        {
            string app = name.Substring(0, Math.Max(0, name.IndexOf(':')));
            var record = Catalog.Add(new Dictionary<string, string> {
                { "client", flags['c'][0] }, { "name", name }, { "level", flags.ContainsKey('l') ? flags['l'][0] : "full" }, { "app", "mssql" },
                { "instance", app.Contains("$") ? app.Substring(app.IndexOf('$') + 1) : "MSSQLSERVER" }, { "db", name.Substring(name.IndexOf(':') + 1) },
                { "host", SqlAttr(attrs, "NSR_DFA_SI_DD_HOST") }, { "device", SqlAttr(attrs, "NSR_DFA_SI_DEVICE_PATH") },
                { "user", SqlAttr(attrs, "NSR_DFA_SI_DD_USER") }, { "attrs", string.Join(";", attrs) } }, null);
            Console.WriteLine("ddbmsqlsv: saved " + name + " of " + record["client"] + ", level " + record["level"] + ", save set " + record["ssid"] + " at " + record["time"]);
        }
        return 0;
    }

    // Splits "-X value" options (-Y, -q and -v take none) from the save set names.
    static Dictionary<char, List<string>> SqlAgentArgs(string[] args, List<string> names)
    {
        var flags = new Dictionary<char, List<string>>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].Length != 2 || args[i][0] != '-')
            {
                names.Add(args[i]);
                continue;
            }
            if (!flags.ContainsKey(args[i][1]))
                flags[args[i][1]] = new List<string>();
            flags[args[i][1]].Add("Yqv".IndexOf(args[i][1]) >= 0 || i + 1 == args.Length ? "" : args[++i]);
        }
        return flags;
    }

    static string SqlAttr(List<string> attrs, string key)
    {
        return attrs.Where(a => a.StartsWith(key + "=")).Select(a => a.Substring(key.Length + 1)).LastOrDefault() ?? "";
    }

    // The SQL save sets of client -c (and time -t when given) whose name is one of the names (an
    // index path "MSSQL:/db" names the save set "MSSQL:db").
    static List<Dictionary<string, string>> SqlSaveSets(Dictionary<char, List<string>> flags, List<string> names)
    {
        return Catalog.Load().Where(r => r.ContainsKey("app") && r["app"] == "mssql" && flags.ContainsKey('c') && r["client"] == flags['c'][0]
            && names.Select(n => n.Replace(":/", ":")).Contains(r["name"]) && (!flags.ContainsKey('t') || r["time"] == flags['t'][0])).ToList();
    }
}
