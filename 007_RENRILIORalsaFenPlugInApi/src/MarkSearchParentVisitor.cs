/*
 * Pushes one MarkingState upward with Direction.up, continuing through traverseAndVisit from every
 * parent regardless of type. Only regular nodes get MarkingState set and a mark event. Nomarking
 * nodes get InternalMarkingState. MarkableByInheritance ancestors are left unchanged, unlike in
 * the downward search visitor.
 */
using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public class MarkSearchParentVisitor : NodeVisitor
    {
        protected MarkingState marking_state;

        public MarkSearchParentVisitor(MarkingState state)
            : base(NodeVisitor.Direction.up)
        {
            marking_state = state;
        }

        public override void visit(ParentNode node)
        {
            if (node.MarkingType == PlugInConstants.MarkingType.regular)
            {
                node.MarkingState = marking_state;
                node.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);
            }
            else if (node.MarkingType == PlugInConstants.MarkingType.nomarking)
            {
                node.InternalMarkingState = marking_state;
            }

            traverseAndVisit(node);
        }
    }
}
