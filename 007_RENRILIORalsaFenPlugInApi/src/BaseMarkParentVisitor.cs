using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Recomputes an ancestor's marking state and inclination from its child counters. As a
    /// sibling inside a composite (enableTraverse false) it only recomputes; the composite saves
    /// the previous state, updates the counters, sends the event and walks up.
    /// </summary>
    public class BaseMarkParentVisitor : NodeVisitor
    {
        protected MarkingState marking_state;

        public bool enableTraverse = true;

        public BaseMarkParentVisitor(MarkingState state)
            : base(NodeVisitor.Direction.up)
        {
            marking_state = state;
        }

        /// <summary>
        /// The state the marking heads for; ancestors are recomputed from their counters.
        /// </summary>
        public virtual MarkingState markingState { get { return marking_state; } set { marking_state = value; } }

        public override void visit(ParentNode node)
        {
            if (enableTraverse)
                return;

            int immediate = node.GetImmediateChildrenCount();
            if (immediate == 0)
                return;

            if (node.numOfFullyMarkedChildren == immediate)
            {
                node.MarkingState = MarkingState.marked;
                node.MarkingInclination = PlugInConstants.MarkingInclination.positive_inclined;
            }
            else if (node.numOfFullyMarkedChildren == 0 && node.numOfPartiallyMarkedChildren == 0)
            {
                node.MarkingState = MarkingState.unmarked;
                node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
            }
            else
            {
                node.MarkingState = MarkingState.partially_marked;
                // A tie leans positive, as in ParentNode.PostLoadChildren.
                if (node.numOfPositiveInclined < (immediate - node.numOfPositiveInclined))
                    node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                else
                    node.MarkingInclination = PlugInConstants.MarkingInclination.positive_inclined;
            }
        }

        /// <summary>
        /// Same counting as the children visitor; false for a node without parent.
        /// </summary>
        protected virtual bool updateParentFields(DataNode node)
        {
            return node.Parent != null && BaseMarkChildrenVisitor.UpdateCounters(node);
        }
    }
}
