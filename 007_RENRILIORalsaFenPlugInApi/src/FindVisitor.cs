using System;
using System.Collections.Generic;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Searches down by RawPath. Parent nodes whose raw path is a prefix of the target are entered,
    /// and any node left unfound after its subtree is searched is recorded as a possible
    /// placeholder.
    /// </summary>
    public class FindVisitor : NodeVisitor
    {
        private bool node_found;
        private DataNode found_node;
        private String path;
        private List<DataNode> parent_nodes;
        private bool create;

        public FindVisitor( String path, bool create )
            : base( NodeVisitor.Direction.down )
        {
            this.path = path;
            this.create = create;
            parent_nodes = new List<DataNode>();
        }

        public override void traverseAndVisit( DataNode node )
        {
            switch( direction )
            {
                case NodeVisitor.Direction.down:
                    if( create == true )
                    {
                        // Loading the children only when creating keeps a plain find to the
                        // children already present.
                        node.GetChildren();
                    }
                    List<DataNode> children = node.TheChildren;

                    if( children != null && children.Count > 0 )
                    {
                        foreach( DataNode child in children )
                        {
                            child.Accept( this );
                        }
                    }

                    // if this node was not found then this node has children
                    // and this can be a possible parent/placeholder
                    if( !node_found )
                    {
                        //Keep track of nodes that had children and that could potentially be a parent.
                        parent_nodes.Add( node );
                    }
                    break;
                case NodeVisitor.Direction.up:
                    DataNode parent = node.Parent;
                    if( parent != null )
                    {
                        parent.Accept( this );
                    }
                    break;
            }
        }

        public bool found
        {
            get
            {
                return node_found;
            }
        }

        public DataNode node
        {
            get
            {
                return found_node;
            }
        }

        public override void visit( ParentNode node )
        {
            if( path == null )
                return;

            if( node_found )
                return;

            String raw_path = node.RawPath;
            if( raw_path == null )
                return;

            // A node whose raw path is longer than the target cannot be on the route to it.
            if( raw_path.Length > path.Length )
                return;

            if( String.CompareOrdinal( path, 0, raw_path, 0, raw_path.Length ) == 0 )
            {
                // We may have fully pruning the path where the string comparison
                // matches up to the end of the shortest string but one of the
                // nodes might contain extraneous deliminators. For example,
                // /pro//loan//abcdef// is exactly the same as /pro/loan/abcdef. Therefore,
                // we will do a final pass to make sure that the strings are a near-match.
                String path1 = path.TrimEnd( new char[] { '\\' } );
                String path2 = raw_path.TrimEnd( new char[] { '\\' } );
                if( path2.Length == path1.Length )
                {
                    node_found = true;
                    found_node = node;
                    return;
                }
                traverseAndVisit( node );
            }


        }

        public DataNode GetParentNode()
        {
            // Ordered with culture-sensitive String.Compare; the last entry is taken as the
            // deepest candidate.
            parent_nodes.Sort( new comp_func() );
            if( parent_nodes.Count > 0 )
                return parent_nodes[ parent_nodes.Count - 1 ];
            return null;
        }

        public override void visit( LeafNode node )
        {
            // Leaves need an exact match; unlike parents, trailing delimiters are not forgiven.
            if( node.RawPath.Equals( path ) )
            {
                node_found = true;
                found_node = node;
            }
        }

        public class comp_func : Comparer<DataNode>
        {
            public override int Compare( DataNode x, DataNode y )
            {
                return String.Compare( x.RawPath, y.RawPath );
            }
        }

    }

}
