// Stand-in for ddbmexptool, the agents' save set deletion tool: with -Y (confirmed) and -n mssql
// it deletes the SQL save sets of client -c (and save time -t when given) named on the command
// line from the catalog, with their data.
using System;
using System.Collections.Generic;

static partial class Tools
{
    static int ddbmexptool(string[] args)
    {
        var names = new List<string>();
        var flags = SqlAgentArgs(args, names);
        if (!flags.ContainsKey('Y') || !flags.ContainsKey('n') || flags['n'][0] != "mssql")
            throw new Exception("usage: ddbmexptool -c <client> [-t <save time>] <save set name>... -Y -n mssql");
        var sets = SqlSaveSets(flags, names);
        foreach (var set in sets)
        {
            Catalog.Delete(set["ssid"]);
            Console.WriteLine("ddbmexptool: deleted save set " + set["ssid"] + " (" + set["name"] + " at " + set["time"] + ")");
        }
        return sets.Count > 0 ? 0 : 1;
    }
}
