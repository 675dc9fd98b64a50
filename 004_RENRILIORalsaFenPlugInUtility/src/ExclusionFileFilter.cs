/*
 * Walks every logical drive and uses an exclusion tree to decide which directories and files are
 * handed to DoDirectories and DoFile. FilterDrives descends only into drives that have a node in
 * the tree. FilterDirectories then recurses through matching nodes, and FilterFile handles files
 * that have a node of their own. Entries with no node follow the type of the nearest explicit
 * node. An end node hands off its whole directory at once unless it is Exclusive. Exceptions are
 * caught and dropped, so a failing drive or directory simply ends that part of the walk.
 */
using System;
using System.IO;

namespace RENRILIO.RalsaFen.PlugInUtility
{
    public sealed class ExclusionFileFilter
    {
        public ExclusionFileFilter(ExclusionTreeNode exclusionTree)
        {
            // The tree root is kept for the object's lifetime, and every lookup below calls
            // FindNode on it, so nodes are matched by full path from the top-level names down.
            exclusion_tree = exclusionTree;
        }

        public void run()
        {
            FilterDrives( );
        }

        private void FilterDrives()
        {
            try
            {
                string[] drives = Directory.GetLogicalDrives();
                for (int i = 0; i < drives.Length; i++)
                {
                    // Drive strings are matched by prefix against the tree's top-level names; a
                    // drive with no node is skipped entirely.
                    ExclusionTreeNode node = exclusion_tree.FindNode(drives[i]);
                    if (node != null)
                    {
                        FilterDirectories(drives[i], node);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void DoDirectories(String parent)
        {
        }

        private void FilterDirectories(String parent, ExclusionTreeNode subTree)
        {
            // A node without children covers everything beneath its path: Exclusive drops the
            // whole directory, while Inclusive or Connecting passes it to DoDirectories without
            // listing it.
            if (subTree.isEndNode)
            {
                if (subTree.TypeOfNode == NodeType.Exclusive)
                {
                    return;
                }
                else
                {
                    DoDirectories(parent);
                    return;
                }
            }

            try
            {
                // Entries without a node inherit from this node when it is Inclusive or Exclusive,
                // otherwise from the closest ancestor that is.
                ExclusionTreeNode last_explicit_parentNode = null;
                if (subTree.TypeOfNode != NodeType.Connecting)
                {
                    last_explicit_parentNode = subTree;
                }
                else
                {
                    last_explicit_parentNode = subTree.FindClosestExplicitParent();
                }

                DirectoryInfo dir = Directory.CreateDirectory(parent);
                DirectoryInfo[] subDirs = dir.GetDirectories();
                FileInfo[] files = dir.GetFiles();

                for (int i = 0; i < subDirs.Length; i++)
                {
                    ExclusionTreeNode node = exclusion_tree.FindNode(subDirs[i].FullName);
                    if (node == null)
                    {
                        // If no explicit ancestor exists, a child without its own node is not
                        // passed on.
                        if (last_explicit_parentNode != null && last_explicit_parentNode.TypeOfNode == NodeType.Inclusive)
                        {

                            DoDirectories(subDirs[i].FullName);

                        }
                    }
                    else
                    {
                        // A child with its own node is filtered recursively, even when the current
                        // context is Exclusive, so deeper inclusions still apply.
                        FilterDirectories(subDirs[i].FullName, node);
                    }
                }

                for (int i = 0; i < files.Length; i++)
                {
                    ExclusionTreeNode node = exclusion_tree.FindNode(files[i].FullName);
                    if (node == null)
                    {
                        if (last_explicit_parentNode != null && last_explicit_parentNode.TypeOfNode == NodeType.Inclusive)
                        {

                            DoFile(files[i].FullName);

                        }
                    }
                    else
                    {
                        FilterFile(files[i].FullName, node);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        // File has appeared in the exclusion tree
        // if it's a match pass it on, or exclude it, depending on the node type
        private void FilterFile(String file, ExclusionTreeNode endNode)
        {

            // Only an Inclusive file node passes the file on; Exclusive and Connecting file nodes
            // drop it.
            if (endNode.TypeOfNode == NodeType.Inclusive)
            {
                DoFile(file);

            }

        }

        private void DoFile(String file)
        {

        }

        #region member data
        private ExclusionTreeNode exclusion_tree;
        #endregion
    }
}
