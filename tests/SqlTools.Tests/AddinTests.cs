using System;
using System.IO;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.Win32;
using ObsaVo;
using SQLUtilNS;
using Xunit;

public class AddinTests
{
    static readonly DTE2 Dte = (DTE2)new Host(typeof(DTE2)).GetTransparentProxy();
    static readonly AddIn AddIn = (AddIn)new Host(typeof(AddIn)).GetTransparentProxy();

    public AddinTests()
    {
        Assert.NotNull(TestHost.Dir);
    }

    static Connect Connected(int protectPoint, int vmDirect)
    {
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\JALVETRO", "EnableSSMSProtectPoint", protectPoint);
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RENRILIO\JALVETRO", "VMDirectEnabled", vmDirect);
        var connect = new Connect();
        Array custom = new object[0];
        connect.OnConnection(Dte, ext_ConnectMode.ext_cm_AfterStartup, AddIn, ref custom);
        connect.OnDisconnection(ext_DisconnectMode.ext_dm_UserClosed, ref custom);
        return connect;
    }

    [Theory]
    [InlineData(0, 0, "DDBackup", "DD")]
    [InlineData(1, 0, "PPBackup", "ProtectPoint")]
    [InlineData(1, 1, "VMDirect", "VM")]
    public void TheRegistryChoosesTheCommandThatStartsTheAppInItsMode(int protectPoint, int vmDirect, string command, string mode)
    {
        Connect connect = Connected(protectPoint, vmDirect);
        Assert.Equal(command, Host.LastCommand);
        string args = Path.Combine(TestHost.Dir, mode + ".args");
        File.WriteAllText(ObsaVo.Connect.AppPath, "#!/bin/sh\necho \"$@\" > " + args + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + ObsaVo.Connect.AppPath).WaitForExit();
        object input = null, output = null;
        bool handled = false;
        connect.Exec("ObsaVo.Addin." + command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
        Assert.True(handled);
        Assert.Equal(mode + "\n", TestHost.WaitFor(args, mode));
    }

    [Fact]
    public void OtherCommandsAreNotHandled()
    {
        Connect connect = Connected(0, 0);
        object input = null, output = null;
        bool handled = true;
        connect.Exec("Other.Addin.DDBackup", vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
        Assert.False(handled);
    }

    [Theory]
    [InlineData(@"HOST\SQLEXPRESS", "HOST", "SQLEXPRESS", false)]
    [InlineData(@"HOST\MSSQLSERVER", "HOST", "MSSQLSERVER", true)]
    [InlineData("HOST", "", "", false)]
    public void InstancePathsSplitAtTheFirstBackslash(string path, string server, string instance, bool isDefault)
    {
        Assert.Equal(server, SQLUtil.GetServerNameFromPath(path));
        Assert.Equal(instance, SQLUtil.GetInstanceNameFromPath(path));
        Assert.Equal(isDefault, SQLUtil.IsSQLDefaultInstance(path));
    }
}
