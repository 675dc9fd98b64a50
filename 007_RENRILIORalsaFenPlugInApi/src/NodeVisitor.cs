using System.Collections.Generic;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Base of the tree visitors. Nodes call back visit(ParentNode) or visit(LeafNode) from
    /// Accept; traverseAndVisit moves on to the children (down) or to the parent (up).
    /// </summary>
    public class NodeVisitor
    {
        public enum Direction
        {
            up,
            down
        }

        protected Direction direction;

        public NodeVisitor(Direction direction)
        {
            this.direction = direction;
        }

        public virtual void traverseAndVisit(DataNode node)
        {
            if (direction == Direction.down)
            {
                List<DataNode> children = node.TheChildren;
                if (children != null)
                {
                    foreach (DataNode child in children)
                    {
                        child.Accept(this);
                    }
                }
            }
            else if (node.Parent != null)
            {
                node.Parent.Accept(this);
            }
        }

        public virtual void visit(ParentNode node)
        {
        }

        public virtual void visit(LeafNode leaf)
        {
        }
    }
}
