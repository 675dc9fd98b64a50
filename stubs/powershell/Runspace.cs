// Stands in for Windows PowerShell's runspace API (RunspaceConfiguration, Runspace, Pipeline,
// Command) under Mono. A pipeline runs its commands in this process: the host version, the
// execution policy (kept in the registry where Windows keeps it), an Exchange session
// (new-pssession to a server of the Exchange stand-in, then import-pssession), and after the
// import the Exchange cmdlets of the stand-in (ExchangeStandIn.Commands). Errors go to Error.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Win32;

namespace System.Management.Automation.Runspaces
{
    public class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create() { return new RunspaceConfiguration(); }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConfiguration configuration) { return new Runspace(); }
    }

    public class Runspace
    {
        internal bool Opened;
        internal bool Imported;

        public void Open() { Opened = true; }
        public void Close() { Opened = false; }
        public Pipeline CreatePipeline() { return new Pipeline(this); }
    }

    public class Command
    {
        public Command(string command) { CommandText = command; }
        public string CommandText { get; }
        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public class CommandParameterCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value) { Add(new KeyValuePair<string, object>(name, value)); }
    }

    public class PipelineReader<T>
    {
        readonly Queue<T> m_items = new Queue<T>();
        public int Count { get { return m_items.Count; } }
        internal void Write(T item) { m_items.Enqueue(item); }
        public Collection<T> ReadToEnd()
        {
            var all = new Collection<T>(m_items.ToList());
            m_items.Clear();
            return all;
        }
    }

    public class Pipeline
    {
        const string PolicyKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell";
        readonly Runspace m_runspace;

        internal Pipeline(Runspace runspace) { m_runspace = runspace; }

        public List<Command> Commands { get; } = new List<Command>();
        public PipelineReader<object> Error { get; } = new PipelineReader<object>();

        public void Stop() { }

        public Collection<PSObject> Invoke()
        {
            var output = new Collection<PSObject>();
            foreach (Command command in Commands)
            {
                try
                {
                    if (!m_runspace.Opened) throw new InvalidOperationException("The runspace is not open.");
                    foreach (PSObject o in Run(command)) output.Add(o);
                }
                catch (InvalidOperationException e)
                {
                    Error.Write(e.Message);
                }
            }
            return output;
        }

        IEnumerable<PSObject> Run(Command command)
        {
            var args = command.Parameters.ToDictionary(p => p.Key.TrimStart('-'), p => p.Value, StringComparer.OrdinalIgnoreCase);
            switch (command.CommandText.ToLowerInvariant())
            {
                case "invoke-expression":
                    if (!"(get-host).version".Equals(Convert.ToString(args["command"]), StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException("The stand-in evaluates only (get-host).version.");
                    var version = new Version(5, 1);
                    return new[] { new PSObject(version, new Dictionary<string, object> { ["Major"] = version.Major, ["Minor"] = version.Minor }) };
                case "get-executionpolicy":
                    return new[] { new PSObject(Registry.GetValue(PolicyKey, "ExecutionPolicy", null) ?? "Restricted") };
                case "set-executionpolicy":
                    Registry.SetValue(PolicyKey, "ExecutionPolicy", Convert.ToString(args["ExecutionPolicy"]));
                    return new PSObject[0];
                case "new-pssession":
                    // http://<host>.<domain>/PowerShell; the domain may be "(none)" here.
                    string uri = Convert.ToString(args["ConnectionUri"]), host = uri.Split('/')[2].Split('.')[0];
                    if (Convert.ToString(args["ConfigurationName"]) != "Microsoft.Exchange" || new ExchangeStandIn.Store().Find("server", host) == null)
                        throw new InvalidOperationException("Connecting to remote server " + host + " failed: no Exchange server of that name.");
                    return new[] { new PSObject("Session", new Dictionary<string, object> { ["ComputerName"] = host, ["ConfigurationName"] = "Microsoft.Exchange", ["State"] = "Opened" }) };
                case "import-pssession":
                    if (!(args["session"] is PSObject)) throw new InvalidOperationException("Cannot bind argument to parameter 'Session'.");
                    m_runspace.Imported = true;
                    return new PSObject[0];
            }
            if (!m_runspace.Imported)
                throw new InvalidOperationException("The term '" + command.CommandText + "' is not recognized as the name of a cmdlet, function, script file, or operable program.");
            return ExchangeStandIn.Commands.Invoke(command.CommandText, args).Select(r => new PSObject(r["Name"], r));
        }
    }
}
