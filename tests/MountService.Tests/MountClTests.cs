using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

// MountCl.exe run as a user runs it, one mode a test: its calls reach MountService.exe (started by
// the COM stand-in) and the BBB plug-in there, over a catalog of save set 7001 of client c1. The
// registry, the stand-in's folder, the catalog and the logs are this run's own (temp folder).
public class MountClTests : IDisposable
{
    static readonly string Root = Path.Combine(Path.GetTempPath(), "mountservice-" + Process.GetCurrentProcess().Id);
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string ServiceExe = Path.Combine(Bin, "MountService.exe");
    static readonly string ServerFile = Path.Combine(Root, "com", "{c4b296c2-d3cf-4d13-8c49-b9e724292f43}");
    const string ClsidKey = @"CLSID\{c4b296c2-d3cf-4d13-8c49-b9e724292f43}\LocalServer32";

    static MountClTests()
    {
        Directory.CreateDirectory(Path.Combine(Root, "data", "7001"));
        File.WriteAllText(Path.Combine(Root, "data", "7001", "db1.edb"), "pages");
        File.WriteAllText(Path.Combine(Root, "catalog.tsv"), "ssid=7001\tclient=c1\tname=db1\ttime=1700000000\tlevel=full\n");
        Environment.SetEnvironmentVariable("BACKUP_CATALOG", Path.Combine(Root, "catalog.tsv"));
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        Environment.SetEnvironmentVariable("COM_STANDIN_DIR", Path.Combine(Root, "com"));
        Environment.SetEnvironmentVariable("LOG_DIR", Root);
        Mono(ServiceExe, "-register");
        Mono(Path.Combine(Bin, "ComStandIn.exe"), ServiceExe);
    }

    // Ends the service and every mount after each test.
    public void Dispose()
    {
        MountCl("-m", "Admin", "-o", "EndMountService");
        ServiceEnded();
    }

    static string Mono(string exe, params string[] args)
    {
        ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        using (Process p = Process.Start(psi))
        {
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    static string MountCl(params string[] args)
    {
        return Mono(Path.Combine(Bin, "MountCl.exe"), args);
    }

    // Mounts save set 7001 under name; returns the mounted path MountCl prints.
    static string Mount(string name, string timeOut = "600000")
    {
        string output = MountCl("-m", "Mount", "--mt=BBB", "-c", "c1", "-n", name, "-p", "/unused", "--bn=db1", "--bt=1700000000", "--bl=full", "--ssids=7001", "-t", timeOut);
        Assert.Contains("Mount Succeeded for " + name, output);
        return output.Split('\n').Single(l => l.StartsWith("\t")).Trim();
    }

    // True once the service process has revoked its class object (it is gone or going).
    static bool ServiceEnded(int seconds = 10)
    {
        for (int i = 0; i < seconds * 10 && File.Exists(ServerFile); i++)
            System.Threading.Thread.Sleep(100);
        return !File.Exists(ServerFile);
    }

    [Fact]
    public void RegisterWritesTheLocalServerKeyAndUnregisterRemovesIt()
    {
        Mono(ServiceExe, "-unregister");
        Assert.Null(Registry.ClassesRoot.OpenSubKey(ClsidKey));
        Mono(ServiceExe, "-register");
        Assert.Equal(ServiceExe, Registry.ClassesRoot.OpenSubKey(ClsidKey).GetValue(null));
    }

    [Fact]
    public void MountPrintsThePathHoldingTheSaveSetAndTheMountOutlivesTheClient()
    {
        string path = Mount("m1");
        Assert.Equal("pages", File.ReadAllText(Path.Combine(path, "db1.edb")));
        Assert.Contains("IsMount Succeeded for m1", MountCl("-m", "IsMount", "--mt=BBB", "-c", "c1", "-n", "m1"));
    }

    [Fact]
    public void OnePathIsGivenToEverySaveSetOfTheMount()
    {
        string output = MountCl("-m", "Mount", "--mt=BBB", "-c", "c1", "-n", "m1", "-p", "/unused", "--bn=db1,db1", "--bt=1700000000,1700000000", "--bl=full,full", "--ssids=7001,7001", "-t", "600000");
        Assert.Contains("Mount Succeeded for m1", output);
        Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("\t")));
    }

    [Fact]
    public void IsMountFailsForANameNotMounted()
    {
        Mount("m1");
        Assert.Contains("IsMount Failed for m2", MountCl("-m", "IsMount", "--mt=BBB", "-c", "c1", "-n", "m2"));
    }

    [Fact]
    public void ListMountPrintsEachMountWithItsBackups()
    {
        string path = Mount("m1");
        string output = MountCl("-m", "ListMount", "--mt=BBB", "-c", "c1");
        Assert.Contains("Mount Point Name:m1", output);
        Assert.Contains("#: 1 Name: db1 Time: 1700000000 Level: full SSId: 7001 Path: " + path, output);
    }

    [Fact]
    public void GetExpireTimeGivesTheEndOfTheTimedMount()
    {
        Mount("m1", "600000");
        string output = MountCl("-m", "GetExpireTime", "--mt=BBB", "-c", "c1");
        string time = output.Split('\n').Single(l => l.StartsWith("Expire Time is :")).Substring(16).Trim();
        DateTime expire = DateTime.ParseExact(time, "yyyy/MM/dd hh:mm:ss tt", CultureInfo.CurrentCulture);
        Assert.InRange(expire, DateTime.Now.AddMinutes(9), DateTime.Now.AddMinutes(10));
    }

    [Fact]
    public void DisMountRemovesTheMountAndTheLastOneEndsTheService()
    {
        string path = Mount("m1");
        Assert.Contains("DisMount Succeeded for m1", MountCl("-m", "DisMount", "--mt=BBB", "-c", "c1", "-n", "m1"));
        Assert.False(Directory.Exists(path));
        Assert.True(ServiceEnded());
    }

    [Fact]
    public void DisMountAllRemovesEveryMount()
    {
        string[] paths = { Mount("m1"), Mount("m2") };
        Assert.Contains("DisMountAll Succeeded", MountCl("-m", "DisMountAll", "--mt=BBB", "-c", "c1"));
        Assert.DoesNotContain(paths, Directory.Exists);
    }

    [Fact]
    public void MountEventsPrintsTheEventsTheServiceFires()
    {
        string output = MountCl("-m", "MountEvents", "--mt=BBB", "-c", "c1", "-t", "500");
        Assert.Contains("Event: OnMount TestDb1\nEvent: OnDisMount TestDb1\nEvent: OnShutdown", output);
        Assert.Contains("Done..Executing Command line", output);
    }

    [Fact]
    public void AdminEndMountServiceDismountsAndEndsTheService()
    {
        string path = Mount("m1");
        Assert.Contains("EndAllMountService Succeeded", MountCl("-m", "Admin", "-o", "EndMountService"));
        Assert.True(ServiceEnded());
        Assert.False(Directory.Exists(path));
    }

    [Fact]
    public void ATimedMountEndsByItselfAtTheShortestTimeout()
    {
        string path = Mount("m1", "1"); // raised to MountUtil.MinTimeout, 10 s
        Assert.True(Directory.Exists(path));
        Assert.True(ServiceEnded(30));
        Assert.False(Directory.Exists(path));
    }

    [Theory]
    [InlineData("Invalid Required Parameters 'name' for Mount mode", "-m", "Mount", "--mt=BBB", "-c", "c1", "--bn=db1", "--bt=1", "--bl=full", "--ssids=7001", "-t", "1000")]
    [InlineData("Invalid MountType", "-m", "Mount", "--mt=XYZ", "-c", "c1", "-n", "m1")]
    [InlineData("Error: No Mount points added: Save set 7999 of client c1 is not in the backup catalog", "-m", "Mount", "--mt=BBB", "-c", "c1", "-n", "m1", "-p", "/x", "--bn=db1", "--bt=1", "--bl=full", "--ssids=7999", "-t", "1000")]
    public void BadInputIsReportedNotThrown(string expected, params string[] args)
    {
        string output = MountCl(args);
        Assert.Contains(expected, output);
        Assert.DoesNotContain("Exception", output);
    }
}
