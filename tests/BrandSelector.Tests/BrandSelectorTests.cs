using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LannoNex.BrandSelector.Domain.Abstract;
using LannoNex.BrandSelector.Domain.Concrete;
using Xunit;

public class BrandSelectorTests
{
    // Copies BrandSelector.exe into a fresh folder with the given routing and an installer
    // script that prints its arguments and exits with 7, then runs it as a user would.
    static string RunLauncher(string provider, string routing, string lang, string args, out int exitCode)
    {
        string dir = Path.Combine(Path.GetTempPath(), "bs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        foreach (string file in Directory.GetFiles(bin, "*BrandSelector*").Concat(Directory.GetFiles(bin, "*.so")))
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        File.WriteAllText(Path.Combine(dir, "inst.sh"), "#!/bin/sh\necho \"$*\" > args.txt\nexit 7\n");
        Process.Start("chmod", "+x " + Path.Combine(dir, "inst.sh")).WaitForExit();
        File.WriteAllText(Path.Combine(dir, "BrandSelector.exe.config"),
            "<configuration><configSections>" +
            "<section name=\"Installers\" type=\"System.Configuration.DictionarySectionHandler\" />" +
            "<section name=\"BrandToLocationRouting\" type=\"System.Configuration.DictionarySectionHandler\" />" +
            "</configSections><appSettings>" +
            "<add key=\"loactionProvider\" value=\"" + provider + "\" />" +
            "<add key=\"exitCodeFile\" value=\"" + Path.GetFileName(dir) + ".txt\" /></appSettings>" +
            "<Installers><add key=\"Local\" value=\"./inst.sh\" /></Installers>" +
            "<BrandToLocationRouting>" + routing + "</BrandToLocationRouting></configuration>");
        var info = new ProcessStartInfo("mono", "BrandSelector.exe " + args) { WorkingDirectory = dir, UseShellExecute = false };
        info.EnvironmentVariables["LANG"] = lang;
        info.EnvironmentVariables.Remove("LC_ALL");
        info.EnvironmentVariables.Remove("LC_CTYPE");
        var process = Process.Start(info);
        process.WaitForExit();
        exitCode = process.ExitCode;
        return dir;
    }

    [Theory]
    [InlineData("UserLcid", "1031")]
    [InlineData("GeoId", "94")]
    [InlineData("Fake", "-1")]
    public void InstallerForTheLocationRunsWithTheLaunchersArgumentsAndItsExitCodeIsKept(string provider, string location)
    {
        int exitCode;
        string dir = RunLauncher(provider, "<add key=\"" + location + "\" value=\"Local\" />", "de_DE.UTF-8", "/s /v", out exitCode);
        Assert.Equal(7, exitCode);
        Assert.Equal("/s /v", File.ReadAllText(Path.Combine(dir, "args.txt")).Trim());
        Assert.Equal("7", File.ReadAllText(Path.Combine(Path.GetTempPath(), Path.GetFileName(dir) + ".txt")));
    }

    [Fact]
    public void NoRouteForTheLocationAndNoDefaultLandsInSetupLog()
    {
        int exitCode;
        string dir = RunLauncher("UserLcid", "<add key=\"1033\" value=\"Local\" />", "de_DE.UTF-8", "/s", out exitCode);
        Assert.Equal(1, exitCode);
        Assert.False(File.Exists(Path.Combine(dir, "args.txt")));
        Assert.Contains("default location ID: -1", File.ReadAllText(Path.Combine(dir, "setup.log")));
    }

    class Location : ICurrentLocationProvider
    {
        public int Id;
        public int GetLocation() { return Id; }
    }

    class CmdLine : ICmdLineProvider
    {
        public string GetFullCommandLine() { return "\"C:\\setup\\BrandSelector.exe\" /s /v "; }
        public string GetExeName() { return "C:\\setup\\BrandSelector.exe"; }
    }

    [Fact]
    public void UnroutedLocationFallsBackToTheDefaultRoute()
    {
        var routing = new Dictionary<int, string> { { 1031, "German" }, { -1, "World" } };
        Assert.Equal("German", new BrandForLocationSelector(new Location { Id = 1031 }).GetBrandForCurrentLocation(routing));
        Assert.Equal("World", new BrandForLocationSelector(new Location { Id = 1041 }).GetBrandForCurrentLocation(routing));
    }

    [Fact]
    public void BrandWithoutInstallerIsRefused()
    {
        var runner = new InstallerRunner(new Dictionary<string, string> { { "World", "a.exe" } },
            new Dictionary<int, string> { { -1, "German" } }, new BrandForLocationSelector(new Location()), new CmdLine());
        var error = Assert.Throws<ApplicationException>(() => runner.GetInstallerToRun());
        Assert.Contains("German", error.Message);
    }

    [Fact]
    public void LauncherPathIsStrippedFromTheArguments()
    {
        Assert.Equal("/s /v", new CmdLineProcessor(new CmdLine()).GetCmdLineToPassToInstaller());
    }
}
