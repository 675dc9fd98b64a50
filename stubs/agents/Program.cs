// Stand-in for the product's command-line agents (msagentsv, msagentrc, msagentadmin, ddbmsqlsv,
// ddbmsqlrc, ddbmexptool, ms_agent_admin) and Exchange's eseutil. One program: the first argument
// names the tool (install.sh writes one wrapper a tool, under the name the callers run), the rest
// are the tool's own arguments. Each tool is a static method of Tools, in a file of its own, and
// works on the local backup catalog (Catalog.cs).
using System;
using System.Reflection;

static partial class Tools
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Agent.exe <tool> [arguments]");
            return 2;
        }
        string name = args[0].ToLowerInvariant().Replace(".exe", "").Replace('-', '_');
        MethodInfo tool = typeof(Tools).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        if (tool == null || tool.Name == "Main")
        {
            Console.Error.WriteLine("unknown tool: " + args[0]);
            return 2;
        }
        string[] rest = new string[args.Length - 1];
        Array.Copy(args, 1, rest, 0, rest.Length);
        try
        {
            return (int)tool.Invoke(null, new object[] { rest });
        }
        catch (TargetInvocationException ex)
        {
            return ExitingWithFailure(args[0], ex.InnerException.Message);
        }
    }

    // The last line of a failed run, in the form the callers keep as its reason.
    public static int ExitingWithFailure(string tool, string reason)
    {
        Console.Error.WriteLine(tool + ": Exiting with failure: " + reason);
        return 1;
    }
}
