using RENRILIO.RalsaFen.PlugInApi;
using RENRILIO.RalsaFen.PlugInUtility;

namespace PlugInExample
{
    /// <summary>
    /// The session's folder itself; its raw path is empty, so a child's is "\name".
    /// </summary>
    class FolderRoot : RootNode
    {
        public FolderRoot(FolderSession session)
            : base(System.IO.Path.GetFileName(session.Folder), "", session)
        {
        }

        protected override void LoadChildren()
        {
            children = FolderNode.List(this);
            base.LoadChildren();
        }

        public override string[] GetColumnHeadersForChildren() { return FolderNode.Columns; }
        public override NwAttrList GetAttributesForColumns() { return FolderNode.Attributes(this); }
    }
}
