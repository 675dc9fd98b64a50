using System.Collections.Generic;
using System.IO;
using RENRILIO.RalsaFen.PlugInApi;
using RENRILIO.RalsaFen.PlugInUtility;

namespace PlugInExample
{
    /// <summary>
    /// A sub-folder; its children are read from disk when first asked for.
    /// </summary>
    class FolderNode : ParentNode
    {
        public static readonly string[] Columns = { "Name", "Size", "Modified" };

        public FolderNode(string name, ParentNode parent, RootNode root)
            : base(name, name, parent, root)
        {
        }

        protected override void LoadChildren()
        {
            children = List(this);
            base.LoadChildren();
        }

        /// <summary>
        /// One node per entry of the node's folder, folders first, each sorted by name.
        /// </summary>
        public static List<DataNode> List(ParentNode parent)
        {
            string path = ((FolderSession)parent.Root.Session).FileSystemPath(parent.RawPath);
            List<DataNode> list = new List<DataNode>();
            string[] folders = Directory.GetDirectories(path), files = Directory.GetFiles(path);
            System.Array.Sort(folders);
            System.Array.Sort(files);
            foreach (string folder in folders)
                list.Add(new FolderNode(System.IO.Path.GetFileName(folder), parent, parent.Root));
            foreach (string file in files)
                list.Add(new FileNode(System.IO.Path.GetFileName(file), parent, parent.Root));
            return list;
        }

        /// <summary>
        /// The column values: name, size in bytes (files only), last change.
        /// </summary>
        public static NwAttrList Attributes(DataNode node)
        {
            string path = ((FolderSession)node.Root.Session).FileSystemPath(node.RawPath);
            FileInfo file = new FileInfo(path);
            NwAttrList list = new NwAttrList();
            list.Add(NwAttr.createSimple(Columns[0], node.DisplayName));
            list.Add(NwAttr.createSimple(Columns[1], file.Exists ? file.Length.ToString() : ""));
            list.Add(new NwAttr(Columns[2], new NwValue(File.GetLastWriteTime(path))));
            return list;
        }

        public override string[] GetColumnHeadersForChildren() { return Columns; }
        public override NwAttrList GetAttributesForColumns() { return Attributes(this); }
    }
}
