// msagentrc for the SQL Server add-in app (003), beside the Exchange restore in msagentrc.cs: an
// input line "-t <save time> [-A KEY=value]... MSSQL[$<instance>]:/<db>" names a snapshot backup
// of client -c in the backup catalog (the records msagentadmin lists, catalog key snapshotset).
// SQL Server isn't here to take the data, so the restore is reported with its -A options
// (the command line's, e.g. RESTORE_DEVICE_POOL, then the line's, e.g. RENAME_TO, RELOCATE_TO);
// NSR_RESTORE_TYPE=live_mount reports the live mount of the database under its RENAME_TO name
// (else its own), the data manager and timeout among those options (DM_HOST, DM_MOUNT_TIMEOUT).
using System;
using System.Collections.Generic;
using System.Linq;

static partial class Tools
{
    static bool MsagentrcSql(NsrArgs a, NsrArgs set, string time, string path, List<Dictionary<string, string>> records)
    {
        string app = path.Substring(0, path.IndexOf(':')), db = path.Substring(path.IndexOf(':') + 1).TrimStart('/');
        string instance = app.Contains("$") ? app.Substring(app.IndexOf('$') + 1) : "MSSQLSERVER";
        var r = records.LastOrDefault(x => x.ContainsKey("snapshotset") && x.ContainsKey("app") && x["app"] == "mssql"
            && string.Equals(x["client"], a.Get('c'), StringComparison.OrdinalIgnoreCase) && x["instance"] == instance && x["db"] == db
            && (time == null || x["time"] == time));
        if (r == null)
        {
            Console.Error.WriteLine("msagentrc: no snapshot backup of " + path + (time == null ? "" : " at " + time) + " for " + a.Get('c'));
            return false;
        }
        string action = Option(a, "NSR_RESTORE_TYPE") != "live_mount" ? "restored " + path
            : "live mounted " + path + " as " + (set.A.ContainsKey("RENAME_TO") ? set.A["RENAME_TO"] : db);
        Console.WriteLine("msagentrc: " + action + " from snapshot set " + r["snapshotset"] + " of " + r["time"]
            + string.Concat(a.A.Concat(set.A).Select(o => " " + o.Key + "=" + o.Value)));
        return true;
    }
}
