using System;
using System.Collections.Generic;
using RENRILIO.RalsaFen.MarshalUtility;
using RENRILIO.RalsaFen.PlugInApi;
using static RENRILIO.RalsaFen.MarshalUtility.Constants;

namespace RENRILIO.RalsaFen.PlugInApi
{
    public abstract class ParentNode : DataNode
    {
        protected List<DataNode> children;
        protected bool hasExpanded;
        /// <summary>
        /// Parent-side counters that the load and clear paths keep in step with each child's state;
        /// an unmarked count is derived from them as the immediate count minus fully and partially
        /// marked children.
        /// </summary>
        public int numOfFullyMarkedChildren;
        public int numOfPartiallyMarkedChildren;
        public int numOfPositiveInclined;
        public int numOfUnselectableChildren;
        public int numOfImmeddiateChildren;

        /// <summary>
        /// Holds the depth for LoadChildrenNlevels, because the background delegate takes no
        /// arguments.
        /// </summary>
        private int loadLevels = 0;

        public ParentNode(String name, String rawName, ParentNode parent, RootNode root)
            : base(name, rawName, parent, root)
        {
        }


        public abstract String[] GetColumnHeadersForChildren();

        public override List<DataNode> TheChildren
        {
            get { return children; }
        }

        /// <summary>
        /// A null or empty list counts as not loaded, so a node without children is fetched again
        /// on every call.
        /// </summary>
        public sealed override List<DataNode> GetChildren()
        {
            if (children != null && children.Count != 0)
            {
                return children;
            }

            children = LoadChildrenThread();

            return children;
        }

        //this function is used to avoid duplicate call GetChildren of the root node in the Search function
        public sealed override List<DataNode> GetChildren(int nLevels)
        {
            // Always reloads, even when children are already cached, and replaces the list.
            children = LoadChildrenThread(nLevels);
            return children;
        }

        // this function is for waiting the background thread before it returns the users
        // otherwise the program may run into problems. 
        internal sealed override List<DataNode> GetChildrenWaitForReturn()
        {
            if (children != null && children.Count != 0)
            {
                return children;
            }

            children = LoadChildrenThreadWaitForReturn();

            return children;
        }

        /// <summary>
        /// Blocks until the background load ends, so callers see the finished list.
        /// </summary>
        protected virtual List<DataNode> LoadChildrenThreadWaitForReturn()
        {
            Root.Session.RunBackgroundJobWaitForReturn(new BackGroundThread.execute_func(LoadChildren));

            return children;
        }

        /// <summary>
        /// Runs the load with message pumping; the list returned may still be the one from before
        /// the load finishes.
        /// </summary>
        protected virtual List<DataNode> LoadChildrenThread()
        {
            Root.Session.RunBackgroundJobWithDoEvent(new BackGroundThread.execute_func(LoadChildren));

            return children;
        }

        protected virtual List<DataNode> LoadChildrenThread(int nLevels)
        {
            loadLevels = nLevels;

            // With no root there is no session to run the job, so the current list, possibly null,
            // comes back unchanged.
            if (Root != null)
            {
                Root.Session.RunBackgroundJobWaitForReturn(new BackGroundThread.execute_func(LoadChildrenNlevels));
            }

            return children;
        }

        private void LoadChildrenNlevels()
        {
            LoadChildren(loadLevels);
        }

        /// <summary>
        /// Load children for tree node
        /// Most of time this function is to load tree node's children.
        /// </summary>
        protected virtual void LoadChildren()
        {
            // all subclasses should use this function
            PostLoadChildren();
            return;
        }

        /// <summary>
        /// Load children with levels, designed for searching tree node level by level
        /// </summary>
        /// <param name="nLevels">depth of tree level from this node</param>
        private void LoadChildren(int nLevels)
        {
            //end recursion return
            if (nLevels == 0) return;

            //load children
            if (children == null || children.Count == 0)
            {
                // Only levels that are not loaded yet are fetched; children already loaded are
                // walked without reloading.
                LoadChildren();
            }

            if (children != null)
            {
                //for each child just go to next level and load children
                foreach (DataNode d in children)
                {
                    if (d is ParentNode)
                    {
                        ((ParentNode)d).LoadChildren(nLevels - 1);
                    }
                }
            }
        }
        /// <summary>
        /// This method calculates the count of all child nodes including the sub trees.
        /// </summary>
        /// <param name="count">it is an integer holding the count value.</param>
        public sealed override void GetAllChildrenCount(ref int count)
        {
            // Adds this level's stored count, then recurses; GetChildren may start a load for each
            // unexpanded parent.
            count += GetImmediateChildrenCount();
            List<DataNode> list = this.GetChildren();
            if (list != null)
            {
                foreach (DataNode node in list)
                {
                    node.GetAllChildrenCount(ref count);
                }
            }
        }
        /// <summary>
        /// This function is for GUI use. Try to avoid using this method. As it breaks the integrity
        /// of the wrapper eventually.
        /// </summary>
        public void InternalLoadChildren(int n)
        {
            LoadChildren(n);
        }

        /// <summary>
        /// This method returns the immediate children count.
        /// </summary>
        public override int GetImmediateChildrenCount()
        {
            return numOfImmeddiateChildren;
        }

        /// <summary>
        /// Override the property of MarkedChildrenCount specifically for Parent Node 
        /// </summary>
        public sealed override int MarkedChildrenCount
        {
            get { return this.numOfFullyMarkedChildren; }
        }

        /// <summary>
        /// Override of UnmarkedChildrenCount property for a Parent Node
        /// </summary>
        public sealed override int UnmarkedChildrenCount
        {
            // Example: 10 immediate children, 4 fully and 2 partially marked give 4 unmarked.
            get { return GetImmediateChildrenCount() - this.numOfFullyMarkedChildren - this.numOfPartiallyMarkedChildren; }
        }

        public sealed override int UnselectableChildrenCount
        {
            get { return this.numOfUnselectableChildren; }
        }

        public int GetUnselectableChildrenCount()
        {
            int count = 0;
            List<DataNode> children = this.GetChildren();

            if (children != null)
            {
                foreach (DataNode child in children)
                {
                    // Calling this loads the children if they are not loaded yet.
                    if (child.IsUnmarkable)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public int GetSelectableByInheritanceCount()
        {
            int count = 0;
            List<DataNode> children = this.GetChildren();

            if (children != null)
            {
                foreach(DataNode child in children)
                {
                    if (child.IsMarkableByInheritance)
                    {
                        count++;
                    }
                }
            }
            return count;    
        }

        public override bool HasExpanded()
        {
            return this.hasExpanded;
        }

        // Visitor Pattern
        public sealed override void Accept(NodeVisitor visitor)
        {
            visitor.visit(this);
        }

        /// <summary>
        /// Remove the tree under this legato node and release any CTDR resources associated with them
        /// </summary>
        public override void ClearChildren()
        {
            if (this.children != null)
            {
                // Remove nodes by recursion
                foreach (DataNode node in this.children)
                {
                    node.ClearChildren();
                }

                // Release any CTDR resources
                this.UnregisterEvents();

                // Reset state variables
                this.children = null;
                this.hasExpanded = false;
                this.numOfFullyMarkedChildren = 0;
                this.numOfPartiallyMarkedChildren = 0;
                this.numOfPositiveInclined = 0;
                this.numOfUnselectableChildren = 0;
                this.numOfImmeddiateChildren = 0;

                // Once children are dropped a partial state cannot be kept, so it falls back to
                // the side the node leaned toward.
                if (MarkingState == MarkingState.partially_marked)
                {
                    if (MarkingInclination == PlugInConstants.MarkingInclination.negative_inclined)
                    {
                        MarkingState = MarkingState.unmarked;
                    }
                    else
                    {
                        MarkingState = MarkingState.marked;
                    }

                    if (Parent != null)
                    {
                        // Parent counters are moved from partial to the new state before the
                        // parent visitors run again, so the parent sees the right totals.
                        if (MarkingState == MarkingState.marked)
                            Parent.numOfFullyMarkedChildren++;

                        Parent.numOfPartiallyMarkedChildren--;
                        Parent.Accept(Root.Session.ParentVisitors);
                    }

                    SendNodeUpdateEvent(PlugInConstants.NodeStateChange.update_state_image);
                }

                if (Root != null)
                {
                    Root.RaiseNodeChangeEvent(this, PlugInConstants.NodeStateChange.mark);
                }
            }
        }

        public override void UnregisterEvents()
        {
        }

        /// <summary>
        /// Drops the list without clearing children or fixing counters, unlike ClearChildren.
        /// </summary>
        public virtual void Reset()
        {
            children = null;
            hasExpanded = false;
        }

        protected virtual void PostLoadChildren()
        {
            // We need to have this flag before getting to the as it can be used inside the
            // function below this point
            this.hasExpanded = true;

            // The counters are expected to have been filled by the subclass load before this runs.
            int immediate_children_count = GetImmediateChildrenCount();
            int fully_marked_count = this.numOfFullyMarkedChildren;
            int no_marked_count = immediate_children_count - this.numOfFullyMarkedChildren -
                        this.numOfPartiallyMarkedChildren;

            // Only a non-empty set in which every child is unselectable makes this node
            // unmarkable.
            if (immediate_children_count != 0 && immediate_children_count == this.numOfUnselectableChildren)
            {
                MarkingType = PlugInConstants.MarkingType.unmarkable;
            }
            else if (immediate_children_count == 0 || immediate_children_count == fully_marked_count ||
                immediate_children_count == no_marked_count)
            {
                return;
            }
            else
            {
                MarkingState = MarkingState.partially_marked;

                // Leans negative only when fewer than half the children are positive inclined; a
                // tie leans positive. Example: 3 of 7 gives negative.
                if (this.numOfPositiveInclined < (immediate_children_count - this.numOfPositiveInclined))
                    this.markingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                else
                    this.markingInclination = PlugInConstants.MarkingInclination.positive_inclined;

                if (Parent != null)
                {
                    Parent.numOfPartiallyMarkedChildren++;

                    // A node that was marked before leaves the parent's fully marked count as it
                    // turns partial.
                    if (PreviousMarkingState == MarkingState.marked)
                        Parent.numOfFullyMarkedChildren--;

                    Parent.Accept(Root.Session.ParentVisitors);
                }

                Root.RaiseNodeChangeEvent(this, PlugInConstants.NodeStateChange.mark);
                nodeSelected = false;
            }
        }
    }
}
