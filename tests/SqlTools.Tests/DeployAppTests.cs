using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ddbmaSQLCLRDeployApp;
using Xunit;

public class DeployAppTests
{
    static int Run(string args, out string output)
    {
        var info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ddbmaSQLCLRDeployApp.exe") + " " + args)
            { UseShellExecute = false, RedirectStandardOutput = true };
        var process = Process.Start(info);
        output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return process.ExitCode;
    }

    [Fact]
    public void InstallReachesTheInstanceConnection()
    {
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        var accepted = server.AcceptTcpClientAsync();
        accepted.ContinueWith(t => t.Result.Close());
        string output;
        Assert.Equal(DeployAppArgs.ERROR_FAILED, Run("-m install -r -i 127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port, out output));
        Assert.True(accepted.IsCompleted);
        Assert.Contains("Install failed", output);
        server.Stop();
    }

    [Fact]
    public void HelpPrintsUsage()
    {
        string output;
        Assert.Equal(DeployAppArgs.ERROR_USAGE, Run("-h", out output));
        Assert.StartsWith("Usage: ddbmaSQLCLRDeployApp.exe", output);
    }

    [Theory]
    [InlineData(1, "-help", "-m", "bad")]
    [InlineData(2, "-m", "bad")]
    [InlineData(2, "-i")]
    [InlineData(2, "-u", "-p", "pw")]
    [InlineData(2, "-q", "stray")]
    public void BadOrHelpArgumentsStopParsing(int status, params string[] args)
    {
        Assert.Equal(status, new DeployAppArgs().processArgs(args));
    }

    [Fact]
    public void ArgumentsSetTheDeployment()
    {
        var args = new DeployAppArgs();
        Assert.Equal(0, args.processArgs(new[] { "-m", "UNINSTALL", "-i", @"host\inst", "-u", "sa", "-p", "", "-q", "-r" }));
        Assert.False(args.isInstall);
        Assert.Equal(@"host\inst|sa|", args.instanceName + "|" + args.username + "|" + args.password);
        Assert.True(args.isQuiet && args.installPP);
    }
}
