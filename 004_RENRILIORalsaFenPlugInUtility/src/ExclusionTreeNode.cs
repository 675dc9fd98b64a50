/*
 * A path tree for selecting files. Each node is named by a full path prefix, such as a drive or
 * directory, and is Inclusive, Exclusive or Connecting; a Connecting node only leads to deeper
 * explicit nodes. CreateRootNode makes a Connecting root, AddTopLevelChild adds top-level paths,
 * and Include and Exclude build the chain of nodes for a path through CreateNode. FindNode locates
 * a node by prefix matching from a top-level child down, using static fields to carry the result
 * out of the recursive SearchNode. Each top-level child is its own Root, and nodes that CreateNode
 * makes beneath it point to it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RENRILIO.RalsaFen.PlugInUtility
{
    public class ExclusionTreeNode
    {
        /// <summary>
        /// Separator that CreateNode and StripBackSlash use to split paths into layers; it is
        /// public and static, so a change affects every tree.
        /// </summary>
        public static char deliminator = '\\';

        public static ExclusionTreeNode CreateRootNode(String name)
        {
            // The root has no parent, which is what isRoot tests, and it is its own Root.
            ExclusionTreeNode node = new ExclusionTreeNode(name, null, null);
            node.TypeOfNode = NodeType.Connecting;
            node.root = node;
            return node;
        }
         protected ExclusionTreeNode(String name, ExclusionTreeNode parent, ExclusionTreeNode root)
        {
            this.name = name;
            this.parent = parent;
            this.root = root;
            children = new List<ExclusionTreeNode>();
        }

        public String Name
        {
            get
            {
                return name;
            }
        }

        #region Additional Methods

        /// <summary>
        /// On the root, path must start with some top-level child's name, otherwise nothing
        /// happens. An exact match becomes an Exclusive end node by losing its children, and a
        /// longer path is built below that child by CreateNode. On any other node, the path is
        /// built directly below it.
        /// </summary>
        public void Exclude(String path)
        {
            ExclusionTreeNode endNode = this;
            if (isRoot())
            {
                foreach (ExclusionTreeNode child in Children)
                {
                    if (child.Name.Length <= path.Length)
                    {
                        // The first top-level child whose name is a prefix of path wins; later
                        // children are not checked.
                        if (child.Name.Equals(path.Substring(0, child.Name.Length)))
                        {
                            if (child.Name.Length == path.Length)
                            {
                                child.RemoveChildren();
                                child.TypeOfNode = NodeType.Exclusive;
                                break;
                            }
                            else
                            {
                                endNode = child;
                                break;
                            }
                        }
                    }
                }

                // Reached both when no child matched and after an exact match, so CreateNode runs
                // only for a longer path.
                if (endNode == this)
                {
                    return;
                }
            }

            endNode.CreateNode(path, true);
        }

        /// <summary>
        /// Same steps as Exclude, but the final node is marked Inclusive.
        /// </summary>
        public void Include(String path)
        {
            ExclusionTreeNode endNode = this;
            if (isRoot())
            {
                foreach (ExclusionTreeNode child in Children)
                {
                    if (child.Name.Length <= path.Length)
                    {
                        if (child.Name.Equals(path.Substring(0, child.Name.Length)))
                        {
                            if (child.Name.Length == path.Length)
                            {
                                child.RemoveChildren();
                                child.TypeOfNode = NodeType.Inclusive;
                                break;
                            }
                            else
                            {
                                endNode = child;
                                break;
                            }
                        }
                    }
                }

                if (endNode == this)
                {
                    return;
                }
            }
            endNode.CreateNode(path, false);

        }

        public void AddTopLevelChild(String name, NodeType type)
        {
            if (!isRoot())
            {
                throw new Exception("Not a root node\n");
            }
            else
            {
                // The node has this root as Parent, so it is not a root itself, yet it is its own
                // Root, which CreateNode passes on to every node built below it.
                ExclusionTreeNode node = new ExclusionTreeNode(name, this, this);
                node.root = node;
                node.TypeOfNode = type;
                Children.Add(node);
            }
        }
        #endregion
        #region Ext Methods
        public ExclusionTreeNode Root
        {
            get
            {
                return root;
            }
            set
            {
                root = value;
            }
        }



        #endregion

        #region properties

        public ExclusionTreeNode Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        /// <summary>
        /// The list can be replaced as a whole, as the merge code does; the setter does not
        /// re-parent the nodes in it.
        /// </summary>
        public List<ExclusionTreeNode> Children
        {
            get
            {
                return children;
            }
            set
            {
                children = value;
            }
        }

        /// <summary>
        /// The type of this node: inclusive, exclusive or connecting
        /// </summary>
        public NodeType TypeOfNode
        {
            get
            {
                return node_type;
            }
            set
            {
                node_type = value;
            }
        }


        /// <returns>Null if not found</returns>
        public ExclusionTreeNode FindNodeInImmedateChildren(ExclusionTreeNode node)
        {
            // Matches on Name only and returns the first child with that name; grandchildren are
            // not searched.
            if (Children != null)
            {
                foreach (ExclusionTreeNode child in Children)
                {
                    if (node.Name.Equals(child.Name))
                    {
                        return child;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Search for matching node from a sub tree
        /// This is used to continue a search from a node located in the tree
        /// </summary>
        /// <param name="path"></param>
        /// <returns>Null if not found</returns>
        private static ExclusionTreeNode found_node = null;
        /// <summary>
        /// found and found_node are static, so all trees share one result slot; FindNode clears
        /// them before each search and reads them right after SearchNode returns.
        /// </summary>
        private static bool found = false;
        /// <summary>
        /// Example: with top-level C:\ holding C:\a, which holds C:\a\b, searching from the root
        /// for C:\a\b starts at C:\, descends through C:\a and returns the C:\a\b node.
        /// </summary>
        public ExclusionTreeNode FindNode(String path)
        {
            found_node = null;
            found = false;
            ExclusionTreeNode node = this;
            if (isRoot())
            {
                if (Children != null)
                {
                    foreach (ExclusionTreeNode child in Children)
                    {
                        if (child.Name.Length <= path.Length)
                        {
                            if (child.Name.Equals(path.Substring(0, child.Name.Length)))
                            {
                                node = child;
                                break;
                            }
                        }
                    }
                }
                if (node == this)
                {
                    return null;
                }
            }

            node.SearchNode(path);

            if (found)
            {
                return found_node;
            }
            return null;
        }
        /// <summary>
        /// True when the node has no children; for an explicit node, its type then applies to
        /// everything under its path.
        /// </summary>
        public bool isEndNode
        {

            get
            {
                return children.Count == 0;
            }
        }
        public bool isRoot()
        {
            return parent == null;
        }
        /// <summary>
        /// A node under an ordinary parent is removed from that parent's list, and List.Remove
        /// matches through the overridden Equals, that is, by name. A top-level entry is not
        /// removed; the passed node is emptied and made Connecting instead.
        /// </summary>
        public void Remove(ExclusionTreeNode node)
        {
            ExclusionTreeNode n = FindNode(node.Name);
            if (n != null)
            {
                ExclusionTreeNode parent = n.parent;
                if (parent != null)
                {
                    if (!parent.isRoot())
                    {
                        parent.children.Remove(node);
                    }
                    else
                    {
                        node.Children.Clear();
                        node.TypeOfNode = NodeType.Connecting;
                    }
                }
            }
        }
        /// <summary>
        /// Removes any node of the same name from its parent and appends the new one. Otherwise the
        /// new node goes under the node named by node.Parent, which is first created with Include
        /// if missing and then made Connecting. node.Parent must be set, because its Name is read.
        /// </summary>
        public void AddNode(ExclusionTreeNode node)
        {
            ExclusionTreeNode n = FindNode(node.Name);
            if (n != null)
            {
                ExclusionTreeNode parent = n.parent;
                parent.children.Remove(n);
                parent.children.Add(node);
                return;
            }

            ExclusionTreeNode parent_node = FindNode(node.parent.Name);
            if (parent_node != null)
            {
                parent_node.children.Add(node);
            }
            else
            {
                Include(node.parent.Name);
                ExclusionTreeNode parent_node2 = FindNode(node.parent.Name);
                if (parent_node2 != null)
                {
                    parent_node2.TypeOfNode = NodeType.Connecting;
                    parent_node2.children.Add(node);
                }
            }
        }
        public void AddChild(ExclusionTreeNode node)
        {
            if (node != null)
            {
                children.Add(node);
            }
        }
        /// <summary>
        /// Remove children from this node
        /// </summary>
        public void RemoveChildren()
        {
            children.Clear();
        }
        /// <summary>
        /// Walks up from the parent, skipping Connecting nodes; returns null when every ancestor is
        /// Connecting, including the tree root.
        /// </summary>
        public ExclusionTreeNode FindClosestExplicitParent()
        {
            ExclusionTreeNode node = parent;
            while ((node != null) && (node.TypeOfNode == NodeType.Connecting))
            {
                node = node.parent;
            }
            return node;
        }
        /// <summary>
        /// Depth-first in child order: returns the first Inclusive or Exclusive node below this
        /// one, or null if every descendant is Connecting.
        /// </summary>
        public ExclusionTreeNode FindFirstExplicitChild()
        {
            List<ExclusionTreeNode> nlist = new List<ExclusionTreeNode>();
            FindExplicitChildren(nlist, true);
            if (nlist.Count == 0)
            {
                return null;
            }
            return nlist[0];
        }
        /// <summary>
        /// Deep copy from this node and down
        /// </summary>
        /// <returns>a copy of the subTree</returns>
        public ExclusionTreeNode MakeCopy()
        {
            ExclusionTreeNode copy= null;
            if (isRoot())
            {
                copy = ExclusionTreeNode.CreateRootNode(Name);
                copy.Root = copy;
                copy.TypeOfNode = TypeOfNode;
                if (ReferenceEquals(this, copy))
                {
                    throw new Exception("root not copied");
                }
            }
            else
            {
                throw new Exception("Copy can only be made from the root");
            }
            foreach (ExclusionTreeNode child in children)
            {
                ExclusionTreeNode child_copy = child.MakeCopy(copy,copy);
                copy.children.Add(child_copy);
                if (ReferenceEquals(child, child_copy))
                {
                    throw new Exception("root not copied");
                }

            }
           return copy;
        }
        /// <summary>
        /// Recursive; sets Root on every descendant but not on this node.
        /// </summary>
        public void ResetRootForChildren(ExclusionTreeNode root)
        {
            foreach (ExclusionTreeNode child in Children)
            {
                child.Root = root;
                child.ResetRootForChildren(root);
            }
        }
        #endregion

        #region member data

        private String name;
        private ExclusionTreeNode parent;
        /// <summary>
        /// As built by CreateRootNode, AddTopLevelChild and CreateNode, this is the top-level
        /// ancestor, and the tree root and top-level children refer to themselves.
        /// </summary>
        private ExclusionTreeNode root;

        private List<ExclusionTreeNode> children;
        private NodeType node_type;

        #endregion

        #region Non public methods

        private ExclusionTreeNode MakeCopy(ExclusionTreeNode parent, ExclusionTreeNode root)
        {
            ExclusionTreeNode copy = new ExclusionTreeNode(Name, parent, root);
            if (copy.Children.Count != 0)
            {
                throw new Exception("has children and no new copy was made");
            }
            copy.TypeOfNode = TypeOfNode;
            foreach (ExclusionTreeNode child in children)
            {
                ExclusionTreeNode child_copy = child.MakeCopy(copy, root);
                if (ReferenceEquals(child, child_copy))
                {
                    throw new Exception("no new copy was made");
                }
                copy.children.Add(child_copy);
            }
            return copy;
        }


        /// <summary>
        /// helper function to FindNode (called)
        /// </summary>
        /// <param name="path"></param>
        private void SearchNode(String path)
        {
            // Once a match has been recorded, every remaining branch stops, since sibling calls
            // keep running after a deeper call succeeds.
            if (found)
            {
                return;
            }
            if (Name.Length > path.Length)
            {
                return;
            }

            // Ordinal, case-sensitive prefix test: only a node whose name is a proper prefix of
            // path is descended into, and a match of equal length is the result.
            if (String.CompareOrdinal(Name, 0, path, 0, Name.Length) == 0)
            {
                if (Name.Length == path.Length)
                {
                    found_node = this;
                    found = true;
                    return;
                }
                else
                {
                    foreach (ExclusionTreeNode node in children)
                    {
                        node.SearchNode(path);
                    }
                }
            }

        }
        /// <summary>
        /// Removes one trailing separator if present; path must not be empty, since its last
        /// character is read.
        /// </summary>
        protected String StripBackSlash(String path)
        {
            String apath = path;
            if ((apath[apath.Length - 1]).Equals(deliminator))
            {
                apath = apath.Remove(apath.Length - 1, 1);
            }
            return apath;

        }
        // create the nodes in tree with path;
        protected void CreateNode(String path, bool exclusive)
        {
            // Runs only when this node's name is a proper prefix of path. Each call adds or reuses
            // one layer and recurses into it until the node for the whole path has been reached
            // and typed.
            if ((name.Length < path.Length) && (String.CompareOrdinal(name, 0, path, 0, name.Length) == 0))
            {
                int nameIndex = name.Length;
                // A name that already ends in the separator, such as a drive root, starts the next
                // layer right after it; otherwise the separator after the name is skipped.
                if (!name[name.Length - 1].Equals(deliminator))
                {
                    nameIndex++;
                }
                // Example: name C:\ and path C:\a\b give nameIndex 3 and a separator at 4, so
                // newPath is C:\a\ stripped to C:\a. At C:\a, nameIndex becomes 5, no separator
                // follows, and newPath is the whole path.
                int nextLayerIndex = path.IndexOf(deliminator, nameIndex);
                String newPath = null;
                if (nextLayerIndex > 0)
                {
                    newPath = path.Substring(0, nextLayerIndex + 1);
                    newPath = StripBackSlash(newPath);
                }
                else//this is the last layer
                {
                    newPath = path;
                }

                // The search starts from this node, so an existing layer is reused instead of
                // being duplicated.
                ExclusionTreeNode node = FindNode(newPath);
                if (node == null)
                {
                    ExclusionTreeNode child = new ExclusionTreeNode(newPath, this, Root);
                    children.Add(child);
                    if (child.Name.Length == path.Length)
                    {
                        if (exclusive)
                        {
                            child.TypeOfNode = NodeType.Exclusive;
                        }
                        else
                        {
                            child.TypeOfNode = NodeType.Inclusive;
                        }
                    }
                    else
                    {
                        // Intermediate layers are Connecting; only the node for the full path gets
                        // the requested type.
                        child.TypeOfNode = NodeType.Connecting;
                        child.CreateNode(path, exclusive);
                    }
                }
                else
                {
                    // An existing node for the full path takes the new type but keeps its
                    // children.
                    if (newPath.Length == path.Length)
                    {
                        if (exclusive)
                        {
                            node.TypeOfNode = NodeType.Exclusive;
                        }
                        else
                        {
                            node.TypeOfNode = NodeType.Inclusive;
                        }
                    }
                    else
                    {
                        node.CreateNode(path, exclusive);
                    }
                }
            }
        }

        /// <summary>
        /// In both modes, meeting an explicit child adds it and stops scanning that child list.
        /// With first set, a non-empty list also stops each level, so only one node is collected.
        /// </summary>
        private void FindExplicitChildren(List<ExclusionTreeNode> list, bool first)
        {
            foreach (ExclusionTreeNode child in children)
            {
                if (first)
                {
                    if (list.Count > 0)
                    {
                        return;
                    }
                    if (child.TypeOfNode != NodeType.Connecting)
                    {
                        list.Add(child);
                        return;
                    }
                    else
                    {
                        child.FindExplicitChildren(list, first);
                    }
                }
                else
                {
                    if (child.TypeOfNode != NodeType.Connecting)
                    {
                        list.Add(child);
                        return;
                    }
                    else
                    {
                        child.FindExplicitChildren(list, first);
                    }
                }
            }
        }
        #endregion

        #region inherited
        /// <summary>
        /// Equality compares the name with the other object's ToString, so a node equals any node
        /// or string with the same text, matching GetHashCode below; obj must not be null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Name.ToString().Equals(obj.ToString());
        }
        public override string ToString()
        {
            return Name.ToString();
        }
        public void Print()
        {
            foreach (ExclusionTreeNode child in children)
            {
                child.Print();
            }
        }
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        #endregion
    }
}
