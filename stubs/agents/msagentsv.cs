// Stand-in for msagentsv, the Exchange backup agent: backs up the databases named on the command
// line ("APPLICATIONS:\Microsoft Exchange <version>[\<database>]", or lines of the -I file; a
// name without a database stands for all). A database is the folder Mailbox/<database> under
// Exchange's install path (registry: SOFTWARE\Microsoft\ExchangeServer\v*\Setup, MsiInstallPath);
// each becomes a save set in the catalog with a save time of its own; the run's first save time,
// before theirs, is the backup's id (its generation). Progress and the outcome go to the -W
// status pipe (STEP, META_ATTRS, EXIT); a failed run's last line gives its reasons. Catalog keys
// added: app (msapp_pp, or msapp_bbb with NSR_BBB_TRANSPORT=Yes), gen, version, db, guid, dbfile,
// logdir, host, device, user, expiry, bookmark.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

static partial class Tools
{
    const string ExchangePrefix = "APPLICATIONS:\\Microsoft Exchange ";

    static int msagentsv(string[] args)
    {
        var a = new NsrArgs(args, Console.In);
        string client = a.Get('c'), mailbox = ExchangeMailboxFolder();
        string app = Option(a, "NSR_BBB_TRANSPORT").Equals("yes", StringComparison.OrdinalIgnoreCase) ? "msapp_bbb" : "msapp_pp";
        if (a.Get('I') != null)
            a.Names.AddRange(File.ReadAllLines(a.Get('I')).Where(l => l.Trim().Length > 0));
        var excluded = Option(a, "NSR_EXCLUDE_COMPONENTS").Split(',');
        var targets = new List<string[]>();
        foreach (string name in a.Names.Where(n => n.StartsWith(ExchangePrefix)))
        {
            string[] parts = name.Substring(ExchangePrefix.Length).TrimEnd('\\').Split(new[] { '\\' }, 2);
            if (parts.Length == 2)
                targets.Add(parts);
            else if (Directory.Exists(mailbox))
                targets.AddRange(Directory.GetDirectories(mailbox).Select(d => new[] { parts[0], Path.GetFileName(d) }));
        }
        targets.RemoveAll(t => excluded.Contains(t[1], StringComparer.OrdinalIgnoreCase));
        if (targets.Count == 0)
            throw new Exception("no databases to back up");

        long gen = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Catalog.Load()
            .Where(r => r.ContainsKey("app") && r["client"] == client).Select(r => long.Parse(r["time"]) + 1).DefaultIfEmpty(0).Max());
        long days;
        long expiry = gen + (long.TryParse((a.Get('y') ?? "").Trim('+', 'd'), out days) ? days * 86400 : 0);
        var reasons = new List<string>();
        var bookmarks = new List<string>();
        using (var pipe = new StatusPipe(a.Get('W'), "msagentsv"))
        {
            foreach (string[] target in targets)
            {
                string time = (gen + 1 + targets.IndexOf(target)).ToString();
                string name = ExchangePrefix + target[0] + "\\" + target[1], folder = Path.Combine(mailbox, target[1]);
                pipe.Send("<TYPE>", "STEP", "type", "SAVEUNIT", "job state", "starting", "saveset name", name);
                pipe.InProgress = new[] { "<TYPE>", "STEP", "type", "SAVEUNIT", "job state", "completed", "saveset name", name, "saveset id", time, "completion status", "failed" };
                if (!Directory.Exists(folder))
                {
                    reasons.Add("database " + target[1] + " not found in " + mailbox);
                    pipe.Send(pipe.InProgress);
                    continue;
                }
                string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
                string edb = files.FirstOrDefault(f => f.EndsWith(".edb", StringComparison.OrdinalIgnoreCase)) ?? folder;
                string guid = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(target[1].ToLowerInvariant()))).ToString();
                string bookmark = target[1] + "@" + time;
                bookmarks.Add(bookmark);
                Catalog.Add(new Dictionary<string, string> {
                    { "client", client }, { "name", name }, { "time", time }, { "gen", gen.ToString() }, { "level", a.Get('l') == "incr" ? "incr" : "full" },
                    { "app", app }, { "version", target[0] }, { "db", target[1] }, { "guid", guid }, { "dbfile", edb }, { "logdir", folder },
                    { "host", Option(a, "NSR_DFA_SI_DD_HOST") }, { "device", Option(a, "NSR_DFA_SI_DEVICE_PATH") },
                    { "user", Option(a, "NSR_DFA_SI_DD_USER") }, { "expiry", expiry.ToString() }, { "bookmark", bookmark } }, new[] { folder });
                pipe.Send("<TYPE>", "STEP", "type", "SAVEUNIT", "job state", "completed", "saveset name", name, "saveset id", time,
                    "file count", files.Length.ToString(), "data size", files.Sum(f => new FileInfo(f).Length).ToString(),
                    "completion status", "succeeded", "NSR_EXCHANGE_SOURCE_DB_GUID", guid, "files", edb);
                pipe.InProgress = null;
                Console.WriteLine("msagentsv: saved " + name + " (" + files.Length + " files)");
            }
            pipe.Send(new[] { "<TYPE>", "META_ATTRS" }.Concat(bookmarks.SelectMany(b => new[] { "RP_BOOKMARKS", b })).ToArray());
            if (bookmarks.Count > 0)
                pipe.Send("<TYPE>", "STEP", "type", "SAVEROOTINDEX", "job state", "completed", "saveset name", ExchangePrefix + targets[0][0],
                    "saveset id", gen.ToString(), "completion status", "succeeded");
            pipe.Send("<TYPE>", "EXIT", "completion status", reasons.Count == 0 ? "succeeded" : "failed", "retention time", expiry.ToString());
        }
        return reasons.Count == 0 ? 0 : ExitingWithFailure("msagentsv", string.Join("; ", reasons));
    }

    static string Option(NsrArgs a, string key)
    {
        return a.A.ContainsKey(key) ? a.A[key] : "";
    }

    static string ExchangeMailboxFolder()
    {
        using (RegistryKey exchange = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ExchangeServer"))
        {
            foreach (string version in exchange == null ? new string[0] : exchange.GetSubKeyNames())
                using (RegistryKey setup = exchange.OpenSubKey(version + @"\Setup"))
                    if (setup != null && setup.GetValue("MsiInstallPath") != null)
                        return Path.Combine(setup.GetValue("MsiInstallPath").ToString(), "Mailbox");
        }
        throw new Exception("Exchange is not installed");
    }
}
