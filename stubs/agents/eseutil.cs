// Stand-in for Exchange's eseutil.exe: /mh dumps a database header, /r runs soft recovery. A
// database here is a small text file of "Name: value" header lines (State, Log Required a-b, ...);
// /mh prints them as eseutil's header dump, /r checks the required logs <base><8 hex digits>.log
// are in the log folder and then marks the database clean. Errors end the run with the ESE error
// number as exit code, as eseutil does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static partial class Tools
{
    static int eseutil(string[] args)
    {
        bool logo = !args.Any(a => a.Equals("/OS", StringComparison.OrdinalIgnoreCase));
        if (logo)
            Console.WriteLine("Extensible Storage Engine Utilities (stand-in)\n");
        string mode = args.Length > 0 ? args[0].ToLowerInvariant() : "";
        var plain = args.Skip(1).Where(a => !a.Equals("/OS", StringComparison.OrdinalIgnoreCase)).ToList();
        if (mode == "/mh" && plain.Count == 1)
        {
            Console.WriteLine("Initiating FILE DUMP mode...\n         Database: " + plain[0] + "\n\nDATABASE HEADER:");
            if (!File.Exists(plain[0]))
                return EseError(-1811, "JET_errFileNotFound, File not found");
            foreach (var field in EseHeader(plain[0]))
                Console.WriteLine(field.Key.PadLeft(17) + ": " + field.Value);
            return EseError(0, null);
        }
        if (mode == "/r" && args.Length > 1)
        {
            string logs = EseOption(args, "/l") ?? ".", dbs = EseOption(args, "/d") ?? ".";
            Console.WriteLine("Initiating RECOVERY mode...\n    Logfile base name: " + args[1] + "\n            Log files: " + logs + "\n         Database: " + dbs);
            var files = File.Exists(dbs) ? new[] { dbs } : Directory.Exists(dbs) ? Directory.GetFiles(dbs, "*.edb") : new string[0];
            foreach (string db in files)
            {
                var header = EseHeader(db);
                string[] range = header["Log Required"].Split(' ')[0].Split('-');
                for (long gen = long.Parse(range[0]); gen > 0 && gen <= long.Parse(range[1]); gen++)
                    if (!File.Exists(Path.Combine(logs, args[1] + gen.ToString("X8") + ".log")))
                        return EseError(-528, "JET_errMissingLogFile, Current log file missing");
                header["State"] = "Clean Shutdown";
                header["Log Required"] = "0-0";
                File.WriteAllLines(db, header.Select(f => f.Key + ": " + f.Value));
            }
            return EseError(0, null);
        }
        Console.WriteLine("usage: eseutil /mh <database> [/OS] | /r <base> [/l <log folder>] [/d <database folder>]");
        return EseError(-1003, "JET_errInvalidParameter, Invalid API parameter");
    }

    static Dictionary<string, string> EseHeader(string db)
    {
        var header = new Dictionary<string, string> { { "State", "Clean Shutdown" }, { "Log Required", "0-0" } };
        foreach (string line in File.ReadAllLines(db).Where(l => l.Contains(":")))
            header[line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
        string[] range = header["Log Required"].Split(' ')[0].Split('-');
        header["Log Required"] = range[0] + "-" + range[1] + " (0x" + long.Parse(range[0]).ToString("x") + "-0x" + long.Parse(range[1]).ToString("x") + ")";
        return header;
    }

    static string EseOption(string[] args, string name)
    {
        int i = Array.FindIndex(args, a => a.Equals(name, StringComparison.OrdinalIgnoreCase));
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
    }

    static int EseError(int code, string text)
    {
        Console.WriteLine(code == 0 ? "\nOperation completed successfully in 0.0 seconds."
            : "\nOperation terminated with error " + code + " (" + text + ") after 0.0 seconds.");
        return code;
    }
}
