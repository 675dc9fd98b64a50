/*
 * Merges a second exclusion tree into the first, changing tree1 in place. MergeSelection compares
 * the two nodes' types; a Connecting node's effective type comes from its closest explicit
 * ancestor, or Exclusive when it has none. End nodes settle many cases directly. Otherwise
 * MergeOverlapNodesAndProcessRemainders matches children by name and calls MergeSelection again
 * for each matched pair. Where tree1's side is Inclusive and tree2's is Exclusive, SwapNodes first
 * exchanges their children so that tree1 carries the exclusive side, and tree2's children may end
 * up moved into tree1.
 */
using System;
using System.Collections.Generic;

namespace RENRILIO.RalsaFen.PlugInUtility
{
    public class ExclusionMergeNode : ExclusionTreeNode
    {
        #region member data
        #endregion

        #region static methods

        /// <summary>
        /// Private, so the type is reached only through its static methods.
        /// </summary>
        private ExclusionMergeNode(String name, ExclusionTreeNode parent, ExclusionTreeNode root)
            : base(name, parent, root)
        {
        }
        /// <summary>
        /// Both nodes must be non-null; recursive calls pass pairs with equal names. tree2's
        /// children may be moved into tree1 or swapped with tree1's.
        /// </summary>
        public static void MergeSelection(ExclusionTreeNode tree1, ExclusionTreeNode tree2)
        {
            if (tree1.TypeOfNode == tree2.TypeOfNode)
            {
                if (tree1.TypeOfNode == NodeType.Connecting)
                {
                    // 110
                    NodeType p1nt = NodeType.Exclusive;
                    // Exclusive is the fallback when no ancestor is explicit;
                    // FindClosestExplicitParent never returns a Connecting node, so the type test
                    // only matters for null.
                    ExclusionTreeNode p1 = tree1.FindClosestExplicitParent(); //need to check both trees for parent type
                    if ((p1 != null) && (p1.TypeOfNode != NodeType.Connecting))
                    {
                        p1nt = p1.TypeOfNode;
                    }
                    NodeType p2nt = NodeType.Exclusive;
                    ExclusionTreeNode p2 = tree2.FindClosestExplicitParent(); //need to check both trees for parent type
                    if ((p2 != null) && (p2.TypeOfNode != NodeType.Connecting))
                    {
                        p2nt = p2.TypeOfNode;
                    }
                    // 111 - 

                    if ((p1nt == NodeType.Inclusive) && (p2nt == NodeType.Exclusive))
                    {
                        // swap
                        SwapNodes(tree1, tree2);
                        // SwapNodes leaves both nodes Connecting with tree1 now holding the
                        // Exclusive side's children, so the merge runs as Exclusive against
                        // Inclusive, the mixed order the merge helper handles.
                        MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Exclusive, tree2, NodeType.Inclusive);
                    }
                    else
                    {
                        // With equal contexts, Exclusive on both sides intersects the children and
                        // Inclusive on both sides unites them.
                        MergeOverlapNodesAndProcessRemainders(tree1, p1nt, tree2, p2nt);
                    }
                    return;
                }
                else if (tree1.TypeOfNode == NodeType.Exclusive)
                {
                    // 30
                    if (tree1.isEndNode)
                    {
                        return;
                    }
                    // 300
                    if (tree2.isEndNode)
                    {
                        // tree 1 overrides tree 2
                        tree1.RemoveChildren();
                        return;
                    }
                    // With both sides having children, only sub-paths present in both survive
                    // under tree1.
                    MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Exclusive, tree2, NodeType.Exclusive);
                    return;
                }
                else if (tree1.TypeOfNode == NodeType.Inclusive)
                {
                    // 20
                    if (tree2.isEndNode)
                    {
                        // no need to change
                        return;
                    }
                    // 200
                    if (tree1.isEndNode)
                    {
                        //reset roots
                        tree1.Children.AddRange(tree2.Children);
                        // ResetRootForChildren updates Root on the descendants of each moved child
                        // but not on the child itself, and the child's Parent is left as it was.
                        foreach (ExclusionTreeNode child in tree2.Children)
                        {
                            child.ResetRootForChildren(tree1.Root);
                        }
                        return;
                    }
                    //211
                    MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Inclusive, tree2, NodeType.Inclusive);

                }

            }
            else
            {
                // Each branch below handles one ordered pair of differing types; all six pairs of
                // Connecting, Inclusive and Exclusive are covered.
                if ((tree1.TypeOfNode == NodeType.Connecting) && (tree2.TypeOfNode == NodeType.Inclusive))
                {
                    //10 - 20 - not necessarily a problem 
                    if (tree2.isEndNode)
                    {
                        //  no need to change
                        return;
                    }
                    NodeType p1nt = NodeType.Exclusive;
                    ExclusionTreeNode p1 = tree1.FindClosestExplicitParent(); //need to check both trees for parent 
                    if ((p1 != null) && (p1.TypeOfNode != NodeType.Connecting))
                    {
                        p1nt = p1.TypeOfNode;
                    }
                    // tree1's inherited type decides the outcome: Inclusive unites the children
                    // with tree2's, while Exclusive only merges the pairs that match by name.
                    MergeOverlapNodesAndProcessRemainders(tree1, p1nt, tree2, NodeType.Inclusive);
                    return;
                }
                else if ((tree1.TypeOfNode == NodeType.Connecting) && (tree2.TypeOfNode == NodeType.Exclusive))
                {
                    //10 - 30
                    NodeType p1nt = NodeType.Exclusive;
                    ExclusionTreeNode p1 = tree1.FindClosestExplicitParent(); //need to check both trees for parent 
                    if ((p1 != null) && (p1.TypeOfNode != NodeType.Connecting))
                    {
                        p1nt = p1.TypeOfNode;
                    }
                    // Under an Inclusive ancestor, the two nodes trade children so that tree1
                    // becomes the Exclusive node and tree2 holds tree1's former children as the
                    // Inclusive side.
                    if (p1nt == NodeType.Inclusive)
                    {
                        // swap
                        SwapNodes(tree1, tree2);
                        tree1.TypeOfNode = NodeType.Exclusive;
                        // If tree1 had no children before the swap, there is nothing left to
                        // merge.
                        if (tree2.isEndNode)
                        {
                            return;
                        }
                        // 311
                        MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Exclusive, tree2, NodeType.Inclusive);
                    }
                    else if (p1nt == NodeType.Exclusive)
                    {
                        // Both sides exclusive: only the children of tree1 that also appear in
                        // tree2 are kept.
                        MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Exclusive, tree2, NodeType.Exclusive);
                
                    }
                    return;

                }
                else if ((tree1.TypeOfNode == NodeType.Inclusive) && (tree2.TypeOfNode == NodeType.Connecting))
                {
                    // 20 -10 
                    if (tree1.isEndNode)
                    {
                        //simple connect the trees
                        tree1.AddChild(tree2);
                        // An Inclusive end node takes tree2 itself as a child instead of merging
                        // by name; tree2's descendants get tree1's Root, but tree2's own Root is
                        // not reset.
                        tree2.Parent = tree1;
                        tree2.ResetRootForChildren(tree1.Root);
                        return;
                    }
                    // 210
                    NodeType p2nt = NodeType.Exclusive;
                    ExclusionTreeNode p2 = tree2.FindClosestExplicitParent(); //need to check both trees for parent 
                    if ((p2 != null) && (p2.TypeOfNode != NodeType.Connecting))
                    {
                        p2nt = p2.TypeOfNode;
                    }
                    // tree2's inherited type decides: Inclusive unites the children, otherwise
                    // they are swapped so that tree1 carries the Exclusive side.
                    if (p2nt == NodeType.Inclusive)
                    {
                        MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Inclusive, tree2, NodeType.Inclusive);
                        return;
                    }
                    // Here tree1 stays Connecting after the swap; its Exclusive role exists only
                    // in the type passed to the merge.
                    SwapNodes(tree1, tree2);
                    MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Exclusive, tree2, NodeType.Inclusive);
                    return;


                }
                else if ((tree1.TypeOfNode == NodeType.Exclusive) && (tree2.TypeOfNode == NodeType.Connecting))
                {
                    //  30 - 10 
                    if (tree1.isEndNode)
                    {
                        return;
                    }
                    // 310
                    NodeType p2nt = NodeType.Exclusive;
                    ExclusionTreeNode p2 = tree2.FindClosestExplicitParent(); //need to check both trees for parent 
                    if ((p2 != null) && (p2.TypeOfNode != NodeType.Connecting))
                    {
                        p2nt = p2.TypeOfNode;
                    }

                    // The merge intersects the children when tree2 inherits Exclusive, and only
                    // recurses into matching pairs when it inherits Inclusive.
                    MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Exclusive, tree2, p2nt);
                    return;


                }
                else if ((tree1.TypeOfNode == NodeType.Exclusive) && (tree2.TypeOfNode == NodeType.Inclusive))
                {
                    // 30 - 20 
                    if (tree1.isEndNode || tree2.isEndNode)
                    {
                        return;
                    }
                    // 320
                    MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Exclusive, tree2, NodeType.Inclusive);
                    return;

                }
                else if ((tree1.TypeOfNode == NodeType.Inclusive) && (tree2.TypeOfNode == NodeType.Exclusive))
                {
                    //20-30
                    if (tree2.isEndNode)
                    {
                        // tree 2 overrides tree 1
                        tree1.RemoveChildren();
                        // tree2's full exclusion replaces tree1's inclusion, so tree1 becomes an
                        // Exclusive end node.
                        tree1.TypeOfNode = NodeType.Exclusive;
                        return;
                    }
                    // 230
                    SwapNodes(tree1, tree2);
                    // tree1 now holds tree2's exclusive children, and tree2 holds tree1's former
                    // inclusive ones.
                    tree1.TypeOfNode = NodeType.Exclusive;
                    if (tree2.isEndNode)
                    {
                        return;
                    }
                    // 320
                    MergeOverlapNodesAndProcessRemainders(tree1, NodeType.Exclusive, tree2, NodeType.Inclusive);
                    return;

                }

            }
        }
        /// <summary>
        /// Case where overlap can occur and is handled
        /// </summary>

        private static void MergeOverlapNodesAndProcessRemainders(ExclusionTreeNode tree1, NodeType type1, ExclusionTreeNode tree2, NodeType type2)
        {
            // type1 and type2 are effective types and, as MergeSelection passes them, never
            // Connecting. The order Inclusive then Exclusive never arrives, because MergeSelection
            // swaps children first.
            if ((type1 == type2) && (type1 == NodeType.Inclusive))
            {
                // 210
                foreach (ExclusionTreeNode tree2_node in tree2.Children)
                {
                    // Example: tree1 with children A and B, merged with tree2 with children B and
                    // C, ends with A, B and C; the two B nodes are merged recursively and C is
                    // moved over.
                    ExclusionTreeNode tree1_node = tree1.FindNodeInImmedateChildren(tree2_node);
                    if (tree1_node != null)
                    {
                        ExclusionMergeNode.MergeSelection(tree1_node, tree2_node);
                    }
                    else
                    {
                        tree1.AddChild(tree2_node);
                        tree2_node.Parent = tree1;
                        // Only the moved node's Parent and Root change; its descendants keep the
                        // Root they had.
                        tree2_node.Root = tree1.Root;
                    }
                }
            }
            else if ((type1 == type2) && (type1 == NodeType.Exclusive))
            {
                // 300
                List<ExclusionTreeNode> list = new List<ExclusionTreeNode>();
                foreach (ExclusionTreeNode tree2_node in tree2.Children)
                {
                    ExclusionTreeNode tree1_node = tree1.FindNodeInImmedateChildren(tree2_node);
                    if (tree1_node != null)
                    {
                        ExclusionMergeNode.MergeSelection(tree1_node, tree2_node);
                        list.Add(tree1_node);
                    }
                }
                // The list is assigned after the loop, so tree1's children are not altered while
                // they are being searched.
                tree1.Children = list;
            }
            else if ((type1 == NodeType.Exclusive) && (type2 == NodeType.Inclusive))
            {
                // 230
                foreach (ExclusionTreeNode tree2_node in tree2.Children)
                {
                    // Exclusive against Inclusive only refines matched pairs: tree2's unmatched
                    // children are not copied, and tree1 keeps all of its own children.
                    ExclusionTreeNode tree1_node = tree1.FindNodeInImmedateChildren(tree2_node);
                    if (tree1_node != null)
                    {
                        ExclusionMergeNode.MergeSelection(tree1_node, tree2_node);
                    }
                }
            }
        }
        /// <summary>
        /// Swap the children of tree1 and tree2
        /// </summary>
        private static void SwapNodes(ExclusionTreeNode n1, ExclusionTreeNode n2)
        {
            // Only the lists are exchanged; the names, parents and roots of n1 and n2 themselves
            // stay the same.
            List<ExclusionTreeNode> tmpchildren = n2.Children;
            n2.Children = n1.Children;
            n1.Children = tmpchildren;

            // fix the parent/child link
            foreach (ExclusionTreeNode child in n1.Children)
            {
                // Direct children are pointed at their new parent and its Root; deeper nodes keep
                // their Root.
                child.Parent = n1;
                child.Root = n1.Root;
            }
            foreach (ExclusionTreeNode child in n2.Children)
            {
                child.Parent = n2;
                child.Root = n2.Root;
            }
            // Callers that need tree1 to be Exclusive set its type again after this.
            n1.TypeOfNode = NodeType.Connecting;
            n2.TypeOfNode = NodeType.Connecting;

        }

        #endregion
    }
}
