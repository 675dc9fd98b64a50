using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using EseUtilsHelper;
using Microsoft.Win32;
using Xunit;

// Runs ExchangeHelperv2 as the native agent would, against the eseutil of the agent stand-in
// installed under a private Exchange install path (a private Mono registry names it).
public class EseUtilsTests
{
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "ese-" + Guid.NewGuid().ToString("N"));

    static EseUtilsTests()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
        Process.Start("sh", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "install.sh") + " " + Path.Combine(Dir, "Bin")).WaitForExit();
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\ExchangeServer\v15\Setup", "MsiInstallPath", Dir + "/");
    }

    static string Database(params string[] header)
    {
        string db = Path.Combine(Dir, Guid.NewGuid().ToString("N"), "db.edb");
        Directory.CreateDirectory(Path.GetDirectoryName(db));
        File.WriteAllLines(db, header);
        return db;
    }

    [Theory]
    [InlineData("Log Required: 12-15", 12, 15)]
    [InlineData("State: Clean Shutdown", 0, 0)]
    public void GetReplayLogsReadsTheRequiredRange(string header, int min, int max)
    {
        int first, last;
        new ExchangeHelperv2().GetReplayLogs(false, Database(header), out first, out last);
        Assert.Equal(new[] { min, max }, new[] { first, last });
    }

    [Fact]
    public void GetReplayLogsRefusesAMissingDatabase()
    {
        int first, last;
        var ex = Assert.Throws<Exception>(() => new ExchangeHelperv2().GetReplayLogs(true, Path.Combine(Dir, "none.edb"), out first, out last));
        Assert.Contains("Invalid db file path", ex.Message);
    }

    [Fact]
    public void ExecuteFillsTheRequestedAttributesFromTheOutput()
    {
        var attributes = new Dictionary<string, string> { { "State", null }, { "Log Required", null } };
        new ExchangeHelperv2().Execute(new List<string> { "/mh", Database("State: Dirty Shutdown", "Log Required: 3-4") }, attributes);
        Assert.Equal("State: Dirty Shutdown", attributes["State"].Trim());
        Assert.Equal("Log Required: 3-4 (0x3-0x4)", attributes["Log Required"].Trim());

        attributes = new Dictionary<string, string> { { "Repair Count", null } };
        var ex = Assert.Throws<Exception>(() => new ExchangeHelperv2().Execute(new List<string> { "/mh", Database("State: Clean Shutdown") }, attributes));
        Assert.Contains("No value set for eseutil attribute Repair Count", ex.Message);
    }

    [Fact]
    public void ExecuteRecoveryFailsOnMissingLogsThenReturnsZero()
    {
        string db = Database("State: Dirty Shutdown", "Log Required: 10-11");
        string logs = Path.GetDirectoryName(db), output;
        var recovery = new List<string> { "/r", "E00", "/l", logs, "/d", db };
        var ex = Assert.Throws<Exception>(() => new ExchangeHelperv2().ExecuteRecovery(recovery, out output));
        Assert.Contains("error -528", ex.Message);

        File.WriteAllText(Path.Combine(logs, "E000000000A.log"), "");
        File.WriteAllText(Path.Combine(logs, "E000000000B.log"), "");
        Assert.Equal(0, new ExchangeHelperv2().ExecuteRecovery(recovery, out output));
        Assert.Contains("Operation completed successfully", output);
        Assert.Contains("State: Clean Shutdown", File.ReadAllText(db));
    }
}
