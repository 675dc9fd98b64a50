using System;
using System.Diagnostics;
using System.IO;
using MountService;
using MountService.Common;
using RENRILIO.RalsaFen.VFSMountServicePlugIn;
using Xunit;

// The VFS and BBB mount plug-ins as the mount service's plug-in lookup finds them, over a catalog
// of two save sets of client c1 (in a temporary folder named by $BACKUP_CATALOG); the VFS server
// process nwfs runs unless a test stops it.
public class MountPluginTests : IDisposable
{
    static readonly string Root = Path.Combine(Path.GetTempPath(), "mountplugins-tests");
    readonly Process nwfs;

    static MountPluginTests()
    {
        if (Directory.Exists(Root))
            Directory.Delete(Root, true);
        Directory.CreateDirectory(Path.Combine(Root, "data", "2001"));
        Directory.CreateDirectory(Path.Combine(Root, "data", "2002", "logs"));
        File.WriteAllText(Path.Combine(Root, "data", "2001", "db.edb"), "mail");
        File.WriteAllText(Path.Combine(Root, "data", "2002", "logs", "e00.log"), "log");
        File.WriteAllText(Path.Combine(Root, "catalog.tsv"),
            "ssid=2001\tclient=c1\tname=db\ttime=1\tlevel=full\nssid=2002\tclient=c1\tname=logs\ttime=2\tlevel=incr\n");
        Environment.SetEnvironmentVariable("BACKUP_CATALOG", Path.Combine(Root, "catalog.tsv"));
        PlugInManager.Instance.LoadPlugIns();
    }

    public MountPluginTests()
    {
        nwfs = Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nwfs"));
    }

    public void Dispose()
    {
        Plugin("VFS").DisMountAll();
        Plugin("BBB").DisMountAll();
        if (!nwfs.HasExited)
            nwfs.Kill();
        nwfs.WaitForExit();
    }

    // The plug-in the service's lookup gives for the mount type, initialised.
    static IMountPlugin Plugin(string type)
    {
        IMountPlugin plugin = null;
        Assert.True(PlugInManager.Instance.GetAndInitPlugin(type, ref plugin));
        return plugin;
    }

    static string[] Mount(IMountPlugin plugin, string name, params string[] ssids)
    {
        string[] paths = null;
        MountInfo info = new MountInfo("c1", "server1", name, null, "", ssids, ssids, ssids, ssids, new string[ssids.Length]);
        Assert.True(plugin.MountPaths(info, ref paths), plugin.LastError);
        return paths;
    }

    [Theory]
    [InlineData("VFS", "2001/db.edb", "2002/logs/e00.log")]
    [InlineData("BBB", "db.edb", "logs/e00.log")]
    public void MountPutsEachSaveSetAtItsPath(string type, string first, string second)
    {
        IMountPlugin plugin = Plugin(type);
        string[] paths = Mount(plugin, "m1", "2001", "2002");
        Assert.Equal("mail", File.ReadAllText(Path.Combine(paths[0], first)));
        Assert.Equal("log", File.ReadAllText(Path.Combine(paths[1], second)));
        Assert.True(plugin.IsMount("m1"));
    }

    [Theory]
    [InlineData("VFS")]
    [InlineData("BBB")]
    public void DisMountTakesTheSaveSetsAway(string type)
    {
        IMountPlugin plugin = Plugin(type);
        string[] paths = Mount(plugin, "m1", "2001");
        Assert.True(plugin.DisMount("m1"), plugin.LastError);
        Assert.False(Directory.Exists(paths[0]));
        Assert.False(plugin.IsMount());
    }

    [Theory]
    [InlineData("VFS", 1)]
    [InlineData("BBB", 2)]
    public void DisMountAllTakesEveryMountAway(string type, int mounts)
    {
        IMountPlugin plugin = Plugin(type);
        string[] first = Mount(plugin, "m1", "2001");
        string[] last = mounts > 1 ? Mount(plugin, "m2", "2002") : first;
        Assert.True(plugin.DisMountAll());
        Assert.False(Directory.Exists(first[0]) || Directory.Exists(last[0]));
        Assert.False(plugin.IsMount());
    }

    [Theory]
    [InlineData("VFS")]
    [InlineData("BBB")]
    public void UnknownSaveSetIsRefusedWithTheReason(string type)
    {
        IMountPlugin plugin = Plugin(type);
        string[] paths = null;
        Assert.False(plugin.MountPaths(new MountInfo("c1", "server1", "m1", null, "", "x", "1", "full", "9999", ""), ref paths));
        Assert.Contains("Save set 9999 of client c1 is not in the backup catalog", plugin.LastError);
        Assert.False(plugin.IsMount());
    }

    [Fact]
    public void VfsFailsWhileItsServerIsDown()
    {
        IMountPlugin plugin = Plugin("VFS");
        nwfs.Kill();
        nwfs.WaitForExit();
        Assert.False(new VFSHelper().Init());
        string[] paths = null;
        Assert.False(plugin.MountPaths(new MountInfo("c1", "server1", "m1", null, "", "db", "1", "full", "2001", ""), ref paths));
        Assert.Equal("The VFS server nwfs is not running", plugin.LastError);
    }
}
