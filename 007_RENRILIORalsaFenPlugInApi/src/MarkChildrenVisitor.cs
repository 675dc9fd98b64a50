/*
 * Limits the shared child-marking walk of BaseMarkChildrenVisitor to nodes whose MarkingType is
 * regular, using the plain marked, unmarked and partially_marked states. Both visit overrides
 * return without calling the base for every other type, including markableByInheritance,
 * nomarking, unmarkable and forcemarking nodes.
 */
using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Marks and unmarks the children of regular nodes.
    /// </summary>
    public class MarkChildrenVisitor : BaseMarkChildrenVisitor
    {
        public MarkChildrenVisitor(MarkingState state)
            : base(state)
        {
            visitorSpecificMarked = MarkingState.marked;
            visitorSpecificUnmarked = MarkingState.unmarked;
            visitorSpecificPartialmarked = MarkingState.partially_marked;
        }

        public override void visit(ParentNode node)
        {
            if (node.MarkingType != PlugInConstants.MarkingType.regular)
            {
                return;
            }

            base.visit(node);
        }

        public override void visit(LeafNode node)
        {
            if (node.MarkingType != PlugInConstants.MarkingType.regular)
            {
                return;
            }

            base.visit(node);
        }
    }
}
