/*
 * Pushes one fixed MarkingState down through a node and everything below it. The constructor
 * passes Direction.down to NodeVisitor, and parent visits call traverseAndVisit to continue the
 * walk. Marking depends on the node's type. Regular and markableByInheritance nodes get
 * MarkingState set and a mark update event sent. Nomarking nodes only get InternalMarkingState,
 * with no event.
 */
using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// This class is to mark the children and the node's descendents 
    /// </summary>
    public class MarkSearchChildrenVisitor : NodeVisitor
    {
        protected MarkingState marking_state;

        public MarkSearchChildrenVisitor(MarkingState state)
            : base(NodeVisitor.Direction.down)
        {
            marking_state = state;
        }

        public override void visit(ParentNode node)
        {
            // Unmarkable and forcemarking nodes fall through both branches and keep their state.
            // They still reach the traversal below, so their descendants are marked.
            if (node.MarkingType == PlugInConstants.MarkingType.regular
                || node.MarkingType == PlugInConstants.MarkingType.markableByInheritance)
            {
                node.MarkingState = marking_state;
                node.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);
            }
            else if (node.MarkingType == PlugInConstants.MarkingType.nomarking)
            {
                node.InternalMarkingState = marking_state;
            }

            // The traversal runs whatever the node's type, so a skipped parent never cuts off its
            // subtree.
            traverseAndVisit(node);
        }

        /// <summary>
        /// A leaf has no children, so there is no traversal call here.
        /// </summary>
        public override void visit(LeafNode leaf)
        {
            if (leaf.MarkingType == PlugInConstants.MarkingType.regular
                || leaf.MarkingType == PlugInConstants.MarkingType.markableByInheritance)
            {
                leaf.MarkingState = marking_state;
                leaf.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);
            }
            else if (leaf.MarkingType == PlugInConstants.MarkingType.nomarking)
            {
                leaf.InternalMarkingState = marking_state;
            }
        }
    }
}
