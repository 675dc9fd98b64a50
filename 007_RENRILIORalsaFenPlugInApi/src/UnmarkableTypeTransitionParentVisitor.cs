/*
 * Sets a parent node's marking type, state and inclination from the counts of its immediate
 * children. The constructor flag picks the direction: toward the unmarkable type, or back from it.
 * With enableTraverse on, visit snapshots the node's previous values and recomputes them. It then
 * updates the parent's child counters through updateParentFields, marks data and raises an event
 * only if the state changed, and traverses on. With it off, as inside CompositeMarkParentVisitor,
 * the snapshot, counter update and traversal are all skipped.
 */
using System;
using RENRILIO.RalsaFen.MarshalUtility;

namespace RENRILIO.RalsaFen.PlugInApi
{
    class UnmarkableTypeTransitionParentVisitor : BaseMarkParentVisitor
    {
        private Boolean transitionToUmarkable;

        public UnmarkableTypeTransitionParentVisitor(Boolean TransitionToUnmarkable) : base(Constants.MarkingState.Unmarked)
        {
            this.transitionToUmarkable = TransitionToUnmarkable;
        }

        public override void visit(ParentNode node)
        {
            base.visit(node);
            if (enableTraverse)
            {
                node.PreviousMarkingState = node.InternalMarkingState;
                node.PreviousMarkingInclination = node.MarkingInclination;
            }
            int immediateChildren = node.GetImmediateChildrenCount();
            int fullyMarkedChildren = node.numOfFullyMarkedChildren;
            // These are the children counted neither fully nor partially marked; for example 5
            // children with 2 fully and 1 partially marked give 3.
            int unMarkableandSelectableChildren = immediateChildren - fullyMarkedChildren - node.numOfPartiallyMarkedChildren;

            if (transitionToUmarkable)
            {
                //Mark TransitionToparent as Unmarkable
                if (immediateChildren == 0)
                {
                    node.SetMarkingType(PlugInConstants.MarkingType.unmarkable);
                    node.MarkingState = Constants.MarkingState.UnmarkableForceUnmarked;
                    node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                }
                else if (immediateChildren == node.numOfUnselectableChildren) // all the children are unmarkable.
                {
                    // Every immediate child is counted unselectable, so the parent becomes
                    // unmarkable too, the same as a node with no children.
                    node.SetMarkingType(PlugInConstants.MarkingType.unmarkable);
                    node.MarkingState = Constants.MarkingState.UnmarkableForceUnmarked;
                    node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                }
                else if (immediateChildren == unMarkableandSelectableChildren)
                {
                    // No child is fully or partially marked, so the node stays an ordinary
                    // unmarked node rather than becoming unmarkable.
                    node.MarkingState = Constants.MarkingState.Unmarked;
                    node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                }
                else if (immediateChildren != fullyMarkedChildren) 
                {
                    node.MarkingState = Constants.MarkingState.TransitionToMarked;

                    // Inclination follows the majority of positive-inclined children: 2 of 5 gives
                    // 2 < 3 and negative, 3 of 5 gives positive, and a tie such as 2 of 4 gives
                    // positive.
                    if (node.numOfPositiveInclined < (immediateChildren - node.numOfPositiveInclined))
                        node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                    else
                        node.MarkingInclination = PlugInConstants.MarkingInclination.positive_inclined;
                }
                else
                {
                    // Reached only when every immediate child is fully marked, a state this
                    // direction does not map to any marking.
                    throw new Exception("UnmarkableTypeTransitionParentVisitor cannot be in this state");
                }
            }
            else
            {
                // When exactly one selectable child remains, for example 3 children with 2
                // unselectable, the node's marking type returns to regular.
                if ((immediateChildren - node.numOfUnselectableChildren) == 1)
                {
                    node.SetMarkingType(PlugInConstants.MarkingType.regular);
                }

                // A node whose children are only partially marked, with none fully marked, also
                // ends up Unmarked here.
                if (((immediateChildren == 0) || (fullyMarkedChildren == 0)))
                {
                    node.MarkingState = Constants.MarkingState.Unmarked;
                    node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                }
                else if (immediateChildren != fullyMarkedChildren)
                {
                    node.MarkingState = Constants.MarkingState.TransitionToMarked;

                    if (node.numOfPositiveInclined < (immediateChildren - node.numOfPositiveInclined))
                        node.MarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                    else
                        node.MarkingInclination = PlugInConstants.MarkingInclination.positive_inclined;
                }
                else
                {
                    throw new Exception("UnmarkableTypeTransitionParentVisitor cannot be in this state");
                }
            }

            if (enableTraverse)
            {
                // Data marking and the update event follow only a change in internal marking
                // state, so a change in inclination alone updates the counters without them.
                if (updateParentFields(node))
                {
                    node.MarkUnmarkData();
                    node.SendNodeUpdateEvent(PlugInConstants.NodeStateChange.mark);
                }
                traverseAndVisit(node);
            }
        }

        /// <summary>
        /// Adjusts the parent's child counters from this node's previous and current values and
        /// reports whether its internal marking state changed. A node without a parent returns
        /// false, so visit skips MarkUnmarkData and the event for it.
        /// </summary>
        protected override Boolean updateParentFields(DataNode node)
        {
            ParentNode parentNode = node.Parent;
            Boolean changed = false;
            if (parentNode == null)
            {
                return changed;
            }
            if (node.PreviousInternalMarkingState != node.InternalMarkingState)
            {
                changed = true;
                // The unselectable count moves with the transition direction only when this node
                // enters or leaves the unmarkable state.
                if (transitionToUmarkable == true)
                {
                    if (node.InternalMarkingState == Constants.MarkingState.UnmarkableForceUnmarked)
                        parentNode.numOfUnselectableChildren++;
                }
                else
                {
                    if (node.PreviousInternalMarkingState == Constants.MarkingState.UnmarkableForceUnmarked)
                        parentNode.numOfUnselectableChildren--;
                }

                // Marked to either unmarked state removes one fully marked child, and Marked to
                // TransitionToMarked moves one from fully to partially marked. TransitionToMarked
                // to either unmarked state removes one partially marked child.
                if ((node.PreviousInternalMarkingState == Constants.MarkingState.Marked) &&
                    ((node.InternalMarkingState == Constants.MarkingState.UnmarkableForceUnmarked) ||
                    (node.InternalMarkingState == Constants.MarkingState.Unmarked)))
                {
                    parentNode.numOfFullyMarkedChildren--;
                }
                else if ((node.PreviousInternalMarkingState == Constants.MarkingState.Marked) &&
                    (node.InternalMarkingState == Constants.MarkingState.TransitionToMarked))
                {
                    parentNode.numOfFullyMarkedChildren--;
                    parentNode.numOfPartiallyMarkedChildren++;
                }
                else if ((node.PreviousInternalMarkingState == Constants.MarkingState.TransitionToMarked) &&
                         ((node.InternalMarkingState == Constants.MarkingState.UnmarkableForceUnmarked) ||
                          (node.InternalMarkingState == Constants.MarkingState.Unmarked)))
                {
                    parentNode.numOfPartiallyMarkedChildren--;
                }
            }

            // handle the numOfPositiveInclined property
            if (node.MarkingInclination != node.PreviousMarkingInclination)
            {
                // Any change of inclination counts as a flip between the two inclinations, so it
                // moves numOfPositiveInclined by exactly one.
                if (node.MarkingInclination == PlugInConstants.MarkingInclination.negative_inclined)
                {
                    parentNode.numOfPositiveInclined--;
                }
                else
                {
                    parentNode.numOfPositiveInclined++;
                }
            }

            return changed;
        }
    }
}
