// The command line of the agents msagentsv and msagentrc: "-X value" options (-v takes none),
// save set names as the other arguments, and the stdin forms: "-A @-" reads KEY=value option
// lines up to a blank line, then "-I -" reads input lines (one save set each, itself a command
// line quoted the Windows way) up to the next blank line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

class NsrArgs
{
    public readonly Dictionary<char, List<string>> Flags = new Dictionary<char, List<string>>();
    public readonly Dictionary<string, string> A = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public readonly List<string> Names = new List<string>();
    public readonly List<string> Input = new List<string>();

    public NsrArgs(string[] args, TextReader stdin)
    {
        Parse(args);
        if (Values('A').Contains("@-"))
            AddOptions(ReadBlock(stdin));
        AddOptions(Values('A').Where(a => a != "@-"));
        if (Get('I') == "-")
            Input.AddRange(ReadBlock(stdin));
    }

    public NsrArgs(IEnumerable<string> args)
    {
        Parse(args);
        AddOptions(Values('A'));
    }

    public void Parse(IEnumerable<string> args)
    {
        var list = args.ToList();
        for (int i = 0; i < list.Count; i++)
        {
            string arg = list[i];
            if (arg.Length == 2 && arg[0] == '-' && char.IsLetter(arg[1]))
            {
                if (!Flags.ContainsKey(arg[1]))
                    Flags[arg[1]] = new List<string>();
                Flags[arg[1]].Add(arg[1] == 'v' || i + 1 == list.Count ? "" : list[++i]);
            }
            else
                Names.Add(arg);
        }
    }

    public List<string> Values(char flag)
    {
        return Flags.ContainsKey(flag) ? Flags[flag] : new List<string>();
    }

    public string Get(char flag)
    {
        return Values(flag).LastOrDefault();
    }

    public void AddOptions(IEnumerable<string> lines)
    {
        foreach (string line in lines)
        {
            int eq = line.IndexOf('=');
            if (eq > 0)
                A[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
    }

    static List<string> ReadBlock(TextReader reader)
    {
        var lines = new List<string>();
        string line;
        while ((line = reader.ReadLine()) != null && line.Trim().Length > 0)
            lines.Add(line);
        return lines;
    }

    // Splits a command line by the Windows rules: 2n backslashes before a quote give n and toggle
    // quoting, 2n+1 give n and a literal quote; other backslashes stay as they are.
    public static List<string> Split(string line)
    {
        var args = new List<string>();
        var current = new StringBuilder();
        bool quoted = false, any = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (c == '\\')
            {
                int n = 0;
                while (i < line.Length && line[i] == '\\') { n++; i++; }
                if (i < line.Length && line[i] == '"')
                {
                    current.Append('\\', n / 2);
                    if (n % 2 == 1) current.Append('"'); else quoted = !quoted;
                }
                else { current.Append('\\', n); i--; }
                any = true;
            }
            else if (c == '"') { quoted = !quoted; any = true; }
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (any) args.Add(current.ToString());
                current.Clear();
                any = false;
            }
            else { current.Append(c); any = true; }
        }
        if (any) args.Add(current.ToString());
        return args;
    }
}
