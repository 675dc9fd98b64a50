using System;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Runtime.InteropServices;
using BelneTro.BackupData;
using BelneTro.ImportData;
using BelneTro.MountData;
using Microsoft.Win32;
using Xunit;

namespace Exchange.Tests
{
    // One test a cmdlet, through the module as PowerShell loads it, over the agent stand-ins.
    public class CmdletTests
    {
        static ExchangeBackup Backup(string client, string databases = "DB1")
        {
            return (ExchangeBackup)Host.Run("Backup-Exchange -BlockBasedBackup -ClientName " + client + " -Identity " + databases + " @dd")[0].BaseObject;
        }

        static string Time(ExchangeBackup backup)
        {
            return backup.BackupID.Split(':')[1];
        }

        [Fact]
        public void BackupOfTwoDatabasesReturnsTheAgentsBackup()
        {
            ExchangeBackup backup = Backup("bk.lab", "DB1,DB2");
            string[] saved = Host.Catalog("bk.lab");
            Assert.Equal(2, saved.Length);
            Assert.All(saved, s => Assert.Contains("\tgen=" + Time(backup) + "\t", s));
            Assert.Equal(new[] { "DB1", "DB2" }, backup.BackupDatabases.Select(d => d.Identity).OrderBy(i => i));
            Assert.True(backup.Successful);
            Assert.Equal(2, backup.Bookmarks.Count);
            Assert.Equal("full", backup.Level);
            Assert.Equal("incr", ((ExchangeBackup)Host.Run("Backup-Exchange -BBB -Incremental -ClientName bk.lab -Identity DB1 @dd")[0].BaseObject).Level);
        }

        [Fact]
        public void GetListsBackupsFilteredByDateAndLimit()
        {
            string first = Time(Backup("ls.lab")), second = Time(Backup("ls.lab", "DB1,DB2"));
            Func<string, string[]> ids = filter => Host.Run("Get-ExchangeBackup -BlockBasedBackup -ClientName ls.lab @dd " + filter)
                .Select(o => ((ExchangeBackup)o.BaseObject).BackupID.Split(':')[1]).ToArray();
            string at = "([DateTimeOffset]::FromUnixTimeSeconds({0}).UtcDateTime)";
            Assert.Equal(new[] { second, first }, ids(""));
            Assert.Equal(new[] { second }, ids("-Limit 1"));
            Assert.Equal(new[] { second }, ids("-After " + string.Format(at, first)));
            Assert.Equal(new[] { first }, ids("-Before " + string.Format(at, second)));
            Assert.Equal(2, ((ExchangeBackup)Host.Run("Get-ExchangeBackup -BBB -ClientName ls.lab @dd -Limit 1")[0].BaseObject).BackupDatabases.Length);
            // Without the switch every backup of the client is listed.
            Assert.Equal(2, Host.Run("Get-ExchangeBackup -ClientName ls.lab @dd").Count);
        }

        [Fact]
        public void MountByIdGoesThroughTheAgentAndGetMountShowsIt()
        {
            string time = Time(Backup("mt.lab"));
            var mount = (ExchangeMount)Host.Run("Mount-ExchangeBackup -BackupID " + time + " -ClientName mt.lab @dd").Single().BaseObject;
            Assert.Equal("pages of DB1", File.ReadAllText(Path.Combine(mount.MountPath, "DB1", "DB1.edb")));
            Assert.Equal(new[] { ((ExchangeBackup)Host.Run("Get-ExchangeBackup -BBB -ClientName mt.lab @dd")[0].BaseObject).BackupDatabases[0].BackupID }, mount.BackupID);
            var listed = (ExchangeMount)Host.Run("Get-ExchangeBackupMount -BackupID msapp_bbb:" + time).Single().BaseObject;
            Assert.Equal(mount.MountPath, listed.MountPath);
            Assert.Equal(mount.SnapshotID, listed.SnapshotID);
        }

        [Fact]
        public void DismountRemovesTheMount()
        {
            string time = Time(Backup("dm.lab"));
            string path = ((ExchangeMount)Host.Run("Mount-ExchangeBackup -BackupID " + time + " -ClientName dm.lab @dd")[0].BaseObject).MountPath;
            var get = "Get-ExchangeBackupMount -BackupID msapp_bbb:" + time;
            Assert.Single(Host.Run(get + " | Dismount-ExchangeBackupMount @dd -Confirm:$false"));
            Assert.False(Directory.Exists(path));
            Assert.Empty(Host.Run(get));
        }

        [Fact]
        public void BlockBasedMountWithoutTheMountServiceEndsInTheMountError()
        {
            Backup("bb.lab");
            // No mount service is registered in this test machine's registry, so activation fails.
            Assert.Contains("mount failed", Host.Fails("Mount-ExchangeBackup -Backup (Get-ExchangeBackup -BBB -ClientName bb.lab @dd) -ClientName bb.lab @dd"));
        }

        // The mount service registered in this machine's registry, for the action; the COM
        // stand-in starts it.
        static void WithMountService(Action action)
        {
            string bin = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../019_MountService/bin/Debug/net48/")), service = bin + "MountService.exe";
            Environment.SetEnvironmentVariable("COM_STANDIN_DIR", Path.Combine(Host.Root, "com"));
            Environment.SetEnvironmentVariable("LOG_DIR", Host.Root);
            Action<string[]> mono = args => System.Diagnostics.Process.Start("mono", args).WaitForExit();
            mono(new[] { service, "-register" });
            mono(new[] { bin + "ComStandIn.exe", service });
            try
            {
                action();
            }
            finally
            {
                var helper = new MountService.Common.MountClientHelper(null);
                if (helper.GetComObject())
                    helper.EndAllMountServiceProcesses();
                mono(new[] { bin + "ComStandIn.exe", service, "/u" });
                mono(new[] { service, "-unregister" });
            }
        }

        // A database mount and a log mount, each of the client's database's save set.
        static ExchangeMount[] BlockBasedMount(string client)
        {
            return Host.Run("Mount-ExchangeBackup -Backup (Get-ExchangeBackup -BBB -ClientName " + client + " @dd) -ClientName " + client + " -ExcludeClientNameResolution @dd")
                .Select(o => (ExchangeMount)o.BaseObject).ToArray();
        }

        // Dismounts the database mount; the service ends the log mount with it.
        static void DismountThroughTheService(ExchangeMount[] mounts)
        {
            string get = "Get-ExchangeBackupMount -BackupID " + mounts[0].BackupID.Single();
            Assert.Equal(mounts[0].MountPath, ((ExchangeMount)Host.Run(get).Single().BaseObject).MountPath);
            Assert.Single(Host.Run(get + " | Dismount-ExchangeBackupMount @dd -Confirm:$false"));
            Assert.False(Directory.Exists(mounts[0].MountPath));
            Assert.Empty(Host.Run(get));
            Assert.False(Directory.Exists(mounts[1].MountPath));
        }

        [Fact]
        public void BlockBasedMountGoesThroughTheMountServiceAndGetAndDismountSeeIt()
        {
            Backup("sv.lab");
            WithMountService(() =>
            {
                var mounts = BlockBasedMount("sv.lab");
                Assert.Equal(2, mounts.Length);
                Assert.Equal("pages of DB1", File.ReadAllText(Path.Combine(mounts[0].MountPath, "DB1", "DB1.edb")));
                DismountThroughTheService(mounts);
                // A client without that save set: the service refuses, and says why.
                Assert.Matches(@"^The mount failed with exit code 0: No Mount points added: Save set \d+ of client other\.lab is not in the backup catalog$",
                    Host.Fails("Mount-ExchangeBackup -Backup (Get-ExchangeBackup -BBB -ClientName sv.lab @dd) -ClientName other.lab -ExcludeClientNameResolution @dd"));
                // The service's mount ended, so the backup mounts again; the old path is no mount.
                Assert.Equal(2, BlockBasedMount("sv.lab").Length);
                Assert.Equal("The command failed with exit code 1: msagentadmin: Exiting with failure: no mount at " + mounts[0].MountPath,
                    Host.Fails("Dismount-ExchangeBackupMount -MountPath " + mounts[0].MountPath + " @dd -Confirm:$false"));
            });
        }

        [Fact]
        public void RestoreSendsTheChosenDatabaseAndReportsTheAgentsExit()
        {
            ExchangeBackup backup = Backup("rs.lab", "DB1,DB2");
            Host.Run("Restore-ExchangeBackup -CopyRestore -BackupID " + backup.BackupID + " -Identity DB2 -RestoreDatabaseIdentity DB2copy -ClientName rs.lab @dd -Confirm:$false");
            Assert.Equal(new[] { "DB2.edb", "E00.log" }, Directory.GetFiles(Path.Combine(Host.Mailbox, "DB2copy")).Select(Path.GetFileName).OrderBy(f => f));
            Assert.False(Directory.Exists(Path.Combine(Host.Mailbox, "DB1copy")));
            Directory.Delete(Path.Combine(Host.Mailbox, "DB2copy"), true);
            Assert.Equal(@"The restore failed with exit code 1: msagentrc: Exiting with failure: no backup of APPLICATIONS:\Microsoft Exchange 2016\DB1 at msapp_bbb:42 for rs.lab on dd1:/su1", Host.Fails("Restore-ExchangeBackup -NormalRestore -BackupID msapp_bbb:42 -Identity DB1 -ClientName rs.lab @dd -Confirm:$false"));
            // The backup is on dd1, not on the system the restore names.
            Assert.EndsWith("DB1 at " + backup.BackupID + " for rs.lab on dd2:/su1", Host.Fails("Restore-ExchangeBackup -NormalRestore -BackupID " + backup.BackupID
                + " -Identity DB1 -ClientName rs.lab -DataDomainHost dd2 -DataDomainHostPath /su1 -DataDomainUser ddu -Confirm:$false"));
        }

        [Fact]
        public void RemoveDeletesTheBackup()
        {
            ExchangeBackup backup = Backup("rm.lab");
            var removed = Host.Run("Get-ExchangeBackup -BBB -ClientName rm.lab @dd | Remove-ExchangeBackup @dd -Confirm:$false");
            Assert.Equal(backup.BackupID, ((ExchangeBackup)removed.Single().BaseObject).BackupID);
            Assert.Empty(Host.Catalog("rm.lab"));
            Assert.Contains("no backup at 42", Host.Fails("Remove-ExchangeBackup -BackupID msapp_bbb:42 -ClientName rm.lab @dd -Confirm:$false"));
        }

        [Fact]
        public void RemoveSkipsADeviceTheConfigDatabaseSaysIsManagedElsewhere()
        {
            string dd2 = "$dd = @{DataDomainHost='dd2'; DataDomainHostPath='/su2'; DataDomainUser='ddu'}; ";
            Host.Run(dd2 + "Backup-Exchange -BBB -ClientName sk.lab -Identity DB1 @dd");
            string db = Host.Install + @"config\configinfo.db";
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + db))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "CREATE TABLE configrecords(ddHost TEXT, devicePath TEXT); INSERT INTO configrecords VALUES('dd2', '/su2')";
                command.ExecuteNonQuery();
            }
            try
            {
                Assert.Empty(Host.Run(dd2 + "Get-ExchangeBackup -BBB -ClientName sk.lab @dd | Remove-ExchangeBackup @dd -Confirm:$false"));
                Assert.Single(Host.Catalog("sk.lab"));
            }
            finally
            {
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
                File.Delete(db);
            }
        }

        [Fact]
        public void ImportedConfigFilePipesIntoBackup()
        {
            string file = Path.Combine(Host.Root, "import.cfg");
            File.WriteAllLines(file, new[] { "# storage", "", "DDBOOST_USER=ddu", "DEVICE_HOST=dd1", "DEVICE_PATH=/su1", "CLIENT=im.lab",
                "BACKUP_TYPE=BBB", "LOCKBOX_PATH=\"/lockbox\"", "DEVICE_FC_SERVICE=fc1", "DDBOOST_FC=FALSE" });
            var imported = (ImportJobOutput)Host.Run("Import-ExchangeBackupConfigFile -ConfigFile " + file)[0].BaseObject;
            Assert.Equal("/lockbox", imported.LockBoxPath);
            Assert.Null(imported.DataDomainFibreChannelHost);
            Assert.True(imported.BackupViaBlockBasedBackup);
            File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith("LOCKBOX")));
            var backup = (ExchangeBackup)Host.Run("Import-ExchangeBackupConfigFile -ConfigFile " + file + " | Backup-Exchange -Identity DB2")[0].BaseObject;
            Assert.Equal("im.lab", backup.ClientName);
            Assert.Single(Host.Catalog("im.lab"));
        }

        [Fact]
        public void ImportConfigFileErrors()
        {
            string file = Path.Combine(Host.Root, "bad.cfg");
            Assert.Equal("The configuration file " + file + " was not found.", Host.Fails("Import-ExchangeBackupConfigFile -ConfigFile " + file));
            File.WriteAllLines(file, new[] { "BACKUP_TYPE=tape" });
            Assert.Equal("The value tape of BACKUP_TYPE is not valid.", Host.Fails("Import-ExchangeBackupConfigFile -ConfigFile " + file));
            Assert.Equal("Either Identity, ConfigFile, Backup or Restore must be given.", Host.Fails("Import-ExchangeBackupConfigFile"));
        }

        [DllImport("crypt32.dll", SetLastError = true)]
        static extern bool CryptProtectData(ref Blob data, string description, IntPtr entropy, IntPtr reserved, IntPtr prompt, int flags, out Blob protectedData);

        struct Blob
        {
            public int Size;
            public IntPtr Data;
        }

        [Fact]
        public void ImportFromTheConfigDatabaseStopsAtExchangesRemoteShell()
        {
            byte[] password = System.Text.Encoding.UTF8.GetBytes("secret");
            var data = new Blob { Size = password.Length, Data = Marshal.AllocHGlobal(password.Length) };
            Marshal.Copy(password, 0, data.Data, password.Length);
            Assert.True(CryptProtectData(ref data, null, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 4, out Blob sealedData));
            byte[] stored = new byte[sealedData.Size];
            Marshal.Copy(sealedData.Data, stored, 0, stored.Length);
            RegistryKey client = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RENRILIO\DDBMSS\VSSClient");
            client.SetValue("Exchange Username", "backup");
            client.SetValue("Exchange Domain", "LAB");
            client.SetValue("Exchange Password", stored, RegistryValueKind.Binary);
            // The stored credentials read back (else the read would fail first); the DAG lookup
            // then needs Exchange's remote shell over WSMan, which this machine lacks.
            Assert.StartsWith("This parameter set requires WSMan", Host.Fails("Import-ExchangeBackupConfigFile -Backup"));
        }

        [Fact]
        public void MissingOrMismatchedValuesEndInErrors()
        {
            Assert.Contains("ClientName", Host.Fails("Backup-Exchange -BBB -Identity DB1 @dd"));
            Assert.Equal("The storage user list does not match the host list.",
                Host.Fails("Get-ExchangeBackup -BBB -ClientName x -DataDomainHost a,b -DataDomainHostPath /p -DataDomainUser u,v,w"));
            Assert.Equal("Each restored database needs one target database.",
                Host.Fails("Restore-ExchangeBackup -CopyRestore -BackupID 1 -Identity DB1,DB2 -RestoreDatabaseIdentity R1 -ClientName x @dd -Confirm:$false"));
        }

        [Fact]
        public void AnAgentExitingNonZeroEndsInTheCmdletsError()
        {
            Assert.Equal("The backup failed with exit code 1: msagentsv: Exiting with failure: database DB9 not found in " + Host.Mailbox,
                Host.Fails("Backup-Exchange -BBB -ClientName nz.lab -Identity DB9 @dd"));
            Assert.Empty(Host.Catalog("nz.lab"));
        }

        [Fact]
        public void StoppingTheCommandOrItsJobStopsTheAgent()
        {
            string agent = Host.FakeAgent("slow");
            File.AppendAllText(agent, "exec sleep 60\n");
            PowerShell ps = PowerShell.Create();
            ps.AddScript("Import-Module '" + Host.Module + "'; " + Host.Dd + "Restore-ExchangeBackup -NormalRestore -BackupID 1 -ExchVersion 2016 -ClientName x @dd -Confirm:$false -ExeFileName " + agent);
            var started = DateTime.UtcNow;
            IAsyncResult running = ps.BeginInvoke();
            System.Threading.Thread.Sleep(2000);
            ps.Stop();
            Assert.True(running.AsyncWaitHandle.WaitOne(20000));
            Assert.Equal(PSInvocationState.Stopped, ps.InvocationStateInfo.State);
            Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(30));

            // A backup job whose agent is reading a database that gives nothing (a FIFO): the
            // agent reports the interrupted save set and exits, and the job ends Failed with it.
            // A block-based mount is up: the mount service outlives the stop and ends its mount.
            string slow = Path.Combine(Host.Mailbox, "Slow");
            Directory.CreateDirectory(slow);
            System.Diagnostics.Process.Start("mkfifo", new[] { Path.Combine(slow, "Slow.edb") }).WaitForExit();
            Backup("sj.lab");
            try
            {
                WithMountService(() =>
                {
                    var mounts = BlockBasedMount("sj.lab");
                    var job = (Job)Host.Run("$j = Backup-Exchange -BBB -ClientName sj.lab -Identity Slow @dd -AsJob; while (-not $j.Progress.Count) { Start-Sleep -m 100 }; " +
                        "Stop-Job $j; Wait-Job $j -Timeout 20 | Out-Null; $j").Single().BaseObject;
                    Assert.Equal(JobState.Failed, job.JobStateInfo.State);
                    Assert.Equal("msagentsv: Exiting with failure: interrupted", job.StatusMessage);
                    Assert.StartsWith("msapp_bbb:", ((ExchangeBackup)job.Output.Single().BaseObject).BackupDatabases.Single().BackupID);
                    DismountThroughTheService(mounts);
                });
            }
            finally
            {
                Directory.Delete(slow, true);
            }
        }

        [Fact]
        public void TheMaintenanceMarkerStopsTheCmdlets()
        {
            string bin = Path.GetDirectoryName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
            string marker = Path.GetDirectoryName(bin) + @"\tmp\6D0F012F_D689_4B8B_BE06_7EE9ED1CDE5E";
            File.WriteAllText(marker, "");
            try
            {
                Assert.Contains("maintenance mode", Host.Fails("Get-ExchangeBackup -BBB -ClientName x @dd"));
                Assert.Contains("maintenance mode", Host.Fails("Backup-Exchange -BBB -ClientName x -Identity DB1 @dd"));
            }
            finally
            {
                File.Delete(marker);
            }
        }
    }
}
