using System;
using System.Collections.Generic;
using MountService;
using MountService.Common;
using Xunit;

// The service's own classes in this process: the mount record's XML, the input checks and
// timeouts, and the plug-in lookup over the plug-ins beside the tests.
public class ServiceClassTests
{
    [Fact]
    public void MountPointsXmlRoundTripKeepsRecordsButNotSecretsOrHandles()
    {
        List<MountBackupInfo> backups = new List<MountBackupInfo>
        {
            new MountBackupInfo("db", "100", "full", "11", "/m/a", new IntPtr(5)),
            new MountBackupInfo("log", "200", "incr", "12", "/m/b"),
        };
        MountInfo info = new MountInfo("c1", "s1", "n1", new[] { "o1", "o2" }, "secret", backups);
        info.SetTypeInfo("BBB", "Block Based");
        MountPoints points = new MountPoints();
        points.MountInfoList.Add(info);

        string xml = points.ToXml();
        Assert.Contains("Client=\"c1\"", xml);
        Assert.Contains("Type=\"BBB\"", xml);
        Assert.Contains("<Option>o2</Option>", xml);
        Assert.DoesNotContain("secret", xml);
        Assert.DoesNotContain("Block Based", xml);

        MountInfo back = Assert.Single(MountPoints.FromXml(xml).MountInfoList);
        Assert.Equal(new[] { "c1", "s1", "n1", "BBB" }, new[] { back.Client, back.Server, back.Name, back.MountType });
        Assert.Equal(new[] { "o1", "o2" }, back.Options);
        Assert.Equal(new[] { "11", "12" }, back.getSsidArr());
        Assert.Equal(new[] { "/m/a", "/m/b" }, back.getMountPathArr());
        Assert.Equal(new[] { "full", "incr" }, back.getBackupLevelsArr());
        Assert.Equal(IntPtr.Zero, back.BackupInfoList[0].MountObj);
        Assert.Null(back.getPassPhrasesArr());
    }

    [Theory]
    [InlineData(null, "n", "1", "Invalid client")]
    [InlineData("c", "", "1", "Invalid name")]
    [InlineData("c", "n", "", "Invalid save set ids")]
    [InlineData("c", "n", "1,2", "One backup name, time and level is needed for each save set id")]
    [InlineData("c", "n", "1", null)]
    public void ValidateInputParamsNeedsClientNameAndOneBackupPerSaveSet(string client, string name, string ssids, string error)
    {
        string err = null;
        bool ok = MountUtil.ValidateInputParams(client, "s", name, null, "", new[] { "b" }, new[] { "t" }, new[] { "l" },
            ssids == "" ? new string[0] : ssids.Split(','), ref err);
        Assert.Equal(error == null, ok);
        Assert.Equal(error, err);
    }

    [Theory]
    [InlineData(0u, 0u)]
    [InlineData(1u, MountUtil.MinTimeout)]
    [InlineData(600000u, 600000u)]
    [InlineData(uint.MaxValue, MountUtil.MaxTimeout)]
    public void TimeoutIsKeptWithinBoundsAndZeroMeansNone(uint given, uint expected)
    {
        MountUtil.SetValidTimeoutInMinMax(ref given);
        Assert.Equal(expected, given);
    }

    [Theory]
    [InlineData(new[] { "/debug=3/json/consoleOn" }, true, 3)]
    [InlineData(new[] { "json", "debug=x" }, false, 0)]
    [InlineData(null, false, 0)]
    public void DebugLevelIsTakenFromTheOptions(string[] options, bool found, int level)
    {
        int debugLevel = 0;
        Assert.Equal(found, MountUtil.ParseOptionsForDebugLevel(options, ref debugLevel));
        Assert.Equal(level, debugLevel);
    }

    [Fact]
    public void PlugInLookupKeysLoadablePlugInsByMountType()
    {
        Assert.True(PlugInManager.Instance.LoadPlugIns());
        Assert.True(PlugInManager.Instance.IsMountType("BBB"));
        Assert.False(PlugInManager.Instance.IsMountType("STUB"));
        Assert.False(PlugInManager.Instance.IsMountType(null));
        IMountPlugin plugin = null;
        Assert.False(PlugInManager.Instance.GetAndInitPlugin("STUB", ref plugin));
        Assert.Null(plugin);
        Assert.True(PlugInManager.Instance.GetAndInitPlugin("BBB", ref plugin));
        Assert.Equal("BBB", ((BaseMountPlugin)plugin).MountType);
    }
}
