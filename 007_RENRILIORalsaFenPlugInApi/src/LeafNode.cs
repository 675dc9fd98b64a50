using System.Collections.Generic;
using RENRILIO.RalsaFen.PlugInUtility;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Nodes without children: the child queries return null and visitors are sent to
    /// visit(LeafNode), so recursion stops here.
    /// </summary>
    public abstract class LeafNode :
        DataNode
    {
        public LeafNode( string name, string rawName, ParentNode parent, RootNode root )
            : base( name, rawName, parent, root )
        {
        }

        public sealed override List<DataNode> GetChildren()
        {
            // This is a leaf node. All of its descendants will be
            // leaf nodes
            return null;
        }

        public sealed override List<DataNode> GetChildren( int nlevels )
        {
            // This is a leaf node. All of its descendants will be
            // leaf nodes
            return null;
        }

        internal sealed override List<DataNode> GetChildrenWaitForReturn()
        {
            // This is a leaf node. All of its descendants
            // will be leaf nodes
            return null;
        }



        public sealed override void Accept( NodeVisitor visitor )
        {
            visitor.visit( this );
        }

        public override void ClearChildren()
        {
            // This is a leaf node. It has no children.
        }

        public override void UnregisterEvents()
        {
            // we don't have any event callbacks by default.
        }
    }

}
