using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using ExchangeStandIn;
using RENRILIO;
using Xunit;

namespace Exchange.Tests
{
    // The Exchange shell library (012): its Exchange 2007 path through the snap-in stand-in over the
    // Exchange stand-in's store, and where its remote (2010 and later) path stops.
    public class ShellLibraryTests
    {
        static readonly string Server = Environment.MachineName, Files = Path.Combine(Host.Root, "rsg");

        static ShellLibraryTests()
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", Path.Combine(Host.Root, "exchange-store.tsv"));
            Directory.CreateDirectory(Files);
        }

        // A recovery storage group with one database recovering the seeded one; returns its identity.
        static string Rdb(string group)
        {
            string sg = MonadSupportv2.create_recovery_storage_group(group, Server, Files, Files);
            Assert.True(MonadSupportv2.create_database(sg, "RDB", "Mailbox Database 01", Path.Combine(Files, group + ".edb")));
            return sg + @"\RDB";
        }

        [Fact]
        public void CreateRecoveryGroupAndDatabaseOrReturnTheExistingGroup()
        {
            string db = Rdb("Create");
            Assert.Equal(Server + @"\Create\RDB", db);
            Assert.Equal(Server + @"\Create", MonadSupportv2.create_recovery_storage_group("Create", Server, "/other", "/other"));
            Assert.Equal(Path.Combine(Files, "Create.edb"), MonadSupportv2.get_database_debfilepath(db));
            Assert.True(MonadSupportv2.IsRSG(Server + @"\Create"));
            Assert.False(MonadSupportv2.create_database(Server + @"\Create", "RDB2", "No Such Database", "/x.edb"));
        }

        [Fact]
        public void MountNeedsTheRestoredFileThenDismounts()
        {
            string db = Rdb("Mount");
            Assert.Equal("The database could not be mounted.", MonadSupportv2.mount_recover_db(Server, "Mount", "RDB"));
            File.WriteAllText(Path.Combine(Files, "Mount.edb"), "pages");
            Assert.Null(MonadSupportv2.mount_recover_db(Server, "Mount", "RDB"));
            Assert.True(MonadSupportv2.Is_Mounted(db));
            Assert.Equal("", new MonadSupportv2().IsSGDBMounted("Mount", Server, "LAB\\admin", "pw", out bool mounted));
            Assert.True(mounted);
            Assert.Null(MonadSupportv2.dismount_recover_db(Server, "Mount", "RDB"));
            Assert.False(MonadSupportv2.Is_Mounted(Server, "Mount", "RDB"));
        }

        [Fact]
        public void ListsSeparateRecoveryGroupsFromBackupOnes()
        {
            string db = Rdb("List");
            var store = new Store();
            store.Add("storagegroup", "First Storage Group", "Server", Server, "Recovery", "False");
            store.Add("publicfolderdatabase", "Public Folder Database", "Server", Server);
            store.Save();
            Assert.Equal(new[] { db }, MonadSupportv2.get_storage_group_database("List"));
            Assert.Contains(Server + @"\List", MonadSupportv2.GetStorageGroupsForServer(Server));
            Assert.Equal(new[] { Server + @"\First Storage Group" }, new MonadSupportv2().GetStorageGroupsForBackup(Server));
            Assert.Equal(new[] { "Public Folder Database" }, MonadSupportv2.get_publicfolder_databaseList(Server));
            string log = null, system = null;
            Assert.True(MonadSupportv2.GetStorageGroupFolders(Server + @"\List", ref log, ref system));
            Assert.Equal(Files, log);
            Assert.False(new MonadSupportv2().isSGCircularLoggingEnabled(Server + @"\List"));
            // A recovery group's copies aren't checked: for recovery they read as suspended, for backup as healthy.
            Assert.True(new MonadSupportv2().CheckSGCopySuspended(Server + @"\List", true));
            Assert.False(new MonadSupportv2().CheckSGCopySuspended(Server + @"\List", false));
        }

        [Fact]
        public void DeleteRemovesOnlyRecoveryDatabasesAndEmptyRecoveryGroups()
        {
            string db = Rdb("Delete");
            Assert.False(MonadSupportv2.delete_database("Mailbox Database 01"));
            // A group still holding a database stays (the call reports only that the command ran).
            Assert.True(MonadSupportv2.delete_recovery_storage_group("Delete", Server));
            Assert.True(MonadSupportv2.IsRSG(Server + @"\Delete"));
            Assert.True(MonadSupportv2.delete_database(db));
            Assert.True(MonadSupportv2.delete_recovery_storage_group("Delete", Server));
            Assert.False(MonadSupportv2.IsRSG(Server + @"\Delete"));
            Assert.Empty(MonadSupportv2.get_storage_group_database("Delete"));
        }

        [Fact]
        public void OverwriteFlagIsSetOnTheDatabase()
        {
            Rdb("Overwrite");
            Assert.True(MonadSupportv2.SetOverwriteFlag(Server, "Overwrite", "RDB", true));
            Assert.Contains("AllowFileRestore=True", File.ReadAllText(Environment.GetEnvironmentVariable("EXCHANGE_STORE")));
        }

        [Fact]
        public void MailboxUserIsFoundByNameWithItsDatabase()
        {
            var store = new Store();
            store.Add("mailbox", "Alice Example", "Database", Server + @"\First Storage Group\Mailbox Database 01");
            store.Save();
            Assert.Equal("Mailbox Database 01", MonadSupportv2.GetDatabaseForMailBoxUser("Alice"));
            Assert.Null(MonadSupportv2.GetDatabaseForMailBoxUser("Nobody"));
        }

        [Fact]
        public void MailboxFolderIsCopiedFromTheMountedRecoveryDatabase()
        {
            string db = Rdb("Copy");
            var store = new Store();
            store.Add("mailbox", "Bob Example", "Database", "Mailbox Database 01");
            store.Save();
            Assert.False(MonadSupportv2.CopyRSGContents(db, "Bob Example", "Inbox", "Recovered", "Bob Example"));
            File.WriteAllText(Path.Combine(Files, "Copy.edb"), "pages");
            Assert.Null(MonadSupportv2.mount_recover_db(Server, "Copy", "RDB"));
            Assert.True(MonadSupportv2.CopyRSGContents(db, "Bob Example", "Inbox", "Recovered", "Bob Example"));
            Assert.Equal(@"Recovered\Inbox", new Store().Find("mailbox", "Bob Example")["Restored"]);
        }

        [Fact]
        public void RemoteShellStopsAtWSMan()
        {
            Exception e = Assert.ThrowsAny<Exception>(() => new RemotePowershellBase("LAB\\admin", "pw"));
            Assert.Equal("The PowerShell credential could not be created.", e.Message);
            Assert.Contains("requires WSMan", e.InnerException.Message);
        }

        // The version parsers, over a local shell with the Exchange stand-in set in place of the remote one.
        [Fact]
        public void ServerVersionsMapToExchangeReleases()
        {
            var shell = (Exchange2010ManagementShellv2Impl)RuntimeHelpers.GetUninitializedObject(typeof(Exchange2010ManagementShellv2Impl));
            InitialSessionState state = InitialSessionState.CreateDefault();
            state.ImportPSModule(Path.Combine(AppContext.BaseDirectory, "Microsoft.Exchange.Management.PowerShell.Admin.psm1"));
            Runspace runspace = RunspaceFactory.CreateRunspace(state);
            runspace.Open();
            Action<string, object> set = (name, value) => typeof(RemotePowershellBase).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shell, value);
            set("_remoteRunspace", runspace);
            set("_powershell", PowerShell.Create(runspace));
            set("_commandOutput", new StringBuilder());
            var store = new Store();
            foreach (var v in new[] { "14.3 (Build 123.4)", "15.0 (Build 1497.2)", "15.1 (Build 2507.6)", "15.2 (Build 1544.4)", "16.0 (Build 1.0)" })
                store.Add("server", "V" + v.Substring(0, 4), "AdminDisplayVersion", "Version " + v);
            store.Save();
            Assert.Equal(new[] { 1, 2, 3, 4, 0, 0 }, new[] { "V14.3", "V15.0", "V15.1", "V15.2", "V16.0", "" }.Select(shell.GetExchangeVersionEnum));
            Assert.Equal("15.1.2507.6", shell.GetFullExchangeVersion("V15.1"));
        }
    }
}
