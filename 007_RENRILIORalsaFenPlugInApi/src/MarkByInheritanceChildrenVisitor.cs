/*
 * Limits the shared child-marking walk of BaseMarkChildrenVisitor to nodes whose MarkingType is
 * markableByInheritance. The constructor loads the inherited visitor-specific fields with the
 * by-inheritance marked and unmarked states, plus partially_marked. Each visit override returns at
 * once for any other type, so the base visit never sees that node.
 */
using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Marks and unmarks the children of nodes that are markable by inheritance.
    /// </summary>
    public class MarkByInheritanceChildrenVisitor : BaseMarkChildrenVisitor
    {
        public MarkByInheritanceChildrenVisitor(MarkingState state)
            : base(state)
        {
            // These by-inheritance values replace the plain marked and unmarked states that
            // MarkChildrenVisitor stores in the same fields.
            visitorSpecificMarked = MarkingState.marked_by_inheritance;
            visitorSpecificUnmarked = MarkingState.unmarked_by_inheritance;
            visitorSpecificPartialmarked = MarkingState.partially_marked;
        }

        public override void visit(ParentNode node)
        {
            if (node.MarkingType != PlugInConstants.MarkingType.markableByInheritance)
            {
                return;
            }

            base.visit(node);
        }

        public override void visit(LeafNode node)
        {
            if (node.MarkingType != PlugInConstants.MarkingType.markableByInheritance)
            {
                return;
            }

            base.visit(node);
        }
    }
}
