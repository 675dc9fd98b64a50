using RENRILIO.RalsaFen.PlugInApi;
using RENRILIO.RalsaFen.PlugInUtility;

namespace PlugInExample
{
    class FileNode : LeafNode
    {
        public FileNode(string name, ParentNode parent, RootNode root)
            : base(name, name, parent, root)
        {
        }

        public override NwAttrList GetAttributesForColumns() { return FolderNode.Attributes(this); }
    }
}
