using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BreadCrumbGenerator;
using Microsoft.Win32;
using Xunit;

// The tests share the registry, the catalog and the settings file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BreadCrumbTests : IDisposable
{
    const string DiscoveryKey = @"SYSTEM\CurrentControlSet\services\AgentBackupDiscovery";
    const string SqlKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "breadcrumb-tests-" + Process.GetCurrentProcess().Id);
    static readonly long Now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    // Mono's registry and the backup catalog go to a folder of the run's own, seeded through the
    // registry API as a user would; ms_agent_admin is installed beside the program.
    static BreadCrumbTests()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Temp, "registry"));
        Environment.SetEnvironmentVariable("BACKUP_CATALOG", Path.Combine(Temp, "catalog.tsv"));
        Directory.CreateDirectory(Temp);
        Environment.CurrentDirectory = Temp;
        Process.Start("sh", "\"" + Path.Combine(Bin, "install.sh") + "\" \"" + Bin + "\"").WaitForExit();
        File.WriteAllLines(Path.Combine(Temp, "catalog.tsv"), new[]
        {
            "ssid=1001\tclient=sql1\tname=MSSQL:db1\ttime=" + (Now - 10 * 86400) + "\tlevel=full\tapp=sql",
            "ssid=1002\tclient=sql1\tname=MSSQL:db1\ttime=" + (Now - 45 * 86400) + "\tlevel=full\tapp=sql",
            "ssid=1003\tclient=sql2\tname=MSSQL:db2\ttime=" + (Now - 5 * 86400) + "\tlevel=full\tapp=sql",
        });
    }

    readonly Logger logger = new Logger();
    readonly string destination = Path.Combine(Temp, "out");
    // The settings file is the machine's own; one that was there before a test is put back after it.
    readonly byte[] savedSettings = File.Exists(BreadCrumbGeneratorForm.SettingsFile) ? File.ReadAllBytes(BreadCrumbGeneratorForm.SettingsFile) : null;

    public BreadCrumbTests()
    {
        Registry.LocalMachine.CreateSubKey(SqlKey).Close();
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + DiscoveryKey, "BREADCRUMB_DISCOVERY_STATUS", 2, RegistryValueKind.DWord);
        File.Delete(BreadCrumbGeneratorForm.SettingsFile);
        Directory.CreateDirectory(destination);
    }

    public void Dispose()
    {
        File.Delete(BreadCrumbGeneratorForm.SettingsFile);
        if (savedSettings != null)
            File.WriteAllBytes(BreadCrumbGeneratorForm.SettingsFile, savedSettings);
        Directory.Delete(destination, true);
    }

    BreadCrumbGeneratorForm Form(params string[] clients)
    {
        var form = new BreadCrumbGeneratorForm(logger);
        form.DestinationTextBox.Text = destination;
        foreach (string client in clients)
            form.SourcesGridView.Rows.Add(true, client, "dd1.example", "/su1", "ddboost", "DDX100");
        return form;
    }

    static string Generate(BreadCrumbGeneratorForm form, bool expected)
    {
        string message, caption;
        Assert.Equal(expected, form.GenerateBreadCrumbs(out message, out caption));
        return message;
    }

    [Fact]
    public void GenerateWritesOneFileASourceForThePeriodAndCleansEarlierOnes()
    {
        string old = Path.Combine(destination, "sql1", "old.breadcrumb");
        Directory.CreateDirectory(Path.GetDirectoryName(old));
        File.WriteAllText(old, "");
        using (var form = Form("sql1", "sql2"))
            Assert.Equal("Breadcrumb file(s) are generated successfully", Generate(form, true));
        Assert.False(File.Exists(old));
        string sql1 = File.ReadAllText(Path.Combine(destination, "sql1", "dd1.example__su1.breadcrumb"));
        Assert.Contains("apptype=sql", sql1);
        Assert.Contains("ssid=1001", sql1);
        Assert.DoesNotContain("ssid=1002", sql1);
        Assert.Contains("ssid=1003", File.ReadAllText(Path.Combine(destination, "sql2", "dd1.example__su1.breadcrumb")));
        Assert.True(File.Exists(BreadCrumbGeneratorForm.SettingsFile));
    }

    [Fact]
    public void PeriodStartsOneToThreeMonthsBack()
    {
        using (var form = Form())
            for (int months = 1; months <= 3; months++)
            {
                form.PeriodComboBox.SelectedIndex = months - 1;
                Assert.Equal(new DateTime(2024, 3, 31).AddMonths(-months), form.PeriodStart(new DateTime(2024, 3, 31)));
            }
    }

    [Fact]
    public void SettingsSurviveARestart()
    {
        using (var form = Form("sql1", "sql2"))
        {
            form.SourcesGridView.Rows[1].Cells[0].Value = false;
            form.PeriodComboBox.SelectedIndex = 2;
            form.SaveSettings();
        }
        using (var form = new BreadCrumbGeneratorForm(logger))
        {
            form.LoadSettings();
            Assert.Equal(2, form.PeriodComboBox.SelectedIndex);
            Assert.Equal(destination, form.DestinationTextBox.Text);
            var rows = form.SourcesGridView.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => string.Join(",", r.Cells.Cast<System.Windows.Forms.DataGridViewCell>().Select(c => c.Value))).ToArray();
            Assert.Equal(new[] { "True,sql1,dd1.example,/su1,ddboost,DDX100", "False,sql2,dd1.example,/su1,ddboost,DDX100" }, rows);
        }
    }

    [Fact]
    public void GenerateRefusesWhatItCannotWrite()
    {
        using (var form = Form())
        {
            Assert.StartsWith("Unable to find any source", Generate(form, false));
            form.SourcesGridView.Rows.Add(true, " ", "dd1.example", "/su1", "ddboost", "DDX100");
            Assert.StartsWith("Client Name cannot be empty", Generate(form, false));
            form.SourcesGridView.Rows[0].Cells[1].Value = "nosuchhost";
            Assert.StartsWith("Client Name is incorrect: nosuchhost", Generate(form, false));
            form.DestinationTextBox.Text = Path.Combine(Temp, "missing");
            Assert.Equal("Breadcrumb file generation failure: Invalid Destination path", Generate(form, false));
        }
        Registry.LocalMachine.DeleteSubKeyTree(SqlKey);
        using (var form = Form("sql1"))
            Assert.Equal("Unable to determine Application type.", Generate(form, false));
    }

    [Fact]
    public void ExchangeServersGetExchangeBreadcrumbs()
    {
        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Exchange\ClientAccessRole").Close();
        try
        {
            Assert.Equal("exchange", BreadCrumbGeneratorForm.GetAppType());
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Exchange\ClientAccessRole");
        }
    }

    // Mono keeps the registry a process has read in memory, so the status ms_agent_admin writes
    // is read in a new application domain.
    static bool CompletedOnDisk()
    {
        AppDomain domain = AppDomain.CreateDomain("registry", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            domain.DoCallBack(() => AppDomain.CurrentDomain.SetData("done", Helper.IsDiscoveryCompleted(new Logger())));
            return (bool)domain.GetData("done");
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    [Fact]
    public void DiscoveryIsMarkedRunningUntilMsAgentAdminCompletesIt()
    {
        string message;
        using (var form = Form())
            Assert.True(form.TriggerDiscovery(out message));
        Assert.True(Helper.IsDiscoveryInProgress(logger));
        Assert.Contains("ms_agent_admin.exe\" list_discovered", message);
        for (int i = 0; i < 60 && !CompletedOnDisk(); i++)
            Thread.Sleep(500);
        Assert.True(CompletedOnDisk());
        Assert.Contains("sql1\t\t", File.ReadAllText(Path.Combine(Temp, "breadcrumb_discovery.txt")));

        Registry.LocalMachine.DeleteSubKeyTree(DiscoveryKey);
        using (var form = Form())
            Assert.False(form.TriggerDiscovery(out message));
        Assert.Equal("Falied to fetch Registry Key", message);
    }

    [Fact]
    public void DiscoveryStatusReadsOnlyOneAsRunningAndTwoAsDone()
    {
        foreach (int value in new[] { 0, 1, 2, 3 })
        {
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + DiscoveryKey, "BREADCRUMB_DISCOVERY_STATUS", value, RegistryValueKind.DWord);
            Assert.Equal(value == 1, Helper.IsDiscoveryInProgress(logger));
            Assert.Equal(value == 2, Helper.IsDiscoveryCompleted(logger));
        }
        Assert.True(Helper.deleteDiscoveryStatus(logger));
        Assert.False(Helper.IsDiscoveryInProgress(logger) || Helper.IsDiscoveryCompleted(logger));
        Assert.False(Helper.deleteDiscoveryStatus(logger));
        Registry.LocalMachine.DeleteSubKeyTree(DiscoveryKey);
        Assert.False(Helper.setDiscoveryStatus(logger, 1));
        Assert.False(Helper.IsDiscoveryInProgress(logger));
    }

    [Fact]
    public void MaintenanceMarkerStopsTheProgram()
    {
        string marker = Path.Combine(Path.GetDirectoryName(Bin.TrimEnd('/')), "tmp", "7FFEFD30_C062_4803_BFE7_8A52A9BC4442");
        Directory.CreateDirectory(Path.GetDirectoryName(marker));
        File.WriteAllText(marker, "");
        try
        {
            using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "BreadCrumbGenerator.exe") + "\"") { UseShellExecute = false }))
            {
                var clock = Stopwatch.StartNew();
                bool ended = program.WaitForExit(30000);
                if (!ended)
                    program.Kill();
                Assert.True(ended);
                Assert.InRange(clock.Elapsed.TotalSeconds, 4.5, 30);
            }
        }
        finally
        {
            File.Delete(marker);
        }
    }
}
