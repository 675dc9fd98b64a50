// Stand-in for ddbmsqlrc, the SQL Server restore agent: finds the save set of each name (client
// -c, save time -t or else the latest) in the catalog, on the PowerProtect DD System and device
// its -a NSR_DFA_SI_DD_HOST and NSR_DFA_SI_DEVICE_PATH name (as ddbmsqlsv records them), and
// reports the restore with its -a options (RENAME_TO, INSTANCE_TO, RELOCATE_TO, ...); SQL Server
// isn't here to receive the data.
using System;
using System.Collections.Generic;
using System.Linq;

static partial class Tools
{
    static int ddbmsqlrc(string[] args)
    {
        var names = new List<string>();
        var flags = SqlAgentArgs(args, names);
        var attrs = flags.ContainsKey('a') ? flags['a'] : new List<string>();
        string host = SqlAttr(attrs, "NSR_DFA_SI_DD_HOST"), device = SqlAttr(attrs, "NSR_DFA_SI_DEVICE_PATH");
        Func<Dictionary<string, string>, string, string> get = (r, key) => r.ContainsKey(key) ? r[key] : "";
        int failed = 0;
        foreach (string name in names)
        {
            var set = SqlSaveSets(flags, new List<string> { name }).Where(r => get(r, "host") == host && get(r, "device") == device).OrderBy(r => long.Parse(r["time"])).LastOrDefault();
            if (set == null)
            {
                Console.Error.WriteLine("ddbmsqlrc: no backup of " + name + " found on " + host + ":" + device);
                failed++;
                continue;
            }
            Console.WriteLine("ddbmsqlrc: restored " + name + " from save set " + set["ssid"] + " at " + set["time"]
                + (flags.ContainsKey('a') ? " with " + string.Join(" ", flags['a']) : "") + (flags.ContainsKey('S') ? ", " + flags['S'][0] : ""));
        }
        return failed == 0 && names.Count > 0 ? 0 : 1;
    }
}
