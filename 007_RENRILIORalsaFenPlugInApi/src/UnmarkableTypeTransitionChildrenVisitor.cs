/*
 * Visitor that switches nodes of a marking tree between the unmarkable and regular marking types,
 * resetting each switched node's marking state and keeping its parent's child counters in step.
 * The direction is fixed at construction. For a parent node, traverseAndVisit runs first when
 * enableTraverse is set, before the parent's child counters are checked. Each switched node then
 * snapshots its old state and inclination and takes the new type, state and inclination.
 * updateParentFields then adjusts the parent's counters, and only when it returns true are the
 * node's data marked and an update event sent.
 */
using RENRILIO.RalsaFen.PlugInUtility;
using RENRILIO.RalsaFen.MarshalUtility;
using System;
using static RENRILIO.RalsaFen.MarshalUtility.Constants;


namespace RENRILIO.RalsaFen.PlugInApi
{
    public class UnmarkableTypeTransitionChildrenVisitor : BaseMarkChildrenVisitor
    {
        /// <summary>
        /// True moves nodes to unmarkable, false moves them back to regular; it never changes after
        /// construction.
        /// </summary>
        private bool transitionToUmarkable;

        public UnmarkableTypeTransitionChildrenVisitor(bool TransitionToUnmarkable) : base(RENRILIO.RalsaFen.MarshalUtility.Constants.MarkingState.unmarked)
        {
            transitionToUmarkable = TransitionToUnmarkable;
        }
        #region Visitor Interface Implementation
        public override void visit(ParentNode node)
        {
            // A node already on the target side is skipped, so visiting it twice in the same
            // direction never counts it twice in the parent's numOfUnselectableChildren.
            if (node.MarkingType == PlugInConstants.MarkingType.unmarkable && transitionToUmarkable == true)
            {
                return;
            }

            if (node.MarkingType != PlugInConstants.MarkingType.unmarkable && transitionToUmarkable == false)
                return;

            if (transitionToUmarkable == true)
            {
                // When going to unmarkable, any type other than regular is first forced to regular
                // before SetMarkingType runs.
                if (node.MarkingType != PlugInConstants.MarkingType.regular)
                {
                    node.MarkingType = PlugInConstants.MarkingType.regular;
                }
            }
            if (enableTraverse == true)
                traverseAndVisit(node);
            // Snapshot taken before the change so updateParentFields can compare old and new state
            // and inclination.
            node.PreviousMarkingState = node.InternalMarkingState;
            node.PreviousMarkingInclination = node.MarkingInclination;

            int immediateChildCount = node.GetImmediateChildrenCount();
            if (transitionToUmarkable == true)
            {
                node.SetMarkingType(PlugInConstants.MarkingType.unmarkable);
                // A parent may turn unmarkable only with no children or every immediate child
                // already unselectable; for example 3 children with numOfUnselectableChildren 3
                // passes, while 2 of 3 throws.
                if (immediateChildCount == 0 || immediateChildCount == node.numOfUnselectableChildren)
                {
                    node.MarkingState = RENRILIO.RalsaFen.MarshalUtility.Constants.MarkingState.unselectableAndMarked;
                }
                else
                {
                    throw (new System.Exception("Unselectable node cannot be partially marked"));
                }

            }
            else // Transition to regular
            {
                node.SetMarkingType(PlugInConstants.MarkingType.regular);
                // Reverting to regular needs no fully marked and no unselectable children left, so
                // children must be reverted before their parent; any other mix throws.
                if (immediateChildCount == 0 || (node.numOfFullyMarkedChildren == 0 && node.numOfUnselectableChildren == 0))
                {
                    node.MarkingState = RENRILIO.RalsaFen.MarshalUtility.Constants.MarkingState.unmarked;
                }
                else
                {
                    throw (new System.Exception("Unselectable node cannot be partially marked"));
                }
            }
            // Both directions end negative-inclined, which updateParentFields uses to adjust the
            // parent's numOfPositiveInclined.
            node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
            // update Inclinations

            if (updateParentFields(node))
            {
                // Reached only when updateParentFields returns true, that is for a root or when
                // the internal marking state actually changed.
                node.MarkUnmarkData();
                node.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);
            }
        }
        public override void visit(LeafNode leaf)
        {
            if (leaf.MarkingType == PlugInConstants.MarkingType.unmarkable && transitionToUmarkable == true)
            {
                return;
            }

            if (leaf.MarkingType != PlugInConstants.MarkingType.unmarkable && transitionToUmarkable == false)
                return;

            if (transitionToUmarkable == true)
            {
                if (leaf.MarkingType != PlugInConstants.MarkingType.regular)
                {
                    leaf.MarkingType = PlugInConstants.MarkingType.regular;
                }
            }
            // Leaves have no children, so unlike parents they pass through without any child-count
            // check or exception.
            leaf.PreviousMarkingState = leaf.InternalMarkingState;
            leaf.PreviousMarkingInclination = leaf.MarkingInclination;
            if (transitionToUmarkable == true)
            {
                leaf.SetMarkingType(PlugInConstants.MarkingType.unmarkable);
                leaf.MarkingState = RENRILIO.RalsaFen.MarshalUtility.Constants.MarkingState.unselectableAndMarked;
            }
            else
            {
                leaf.SetMarkingType(PlugInConstants.MarkingType.regular);
                leaf.MarkingState = RENRILIO.RalsaFen.MarshalUtility.Constants.MarkingState.unmarked;
            }

            leaf.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
            // update Inclinations
            if (updateParentFields(leaf))
            {
                leaf.MarkUnmarkData();
                leaf.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);
            }
        }
        #endregion

        /// <summary>
        /// Returns true for a root or when the internal marking state changed; an inclination
        /// change alone adjusts numOfPositiveInclined but still returns false.
        /// </summary>
        protected override bool updateParentFields(DataNode node)
        {
            ParentNode parentNode = node.Parent;
            bool parentUpdated = false;
            if (parentNode == null)
                return true;

            if (node.PreviousInternalMarkingState != node.InternalMarkingState)
            {
                parentUpdated = true;
                if (transitionToUmarkable == true)
                {
                    // Each state change counts as one unselectable child gained or lost, depending
                    // on direction; for example a parent with 2 goes to 3 when another child turns
                    // unmarkable.
                    parentNode.numOfUnselectableChildren++;
                }
                else
                {
                    parentNode.numOfUnselectableChildren--;
                }

                // A child that was fully marked and became unselectable or unmarked no longer
                // counts as fully marked.
                if (node.PreviousInternalMarkingState == MarkingState.fullyMarked &&
                    (node.InternalMarkingState == MarkingState.unselectableAndMarked ||
                     node.InternalMarkingState == MarkingState.unmarked))
                {
                    parentNode.numOfFullyMarkedChildren--;
                }
                else if (node.PreviousInternalMarkingState == MarkingState.fullyMarked)
                {
                    if (node.InternalMarkingState == MarkingState.partiallySelected)
                    {
                        parentNode.numOfFullyMarkedChildren--;
                        parentNode.numOfPartiallyMarkedChildren++;
                    }
                }
                else if (node.PreviousInternalMarkingState == MarkingState.partiallySelected)
                {
                    // A partially selected child that became unselectable or unmarked leaves the
                    // partial count.
                    if (node.InternalMarkingState == MarkingState.unselectableAndMarked ||
                        node.InternalMarkingState == MarkingState.unmarked)
                    {
                        parentNode.numOfPartiallyMarkedChildren--;
                    }
                }

            }

            if (node.MarkingInclination != node.PreviousMarkingInclination)
            {
                // Moving to negative inclination removes one positive-inclined child; any other
                // change adds one.
                if (node.MarkingInclination == PlugInConstants.MarkingInclination.negative_inclined)
                {
                    parentNode.numOfPositiveInclined--;
                }
                else
                {
                    parentNode.numOfPositiveInclined++;
                }
            }
            return parentUpdated;
        }
    }
}
