// Does the native Exchange agent's part for 016's ExchangeHelperv2: finds eseutil through the
// Exchange setup key, reads a database header's replay-log range and attributes, and runs a soft
// recovery that fails on missing logs and then succeeds once they are there.
using System;
using System.Collections.Generic;
using System.IO;
using EseUtilsHelper;
using Microsoft.Win32;

class Example
{
    static void Main(string[] args)
    {
        string dir = args[0], db = Path.Combine(dir, "db", "mailbox.edb"), logs = Path.Combine(dir, "logs");
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\ExchangeServer\v14\Setup", "MsiInstallPath", dir + "/");
        Directory.CreateDirectory(Path.GetDirectoryName(db));
        File.WriteAllLines(db, new[] { "State: Dirty Shutdown", "Log Required: 12-15" });
        var helper = new ExchangeHelperv2();
        int min, max;
        helper.GetReplayLogs(true, db, out min, out max);
        Console.WriteLine("Replay logs needed: " + min + " to " + max);

        var attributes = new Dictionary<string, string> { { "State", null }, { "Log Required", null } };
        helper.Execute(new List<string> { "/mh", db }, attributes);
        foreach (var attribute in attributes)
            Console.WriteLine("Attribute " + attribute.Key + " =" + attribute.Value);

        string output;
        var recovery = new List<string> { "/r", "E00", "/l", logs, "/d", Path.GetDirectoryName(db) };
        try
        {
            helper.ExecuteRecovery(recovery, out output);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Recovery without the logs failed:" + ex.Message);
        }
        Directory.CreateDirectory(logs);
        for (int gen = 12; gen <= 15; gen++)
            File.WriteAllText(Path.Combine(logs, "E00" + gen.ToString("X8") + ".log"), "");
        Console.WriteLine("Recovery with the logs: exit code " + helper.ExecuteRecovery(recovery, out output));
        helper.GetReplayLogs(true, db, out min, out max);
        Console.WriteLine("After recovery (no log range in the header): " + min + " to " + max);
    }
}
