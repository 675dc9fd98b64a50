using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using BelneTro.BackupData;
using BelneTro.MountData;
using Xunit;

namespace Exchange.Tests
{
    // The parsers of agent output: keyvalue list lines, mount records and log-format lines.
    public class ParserTests
    {
        [Fact]
        public void ListLinesBuildOneBackupPerGeneration()
        {
            string agent = Host.FakeAgent("list",
                "1 CLIENT\tex1.lab", "a line without a tab",
                "1 VERSION\tAPPLICATIONS:\\Microsoft Exchange 2016\\DB1", "1 VERSION_TIME\t200", "1 VERSION_BACKUP_ID\tmsapp_bbb:200",
                "1 VERSION_LOGFILES_FILEPATH\t/x/logs/E00.log", "1 VERSION_ATTRIBUTE\tNSR_EXCHANGE_SOURCE_DB_GUID\tnot-a-guid",
                "1 VERSION_ATTRIBUTE\t*NSR_BACKUP_GENERATIONID\tg1",
                "1 VERSION\tAPPLICATIONS:\\Microsoft Exchange 2016", "1 VERSION_LEVEL\tincr", "1 VERSION_TIME\t300",
                "1 VERSION_BACKUP_ID\tmsapp_bbb:300", "1 VERSION_ATTRIBUTE\t*NSR_BACKUP_GENERATIONID\tg2");
            var backups = Host.Run("Get-ExchangeBackup -BBB -ClientName x @dd -ExeFileName " + agent).Select(o => (ExchangeBackup)o.BaseObject).ToArray();
            Assert.Equal(new[] { "msapp_bbb:200", "msapp_bbb:300" }, backups.Select(b => b.BackupID));
            Assert.Equal("ex1.lab", backups[0].ClientName);
            Assert.Equal("/x/logs", backups[0].BackupDatabases.Single().LogFolderPath);
            Assert.Equal(Guid.Empty, backups[0].BackupDatabases[0].Guid);
            Assert.Equal("incr", backups[1].Level);
            Assert.Empty(backups[1].BackupDatabases);
        }

        [Fact]
        public void AnErrorLineEndsTheListInAnError()
        {
            Assert.Equal("catalog unreachable", Host.Fails("Get-ExchangeBackup -BBB -ClientName x @dd -ExeFileName " + Host.FakeAgent("error", "1 ERROR\tcatalog unreachable")));
        }

        [Fact]
        public void MountRecordsEndAtABlankLineOrTheEndOfOutput()
        {
            var parser = new MountMessageParser();
            var output = new PSDataCollection<PSObject>();
            Assert.True(parser.HandleMessage("MountPath\t/m/1", output));
            Assert.True(parser.HandleMessage("SaveTime\tmsapp_pp:1", output));
            Assert.True(parser.HandleMessage("", output));
            Assert.False(parser.HandleMessage("", output));
            Assert.False(parser.HandleMessage("no tab", output));
            parser.HandleMessage("MountPath\t/m/2", output);
            parser.Close(output);
            Assert.Equal(new[] { "/m/1", "/m/2" }, output.Select(o => ((ExchangeMount)o.BaseObject).MountPath));
            Assert.Equal(new[] { "msapp_pp:1" }, ((ExchangeMount)output[0].BaseObject).BackupID);
        }

        [Fact]
        public void AMountStatusNeedsSnapshotsBackupAndBookmark()
        {
            var status = new Dictionary<string, List<string>> {
                { "SnapshotSetID", new List<string> { "s" } }, { "SnapshotID", new List<string> { "i" } },
                { "SaveTime", new List<string> { "a:1", "a:2" } }, { "Bookmark", new List<string> { "b" } } };
            var parser = new MountMessageParser();
            Assert.Equal(new[] { "a:1", "a:2" }, parser.CreateMountFromDictionary(status).BackupID);
            status.Remove("Bookmark");
            Assert.Null(parser.CreateMountFromDictionary(status));
            Assert.Null(parser.CreateMountFromDictionary(new Dictionary<string, List<string>>()));
        }

        [Fact]
        public void LogFormatLinesAreReformattedAndStderrBecomesWarnings()
        {
            string agent = Host.FakeAgent("restore", "0 86400 2 0 1 0 0 0 host msagentrc restore x 11 restored %s 1 0 3 DB1",
                "0 86400 2 0 1 0 0 0 host msagentrc restore x 4 done", "plain line");
            System.IO.File.AppendAllText(agent, "echo 'disk slow' >&2\n");
            Host.Run("Restore-ExchangeBackup -NormalRestore -BackupID 1 -ExchVersion 2016 -ClientName x @dd -Confirm:$false -Verbose -ExeFileName " + agent, out PSDataStreams streams);
            string when = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("F");
            Assert.Contains(when + ": restored DB1", streams.Verbose.Select(v => v.Message));
            // A message whose text ends the line has no string count after it.
            Assert.Contains(when + ": done", streams.Verbose.Select(v => v.Message));
            Assert.Contains("plain line", streams.Verbose.Select(v => v.Message));
            Assert.Equal(new[] { "disk slow" }, streams.Warning.Select(w => w.Message));
        }
    }
}
