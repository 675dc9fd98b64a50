// Stands in for an Exchange organization's configuration: servers, mailbox databases, role groups,
// mailboxes and session settings, kept in one tab-separated file, one record a line:
// <kind>\t<name>\t<key>=<value>\t... ($EXCHANGE_STORE, else ~/.exchange-standin/store.tsv).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ExchangeStandIn
{
    public class Store
    {
        public readonly List<Dictionary<string, string>> Records = new List<Dictionary<string, string>>();
        public readonly string Path;

        public Store(string path = null)
        {
            Path = path ?? Environment.GetEnvironmentVariable("EXCHANGE_STORE")
                ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".exchange-standin", "store.tsv");
            if (!File.Exists(Path))
            {
                Seed();
                return;
            }
            foreach (string line in File.ReadAllLines(Path).Where(l => l.Length > 0))
            {
                string[] f = line.Split('\t');
                var r = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["Kind"] = f[0], ["Name"] = f[1] };
                foreach (string kv in f.Skip(2)) r[kv.Substring(0, kv.IndexOf('='))] = kv.Substring(kv.IndexOf('=') + 1);
                Records.Add(r);
            }
        }

        // A new organization: this machine as its one Exchange 2016 server, with one database.
        void Seed()
        {
            string server = Environment.MachineName;
            Add("server", server, "AdminDisplayVersion", "Version 15.1 (Build 2507.6)", "IsClientAccessServer", "True",
                "DistinguishedName", "CN=" + server + ",CN=Servers,CN=Exchange Administrative Group (FYDIBOHF23SPDLT),CN=Administrative Groups,CN=First Organization,CN=Microsoft Exchange,CN=Services,CN=Configuration,DC=lab,DC=local");
            Add("database", "Mailbox Database 01", "Server", server, "Recovery", "False");
            Add("rolegroup", "Organization Management", "Roles", "Organization Management");
            Save();
        }

        public Dictionary<string, string> Add(string kind, string name, params string[] pairs)
        {
            var r = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["Kind"] = kind, ["Name"] = name };
            for (int i = 0; i < pairs.Length; i += 2) r[pairs[i]] = pairs[i + 1];
            Records.Add(r);
            return r;
        }

        public IEnumerable<Dictionary<string, string>> All(string kind)
        {
            return Records.Where(r => r["Kind"] == kind);
        }

        public Dictionary<string, string> Find(string kind, string name)
        {
            return All(kind).FirstOrDefault(r => string.Equals(r["Name"], name, StringComparison.OrdinalIgnoreCase));
        }

        public void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            File.WriteAllLines(Path, Records.Select(r => string.Join("\t",
                new[] { r["Kind"], r["Name"] }.Concat(r.Where(kv => kv.Key != "Kind" && kv.Key != "Name").Select(kv => kv.Key + "=" + kv.Value)))));
        }
    }
}
