using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Updates the marking of the ancestors of regular nodes.
    /// </summary>
    public class MarkParentVisitor : BaseMarkParentVisitor
    {
        public MarkParentVisitor(MarkingState state)
            : base(state)
        {
        }

        /// <summary>
        /// Ancestors that are not regular are skipped, so this visitor never changes the state of
        /// other marking types.
        /// </summary>
        public override void visit(ParentNode node)
        {
            if (node.MarkingType != PlugInConstants.MarkingType.regular)
            {
                return;
            }

            base.visit(node);
        }
    }
}
