using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PlugInExample;
using RENRILIO.RalsaFen.MarshalUtility;
using RENRILIO.RalsaFen.MarshalUtility.HelperClasses;
using RENRILIO.RalsaFen.PlugInApi;
using RENRILIO.RalsaFen.PlugInUtility;
using Xunit;
using static RENRILIO.RalsaFen.MarshalUtility.Constants;

// A recover session over a small folder, hosted as the example host does:
// docs/{old/{report-2020.txt}, notes.md, report.txt}, pics/{cat.png}, readme.txt
public class PlugInApiTests
{
    readonly FolderSession session;
    readonly List<TaskSessionEventArgs> states = new List<TaskSessionEventArgs>();
    readonly AutoResetEvent finished = new AutoResetEvent(false);

    public PlugInApiTests()
    {
        string dir = Path.Combine(Path.GetTempPath(), "plugin-" + Guid.NewGuid().ToString("N"));
        foreach (string file in new[] { "docs/old/report-2020.txt", "docs/notes.md", "docs/report.txt", "pics/cat.png", "readme.txt" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, file)));
            File.WriteAllText(Path.Combine(dir, file), file);
        }
        session = new FolderSession(new ConsoleHost(), dir);
        session.textOutCallbackSearchPane = delegate (string s) { };
        session.taskStateChanged += (sender, e) =>
        {
            states.Add(e);
            if (e.action == PlugInConstants.TaskState.searchSucceeded || e.action == PlugInConstants.TaskState.searchFailed)
                finished.Set();
        };
        session.ResetSession();
    }

    DataNode Node(string raw) { return session.Root.LoadToPath(raw); }

    string Selection()
    {
        var lines = new List<string>();
        Action<ExclusionTreeNode> walk = null;
        walk = node =>
        {
            foreach (ExclusionTreeNode child in node.Children)
            {
                if (child.TypeOfNode != NodeType.Connecting)
                    lines.Add(child.TypeOfNode + " " + child.Name);
                walk(child);
            }
        };
        walk(session.ExclusionSelection);
        return string.Join("; ", lines);
    }

    [Fact]
    public void LoadsTheTreeTwoLevelsDeepThenLazily()
    {
        var docs = (ParentNode)Node("\\docs");
        var old = (ParentNode)docs.TheChildren[0];
        Assert.Equal(new[] { "docs", "pics", "readme.txt" }, session.Root.TheChildren.Select(n => n.DisplayName));
        Assert.Equal("old", old.DisplayName);
        Assert.False(old.HasExpanded());
        Assert.Null(old.TheChildren);

        Assert.Equal("report-2020.txt", old.GetChildren().Single().DisplayName);
        Assert.True(old.HasExpanded());
        Assert.Same(old.TheChildren[0], session.Root.FindNode("\\docs\\old\\report-2020.txt"));
    }

    [Fact]
    public void AResetThatFailsShowsItsError()
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        session.SessionReset += (sender, e) => { throw new IOException("index unreadable"); };
        Console.SetOut(output);
        try { session.ResetSession(); } finally { Console.SetOut(console); }
        Assert.Contains("[Index initialization failed for Folder] index unreadable", output.ToString());
    }

    [Fact]
    public void MarkingALeafMakesItsAncestorsPartialAndIncludesIt()
    {
        DataNode report = Node("\\docs\\report.txt");
        report.MarkUnmark();

        Assert.Equal(MarkingState.marked, report.MarkingState);
        Assert.Equal(MarkingState.partially_marked, report.Parent.MarkingState);
        Assert.Equal(MarkingState.partially_marked, session.Root.MarkingState);
        Assert.Equal(1, report.Parent.numOfFullyMarkedChildren);
        Assert.Equal("Inclusive \\docs\\report.txt", Selection());

        report.MarkUnmark();
        Assert.Equal(MarkingState.unmarked, report.Parent.MarkingState);
        Assert.Equal(MarkingState.unmarked, session.Root.MarkingState);
        Assert.Equal(0, report.Parent.numOfFullyMarkedChildren);
        Assert.Equal("", Selection());
    }

    [Fact]
    public void MarkingAFolderMarksItsSubtreeAndUnmarkingAChildExcludesIt()
    {
        DataNode docs = Node("\\docs");
        docs.MarkUnmark();
        Assert.All(docs.TheChildren, n => Assert.Equal(MarkingState.marked, n.MarkingState));
        Assert.Equal(MarkingState.partially_marked, session.Root.MarkingState);
        Assert.Equal("Inclusive \\docs", Selection());

        Node("\\docs\\notes.md").MarkUnmark();
        Assert.Equal(MarkingState.partially_marked, docs.MarkingState);
        Assert.Equal(PlugInConstants.MarkingInclination.positive_inclined, docs.MarkingInclination);
        Assert.Equal("Inclusive \\docs; Exclusive \\docs\\notes.md", Selection());

        // A partially marked node is unmarked as a whole.
        docs.MarkUnmark();
        Assert.All(docs.TheChildren, n => Assert.Equal(MarkingState.unmarked, n.MarkingState));
    }

    [Fact]
    public void TopLevelMarksAndRootMarksIncludeTopLevelEntriesOnTheirOwn()
    {
        // Two of three marked turn the root positive; the top level still counts on its own.
        Node("\\docs").MarkUnmark();
        Node("\\readme.txt").MarkUnmark();
        Assert.Equal("Inclusive \\docs; Inclusive \\readme.txt", Selection());
        Node("\\pics").MarkUnmark();
        Assert.Equal("Inclusive \\docs; Inclusive \\pics; Inclusive \\readme.txt", Selection());

        session.Root.MarkUnmark();
        Assert.Equal("", Selection());
        session.Root.MarkUnmark();
        Assert.Equal("Inclusive \\docs; Inclusive \\pics; Inclusive \\readme.txt", Selection());
    }

    [Fact]
    public void NodesMarkableByInheritanceFollowTheirParentOnly()
    {
        DataNode notes = Node("\\docs\\notes.md");
        notes.MarkingType = PlugInConstants.MarkingType.markableByInheritance;
        session.ChildrenVisitors.addVisitor(new MarkByInheritanceChildrenVisitor(MarkingState.marked));

        notes.MarkUnmark();
        Assert.Equal(MarkingState.inherited_unmark, notes.MarkingState);

        Node("\\docs").MarkUnmark();
        Assert.Equal(MarkingState.inherited_mark, notes.MarkingState);
        Assert.Equal(MarkingState.marked, notes.Parent.MarkingState);
    }

    [Fact]
    public void AnUnmarkableChildLeavesAMarkedParentPartial()
    {
        DataNode report = Node("\\docs\\report.txt");
        report.MarkingType = PlugInConstants.MarkingType.unmarkable;
        Assert.Equal(MarkingState.unselectable, report.MarkingState);
        Assert.Equal(1, report.Parent.numOfUnselectableChildren);

        report.MarkUnmark();
        Assert.Equal(MarkingState.unselectable, report.MarkingState);
        Node("\\docs").MarkUnmark();
        Assert.Equal(MarkingState.unselectable, report.MarkingState);
        Assert.Equal(MarkingState.partially_marked, report.Parent.MarkingState);

        report.MarkingType = PlugInConstants.MarkingType.regular;
        Assert.Equal(MarkingState.unmarked, report.MarkingState);
        Assert.Equal(0, report.Parent.numOfUnselectableChildren);
    }

    string[] Search(string pattern, string start)
    {
        var criteria = new NwAttrList { NwAttr.createSimple(PlugInConstants.START_PATH, start), NwAttr.createSimple(PlugInConstants.NODE_NAME, pattern) };
        session.Search(criteria);
        Assert.True(finished.WaitOne(20000));
        return states.Where(e => e.action == PlugInConstants.TaskState.searchItemFound).Select(e => ((DataNode)e.data).DisplayName).ToArray();
    }

    [Theory]
    [InlineData("%report%", "", "report-2020.txt report.txt")]
    [InlineData("REP%", "", "report-2020.txt report.txt")]
    [InlineData("%.md", "", "notes.md")]
    [InlineData("*.p?g", "", "cat.png")]
    [InlineData("\"readme.txt\"", "", "readme.txt")]
    [InlineData("Readme.TXT", "", "readme.txt")]
    [InlineData("%report%", "\\docs\\old\\", "report-2020.txt")]
    public void SearchFindsWhatMatchesThePattern(string pattern, string start, string expected)
    {
        Assert.Equal(expected, string.Join(" ", Search(pattern, start)));
        Assert.Equal(PlugInConstants.TaskState.searchSucceeded, session.TaskState);
    }

    [Fact]
    public void ASearchThatMatchesNothingFails()
    {
        Assert.Empty(Search("%nothing%", ""));
        Assert.Equal(PlugInConstants.TaskState.searchFailed, session.TaskState);
        Assert.Equal("Search failed", states.Last().message);
    }

    [Fact]
    public void DumpsTheTreeToAFile()
    {
        string file = Path.Combine(session.Folder, "..", Path.GetFileName(session.Folder) + ".dump");
        session.DumpToFile(new NwAttrList {
            NwAttr.createSimple(PlugInConstants.START_PATH, "\\docs"), NwAttr.createSimple(PlugInConstants.NODE_NAME, "*"),
            NwAttr.createSimple(PlugInConstants.DUMP_FILE, file) });
        Assert.True(finished.WaitOne(20000));
        string root = Path.GetFileName(session.Folder) + "\\docs";
        Assert.Equal(new[] { "\\-" + root, "    \\-" + root + "\\old", "        |-" + root + "\\old\\report-2020.txt",
                             "    |-" + root + "\\notes.md", "    |-" + root + "\\report.txt" }, File.ReadAllLines(file));
    }

    static ExclusionTreeNode Tree(string include, string exclude)
    {
        ExclusionTreeNode root = ExclusionTreeNode.CreateRootNode("root");
        root.AddTopLevelChild("\\d", NodeType.type_standard);
        if (include != null)
            root.Include(include);
        if (exclude != null)
            root.Exclude(exclude);
        return root;
    }

    [Fact]
    public void MergingSelectionsKeepsBothExclusionsAndExclusionWins()
    {
        ExclusionTreeNode t1 = Tree("\\d", "\\d\\x"), t2 = Tree("\\d", "\\d\\y");
        ExclusionMergeNode.MergeSelection(t1, t2);
        ExclusionTreeNode d = t1.FindNode("\\d");
        Assert.Equal(NodeType.Inclusive, d.TypeOfNode);
        Assert.Equal(new[] { "\\d\\x", "\\d\\y" }, d.Children.Select(c => c.Name));
        Assert.All(d.Children, c => Assert.Equal(NodeType.Exclusive, c.TypeOfNode));

        t1 = Tree("\\d\\a", null);
        ExclusionMergeNode.MergeSelection(t1, Tree(null, "\\d\\a"));
        Assert.Equal(NodeType.Exclusive, t1.FindNode("\\d\\a").TypeOfNode);
    }

    [Fact]
    public void AttributeValuesMustShareOneType()
    {
        NwAttr attr = new NwAttr("when", new NwValue(new DateTime(2020, 1, 2)));
        Assert.Throws<ArgumentException>(() => attr.addValue(new NwValue("text")));
        Assert.Throws<ArgumentException>(() => attr.setType(NwProtocol.TYPE_STRING));
        attr.addValue(new NwValue(new DateTime(2021, 1, 2)));
        Assert.Equal(2, attr.getLength());

        NwAttr simple = NwAttr.createSimple("Node name", "a.txt");
        Assert.Equal("string \"Node name\" = a.txt", simple.ToString());
        Assert.Equal(simple, simple.Clone());
        Assert.Throws<ArgumentException>(() => simple.getValueList().merge(attr.getValueList()));
    }

    [Fact]
    public void MarshalHelpersWorkThroughTheNativeLibrary()
    {
        string encoded, decoded;
        HelperFunctions.URLEncode("a b/\u00fc~", out encoded);
        HelperFunctions.URLDecode(encoded, out decoded);
        Assert.Equal("a%20b%2F%C3%BC~", encoded);
        Assert.Equal("a b/\u00fc~", decoded);

        Assert.True(HelperFunctions.is_validhostname("backup-1.example.com"));
        Assert.False(HelperFunctions.is_validhostname("-bad.example"));
        Assert.False(HelperFunctions.is_validhostname("under_score"));
        Assert.True(HelperFunctions.is_myname("localhost"));
        Assert.True(HelperFunctions.is_myname(Environment.MachineName));
        Assert.False(HelperFunctions.is_myname("no-such-host.invalid"));

        Assert.True(HelperFunctions.is_ow_saveset("SYSTEM STATE"));
        Assert.True(HelperFunctions.is_sow_saveset("SYSTEM STATE:"));
        Assert.False(HelperFunctions.is_sow_saveset("USER DATA"));
        Assert.False(HelperFunctions.is_ow_saveset("C"));
        Assert.False(HelperFunctions.is_ow_saveset("C:\\data"));

        Assert.Equal(0, new NwErrInfo(HelperFunctions.is_nw_server_running("localhost")).Errnum);
        NwErrInfo error = new NwErrInfo(HelperFunctions.is_nw_server_running("no-such-host.invalid"));
        Assert.Equal(new[] { 5, 0, 1 }, new[] { error.Severity, error.Type, error.Number });
        Assert.Equal("no-such-host.invalid: unknown host", error.Errstr);
    }

    [Fact]
    public void InstallFoldersComeFromTheRegistryPath()
    {
        // Mono's machine hive in a folder of this test (no other test here reads the registry).
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(session.Folder, "registry"));
        using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Legato\RalsaFen"))
        {
            key.SetValue("Path", "/opt/backup/nsr");
            key.Flush();
        }
        Assert.Equal("/opt/backup/nsr/en/", HelperFunctions.NsrLocalePath());
        Assert.Equal("/opt/backup/nsr/bin/", NwRegistry.GetNsrBinPath());
    }

    [Fact]
    public void IconsOfFilesAndFoldersGoIntoTheImageList()
    {
        var icons = new IconListManager();
        string report = Path.Combine(session.Folder, "docs", "report.txt");
        Assert.Equal(0, icons.AddIcon(report));
        Assert.Equal(0, icons.AddIcon(Path.Combine(session.Folder, "readme.txt")));
        Assert.Equal(1, icons.AddIcon(Path.Combine(session.Folder, "pics", "cat.png")));
        Assert.Equal(2, icons.AddDriveIcon("/"));
        Assert.Equal(3, icons.GetImageList().Images.Count);
        Assert.Throws<FileNotFoundException>(() => icons.AddIcon(report + ".gone"));
    }

    class RecoverSession : PlugInRecoverTaskSessionBase
    {
        public RecoverSession(IdxFreeEntriesDelegate free, IdxUninitializeDelegate uninit)
            : base(new ConsoleHost(), "Recover", new AppModule(), free, uninit) { }
        public override string RecoverOptionsFormCaption { get { return "Recover"; } }
        public override void ResetDefaultOptions() { }
        public override string NoDataText { get { return ""; } }
        public override List<Type> GetMainMenuHandlers() { return null; }
        public override List<Type> GetToolBarHandlers() { return null; }
    }

    [Fact]
    public void RecoverSessionsReportModeChangesAndUninitializeOnExit()
    {
        var calls = new List<string>();
        var recover = new RecoverSession(() => calls.Add("free"), all => calls.Add("uninitialize " + all));
        var modes = new List<uint>();
        recover.RecoverModeChanged += (sender, e) => modes.Add(e.RecoverMode);
        recover.RecoveryMode = 2;
        recover.RecoveryMode = 2;
        recover.RecoveryMode = 0;
        Assert.Equal(new uint[] { 2, 0 }, modes);
        Assert.Empty(recover.GetClients());

        recover.Exit();
        Assert.Equal(new[] { "free", "uninitialize True" }, calls);
        Assert.False(recover.BgThread.isAlive);
    }
}
