// msagentadmin's commands for the SQL Server add-in app (003), beside the Exchange ones in
// msagentadmin.cs. list without --exchangeList prints the SQL Server backups (app mssql*) of
// --client on --ddhost/--ddpath, newest first (--before/--after Unix times, --limit backups), as
// "1 KEY<TAB>value" lines: VERSION (the save set name), VERSION_TIME and, from the optional
// catalog keys, VERSION_ATTRIBUTE NSR_SNAPSHOT_SESSIONID (snapshotset), VERSION_SNAPSHOT_TYPES
// (snapshottypes, comma list), VERSION_VOLUME (volumes: "id|name|mount path|..." ;-separated),
// VERSION_DATABASE_FILEPATH / VERSION_LOGFILES_FILEPATH (dbfiles, logfiles: ;-separated),
// VERSION_SAVESET (aagsaveset) and VERSION_ATTRIBUTE NSR_SQL_AG_NAME (agname). validate_mount
// checks that the lockbox (--lockbox <dir>/lockbox.tsv, as the libfspluginbrowse stand-in keeps
// it) holds --dmuser on --dmhost; keep_mount_alive checks the same, then stays for --mountperiod
// minutes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

static partial class Tools
{
    static int SqlAdminList(Dictionary<string, string> o)
    {
        long before = Opt(o, "before") == null ? long.MaxValue : long.Parse(Opt(o, "before"));
        long after = Opt(o, "after") == null ? long.MinValue : long.Parse(Opt(o, "after"));
        var sets = Catalog.Load().Where(r => r.ContainsKey("app") && r["app"].StartsWith("mssql")
            && string.Equals(r["client"], Opt(o, "client"), StringComparison.OrdinalIgnoreCase)
            && r.ContainsKey("host") && r["host"] == Opt(o, "ddhost") && r.ContainsKey("device") && r["device"] == Opt(o, "ddpath")
            && long.Parse(r["time"]) < before && long.Parse(r["time"]) > after)
            .OrderByDescending(r => long.Parse(r["time"])).ToList();
        if (Opt(o, "limit") != null)
            sets = sets.Take(int.Parse(Opt(o, "limit"))).ToList();
        Func<Dictionary<string, string>, string, string[]> list = (r, key) => r.ContainsKey(key) && r[key].Length > 0 ? r[key].Split(';') : new string[0];
        foreach (var r in sets)
        {
            var lines = new List<string> { "VERSION\t" + r["name"], "VERSION_TIME\t" + r["time"] };
            if (r.ContainsKey("snapshotset"))
                lines.Add("VERSION_ATTRIBUTE\tNSR_SNAPSHOT_SESSIONID\t" + r["snapshotset"]);
            if (r.ContainsKey("snapshottypes"))
                lines.Add("VERSION_SNAPSHOT_TYPES\t" + r["snapshottypes"].Replace(',', '\t'));
            lines.AddRange(list(r, "volumes").Select(v => "VERSION_VOLUME\t" + v.Replace('|', '\t')));
            lines.AddRange(list(r, "dbfiles").Select(f => "VERSION_DATABASE_FILEPATH\t" + f));
            lines.AddRange(list(r, "logfiles").Select(f => "VERSION_LOGFILES_FILEPATH\t" + f));
            if (r.ContainsKey("aagsaveset"))
                lines.Add("VERSION_SAVESET\t" + r["aagsaveset"]);
            if (r.ContainsKey("agname"))
                lines.Add("VERSION_ATTRIBUTE\tNSR_SQL_AG_NAME\t" + r["agname"]);
            lines.ForEach(l => Console.WriteLine("1 " + l));
        }
        return 0;
    }

    static int SqlValidateMount(Dictionary<string, string> o, bool keepAlive)
    {
        string user = Opt(o, "dmuser"), dir = Opt(o, "lockbox");
        if (user != null)
        {
            string file = Path.Combine(dir ?? "", "lockbox.tsv");
            bool known = File.Exists(file) && File.ReadAllLines(file).Select(l => l.Split('\t'))
                .Any(f => f.Length > 2 && f[0] == "ecdm" && string.Equals(f[1], Opt(o, "dmhost"), StringComparison.OrdinalIgnoreCase) && f[2] == user);
            if (!known)
            {
                Console.Error.WriteLine("msagentadmin: the lockbox holds no password of " + user + " on " + Opt(o, "dmhost"));
                return 1;
            }
        }
        Console.WriteLine("msagentadmin: " + Opt(o, "dmhost") + ":" + Opt(o, "dmport") + " accepts the mount");
        if (keepAlive)
            Thread.Sleep(TimeSpan.FromMinutes(int.Parse(Opt(o, "mountperiod") ?? "0")));
        return 0;
    }
}
