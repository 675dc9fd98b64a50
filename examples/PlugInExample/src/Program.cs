using System;
using System.IO;
using System.Threading;
using RENRILIO.RalsaFen.MarshalUtility;
using RENRILIO.RalsaFen.PlugInApi;
using RENRILIO.RalsaFen.PlugInUtility;

namespace PlugInExample
{
    /// <summary>
    /// Hosts a recover session over a folder and runs the commands read from the console, one a
    /// line. Paths are relative to the folder, with / or \ ("docs/a.txt"); "" is the folder.
    /// </summary>
    static class Program
    {
        const string Help =
            "tree                     the loaded tree: [x] marked, [~] partially marked, [ ] unmarked\n" +
            "open <path>              load a folder's children\n" +
            "mark <path>              mark the node, or unmark it when it is marked\n" +
            "selection                the exclusion tree the marks give\n" +
            "search <pattern> [path]  %x% contains, x% starts with, %x ends with, * and ?, \"x\", or a name\n" +
            "dump <file> [path]       write the tree below path to a file\n" +
            "client <name>            set the client name (canonical name, local or not)\n" +
            "quit";

        static FolderSession session;
        static bool dumping;
        static AutoResetEvent finished = new AutoResetEvent(false);

        static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: PlugInExample.exe <folder>   (then commands on standard input)\n" + Help);
                return 2;
            }
            ConsoleHost host = new ConsoleHost();
            session = new FolderSession(host, Path.GetFullPath(args[0]).TrimEnd('/'));
            host.Current = session;
            session.textOutCallbackSearchPane = delegate (string s) { };
            session.taskStateChanged += OnTaskState;
            session.ResetSession();
            Console.WriteLine("Folder {0}: {1} entries. Commands:\n{2}", session.Folder, session.Root.GetImmediateChildrenCount(), Help);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                string rest = words.Length > 1 ? words[1].Trim() : "";
                try
                {
                    Run(words[0], rest);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }
            session.Exit();
            return 0;
        }

        static void Run(string command, string rest)
        {
            switch (command)
            {
                case "tree":
                    Print(session.Root, 0);
                    break;
                case "open":
                    Node(rest).GetChildren();
                    Print(Node(rest), 0);
                    break;
                case "mark":
                    DataNode node = Node(rest);
                    node.MarkUnmark();
                    Console.WriteLine("{0} {1}", Mark(node), node.Path);
                    break;
                case "selection":
                    if (session.ExclusionSelection != null)
                        Print(session.ExclusionSelection);
                    break;
                case "search":
                case "dump":
                    string[] parts = Split(rest);
                    NwAttrList criteria = new NwAttrList();
                    dumping = command == "dump";
                    criteria.Add(NwAttr.createSimple(PlugInConstants.START_PATH, Raw(parts[1])));
                    if (command == "search")
                    {
                        criteria.Add(NwAttr.createSimple(PlugInConstants.NODE_NAME, parts[0]));
                        session.Search(criteria);
                    }
                    else
                    {
                        criteria.Add(NwAttr.createSimple(PlugInConstants.NODE_NAME, "*"));
                        criteria.Add(NwAttr.createSimple(PlugInConstants.DUMP_FILE, Path.GetFullPath(parts[0])));
                        session.DumpToFile(criteria);
                    }
                    finished.WaitOne();
                    break;
                case "client":
                    NwAttrList config = new NwAttrList();
                    config.Add(NwAttr.createSimple(PlugInConstants.ConfigurationCategory.ClientName.ToString(), rest));
                    session.SetConfigParam(config);
                    Console.WriteLine("client {0} ({1})", session.ClientName, session.IsLocalHost ? "this machine" : "not this machine");
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        static void OnTaskState(object sender, TaskSessionEventArgs e)
        {
            if (e.action == PlugInConstants.TaskState.searchItemFound)
            {
                Console.WriteLine("found {0}", ((DataNode)e.data).Path);
            }
            else if (e.action == PlugInConstants.TaskState.searchSucceeded || e.action == PlugInConstants.TaskState.searchFailed)
            {
                // A dump's own outcome (Dump succeeded/failed) came as its message box.
                if (!dumping)
                    Console.WriteLine("{0}: {1} found", e.message, session.searchCounts);
                finished.Set();
            }
        }

        /// <summary>
        /// "&lt;first&gt; [rest]", the first part possibly in double quotes.
        /// </summary>
        static string[] Split(string text)
        {
            int end = text.StartsWith("\"") ? text.IndexOf('"', 1) + 1 : text.IndexOf(' ');
            if (end <= 0)
                return new[] { text, "" };
            return new[] { text.Substring(0, end), text.Substring(end).Trim() };
        }

        static string Raw(string path)
        {
            path = path.Replace('/', '\\').Trim('\\');
            return path.Length == 0 ? "" : "\\" + path;
        }

        static DataNode Node(string path)
        {
            string raw = Raw(path);
            DataNode node = raw.Length == 0 ? session.Root : session.Root.LoadToPath(raw);
            if (node == null || node.RawPath != raw)
                throw new ArgumentException("no such node: " + path);
            return node;
        }

        static string Mark(DataNode node)
        {
            switch (node.MarkingState)
            {
                case Constants.MarkingState.marked: return "[x]";
                case Constants.MarkingState.partially_marked: return "[~]";
                case Constants.MarkingState.unselectable: return "[-]";
                default: return "[ ]";
            }
        }

        static void Print(DataNode node, int depth)
        {
            Console.WriteLine("{0}{1} {2}{3}", new string(' ', depth * 2), Mark(node), node.DisplayName, node is ParentNode ? "/" : "");
            if (node.TheChildren != null)
                foreach (DataNode child in node.TheChildren)
                    Print(child, depth + 1);
        }

        static void Print(ExclusionTreeNode node)
        {
            foreach (ExclusionTreeNode child in node.Children)
            {
                if (child.TypeOfNode != NodeType.Connecting)
                    Console.WriteLine("{0} {1}", child.TypeOfNode == NodeType.Inclusive ? "include" : "exclude", child.Name);
                Print(child);
            }
        }
    }
}
