/*
 * Holds two filters for nodes whose MarkingType is nomarking. MarkNoMarkingChildrenVisitor loads
 * the plain marked, unmarked and partially_marked states into the inherited fields. It hands only
 * nomarking parents and leaves to BaseMarkChildrenVisitor. MarkNoMarkingParentVisitor passes only
 * nomarking parent nodes on to BaseMarkParentVisitor.
 */
using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// At present, this class serves the purpose of:
    /// 1) marking of Virtual instances, as they can not be marked. 
    /// </summary>
    public class MarkNoMarkingChildrenVisitor : BaseMarkChildrenVisitor
    {
        public MarkNoMarkingChildrenVisitor(MarkingState state)
            : base(state)
        {
            visitorSpecificMarked = MarkingState.marked;
            visitorSpecificUnmarked = MarkingState.unmarked;
            visitorSpecificPartialmarked = MarkingState.partially_marked;
        }

        public override void visit(ParentNode node)
        {
            if (node.MarkingType != PlugInConstants.MarkingType.nomarking)
            {
                return;
            }

            base.visit(node);
        }

        public override void visit(LeafNode node)
        {
            if (node.MarkingType != PlugInConstants.MarkingType.nomarking)
            {
                return;
            }

            base.visit(node);
        }
    }

    /// <summary>
    /// Its constructor sets no visitor-specific states. Only the ParentNode visit is overridden, so
    /// a LeafNode visit keeps whatever BaseMarkParentVisitor does with it.
    /// </summary>
    public class MarkNoMarkingParentVisitor : BaseMarkParentVisitor
    {
        public MarkNoMarkingParentVisitor(MarkingState state)
            : base(state)
        {
        }

        public override void visit(ParentNode node)
        {
            if (node.MarkingType != PlugInConstants.MarkingType.nomarking)
            {
                return;
            }

            base.visit(node);
        }
    }
}
