using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using MountService.Common;
using NWSSMSAddinApp;
using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.ProtectPoint;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.ProtectPoint.Model;
using NWSSMSAddinApp.ProtectPoint.MSAgentAdmin;
using NWSSMSAddinApp.ProtectPoint.UI;
using Xunit;
using Res = NWSSMSAddinApp.Properties.Resources;

// The tests share the registry, the catalog, the lockbox and the app's storage singleton, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SqlAddinTests
{
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "sqladdin-tests-" + Process.GetCurrentProcess().Id);
    static readonly string Catalog = Path.Combine(Temp, "catalog.tsv");
    static readonly string Lockbox = Path.Combine(Temp, "install", "config");
    static readonly long T1 = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 7200, T2 = T1 + 3600;

    // Mono's registry, the catalog and the install folder (its config folder is the lockbox) are
    // the run's own; the agents are installed on the PATH, where the app starts them.
    static SqlAddinTests()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Temp, "registry"));
        Environment.SetEnvironmentVariable("BACKUP_CATALOG", Catalog);
        Directory.CreateDirectory(Lockbox);
        string bin = Path.Combine(Temp, "bin");
        Process.Start("sh", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.sh") + "\" \"" + bin + "\"").WaitForExit();
        Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\DDBMSS", "Path", Path.Combine(Temp, "install"));
        Trace.Listeners.Clear();
        Utilities.UIContext = new SynchronizationContext();
        const string sales = "client=sqlhost.example\tapp=mssql\thost=localhost\tdevice=/su1\tuser=ddboost\tinstance=PROD\tdb=sales\t";
        File.WriteAllLines(Catalog, new[]
        {
            "ssid=2001\ttime=" + T1 + "\tlevel=full\tname=MSSQL$PROD:sales\ttier=cloud\t" + sales
                + @"files=sales|DatabaseFiles|E:\data\sales.mdf|1024;sales_log|LogFiles|E:\logs\sales_log.ldf|512",
            "ssid=2002\ttime=" + T2 + "\tlevel=incr\tname=MSSQL$PROD:sales\t" + sales,
            "ssid=2003\ttime=" + T1 + "\tlevel=full\tname=MSSQL:hr\tclient=sqlhost.example\tapp=mssql\thost=localhost\tdevice=/su1\tinstance=MSSQLSERVER\tdb=hr",
            "ssid=2004\ttime=" + T1 + "\tlevel=full\tname=MSSQL:x\tclient=other.example\tapp=mssql\thost=localhost\tdevice=/su1\tinstance=MSSQLSERVER\tdb=x",
            "ssid=2005\ttime=" + T2 + "\tlevel=full\tname=APPLICATIONS:\\SqlServerWriter\\SQLHOST%5cPROD\\sales\tsnapshotset=ss-1\tsnapshottypes=DataDomain"
                + "\tvolumes=vol1|E:|E:\\\tdbfiles=/e/data/sales.mdf\tlogfiles=/e/logs/sales_log.ldf\t" + sales,
        });
    }

    public SqlAddinTests()
    {
        Program.LaunchAppMode = AppMode.DD;
        UIPersistentStorage.Singleton.Servers.Clear();
        UIPersistentStorage.Singleton.RecoverPointServers.Clear();
        UIPersistentStorage.Singleton.ECDMAppliances.Clear();
        File.Delete(Path.Combine(Lockbox, "lockbox.tsv"));
        File.Delete(Path.Combine(Lockbox, "PersistedSettings.xml"));
    }

    static DDRInfo DataDomain()
    {
        return new DDRInfo { IP = "localhost", STORAGE_UNIT = "/su1", USER_NAME = "ddboost", FC_SERVICE_NAME = "", VDISK_USER_NAME = "" };
    }

    static string[] LockboxLines()
    {
        return File.ReadAllLines(Path.Combine(Lockbox, "lockbox.tsv"));
    }

    [Fact]
    public void DataManagerLoadsClientsInstancesDatabasesVersionsAndFilesFromTheCatalog()
    {
        var dd = DataDomain();
        Assert.True(PersistedSettings.Add(dd, false, "secret", null));
        var manager = new SqlNWDataManager(Path.Combine(Temp, Constants.DD_CACHE_FILE_NAME));
        manager.Initialize();
        UIPersistentStorage.Singleton.SelectedServer = dd;

        manager.LoadDDClientResources(dd).Wait();
        Assert.Equal(new[] { "other.example", "sqlhost.example" }, dd.ClientResources.Select(c => c.Name));
        dd.SelectedClientResourceIndex = 1;
        var client = dd.ClientResources[1];

        manager.LoadNWInstances(dd, client).Wait();
        Assert.Equal(new[] { @"SQLHOST.EXAMPLE\PROD", "SQLHOST.EXAMPLE" }, client.SqlInstances.Select(i => i.Name));
        var prod = client.SqlInstances[0];

        manager.LoadNWDatabases(dd, client, prod).Wait();
        var sales = Assert.Single(prod.SqlDatabases);
        Assert.Equal("MSSQL$PROD:/sales", sales.IndexPath);
        Assert.Empty(sales.Versions);

        manager.LoadNWDatabaseVersions(dd, client, prod, sales, T2 + 1).Wait();
        Assert.Equal(new[] { T2, T1 }, sales.Versions.Select(v => v.RalsafenBackupTime));
        Assert.Equal("Logs Full", string.Join(" ", sales.Versions.Select(v => v.BackupLevel)));

        sales.SelectedSqlVersion = sales.Versions[1];
        manager.LoadNWDatabaseFiles(dd, client, prod, sales).Wait();
        Assert.Equal(new[] { @"E:\data\sales.mdf", @"E:\logs\sales_log.ldf" }, sales.Files.Select(f => f.OSPath));
        Assert.Equal(new[] { "DatabaseFiles", "LogFiles" }, sales.Files.Select(f => f.FileGroupName));
        Assert.True(manager.IsCloudTiered(dd, client, prod, sales, T1));
        Assert.False(manager.IsCloudTiered(dd, client, prod, sales, T2));
    }

    [Fact]
    public void AnEmptyCatalogLoadsNoClients()
    {
        var dd = DataDomain();
        PersistedSettings.Add(dd, false, "secret", null);
        string empty = Path.Combine(Temp, "empty.tsv");
        File.WriteAllText(empty, "");
        Environment.SetEnvironmentVariable("BACKUP_CATALOG", empty);
        try
        {
            var manager = new SqlNWDataManager(Path.Combine(Temp, Constants.DD_CACHE_FILE_NAME));
            manager.Initialize();
            manager.LoadDDClientResources(dd).Wait();
            Assert.Empty(dd.ClientResources);
            Assert.Equal(LoadStatus.Loaded, dd.LoadingStatus);
        }
        finally
        {
            Environment.SetEnvironmentVariable("BACKUP_CATALOG", Catalog);
        }
    }

    [Fact]
    public void LockboxCredentialsAreAddedListedAndRemoved()
    {
        var dd = DataDomain();
        Assert.True(PersistedSettings.Add(dd, false, "secret", null));
        Assert.Equal(dd, Assert.Single(PersistedSettings.ListDataDomainServers()));
        Assert.Contains("ddboost\tlocalhost\tddboost\t/su1\tsecret\t0", LockboxLines());
        Assert.Throws<ArgumentException>(() => PersistedSettings.Add(DataDomain(), false, "secret", null));

        var rp = new RecoverPointServer("rp1.example", "admin");
        Assert.True(PersistedSettings.Add(rp, "rppass"));
        Assert.Equal("rp1.example", Assert.Single(PersistedSettings.ListRecoverPointServers()).IP);
        // A second add of the same host and user is refused before the lockbox is written.
        Assert.Throws<ArgumentException>(() => PersistedSettings.Add(new RecoverPointServer("rp1.example", "admin"), "newpass"));
        Assert.DoesNotContain(LockboxLines(), line => line.Contains("newpass"));

        Program.LaunchAppMode = AppMode.ProtectPoint;
        var dm = new ECDMAppliance { IP = "dm1.example", PORT = 8443, USER_NAME = "admin", TENANT = "tenant1" };
        Assert.True(PersistedSettings.Add(dm, "dmpass"));
        Assert.Equal(dm, Assert.Single(PersistedSettings.ListECDMAppliances()));
        // The password and the tenant reach the lockbox each in its own place.
        Assert.Contains("ecdm\tdm1.example\tadmin\ttenant1\tdmpass\t8443", LockboxLines());

        PersistedSettings.Remove(dd);
        PersistedSettings.Remove(rp);
        PersistedSettings.Remove(dm);
        Assert.Empty(PersistedSettings.ListDataDomainServers());
        Assert.Empty(PersistedSettings.ListRecoverPointServers());
        Assert.Empty(PersistedSettings.ListECDMAppliances());
        Assert.Empty(LockboxLines());
    }

    [Fact]
    public void AgentListOutputBecomesBackupRecords()
    {
        var accumulator = new BackupRecordAccumulator();
        new MSAgentAdminProcess().ListByTimeRange("sqlhost.example", DataDomain(), DateTime.Now.AddDays(-1), DateTime.Now, accumulator);

        var records = accumulator.GetBackupRecords().Where(BackupRecord.IsDatabaseRecord).ToList();
        var record = Assert.Single(records);
        Assert.Equal(@"SQLHOST\PROD", record.InstanceName);
        Assert.Equal("sales", record.DatabaseName);
        Assert.Equal(T2, record.Time);
        Assert.Equal("ss-1", record.SnapshotSetId);
        Assert.Equal(SnapshotType.DataDomain, Assert.Single(record.SnapshotTypes));
        Assert.Equal(@"E:\", Assert.Single(Assert.Single(record.Volumes).MountPaths).ToString());
        Assert.Equal(new[] { "sales", "sales_log" }, record.CreateFiles().Select(f => f.FileName));
    }

    [Fact]
    public void MountValidationFollowsTheAgentsExitCode()
    {
        Program.LaunchAppMode = AppMode.ProtectPoint;
        var dm = new ECDMAppliance { IP = "dm1.example", PORT = 8443, USER_NAME = "admin", TENANT = "tenant1" };
        PersistedSettings.Add(dm, "dmpass");
        var admin = new MSAgentAdminProcess();

        Assert.Equal(0, admin.ValidateMount(dm, Lockbox, "/"));
        Assert.Equal(1, admin.ValidateMount(new ECDMAppliance { IP = "dm1.example", PORT = 8443, USER_NAME = "nobody" }, Lockbox, "/"));
        Assert.Equal(1, admin.ValidateMount(null, Lockbox, "/"));
    }

    static NWSqlDatabase Sales()
    {
        return new NWSqlDatabase
        {
            Name = "sales",
            IndexPath = "MSSQL$PROD:/sales",
            Files = new List<NWSqlDatabaseFile>
            {
                new NWSqlDatabaseFile { FileName = "sales", FileGroupName = "DatabaseFiles", OSPath = @"E:\data\sales.mdf" },
                new NWSqlDatabaseFile { FileName = "sales_log", FileGroupName = "LogFiles", OSPath = @"E:\logs\sales_log.ldf" },
            }
        };
    }

    static PPBackupVersion Full(NWSqlDatabase db)
    {
        return new PPBackupVersion(@"SQLHOST\PROD", db, new NWSqlVersion("ss", "", BackupLevel.Full, T1, int.MaxValue));
    }

    static PPRestoreCommandBuilder Builder()
    {
        return new PPRestoreCommandBuilder
        {
            RestoreTech = Technology.DataDomain, DevicePool = "pool1", DeviceGroup = "group1",
            SourceHost = "sqlhost.example", SourceInstance = @"SQLHOST\PROD", DestInstance = @"SQLHOST\PROD"
        };
    }

    [Fact]
    public void SnapshotRestoreRenamesAndRelocatesTheChosenVersion()
    {
        var db = Sales();
        var builder = Builder();
        builder.DestDatabase = "sales_copy";
        Full(db).AddToCommandLine(builder);
        builder.AddRelocation(db, db.Files[0], @"F:\restore");
        var errors = new List<string>();

        var command = Assert.Single(builder.BuildCommands(errors));

        Assert.Empty(errors);
        Assert.Equal(" -A RESTORE_DEVICE_POOL=pool1 -A RESTORE_DEVICE_GROUP=group1 -c sqlhost.example -A NSR_RESTORE_TYPE=regular -I -", command.GetArguments());
        Assert.Equal("    -t " + T1 + @" -A RENAME_TO=sales_copy -A RELOCATE_TO='E:\data\sales.mdf'='F:\restore' MSSQL$PROD:/sales" + Environment.NewLine, command.Stdin);
        Assert.Equal("RunPPRestore", command.TSQLProcedure);
    }

    [Fact]
    public void PointInTimeRestoreRestoresTheFullSnapshotThenTheLogs()
    {
        var db = Sales();
        var builder = Builder();
        builder.DestDatabase = "sales";
        new PPLogBackup(@"SQLHOST\PROD", db, new NWSqlVersion("ss2", "", BackupLevel.Logs, T2, int.MaxValue)) { FullBackup = Full(db) }.AddToCommandLine(builder);
        var errors = new List<string>();

        var commands = builder.BuildCommands(errors).ToList();

        Assert.Empty(errors);
        Assert.Equal(2, commands.Count);
        Assert.Contains(" -A RESTORE_START_TIME=" + (T1 + 1), commands[0].GetArguments());
        Assert.Equal("    -t " + T1 + " -A ADDITIONAL_RESTORES=yes MSSQL$PROD:/sales" + Environment.NewLine, commands[0].Stdin);
        Assert.Equal("-c sqlhost.example -a RESTORE_START_TIME=" + (T1 + 1)
            + @" -a RELOCATE_TO='E:\data\sales.mdf'='E:\data\sales.mdf','E:\logs\sales_log.ldf'='E:\logs\sales_log.ldf' MSSQL$PROD:/sales", commands[1].GetArguments());
    }

    [Fact]
    public void SnapshotRestoreRulesAndErrors()
    {
        Program.LaunchAppMode = AppMode.ProtectPoint;
        var builder = Builder();
        builder.RestoreTech = Technology.eCDM;
        builder.ECDMAppliance = new ECDMAppliance { IP = "dm1.example", PORT = 8443, USER_NAME = "admin", TENANT = "tenant1" };
        builder.RestoreType = PPRestoreType.Mount;
        Full(Sales()).AddToCommandLine(builder);
        var errors = new List<string>();
        Assert.Equal(" -A DM_HOST=dm1.example -A DM_PORT=8443 -A DM_USER=admin -A DM_TENANT=tenant1 -c sqlhost.example -A NSR_RESTORE_TYPE=mount -I -",
            Assert.Single(builder.BuildCommands(errors)).GetArguments());

        var empty = Builder();
        Assert.Empty(empty.BuildCommands(errors));
        Assert.Equal(new[] { Res.SelectABackup }, errors);

        errors.Clear();
        var noPool = Builder();
        noPool.DevicePool = "";
        Full(Sales()).AddToCommandLine(noPool);
        noPool.BuildCommands(errors);
        Assert.Equal(new[] { Res.EnterVDiskGroupPoolInfo }, errors);
    }

    [Fact]
    public void LogBackupCommandLineNamesTheDevicesAndOptions()
    {
        Program.LaunchAppMode = AppMode.ProtectPoint;
        var form = new PPBackupFormUserControl
        {
            SourceInstance = @"SQLHOST\PROD", DataDomains = new List<DDRInfo> { DataDomain() }, DeleteDebugLogEnabled = true, DeleteDebugLogDays = 7
        };
        var backup = new PPTransactionLogBackup(form);

        Assert.Equal("-c SQLHOST -l incr -a \"NSR_DFA_SI_DD_HOST=localhost\" -a \"NSR_DFA_SI_DD_USER=ddboost\" -a \"NSR_DFA_SI_DEVICE_PATH=/su1\""
            + " -a \"NSR_DFA_SI_DD_LOCKBOX_PATH=" + Lockbox + "\" -a \"SKIP_BACKUP_PROMOTION=TRUE\" -a \"SKIP_SIMPLE_DATABASE=TRUE\""
            + " -a \"NSR_SKIP_NON_BACKUPABLE_STATE_DB=TRUE\" -a \"NSR_INCLUDE_AAG_DATABASE=AnyReplica\" -a PURGE_DEBUGLOG_DAYS=7", backup.BuildBasicCmdLine());
        Assert.Equal(@"MSSQL$PROD:my\.db", backup.AppendDatabase(backup.BuildInstanceSaveSet(), "my.db"));
    }

    [Fact]
    public void TSqlScriptRunsTheCommandsProcedureWithItsStdin()
    {
        var command = new PPRestoreCommand("msagentrc.exe", "RunPPRestore", "-c host -A NOTE=it's", "    -t 1 MSSQL:/a\n    -t 2 MSSQL:/b\n");
        bool tooLong = false;

        string script = TSQLScriptBuilder.Build(command, ref tooLong);

        Assert.False(tooLong);
        Assert.StartsWith("USE [master]", script);
        Assert.Contains("DECLARE @stdin NVARCHAR(MAX)", script);
        Assert.Contains("SET @stdin = '-t 1 MSSQL:/a' + CHAR(10) + '-t 2 MSSQL:/b' + CHAR(10);", script);
        Assert.Contains("EXEC   @returnCode = dbo.RunPPRestore '-c host -A NOTE=it''s', @stdin", script);
    }

    class Chain : CommandBuilder
    {
        readonly Command[] commands;

        public Chain(params Command[] commands)
        {
            this.commands = commands;
        }

        public override Queue<Command> BuildCommands(List<string> errors)
        {
            return new Queue<Command>(commands);
        }
    }

    static string Run(RestoreCommandExecutor executor, List<string> errors)
    {
        var finished = new TaskCompletionSource<string>();
        executor.OnRestoreFinished += (message, icon) => finished.TrySetResult(message);
        executor.OnValidationErrors += e => { errors.AddRange(e); finished.TrySetResult(null); };
        executor.Run();
        Assert.True(finished.Task.Wait(60000));
        return finished.Task.Result;
    }

    [Fact]
    public void CommandChainStopsAtTheFirstFailure()
    {
        var errors = new List<string>();
        string result = Run(new RestoreCommandExecutor(new Chain(
            new NWRestoreCommand("ddbmsqlsv", null, "-c chainhost MSSQL:first", null),
            new NWRestoreCommand("ddbmsqlrc", null, "-c chainhost MSSQL:missing", null),
            new NWRestoreCommand("ddbmsqlsv", null, "-c chainhost MSSQL:never", null))), errors);

        Assert.Equal(Res.RestoreFailedMsg, result);
        Assert.Contains(File.ReadAllLines(Catalog), l => l.Contains("name=MSSQL:first"));
        Assert.DoesNotContain(File.ReadAllLines(Catalog), l => l.Contains("name=MSSQL:never"));
    }

    [Fact]
    public void OverlongCommandLineIsRefusedBeforeAnythingRuns()
    {
        var errors = new List<string>();
        Assert.Null(Run(new RestoreCommandExecutor(new Chain(new NWRestoreCommand("ddbmsqlsv", null, new string('x', 40000), null))), errors));
        Assert.Equal(new[] { Res.CmdLineIsTooLong }, errors);
    }

    static void Mono(string exe, string args)
    {
        Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false }).WaitForExit();
    }

    [Fact]
    public void TableRestoreMountMountsAndDismountsThroughTheMountService()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory, service = Path.Combine(bin, "MountService.exe");
        Environment.SetEnvironmentVariable("COM_STANDIN_DIR", Path.Combine(Temp, "com"));
        Environment.SetEnvironmentVariable("LOG_DIR", Temp);
        Mono(service, "-register");
        Mono(Path.Combine(bin, "ComStandIn.exe"), "\"" + service + "\"");
        Directory.CreateDirectory(Path.Combine(Temp, "data", "2001"));
        File.WriteAllText(Path.Combine(Temp, "data", "2001", "sales.mdf"), "pages");
        Process nwfs = Process.Start(Path.Combine(bin, "nwfs"));
        try
        {
            var mount = new TableRestoreMount();
            string[] paths = new string[1];
            string error = null;
            var info = new MountInfo("sqlhost.example", "server1", "tables1", new string[0], "", new[] { "MSSQL$PROD:sales" }, new[] { T1.ToString() },
                new[] { "full" }, new[] { "2001" }, new string[1]);

            Assert.True(mount.MountVDIComponent(info, 600000, false, ref paths, ref error), error);
            Assert.Equal("pages", File.ReadAllText(Path.Combine(Assert.Single(paths), "2001", "sales.mdf")));
            Assert.True(mount.IsMountVDIComponent("tables1"));
            Assert.True(mount.DismountVDIComponent("tables1", ref error), error);
            Assert.False(Directory.Exists(Path.Combine(paths[0], "2001")));
            Assert.False(mount.DismountVDIComponent("tables1", ref error));
        }
        finally
        {
            var helper = new MountClientHelper("VFS");
            if (helper.GetComObject())
                helper.EndAllMountServiceProcesses();
            nwfs.Kill();
            nwfs.WaitForExit();
        }
    }
}
