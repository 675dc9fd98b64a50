// The local backup catalog that every stand-in shares (the agents here, and the C stand-ins in
// stubs/native read the same file). One save set a line: tab-separated key=value fields, always
// ssid, client, name, time (Unix seconds) and level, then what the tool that wrote it knows
// (app, db, instance, host, device, ...). The save set's data is the folder data/<ssid>/ beside
// the catalog file. The file is $BACKUP_CATALOG, else ~/.backup-catalog/catalog.tsv.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

class Catalog
{
    public static string FilePath
    {
        get
        {
            string path = Environment.GetEnvironmentVariable("BACKUP_CATALOG");
            return string.IsNullOrEmpty(path)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".backup-catalog", "catalog.tsv")
                : path;
        }
    }

    public static string DataFolder(string ssid)
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FilePath)), "data", ssid);
    }

    public static List<Dictionary<string, string>> Load()
    {
        var records = new List<Dictionary<string, string>>();
        if (!File.Exists(FilePath))
            return records;
        foreach (string line in File.ReadAllLines(FilePath))
        {
            if (line.Trim().Length == 0)
                continue;
            var record = new Dictionary<string, string>();
            foreach (string field in line.Split('\t'))
            {
                int eq = field.IndexOf('=');
                if (eq > 0)
                    record[field.Substring(0, eq)] = field.Substring(eq + 1);
            }
            records.Add(record);
        }
        return records;
    }

    public static void Save(IEnumerable<Dictionary<string, string>> records)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
        File.WriteAllLines(FilePath, records.Select(r => string.Join("\t", r.Select(kv => kv.Key + "=" + kv.Value.Replace('\t', ' ').Replace('\n', ' ')))));
    }

    // Adds a save set with a new ssid and the current time, copying the given files or folders
    // into its data folder; returns the record.
    public static Dictionary<string, string> Add(Dictionary<string, string> fields, IEnumerable<string> sources)
    {
        var records = Load();
        var record = new Dictionary<string, string>();
        record["ssid"] = (records.Select(r => long.Parse(r["ssid"])).DefaultIfEmpty(1000).Max() + 1).ToString();
        record["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        foreach (var kv in fields)
            record[kv.Key] = kv.Value;
        string data = DataFolder(record["ssid"]);
        // An interrupted run may have left part of its copy under the same new ssid.
        if (Directory.Exists(data))
            Directory.Delete(data, true);
        Directory.CreateDirectory(data);
        foreach (string source in sources ?? Enumerable.Empty<string>())
            CopyInto(source, data);
        records.Add(record);
        Save(records);
        return record;
    }

    public static bool Delete(string ssid)
    {
        var records = Load();
        int removed = records.RemoveAll(r => r["ssid"] == ssid);
        Save(records);
        if (Directory.Exists(DataFolder(ssid)))
            Directory.Delete(DataFolder(ssid), true);
        return removed > 0;
    }

    public static void CopyInto(string source, string folder)
    {
        string target = Path.Combine(folder, Path.GetFileName(source.TrimEnd('/')));
        if (File.Exists(source))
        {
            File.Copy(source, target, true);
        }
        else if (Directory.Exists(source))
        {
            Directory.CreateDirectory(target);
            foreach (string entry in Directory.GetFileSystemEntries(source))
                CopyInto(entry, target);
        }
    }
}
