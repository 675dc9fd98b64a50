// Stand-in for msagentadmin, the agents' catalog tool. The first argument is the command, then
// "--name value" options (a name alone is a switch). Each command is a method of its own, so
// others can be added: list (Exchange backups of --client on --ddhost/--ddpath, --before/--after
// Unix times, --limit backups, --appid), delete (save times of backups or save sets from stdin
// up to a blank line),
// mounts and dismount (--bybackupid, --bypath, --byssid, comma lists; a mount the mount service
// made is ended by the service; a --bypath with no mount fails). list and delete print
// "1 KEY<TAB>value" lines; mounts and dismount print "KEY<TAB>value" records ended by a blank line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MountService.Common;

static partial class Tools
{
    static int msagentadmin(string[] args)
    {
        var o = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 1; i < args.Length; i++)
            if (args[i].StartsWith("--"))
                o[args[i].Substring(2)] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";
        switch (args.Length > 0 ? args[0] : "")
        {
            case "list": return o.ContainsKey("exchangeList") ? AdminList(o) : SqlAdminList(o);
            case "validate_mount": return SqlValidateMount(o, false);
            case "keep_mount_alive": return SqlValidateMount(o, true);
            case "delete": return AdminDelete(o);
            case "mounts": return AdminMounts(o, false);
            case "dismount": return AdminMounts(o, true);
        }
        Console.Error.WriteLine("msagentadmin: unknown command " + (args.Length > 0 ? args[0] : "(none)"));
        return 2;
    }

    static string Opt(Dictionary<string, string> o, string name)
    {
        return o.ContainsKey(name) ? o[name] : null;
    }

    static bool IsBbb(string app)
    {
        return app == "nmm_bbb" || app == "msapp_bbb" || app == "68";
    }

    // The Exchange save sets of --client on --ddhost/--ddpath (and of --appid), newest first.
    static List<Dictionary<string, string>> ExchangeSaveSets(List<Dictionary<string, string>> records, Dictionary<string, string> o)
    {
        string appid = Opt(o, "appid");
        return records.Where(r => r.ContainsKey("gen") && r.ContainsKey("app")
            && string.Equals(r["client"], Opt(o, "client"), StringComparison.OrdinalIgnoreCase)
            && r["host"] == Opt(o, "ddhost") && r["device"] == Opt(o, "ddpath")
            && (appid == null || (IsBbb(appid) ? IsBbb(r["app"]) : r["app"] == appid)))
            .OrderByDescending(r => long.Parse(r["gen"])).ToList();
    }

    // One backup: its top-level save set, then one save set a database.
    static void PrintBackup(List<Dictionary<string, string>> sets, bool removed)
    {
        var top = new Dictionary<string, string>(sets[0]);
        top["name"] = ExchangePrefix + top["version"];
        top["time"] = top["gen"];
        foreach (var r in new[] { top }.Concat(sets))
        {
            var lines = new List<string> { "VERSION\t" + r["name"], "VERSION_LEVEL\t" + r["level"], "VERSION_TIME\t" + r["time"],
                "VERSION_EXPIRY_TIME\t" + r["expiry"], "VERSION_BACKUP_ID\t" + r["app"] + ":" + r["time"] };
            if (r != top)
                lines.AddRange(new[] { "VERSION_DB_TIME\t" + r["time"], "VERSION_LOG_TIME\t" + r["time"], "VERSION_DATABASE_FILEPATH\t" + r["dbfile"],
                    "VERSION_LOGFILES_FILEPATH\t" + r["dbfile"], "VERSION_ATTRIBUTE\tNSR_EXCHANGE_SOURCE_DB_GUID\t" + r["guid"],
                    "VERSION_ATTRIBUTE\tRP_BOOKMARKS\t" + r["bookmark"] });
            lines.Add("VERSION_ATTRIBUTE\t*NSR_BACKUP_GENERATIONID\t" + r["gen"]);
            if (removed)
                lines.Add("VERSION_REMOVE_STATE\ttrue");
            lines.ForEach(l => Console.WriteLine("1 " + l));
        }
    }

    static int AdminList(Dictionary<string, string> o)
    {
        long before = Opt(o, "before") == null ? long.MaxValue : long.Parse(Opt(o, "before"));
        long after = Opt(o, "after") == null ? long.MinValue : long.Parse(Opt(o, "after"));
        var backups = ExchangeSaveSets(Catalog.Load(), o).Where(r => long.Parse(r["gen"]) < before && long.Parse(r["gen"]) > after)
            .GroupBy(r => r["gen"]).ToList();
        if (Opt(o, "limit") != null)
            backups = backups.Take(int.Parse(Opt(o, "limit"))).ToList();
        Console.WriteLine("1 CLIENT\t" + (backups.Count > 0 ? backups[0].First()["client"] : Opt(o, "client")));
        backups.ForEach(b => PrintBackup(b.ToList(), false));
        return 0;
    }

    static int AdminDelete(Dictionary<string, string> o)
    {
        var records = Catalog.Load();
        int failed = 0;
        string line;
        Console.WriteLine("1 CLIENT\t" + Opt(o, "client"));
        while ((line = Console.ReadLine()) != null && line.Trim().Length > 0)
        {
            var sets = ExchangeSaveSets(records, o).Where(r => r["time"] == line.Trim() || r["gen"] == line.Trim()).ToList();
            if (sets.Count == 0)
            {
                if (!o.ContainsKey("ignoreerrors"))
                    Console.WriteLine("1 ERROR\tno backup at " + line.Trim());
                failed++;
                continue;
            }
            PrintBackup(sets, true);
            sets.ForEach(r => Catalog.Delete(r["ssid"]));
        }
        return failed == 0 || o.ContainsKey("ignoreerrors") ? 0 : 1;
    }

    static int AdminMounts(Dictionary<string, string> o, bool dismount)
    {
        Func<string, string[]> list = name => Opt(o, name) == null ? null : Opt(o, name).Split(',');
        string[] ids = list("bybackupid"), paths = list("bypath"), snapshots = list("byssid");
        var records = Catalog.Load();
        var mounted = records.Where(r => r.ContainsKey("mount")
            && (ids == null || new[] { r["time"], r["gen"] }.Any(t => ids.Contains(t) || ids.Contains(r["app"] + ":" + t)))
            && (paths == null || paths.Contains(r["mount"])) && (snapshots == null || snapshots.Contains(r["snapshot"]))).ToList();
        if (dismount && paths == null && snapshots == null)
            throw new Exception("dismount needs --bypath or --byssid");
        var unmounted = (paths ?? new string[0]).Where(p => !mounted.Any(r => r["mount"] == p)).ToList();
        foreach (var r in mounted)
        {
            Console.WriteLine("MountPath\t" + r["mount"] + "\nSnapshotSetID\t" + r["snapshotset"] + "\nSnapshotID\t" + r["snapshot"]
                + "\nOriginalVolumeName\t" + r["logdir"] + "\nSaveTime\t" + r["app"] + ":" + r["time"] + "\nBookmark\t" + r["bookmark"] + "\n");
            if (dismount)
            {
                // The mount service's BBB plug-in notes its folder's name as the snapshot; such a
                // mount is ended by the service, as its client MountCl does, with the other save
                // sets of that mount.
                if (r["snapshot"] == Path.GetFileName(r["mount"]))
                    ServiceDisMount(r["mount"]);
                if (Directory.Exists(r["mount"]))
                    Directory.Delete(r["mount"], true);
                r.Remove("mount");
                r.Remove("snapshot");
                r.Remove("snapshotset");
            }
        }
        if (dismount)
            Catalog.Save(records);
        return dismount && unmounted.Count > 0 ? ExitingWithFailure("msagentadmin", "no mount at " + string.Join(", ", unmounted)) : 0;
    }

    static void ServiceDisMount(string folder)
    {
        var helper = new MountClientHelper("BBB");
        MountPoints mounts;
        if (!helper.GetComObject())
            throw new Exception(helper.GetLastErrorMessage());
        if (helper.GetAllMountPoints(out mounts) && mounts != null)
            foreach (MountInfo m in mounts.MountInfoList.Where(m => m.BackupInfoList.Any(b => b.MountPath == folder)))
                if (!helper.DisMount(m.Name))
                    throw new Exception(helper.GetLastErrorMessage());
        helper.ReleaseComObject(true);
    }
}
