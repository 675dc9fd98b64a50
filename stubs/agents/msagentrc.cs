// Stand-in for msagentrc, the Exchange restore agent. Each -I input line names a save set
// ("-t <app:save time>", its own or its backup's, or none for the latest backup, -A options, "APPLICATIONS:\Microsoft Exchange
// <version>[\<database>]\"); the client is -c, the PowerProtect DD System and device that hold
// the save set -A NSR_DFA_SI_DD_HOST and NSR_DFA_SI_DEVICE_PATH. NSR_RESTORE_TYPE=mount copies
// each save set's data to <catalog folder>/mounts/<ssid> and reports the mount on the -W status
// pipe (catalog keys mount, snapshot, snapshotset); any other restore type copies the data back
// into Exchange's Mailbox/<database> folder, or <NSR_EXCH_TARGET_DB_NAME> when given. SQL Server
// snapshot restores (MSSQL index paths): msagentrc_sql.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static partial class Tools
{
    static int msagentrc(string[] args)
    {
        var a = new NsrArgs(args, Console.In);
        bool mount = Option(a, "NSR_RESTORE_TYPE") == "mount";
        string snapshotSet = Guid.NewGuid().ToString(), host = Option(a, "NSR_DFA_SI_DD_HOST"), device = Option(a, "NSR_DFA_SI_DEVICE_PATH");
        var records = Catalog.Load();
        int failed = 0;
        var reasons = new List<string>();
        using (var pipe = new StatusPipe(a.Get('W'), "msagentrc"))
        {
            foreach (string line in a.Input)
            {
                var set = new NsrArgs(NsrArgs.Split(line));
                string id = set.Get('t'), path = (set.Names.FirstOrDefault() ?? a.Names.FirstOrDefault() ?? "").TrimEnd('\\');
                string time = id == null ? null : id.Substring(id.IndexOf(':') + 1);
                if (path.StartsWith("MSSQL"))
                {
                    failed += MsagentrcSql(a, set, time, path, records) ? 0 : 1;
                    continue;
                }
                string[] parts = path.StartsWith(ExchangePrefix) ? path.Substring(ExchangePrefix.Length).Split(new[] { '\\' }, 2) : new string[0];
                var matches = records.Where(r => r.ContainsKey("gen") && string.Equals(r["client"], a.Get('c'), StringComparison.OrdinalIgnoreCase)
                    && r["host"] == host && r["device"] == device
                    && (time == null || r["time"] == time || r["gen"] == time) && (parts.Length < 2 || string.Equals(r["db"], parts[1], StringComparison.OrdinalIgnoreCase))).ToList();
                if (time == null && matches.Count > 0)
                    matches = matches.Where(r => r["gen"] == matches.Max(m => long.Parse(m["gen"])).ToString()).ToList();
                if (matches.Count == 0)
                {
                    reasons.Add("no backup of " + path + (id == null ? "" : " at " + id) + " for " + a.Get('c') + " on " + host + ":" + device);
                    failed++;
                    continue;
                }
                foreach (var r in matches)
                {
                    string data = Path.Combine(Catalog.DataFolder(r["ssid"]), r["db"]);
                    if (mount)
                    {
                        if (!r.ContainsKey("mount"))
                        {
                            r["mount"] = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Catalog.FilePath)), "mounts", r["ssid"]);
                            r["snapshot"] = Guid.NewGuid().ToString();
                            r["snapshotset"] = snapshotSet;
                            Directory.CreateDirectory(r["mount"]);
                            Catalog.CopyInto(data, r["mount"]);
                        }
                        pipe.Send("SnapshotSetID", r["snapshotset"], "SnapshotID", r["snapshot"], "MountPath", r["mount"],
                            "OriginalVolumeName", r["logdir"], "SaveTime", r["app"] + ":" + r["time"], "Bookmark", r["bookmark"]);
                        Console.WriteLine("msagentrc: mounted " + r["name"] + " at " + r["mount"]);
                    }
                    else
                    {
                        string target = Path.Combine(ExchangeMailboxFolder(), set.A.ContainsKey("NSR_EXCH_TARGET_DB_NAME") ? set.A["NSR_EXCH_TARGET_DB_NAME"] : r["db"]);
                        Directory.CreateDirectory(target);
                        foreach (string entry in Directory.GetFileSystemEntries(data))
                            Catalog.CopyInto(entry, target);
                        Console.WriteLine("msagentrc: restored " + r["name"] + " of " + r["time"] + " to " + target);
                    }
                }
            }
            if (mount)
                Catalog.Save(records);
        }
        return failed == 0 && a.Input.Count > 0 ? 0 : reasons.Count > 0 ? ExitingWithFailure("msagentrc", string.Join("; ", reasons)) : 1;
    }
}
