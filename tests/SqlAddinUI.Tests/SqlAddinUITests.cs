using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DNWSSMSAddinApp.Common.UI;
using Microsoft.Win32;
using NWSSMSAddinApp;
using NWSSMSAddinApp.Common.BusinessLogic;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.Common.UI;
using NWSSMSAddinApp.ProtectPoint;
using NWSSMSAddinApp.ProtectPoint.BusinessLogic;
using NWSSMSAddinApp.ProtectPoint.UI;
using Xunit;
using Res = NWSSMSAddinApp.Properties.Resources;

// The tests share the registry, the catalog, the lockbox and the app's storage singleton, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The main window in each mode, driven as a user would: its tabs browse the backup catalog through
// the native stand-in, run the agent stand-ins and report in message boxes, which a timer answers
// with their default button and records.
public class SqlAddinUITests : IDisposable
{
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "sqladdinui-tests-" + Process.GetCurrentProcess().Id);
    static readonly string Catalog = Path.Combine(Temp, "catalog.tsv");
    static readonly long T1 = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 7200, T2 = T1 + 3600;

    readonly List<string> boxes = new List<string>();
    readonly System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 100 };
    BasePluginMainForm form;

    static SqlAddinUITests()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Temp, "registry"));
        Environment.SetEnvironmentVariable("BACKUP_CATALOG", Catalog);
        Directory.CreateDirectory(Path.Combine(Temp, "install", "config"));
        string bin = Path.Combine(Temp, "bin");
        Process.Start("sh", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.sh") + "\" \"" + bin + "\"").WaitForExit();
        Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\DDBMSS", "Path", Path.Combine(Temp, "install"));
        const string sales = "client=sqlhost.example\tapp=mssql\thost=localhost\tdevice=/su1\tuser=ddboost\tinstance=PROD\tdb=sales";
        File.WriteAllLines(Catalog, new[]
        {
            "ssid=2001\ttime=" + T1 + "\tlevel=full\tname=MSSQL$PROD:sales\t" + sales,
            "ssid=2002\ttime=" + T2 + "\tlevel=incr\tname=MSSQL$PROD:sales\t" + sales,
            "ssid=2005\ttime=" + T2 + "\tlevel=full\tname=APPLICATIONS:\\SqlServerWriter\\SQLHOST%5cPROD\\sales\tsnapshotset=ss-1\tsnapshottypes=DataDomain"
                + "\tvolumes=vol1|E:|E:\\\tdbfiles=/e/data/sales.mdf\tlogfiles=/e/logs/sales_log.ldf\t" + sales,
        });
        PersistedSettings.Add(DataDomain(), false, "secret", null);
    }

    public SqlAddinUITests()
    {
        answerer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                boxes.Add(Text(box));
                box.Close();
            }
        };
        answerer.Start();
    }

    public void Dispose()
    {
        answerer.Dispose();
        if (form != null)
            form.Dispose();
    }

    static DDRInfo DataDomain()
    {
        return new DDRInfo { IP = "localhost", STORAGE_UNIT = "/su1", USER_NAME = "ddboost", FC_SERVICE_NAME = "", VDISK_USER_NAME = "" };
    }

    // The system's host, user and storage unit and the lockbox, as the backup tab names them.
    static readonly string SystemAttributes = " -a \"NSR_DFA_SI_DD_HOST=localhost\" -a \"NSR_DFA_SI_DD_USER=ddboost\""
        + " -a \"NSR_DFA_SI_DEVICE_PATH=/su1\" -a \"NSR_DFA_SI_DD_LOCKBOX_PATH=" + Path.Combine(Temp, "install", "config") + "\"";

    // The message of a message box (Mono keeps it in a private field).
    static string Text(Form box)
    {
        return string.Join("|", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
            .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
    }

    static void PumpUntil(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.ElapsedMilliseconds < 60000, "timed out");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    static IEnumerable<Control> All(Control root)
    {
        return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    static T Find<T>(Control root, int index = 0) where T : Control
    {
        return All(root).OfType<T>().ElementAt(index);
    }

    AbstractBackupRestoreControl Open(AppMode mode, int tab)
    {
        Program.LaunchAppMode = mode;
        form = new BasePluginMainForm();
        Utilities.UIContext = SynchronizationContext.Current;
        form.Tabs = Program.CreateTabs();
        form.Show();
        Find<TabControl>(form).SelectedIndex = tab;
        return form.Tabs[tab].TabControl;
    }

    // Picks the data domain; the tab loads its first client and instance, and lists its databases.
    static ListView BrowseToDatabases(AbstractBackupRestoreControl tab)
    {
        Find<DDSelector>(tab).Server = DataDomain();
        ListView databases = Find<ListView>(Find<RestoreDatabaseDatabaseList>(tab));
        PumpUntil(() => databases.Items.Count > 0);
        return databases;
    }

    // As BrowseToDatabases, on the named client.
    static ListView BrowseToDatabases(AbstractBackupRestoreControl tab, string client)
    {
        ListView databases = BrowseToDatabases(tab);
        All(tab).OfType<ComboBox>().First(c => c.Items.Count > 0).SelectedItem = Find<ComboBox>(tab).Items.Cast<object>().Single(c => c.ToString() == client);
        PumpUntil(() => databases.Items.Count > 0);
        return databases;
    }

    void RunAndWait(AbstractBackupRestoreControl tab, string message)
    {
        tab.btnRun_Click(null, EventArgs.Empty);
        PumpUntil(() => boxes.Any(b => b.Contains(message)));
    }

    [Theory]
    [InlineData(AppMode.DD)]
    [InlineData(AppMode.ProtectPoint)]
    [InlineData(AppMode.VM)]
    public void WindowOpensWithTheModesTabs(AppMode mode)
    {
        Open(mode, 0);

        var tabs = mode == AppMode.DD ? new[] { Res.BackupTab, Res.DatabaseRestoreTab, Res.TableRestoreTab }
            : mode == AppMode.VM ? new[] { Res.BackupTab, Res.DatabaseRestoreTab, Res.InstantAccessTab }
            : new[] { Res.BackupTab, Res.DatabaseRestoreTab, Res.VolumeRestoreTab, Res.TableRestoreTab };
        Assert.Equal(tabs, Find<TabControl>(form).TabPages.Cast<TabPage>().Select(p => p.Text));
        Assert.Equal(mode == AppMode.DD ? "DDBackupFormUserControl" : "PPBackupFormUserControl", form.Tabs[0].TabControl.GetType().Name);
    }

    [Fact]
    public void DDBackupTabBacksUpTheChosenDatabases()
    {
        var tab = Open(AppMode.DD, 0);
        ListView databases = BrowseToDatabases(tab);
        RunAndWait(tab, Res.SelectDBError);

        databases.Items[0].Selected = true;
        RunAndWait(tab, Res.BackupCompleteMsg);

        Assert.Contains("ddbmsqlsv: saved MSSQL$PROD:sales of sqlhost.example, level full", tab.StdoutDest.Text);
        Assert.Contains(File.ReadAllLines(Catalog), l => l.Contains("name=MSSQL$PROD:sales\tlevel=full") && l.Contains("attrs=NSR_DFA_SI_DD_HOST=localhost;"));

        // A run started over a running one stops it; only the newer run's end is reported. It
        // saves a second later, as two backups of one database can't share a save time.
        Thread.Sleep(1000);
        var ends = new List<int>();
        tab.RunWorkerProcess(() => ends.Add(1));
        tab.RunWorkerProcess(() => ends.Add(2));
        PumpUntil(() => ends.Contains(2));
        Assert.Equal(new[] { 2 }, ends);
    }

    // Lists the chosen database's versions on the restore tab and picks the one of that time.
    static ListView ChooseDDVersion(AbstractBackupRestoreControl tab, long time)
    {
        BrowseToDatabases(tab).Items[0].Selected = true;
        ListView versions = Find<ListView>(Find<RestoreDatabaseVersionList>(tab));
        PumpUntil(() => versions.Items.Count >= 2);
        versions.Items.Cast<ListViewItem>().Single(i => ((NWSqlVersion)i.Tag).RalsafenBackupTime == time).Selected = true;
        return versions;
    }

    [Fact]
    public void DDRestoreTabScriptsAndRestoresTheChosenVersion()
    {
        var tab = Open(AppMode.DD, 1);
        ChooseDDVersion(tab, T1);

        All(tab).OfType<Button>().Single(b => b.Text == "Copy T-SQL").PerformClick();
        Assert.Contains("EXEC   @returnCode = dbo.RunRestore '-c sqlhost.example" + SystemAttributes + " -t " + T1 + " MSSQL$PROD:/sales'", tab.StdoutDest.Text);

        RunAndWait(tab, Res.RestoreCompleteMsg);
        Assert.Contains("ddbmsqlrc: restored MSSQL$PROD:/sales from save set 2001", tab.StdoutDest.Text);
    }

    // The tail-log backup goes to the chosen system, so the tab lists it once browsed up to now.
    [Fact]
    public void DDRestoreTabBacksUpTheTailOfTheLogToTheSystemFirst()
    {
        var tab = Open(AppMode.DD, 1);
        ListView versions = ChooseDDVersion(tab, T2);
        int listed = versions.Items.Count;
        Find<CheckBox>(tab).Checked = true;

        RunAndWait(tab, Res.RestoreCompleteMsg);
        Assert.Contains("ddbmsqlsv.exe -c sqlhost.example -l incr" + SystemAttributes, tab.StdoutDest.Text);
        Assert.Contains("ddbmsqlrc: restored MSSQL$PROD:/sales from save set 2002", tab.StdoutDest.Text);

        Find<DateTimePicker>(tab).Value = DateTime.Now.AddMinutes(1);
        All(tab).OfType<Button>().Single(b => b.Text == "Show Versions").PerformClick();
        PumpUntil(() => versions.Items.Count == listed + 1);
    }

    // Under another name the restore takes the streamed (VDI) path, which first looks the name up
    // among the instance's databases in SQL Server; that isn't here, so its error is shown and
    // nothing runs.
    [Fact]
    public void DDRestoreTabUnderAnotherNameStopsAtTheSqlServerLookUp()
    {
        var tab = Open(AppMode.DD, 1);
        ChooseDDVersion(tab, T1);
        All(tab).OfType<TextBox>().Last().Text = "sales_copy";

        tab.btnRun_Click(null, EventArgs.Empty);
        PumpUntil(() => boxes.Count > 0);
        Assert.DoesNotContain(Res.RestoreCompleteMsg, boxes[0]);
        Assert.DoesNotContain("ddbmsqlrc", tab.StdoutDest.Text);
        Assert.True(All(form).OfType<Button>().Single(b => b.Text == "Run").Enabled);
    }

    // Picks the data domain, lists its snapshot versions and picks the first database's first
    // version.
    static void BrowseSnapshotVersions(AbstractBackupRestoreControl tab)
    {
        Find<PPVersionBrowser>(tab).SelectedDataDomain = DataDomain();
        Button showVersions = All(tab).OfType<Button>().Single(b => b.Text == "Show Versions");
        PumpUntil(() => showVersions.Enabled);
        showVersions.PerformClick();
        ListView databases = Find<ListView>(Find<RestoreDatabaseDatabaseList>(tab));
        PumpUntil(() => databases.Items.Count > 0);
        databases.Items[0].Selected = true;
        ListView versions = All(Find<PPVersionBrowser>(tab)).OfType<ListView>().Single(l => !(l.Parent is RestoreDatabaseDatabaseList));
        PumpUntil(() => versions.Items.Count > 0);
        versions.Items[0].Selected = true;
    }

    // As BrowseSnapshotVersions, to be restored from the Data Domain vdisk.
    static void BrowseSnapshotVersionsForVdisk(AbstractBackupRestoreControl tab)
    {
        BrowseSnapshotVersions(tab);
        RestoreMethodSelector method = Find<RestoreMethodSelector>(tab);
        Find<ComboBox>(method).SelectedIndex = (int)Technology.DataDomain;
        method.Controls.Find("txtDevicePool", true)[0].Text = "pool1";
        method.Controls.Find("txtDeviceGroup", true)[0].Text = "group1";
    }

    [Fact]
    public void SnapshotRestoreTabBrowsesTheSnapshotVersionsAndRestoresOne()
    {
        var tab = Open(AppMode.ProtectPoint, 1);
        BrowseSnapshotVersionsForVdisk(tab);

        RunAndWait(tab, Res.RestoreCompleteMsg);

        Assert.Contains("msagentrc: restored MSSQL$PROD:/sales from snapshot set ss-1 of " + T2 + " RESTORE_DEVICE_POOL=pool1 RESTORE_DEVICE_GROUP=group1", tab.StdoutDest.Text);
    }

    // The data manager list's Add opens the add dialog, which refuses a missing user with the
    // form's message, then stores the appliance in the lockbox; the list's OK chooses it.
    [Fact]
    public void DataManagerAddedThroughItsDialogIsStoredAndChosen()
    {
        var tab = Open(AppMode.VM, 1);
        string user = "";
        // Each tick acts on the topmost dialog; the click is posted, since a timer does not tick
        // again while its own tick runs a dialog. After a minute the dialogs are closed.
        var driver = new System.Windows.Forms.Timer { Interval = 150 };
        Stopwatch watch = Stopwatch.StartNew();
        driver.Tick += (s, e) =>
        {
            Form top = Application.OpenForms.Cast<Form>().Last();
            if (watch.ElapsedMilliseconds > 60000 && top != form)
                top.Close();
            else if (top is AddECDMForm)
            {
                string[] fields = { "dm1.example", "8443", user, "pw1" };
                foreach (var box in All(top).OfType<TextBox>().Zip(fields, (b, f) => new { b, f }))
                    box.b.Text = box.f;
                user = "dmadmin";
                top.BeginInvoke(new Action(top.AcceptButton.PerformClick));
            }
            else if (top is ServerListDialog)
                top.BeginInvoke(new Action(All(top).OfType<Button>().Single(b => b.Text == (((ServerListDialog)top).SelectedItem == null ? "Add..." : "OK")).PerformClick));
        };
        driver.Start();
        ECDMSelector selector = Find<ECDMSelector>(tab);
        All(selector).OfType<Button>().Single().PerformClick();
        driver.Dispose();

        Assert.Contains(boxes, b => b.Contains(Res.EnterUserError));
        Assert.Equal("dm1.example", selector.Appliance.IP);
        Assert.Equal(8443, selector.Appliance.PORT);
        Assert.Contains(PersistedSettings.ListECDMAppliances(), a => a.IP == "dm1.example" && a.USER_NAME == "dmadmin");
    }

    [Fact]
    public void InstantAccessTabLiveMountsTheChosenVersionThroughTheDataManager()
    {
        var tab = Open(AppMode.VM, 2);
        BrowseSnapshotVersions(tab);
        Find<ECDMSelector>(tab).Appliance = new ECDMAppliance { IP = "dm2.example", PORT = 8443, USER_NAME = "dmadmin" };

        RunAndWait(tab, Res.RestoreCompleteMsg);

        // The mount timeout is the kept 7 days, in minutes.
        Assert.Contains("-A VM_DIRECT=TRUE -A DM_MOUNT_TIMEOUT=10080 -A DM_HOST=dm2.example -A DM_PORT=8443 -A DM_USER=dmadmin -c sqlhost.example", tab.StdoutDest.Text);
        Assert.Contains("-A NSR_RESTORE_TYPE=live_mount -I -", tab.StdoutDest.Text);
        Assert.Contains("msagentrc: live mounted MSSQL$PROD:/sales as sales from snapshot set ss-1 of " + T2, tab.StdoutDest.Text);
    }

    // Local volumes come from WMI, which isn't here: the tab says so and offers the original location.
    [Fact]
    public void VolumeRestoreTabRestoresTheSnapshotSetToItsOriginalLocation()
    {
        var tab = Open(AppMode.ProtectPoint, 2);
        BrowseSnapshotVersionsForVdisk(tab);
        PumpUntil(() => boxes.Any(b => b.Contains(new NotImplementedException().Message)));
        Assert.Contains(All(tab).OfType<Label>(), l => l.Text == @"ss-1 (E:\)");
        Assert.Contains(All(tab).OfType<ComboBox>(), c => c.SelectedItem == VolumeRestoreTarget.OriginalLocation);

        // The confirmation's answer here is Cancel, which stops the restore before it starts.
        RunAndWait(tab, Res.ConfirmVolumeRestore);
        Assert.Equal("", tab.StdoutDest.Text);
        UIPersistentStorage.Singleton.PPVolumeRestorePrefs.ConfirmRestore = false;
        RunAndWait(tab, Res.RestoreCompleteMsg);
        Assert.Contains("msagentrc: restored MSSQL$PROD:/sales from snapshot set ss-1 of " + T2, tab.StdoutDest.Text);
    }

    [Fact]
    public void TableRestoreTabMountsTheChosenFullBackupAndDismountsIt()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory, service = Path.Combine(bin, "MountService.exe"), folder = Path.Combine(Temp, "tables");
        Environment.SetEnvironmentVariable("COM_STANDIN_DIR", Path.Combine(Temp, "com"));
        Environment.SetEnvironmentVariable("LOG_DIR", Temp);
        Mono(service, "-register");
        Mono(Path.Combine(bin, "ComStandIn.exe"), "\"" + service + "\"");
        // The table-level check looks the SQL Server host up in DNS, so this backup's client is this machine.
        File.AppendAllLines(Catalog, File.ReadAllLines(Catalog).Where(l => l.StartsWith("ssid=2001\t") || l.StartsWith("ssid=2002\t"))
            .Select(l => l.Replace("ssid=200", "ssid=300").Replace("sqlhost.example", "localhost")));
        Directory.CreateDirectory(Path.Combine(Temp, "data", "3001"));
        File.WriteAllText(Path.Combine(Temp, "data", "3001", "sales.mdf"), "pages");
        Process nwfs = Process.Start(Path.Combine(bin, "nwfs"));
        try
        {
            var tab = Open(AppMode.DD, 2);
            BrowseToDatabases(tab, "localhost").Items[0].Selected = true;
            RunAndWait(tab, Res.TableRestoreNoBackupVersion);
            ListView versions = Find<ListView>(Find<RestoreDatabaseVersionList>(tab));
            PumpUntil(() => versions.Items.Count >= 2);
            versions.Items.Cast<ListViewItem>().Single(i => ((NWSqlVersion)i.Tag).RalsafenBackupTime == T2).Selected = true;
            RunAndWait(tab, Res.TableRestoreLogsWarning);
            versions.SelectedItems.Clear();
            versions.Items.Cast<ListViewItem>().Single(i => ((NWSqlVersion)i.Tag).RalsafenBackupTime == T1).Selected = true;
            RunAndWait(tab, Res.TableRestoreEmptyMountFolderWarning);

            All(tab).OfType<TextBox>().Last().Text = folder;
            RunAndWait(tab, Res.MountServiceSuccess);
            Assert.Equal("pages", File.ReadAllText(Path.Combine(folder, "3001", "sales.mdf")));

            All(tab).OfType<Button>().Single(b => b.Text == "Dismount").PerformClick();
            PumpUntil(() => boxes.Any(b => b.Contains(Res.DisMountServiceSuccess)));
            Assert.False(Directory.Exists(Path.Combine(folder, "3001")));
        }
        finally
        {
            var helper = new MountService.Common.MountClientHelper("VFS");
            if (helper.GetComObject())
                helper.EndAllMountServiceProcesses();
            nwfs.Kill();
            nwfs.WaitForExit();
            File.WriteAllLines(Catalog, File.ReadAllLines(Catalog).Where(l => !l.StartsWith("ssid=300")));
        }
    }

    static void Mono(string exe, string args)
    {
        Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false }).WaitForExit();
    }

    [Fact]
    public void SnapshotLogBackupNeedsADatabaseAndADataDomain()
    {
        var tab = Open(AppMode.ProtectPoint, 0);
        Find<ComboBox>(tab).Text = @"SQLHOST\PROD";
        RunAndWait(tab, Res.SelectDBError);

        CheckedListBox databases = Find<CheckedListBox>(tab);
        databases.Items.Add("sales", true);
        RunAndWait(tab, Res.NoDDSelectedError);
    }

    [Fact]
    public void ClosingWhileAJobRunsAsksToCancelFirst()
    {
        Open(AppMode.DD, 0);
        form.SetRunningState(true);
        Assert.False(All(form).OfType<Button>().Single(b => b.Text == "Run").Enabled);

        form.Close();
        PumpUntil(() => boxes.Any(b => b.Contains(Res.CancelAsk)));
        Assert.True(form.Visible);

        form.SetRunningState(false);
        form.Close();
        Assert.True(form.IsDisposed);
    }
}
