/*
 * Bundles several parent-marking visitors and runs them as one step on each parent node. Assigning
 * markingState copies the state into every registered visitor, and each has enableTraverse turned
 * off when added. visit runs the inherited visit, records the node's current marking state and
 * inclination as its previous values, and lets each registered visitor change the node. Only then
 * does it update the parent's counters, call MarkUnmarkData, raise a mark update event and
 * continue through traverseAndVisit.
 */
using System;
using System.Collections.Generic;
using RENRILIO.RalsaFen.MarshalUtility;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public class CompositeMarkParentVisitor : BaseMarkParentVisitor
    {
        List<BaseMarkParentVisitor> parent_visitors;

        public CompositeMarkParentVisitor()
            : base(Constants.MarkingState.Marked)
        {
            parent_visitors = new List<BaseMarkParentVisitor>();
        }

        public void addVisitor(BaseMarkParentVisitor visitor)
        {//always make a sibling vistor to not traverse into the parent node.
            visitor.enableTraverse = false;
            if (false == Contains(visitor))
                parent_visitors.Add(visitor);
        }

        public override Constants.MarkingState markingState
        {
            get { return marking_state; }
            set
            {
                marking_state = value;
                foreach (BaseMarkParentVisitor visitor in parent_visitors)
                {
                    visitor.markingState = markingState;
                }
            }
        }

        public override void visit(ParentNode node)
        {
            base.visit(node);

            // The snapshot is taken once, before any registered visitor runs, because a registered
            // visitor such as UnmarkableTypeTransitionParentVisitor skips its own snapshot while
            // enableTraverse is off.
            node.PreviousMarkingState = node.InternalMarkingState;
            node.PreviousMarkingInclination = node.MarkingInclination;

            int total = parent_visitors.Count;
            for(int i =0; i<total; ++i)
            {
                BaseMarkParentVisitor visitor = parent_visitors[i];
                visitor.visit(node);
            }

            updateParentFields(node);

            node.MarkUnmarkData();
            node.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);

            traverseAndVisit(node);
        }

        public List<BaseMarkParentVisitor> getVisitors()
        {
            return parent_visitors;
        }

        private Boolean Contains(BaseMarkParentVisitor visitor)
        {
            Boolean found = false;
            foreach (BaseMarkParentVisitor bphVis in parent_visitors)
            {
                if (visitor.ToString().Equals(bphVis.ToString()))
                {
                    found = true;
                }
            }
            return found;
        }
    }
}
