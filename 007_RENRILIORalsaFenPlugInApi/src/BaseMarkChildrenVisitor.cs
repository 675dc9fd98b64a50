using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Marks or unmarks a node and its loaded descendants, children first, and keeps each
    /// parent's counters in step. A parent whose children cannot all follow (unselectable ones,
    /// for example) ends partially marked.
    /// </summary>
    public class BaseMarkChildrenVisitor : NodeVisitor
    {
        protected MarkingState marking_state;

        /// <summary>
        /// False when the visitor runs inside a composite, which does the traversal.
        /// </summary>
        public bool enableTraverse = true;

        protected MarkingState visitorSpecificMarked = MarkingState.marked;
        protected MarkingState visitorSpecificUnmarked = MarkingState.unmarked;
        protected MarkingState visitorSpecificPartialmarked = MarkingState.partially_marked;

        public BaseMarkChildrenVisitor(MarkingState state)
            : base(NodeVisitor.Direction.down)
        {
            marking_state = state;
        }

        public virtual MarkingState markingState
        {
            get { return marking_state; }
            set { marking_state = value; }
        }

        public override void visit(ParentNode node)
        {
            if (enableTraverse)
                traverseAndVisit(node);

            node.PreviousMarkingState = node.InternalMarkingState;
            node.PreviousMarkingInclination = node.MarkingInclination;

            int immediate = node.GetImmediateChildrenCount();
            if (marking_state == MarkingState.marked)
            {
                node.MarkingState = (immediate == node.numOfFullyMarkedChildren) ? visitorSpecificMarked : visitorSpecificPartialmarked;
                node.MarkingInclination = PlugInConstants.MarkingInclination.positive_inclined;
            }
            else
            {
                node.MarkingState = (node.numOfFullyMarkedChildren == 0 && node.numOfPartiallyMarkedChildren == 0) ? visitorSpecificUnmarked : visitorSpecificPartialmarked;
                node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
            }

            if (updateParentFields(node))
            {
                node.MarkUnmarkData();
                node.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);
            }
        }

        public override void visit(LeafNode leaf)
        {
            leaf.PreviousMarkingState = leaf.InternalMarkingState;
            leaf.PreviousMarkingInclination = leaf.MarkingInclination;

            bool mark = marking_state == MarkingState.marked;
            leaf.MarkingState = mark ? visitorSpecificMarked : visitorSpecificUnmarked;
            leaf.MarkingInclination = mark ? PlugInConstants.MarkingInclination.positive_inclined
                                           : PlugInConstants.MarkingInclination.negative_inclined;

            if (updateParentFields(leaf))
            {
                leaf.MarkUnmarkData();
                leaf.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);
            }
        }

        /// <summary>
        /// Moves the node between the parent's fully marked, partially marked and positive
        /// inclined counters; returns true when something changed, and for a node without parent.
        /// </summary>
        protected virtual bool updateParentFields(DataNode node)
        {
            return node.Parent == null || UpdateCounters(node);
        }

        internal static bool UpdateCounters(DataNode node)
        {
            ParentNode parent = node.Parent;
            bool changed = false;
            MarkingState before = node.PreviousInternalMarkingState;
            MarkingState after = node.InternalMarkingState;
            if (before != after)
            {
                changed = true;
                if (IsFullyMarked(before))
                    parent.numOfFullyMarkedChildren--;
                else if (before == MarkingState.partially_marked)
                    parent.numOfPartiallyMarkedChildren--;

                if (IsFullyMarked(after))
                    parent.numOfFullyMarkedChildren++;
                else if (after == MarkingState.partially_marked)
                    parent.numOfPartiallyMarkedChildren++;
            }

            if (node.MarkingInclination != node.PreviousMarkingInclination)
            {
                changed = true;
                if (node.MarkingInclination == PlugInConstants.MarkingInclination.positive_inclined)
                    parent.numOfPositiveInclined++;
                else if (node.PreviousMarkingInclination == PlugInConstants.MarkingInclination.positive_inclined)
                    parent.numOfPositiveInclined--;
            }
            return changed;
        }

        private static bool IsFullyMarked(MarkingState state)
        {
            return state == MarkingState.marked || state == MarkingState.marked_by_inheritance;
        }
    }
}
