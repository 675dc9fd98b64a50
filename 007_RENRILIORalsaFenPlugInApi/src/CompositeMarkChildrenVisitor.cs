/*
 * Bundles several children-marking visitors so one walk applies all of them. It starts in the
 * Marked state, and assigning markingState copies the new state into every registered visitor. At
 * a parent node it first calls the inherited traverseAndVisit, then hands the node to each
 * registered visitor in registration order; at a leaf it only forwards to them. Each added visitor
 * has enableTraverse switched off.
 */
using System;
using System.Collections.Generic;
using RENRILIO.RalsaFen.MarshalUtility;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public class CompositeMarkChildrenVisitor : BaseMarkChildrenVisitor
    {
        List<BaseMarkChildrenVisitor> child_visitors;

        public CompositeMarkChildrenVisitor()
            : base(Constants.MarkingState.Marked)
        {
            child_visitors = new List<BaseMarkChildrenVisitor>();
        }

        public void addVisitor(BaseMarkChildrenVisitor visitor)
        {//always make a sibling vistor to not traverse into the parent node.
            visitor.enableTraverse = false;
            // Duplicates are judged by ToString text, not by reference; with the default ToString
            // that text is the type name, so a second instance of an already registered class is
            // skipped.
            if (false == Contains(visitor))
                child_visitors.Add(visitor);
        }

        public override Constants.MarkingState markingState
        {
            get { return marking_state; }
            set
            {
                marking_state = value;
                foreach (BaseMarkChildrenVisitor visitor in child_visitors)
                {
                    visitor.markingState = markingState;
                }
            }
        }

        public override void visit(ParentNode node)
        {
            traverseAndVisit(node);

            int total = child_visitors.Count;
            for (int i = 0; i < total; ++i)
            {
                BaseMarkChildrenVisitor visitor = child_visitors[i];
                visitor.visit(node);
            }
        }

        public override void visit(LeafNode leaf)
        {
            int total = child_visitors.Count;
            for (int i = 0; i < total; ++i)
            {
                BaseMarkChildrenVisitor visitor = child_visitors[i];
                visitor.visit(leaf);
            }
        }

        /// <summary>
        /// Returns the live list, so a caller that changes it changes which visitors this composite
        /// forwards to.
        /// </summary>
        public List<BaseMarkChildrenVisitor> getVisitors()
        {
            return child_visitors;
        }

        private Boolean Contains(BaseMarkChildrenVisitor visitor)
        {
            Boolean found = false;
            foreach (BaseMarkChildrenVisitor bchVis in child_visitors)
            {
                if (visitor.ToString().Equals(bchVis.ToString()))
                {
                    found = true;
                }
            }
            return found;
        }
    }
}
