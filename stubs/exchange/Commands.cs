// Stands in for the Exchange management cmdlets: each command reads or changes the Store and
// returns its objects as property maps; a failure throws with the message Exchange would write.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ExchangeStandIn
{
    public static class Commands
    {
        public static List<Dictionary<string, object>> Invoke(string name, IDictionary<string, object> args, Store store = null)
        {
            store = store ?? new Store();
            string id = Arg(args, "Identity");
            switch (name.ToLowerInvariant())
            {
                case "get-exchangeserver": return Get(store, "server", id);
                case "get-mailboxdatabase": return Get(store, "database", id);
                case "get-rolegroup": return Get(store, "rolegroup", id);
                case "get-mailbox": return Get(store, "mailbox", id);
                case "new-rolegroup":
                    string group = Arg(args, "Name");
                    if (store.Find("rolegroup", group) != null) throw new InvalidOperationException("The role group \"" + group + "\" already exists.");
                    object roles = args.FirstOrDefault(a => a.Key.TrimStart('-').Equals("Roles", StringComparison.OrdinalIgnoreCase)).Value;
                    store.Add("rolegroup", group, "Roles", roles is IEnumerable && !(roles is string) ? string.Join(",", ((IEnumerable)roles).Cast<object>()) : Convert.ToString(roles),
                        "Description", Arg(args, "Description") ?? "");
                    Directory("add", "dn: cn=" + group + ",cn=Microsoft Exchange Security Groups," + DomainDn() + "\nobjectClass: group\ncn: " + group
                        + "\nsAMAccountName: " + group + "\ngroupType: -2147483640\n");
                    store.Save();
                    return Get(store, "rolegroup", group);
                case "new-managementroleassignment":
                    store.Add("roleassignment", Arg(args, "Role") + "-" + Arg(args, "User"), "Role", Arg(args, "Role"), "User", Arg(args, "User"));
                    store.Save();
                    return new List<Dictionary<string, object>>();
                case "set-adserversettings":
                    var settings = store.Find("setting", "ADServerSettings") ?? store.Add("setting", "ADServerSettings");
                    settings["ViewEntireForest"] = Arg(args, "ViewEntireForest");
                    store.Save();
                    return new List<Dictionary<string, object>>();
                case "enable-mailbox":
                    if (store.Find("mailbox", id) != null) throw new InvalidOperationException("The user \"" + id + "\" is already mailbox-enabled.");
                    var db = Arg(args, "Database") != null ? store.Find("database", Arg(args, "Database"))
                        : store.All("database").FirstOrDefault(d => d["Recovery"] != "True");
                    if (db == null) throw new InvalidOperationException("The database \"" + Arg(args, "Database") + "\" couldn't be found.");
                    var server = store.Find("server", db["Server"]);
                    string version = server["AdminDisplayVersion"].Split(' ')[1];
                    store.Add("mailbox", id, "Database", db["Name"], "PrimarySmtpAddress", Arg(args, "PrimarySmtpAddress"),
                        "ExchangeVersion", "0.20 (" + version + ")");
                    store.Save();
                    return Get(store, "mailbox", id);
                case "remove-mailbox":
                    Get(store, "mailbox", id);
                    store.Records.Remove(store.Find("mailbox", id));
                    store.Save();
                    return new List<Dictionary<string, object>>();
            }
            throw new InvalidOperationException("The term '" + name + "' is not recognized as the name of a cmdlet, function, script file, or operable program.");
        }

        static string Arg(IDictionary<string, object> args, string name)
        {
            var kv = args.FirstOrDefault(a => a.Key.TrimStart('-').Equals(name, StringComparison.OrdinalIgnoreCase));
            return kv.Key == null ? null : Convert.ToString(kv.Value);
        }

        static List<Dictionary<string, object>> Get(Store store, string kind, string id)
        {
            var found = store.All(kind).Where(r => id == null || string.Equals(r["Name"], id, StringComparison.OrdinalIgnoreCase)).ToList();
            if (id != null && found.Count == 0)
                throw new InvalidOperationException("The operation couldn't be performed because object '" + id + "' couldn't be found on the domain controller.");
            return found.Select(r => r.Where(kv => kv.Key != "Kind").ToDictionary(kv => kv.Key,
                kv => kv.Value == "True" || kv.Value == "False" ? (object)(kv.Value == "True") : kv.Value)).ToList();
        }

        static string DomainDn()
        {
            string uri = Environment.GetEnvironmentVariable("USERCONFIG_LDAP") ?? "";
            return uri.Substring(uri.LastIndexOf('/') + 1);
        }

        // Role groups are directory groups: with a directory configured ($USERCONFIG_LDAP and its
        // bind user), the group is written there too, with ldapadd from ldap-utils.
        static void Directory(string tool, string ldif)
        {
            string uri = Environment.GetEnvironmentVariable("USERCONFIG_LDAP");
            if (string.IsNullOrEmpty(uri)) return;
            var p = Process.Start(new ProcessStartInfo("ldap" + tool, string.Format("-x -H {0} -D \"{1}\" -w \"{2}\"",
                uri.Substring(0, uri.LastIndexOf('/')).Replace("LDAP://", "ldap://"), Environment.GetEnvironmentVariable("USERCONFIG_LDAP_USER"),
                Environment.GetEnvironmentVariable("USERCONFIG_LDAP_PASSWORD"))) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true, RedirectStandardOutput = true });
            p.StandardInput.Write(ldif);
            p.StandardInput.Close();
            string err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            // 68: the group is already in the directory, and the role group takes it over.
            if (p.ExitCode != 0 && p.ExitCode != 68) throw new InvalidOperationException("Active Directory operation failed: " + err.Trim());
        }
    }
}
