using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Diagnostics;
using RENRILIO.RalsaFen.PlugInUtility;
using RENRILIO.RalsaFen.MarshalUtility;
using static RENRILIO.RalsaFen.MarshalUtility.Constants;
using Microsoft.Win32;

namespace RENRILIO.RalsaFen.PlugInApi
{
    /// <summary>
    /// Base of every browsable tree node. Equality and hashing follow Path, while the typed Equals
    /// and CompareTo follow DisplayName, so two nodes can be unequal as objects yet equal by name.
    /// </summary>
    public abstract class DataNode : IComparable<DataNode>, IEquatable<DataNode>
    {
        private NodeEventHandler NodeChangeEventHandler = null;

        #region Public declaractions

        public delegate void NodeEventHandler( object sender, NodeChangeEventArgs e );

        /// <summary>
        /// Handlers are combined and removed with a compare-and-swap loop, so concurrent add and
        /// remove calls never lose a subscription; the loop retries until no other thread changed
        /// the field in between.
        /// </summary>
        public event NodeEventHandler NodeChange
        {
            add
            {
                NodeEventHandler handler = NodeChangeEventHandler;
                NodeEventHandler current = null;
                do
                {
                    current = handler;
                    NodeEventHandler value2 = (NodeEventHandler)Delegate.Combine( current, value );
                    // CompareExchange returns the value it found; if it differs from the one the
                    // combined delegate was built on, another thread won and the loop rebuilds
                    // from the newer list.
                    handler = Interlocked.CompareExchange<NodeEventHandler>( ref NodeChangeEventHandler, value2, current );
                } while( handler != current );
            }

            remove
            {
                NodeEventHandler handler = NodeChangeEventHandler;
                NodeEventHandler current = null;
                do
                {
                    current = handler;
                    NodeEventHandler value2 = (NodeEventHandler)Delegate.Remove( current, value );
                    handler = Interlocked.CompareExchange<NodeEventHandler>( ref NodeChangeEventHandler, value2, current );
                } while( handler != current );
            }
        }

        protected DataNode() { }

        /// <summary>
        /// A child copies its parent's inclinations and marking state at creation and updates the
        /// parent's counters, so the parent must be fully set up before its children are
        /// constructed.
        /// </summary>
        public DataNode( string displayName, string rawName, ParentNode parent, RootNode root )
        {
            this.displayName = displayName;
            this.urlIndexName = rawName;
            nodeParent = parent;
            nodeRoot = root;
            // A node without a parent is expected to have no root either; it starts unmarked and
            // negatively inclined.
            if( parent == null )
            {
                Debug.Assert( root == null );
                this.MarkingState = Constants.MarkingState.unmark;
                previousMarkingInclination = PlugInConstants.MarkingInclination.negative_inclined;
                markingInclination = PlugInConstants.MarkingInclination.negative_inclined;
            }
            else
            {
                // Every child increments the parent's immediate-child count; IsLastUnmarkedNode
                // compares this count with the fully marked count.
                this.Parent.numOfImmeddiateChildren++;
                previousMarkingInclination = parent.PreviousMarkingInclination;
                markingInclination = parent.MarkingInclination;

                this.MarkingState = parent.InternalMarkingState;
                // A child under a marked or inherited-marked parent starts marked and counts as
                // both fully marked and positive inclined on the parent.
                if( this.Parent.InternalMarkingState == Constants.MarkingState.mark ||
                    this.Parent.InternalMarkingState == Constants.MarkingState.inherited_mark )
                {
                    this.MarkingState = Constants.MarkingState.mark;
                    this.Parent.numOfFullyMarkedChildren = this.Parent.numOfFullyMarkedChildren + 1;
                    this.Parent.numOfPositiveInclined = this.Parent.numOfPositiveInclined + 1;
                }
                else if( this.InternalMarkingState == Constants.MarkingState.partial_mark )
                {
                    if( markingInclination == PlugInConstants.MarkingInclination.positive_inclined )
                    {
                        this.MarkingState = Constants.MarkingState.mark;
                        this.Parent.numOfFullyMarkedChildren = this.Parent.numOfFullyMarkedChildren + 1;
                        this.Parent.numOfPositiveInclined = this.Parent.numOfPositiveInclined + 1;
                    }
                    else
                    {
                        this.MarkingState = Constants.MarkingState.unmark;
                    }

                }

            }

            // Marking types are set last, so the MarkingState assignments above run while
            // markingType still holds its default value, which is not nomarking.
            markingType = PlugInConstants.MarkingType.regular;
            previousMarkingType = PlugInConstants.MarkingType.regular;
        }

        public virtual string DatabaseState
        {
            get { return strDBState; }
            set { strDBState = value; }
        }

        #endregion

        #region fields

        protected IntPtr nodePtr;
        private bool isVisible = true;  // by default it is true
        private string displayName;
        private string urlIndexName;

        private string hostName;    // Only for clients
        private string type;        // File, directory

        protected string nodePath;  // Full path of the node.
        private string nodeRawPath; // Raw full path of the node.

        private string snapId;

        protected int imageIndex = -1;

        protected ParentNode nodeParent;
        protected RootNode nodeRoot;

        private string strDBState = String.Empty;

        protected PlugInConstants.MarkingType markingType;
        private PlugInConstants.MarkingType previousMarkingType;

        protected Constants.MarkingState markingState;
        protected Constants.MarkingState previousMarkingState;

        protected Constants.MarkingState previousInternalMarkingState;
        protected Constants.MarkingState internalMarkingState;

        protected PlugInConstants.MarkingInclination markingInclination;
        protected PlugInConstants.MarkingInclination previousMarkingInclination;

        protected bool nodeSelected;

        /// <summary>
        /// For backward compatability, some end user may need to access the
        /// object used by a client independent generic tree.
        /// </summary>
        object renrilioTreeNodeObj = null;

        private string statusMessage;                       // Informational string for the node

        #endregion

        #region Properties

        public virtual List<DataNode> TheChildren { get { return null; } }

        public virtual bool HasExpanded() { return false; }

        public virtual int GetImmediateChildrenCount() { return 0; }
        public virtual void GetAllChildrenCount( ref int count ) { }

        public virtual int MarkedChildrenCount { get { return 0; } }
        public virtual int UnselectableChildrenCount { get { return 0; } }
        public virtual int UnmarkedChildrenCount { get { return GetImmediateChildrenCount(); } }

        public string DisplayName { get { return displayName; } set { displayName = value; } }

        protected virtual int NumColumnHeaders { get { return 3; } }
        public object RENRILIOTreeNodeObj { get { return renrilioTreeNodeObj; } set { renrilioTreeNodeObj = value; } }

        public string StatusMessage { get { return statusMessage; } set { statusMessage = value; } }

        public string HostName { get { return hostName; } set { hostName = value; } }

        public string Type { get { return type; } set { type = value; } }
        public string UrlIndexName { get { return urlIndexName; } }

        public DataNode ParentNode { get { return nodeParent; } }

        public virtual bool NodeSelected { get { return nodeSelected; } set { nodeSelected = value; } }

        /// <summary>
        /// This is the full path of the node within this context.
        /// This will be used to identify the file uniquely.
        /// This will also be used for creation of the tree.
        /// </summary>
        public virtual string Path
        {
            get
            {
                // Built once and cached; a later rename or move does not refresh nodePath.
                if( nodePath == null )
                {
                    StringBuilder theString = GetPath();
                    if( theString != null )
                        nodePath = theString.ToString();
                }
                return nodePath;
            }
        }

        /// <summary>
        /// Drops everything up to and including the second backslash. For "a\b\c\d" this returns
        /// "c\d"; for "a\b" it returns "b"; a path without a backslash is returned whole.
        /// </summary>
        public string DisplayPath
        {
            get
            {
                string tempPath = Path;
                if( tempPath != null )
                {
                    int i = tempPath.IndexOf( "\\" );
                    if( i == -1 )
                        return tempPath;
                    else
                    {
                        tempPath = tempPath.Substring( i + 1 );
                        i = tempPath.IndexOf( "\\" );
                        if( i == -1 )
                            return tempPath;

                        tempPath = tempPath.Substring( i + 1 );
                    }
                }

                return tempPath;
            }
        }

        public string RawPath
        {
            get
            {
                // Cached like Path and built from urlIndexName rather than the display name, so it
                // can differ from Path.
                if( nodeRawPath == null )
                {
                    StringBuilder theString = GetRawPath();
                    if( theString != null )
                        nodeRawPath = theString.ToString();
                }

                return nodeRawPath;
            }
        }

        /// <summary>
        /// This is the unique handle to the node used within the backup/restore application.
        /// It can also genuinely considered a unique ID for the file type data. It is supposed
        /// to identify a node uniquely.
        /// </summary>
        public IntPtr NodePtr
        {
            get { return nodePtr; }
            set { nodePtr = value; }
        }

        public virtual string BackupTime { get { return backupTime; } set { backupTime = value; } }
        public string SnapId { get { return snapId; } set { snapId = value; } }
        protected string backupTime;

        public ParentNode Parent { get { return nodeParent; } }

        public PlugInConstants.MarkingInclination MarkingInclination { get { return markingInclination; } set { markingInclination = value; } }
        public PlugInConstants.MarkingInclination PreviousMarkingInclination { get { return previousMarkingInclination; } set { previousMarkingInclination = value; } }

        public Constants.MarkingState InternalMarkingState { get { return internalMarkingState; } set { internalMarkingState = value; } }
        public Constants.MarkingState PreviousInternalMarkingState { get { return previousInternalMarkingState; } set { previousInternalMarkingState = value; } }

        public virtual Constants.MarkingState MarkingState
        {
            get { return markingState; }
            // not_applicable is ignored here; it is only stored through the MarkingType setter. A
            // nomarking node keeps its visible state but still records the internal state.
            set
            {
                if( value == Constants.MarkingState.not_applicable )
                    return;

                if( markingType != PlugInConstants.MarkingType.nomarking )
                    markingState = value;

                internalMarkingState = value;
            }
        }

        public virtual Constants.MarkingState PreviousMarkingState
        {
            get { return previousMarkingState; }
            set
            {
                if( value == Constants.MarkingState.not_applicable )
                    return;

                if( markingType != PlugInConstants.MarkingType.nomarking )
                    previousMarkingState = value;
                previousInternalMarkingState = value;
            }
        }
        /// <summary>
        /// Gets/sets the node's root
        /// </summary>
        public RootNode Root { get { return nodeRoot; } }

        #region Image Property Implementation

        public int ImageIndex { get { return imageIndex; } set { imageIndex = value; } }

        public PlugInConstants.MarkingType MarkingType
        {
            get
            {
                return markingType;
            }
            // Leaving unmarkable first removes the unmarkable statistics from the children and
            // parents; entering unmarkable then records them again. The order keeps the counters
            // from counting one node twice.
            set
            {
                // Nothing to do if the type is not changing.
                if( value == this.MarkingType )
                    return;

                // A nomarking node will have a marking state of not_applicable.
                if( value == PlugInConstants.MarkingType.nomarking )
                {
                    if( markingType != PlugInConstants.MarkingType.nomarking )
                        markingState = Constants.MarkingState.not_applicable;
                }

                // Keep a record of the previous type.
                previousMarkingType = this.MarkingType;

                if( this.MarkingType == PlugInConstants.MarkingType.unmarkable )
                {
                    // Create a visitor that will remove the statistics that were maintained
                    // when this node was declared unmarkable by telling its children.
                    UnmarkableTypeTransitionChildrenVisitor childVisitor = new UnmarkableTypeTransitionChildrenVisitor( false );
                    this.Accept( childVisitor );

                    // Create a visitor that will remove the statistics that were maintained
                    // when this node was declared unmarkable by telling its parents.
                    if( Parent != null )
                    {
                        UnmarkableTypeTransitionParentVisitor parentVisitor = new UnmarkableTypeTransitionParentVisitor( false );
                        Parent.Accept( parentVisitor );
                    }
                }

                if( value == PlugInConstants.MarkingType.unmarkable )
                {
                    // Passing through regular keeps the type from being unmarkable during the
                    // nested call, so the removal branch above does not run again.
                    if( this.MarkingType != PlugInConstants.MarkingType.regular )
                        this.MarkingType = PlugInConstants.MarkingType.regular;//In order to avoid Recouisive invocation

                    // Create a visitor that will record the statistics that are used for determining change of
                    // marking state of a parent node when this node is declared unmarkable by telling its children.
                    UnmarkableTypeTransitionChildrenVisitor childVisitor = new UnmarkableTypeTransitionChildrenVisitor( true );
                    this.Accept( childVisitor );

                    // Create a visitor that will record the statistics that are used for determining change of
                    // marking state of a parent node when this node is declared unmarkable by telling its parents.
                    if( Parent != null )
                    {
                        UnmarkableTypeTransitionParentVisitor parentVisitor = new UnmarkableTypeTransitionParentVisitor( true );
                        Parent.Accept( parentVisitor );
                    }

                    // An unmarkable node returns here before markingType is assigned, so the value
                    // is not stored by this setter.
                    return;
                }

                // This node is currently inclusive and is being declared a node that can
                // obtain its marking state from its parent.
                if( value == PlugInConstants.MarkingType.markableByInheritance )
                {
                    // Changing to inherit-based marking maps mark to inherited_mark and unmark to
                    // inherited_unmark; leaving it maps them back. Other states are left as they
                    // are.
                    if( MarkingState == Constants.MarkingState.mark )
                        MarkingState = Constants.MarkingState.inherited_mark;
                    else if( MarkingState == Constants.MarkingState.unmark )
                        MarkingState = Constants.MarkingState.inherited_unmark;
                }
                // This node is currently inherit marked or is inherit unmarked
                // and is being removed as a node that obtains its
                // state from its parent.
                else if( MarkingType == PlugInConstants.MarkingType.markableByInheritance )
                {
                    if( MarkingState == Constants.MarkingState.inherited_mark )
                        MarkingState = Constants.MarkingState.mark;
                    else if( MarkingState == Constants.MarkingState.inherited_unmark )
                        MarkingState = Constants.MarkingState.unmark;
                }

                markingType = value;
            }
        }

        /// <summary>
        /// Switches only between regular and unmarkable, without the visitors the MarkingType
        /// setter runs, so the statistics are not adjusted. Any other pair of values is ignored.
        /// </summary>
        internal void SetMarkingType( PlugInConstants.MarkingType type )
        {
            //transfer the regular type to unmarkable type
            if( ( type == PlugInConstants.MarkingType.unmarkable && this.markingType == PlugInConstants.MarkingType.regular ) ||
               ( type == PlugInConstants.MarkingType.regular && this.markingType == PlugInConstants.MarkingType.unmarkable ) )
            {
                this.markingType = type;

            }
        }

        public bool IsMarkableByInheritance
        {
            get { return ( MarkingType == PlugInConstants.MarkingType.markableByInheritance ); }
        }

        public bool IsUnmarkable
        {
            get { return ( MarkingType == PlugInConstants.MarkingType.unmarkable ); }
        }

        public bool IsVisible { get { return isVisible; } set { isVisible = value; } }

        public bool IsPit
        {
            get { return isPit; }
            set
            {
                isPit = value;
                // Setting IsPit to true loads the point-in-time details straight away.
                if( isPit == true )
                    GetPitInfo();
            }
        }

        public bool IsSystemState { get { return isSystemState; } set { isSystemState = value; } }

        public bool IsDuplicate { get { return isDuplicate; } set { isDuplicate = value; } }
        public DataNode DuplicateNode { get { return duplicateNode; } set { duplicateNode = value; } }

        protected bool isPit;
        protected bool isSystemState;
        protected bool isDuplicate;
        protected DataNode duplicateNode;

        #endregion // Image Property Implementation

        #endregion

        #region Methods

        public abstract List<DataNode> GetChildren();
        public abstract List<DataNode> GetChildren( int nLevels );

        /// <summary>
        /// Use with caution since this call might be blocking
        /// </summary>
        /// <returns></returns>
        internal abstract List<DataNode> GetChildrenWaitForReturn();

        public abstract void ClearChildren();

        public abstract NwAttrList GetAttributesForColumns();

        public abstract void UnregisterEvents();

        public virtual void GetPitInfo() { }

        public virtual StringBuilder GetUrlEncodedPath()
        {
            return GetPath();
        }

        /// <summary>
        /// Method that creates the path. To be used in creation of the Path property.
        /// </summary>
        /// <returns></returns>
        public virtual StringBuilder GetPath()
        {
            // Recurses to the top parent, so the cost grows with depth. The top node contributes
            // its name without a leading delimiter.
            StringBuilder theString = null;
            if( Parent != null )
            {
                theString = Parent.GetPath();
                theString.Append( ExclusionTreeNode.deliminator );
                theString.Append( DisplayName );
            }
            else
            {
                theString = new StringBuilder();
                theString.Append( DisplayName );
            }

            return theString;
        }

        public virtual StringBuilder GetRawPath()
        {
            StringBuilder theString = null;
            if( Parent != null )
            {
                theString = Parent.GetRawPath();
                theString.Append( ExclusionTreeNode.deliminator );
                theString.Append( urlIndexName );
            }
            else
            {
                theString = new StringBuilder();
                theString.Append( urlIndexName );
            }

            return theString;
        }

        /// <summary>
        /// Calls traverseAndVisit directly on the starting node, so the node itself is never
        /// matched, only its descendants.
        /// </summary>
        public virtual DataNode FindNode( string path )
        {
            FindVisitor findVisitor = new FindVisitor( path, false );
            findVisitor.traverseAndVisit( this );
            if( findVisitor.found == true )
                return findVisitor.node;
            return null;
        }
        /// <summary>
        /// This method finds/creates the children of this node
        /// until the path given is found/created.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual DataNode ExpandToPath( string path )
        {
            FindVisitor fVisitor = new FindVisitor( path, false );
            this.Accept( fVisitor );
            if( fVisitor.found )
                return fVisitor.node;

            return null;
        }

        /// <summary>
        /// This method expands all the nodes to find the node with the given
        /// path. If the path is not found, it returns the parent of the
        /// place where the node ought to have been there. That is, the node
        /// will work as a placeholder and can be used to create the path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual DataNode LoadToPath( string path )
        {
            // With create set, children are loaded while searching. If nothing matches, the
            // collected parent with the greatest RawPath in string order is returned as a
            // placeholder.
            FindVisitor fVisitor = new FindVisitor( path, true );
            this.Accept( fVisitor );
            if( fVisitor.found == true )
                return fVisitor.node;
            return fVisitor.GetParentNode();
        }

        public virtual void MarkUnmarkData( )
        {
        }

        /// <summary>
        /// Marks or unmarks the node.
        /// </summary>
        public virtual void MarkUnmark( )
        {
            // This node cannot be unmarked by the user.
            if( this.IsMarkableByInheritance || this.IsUnmarkable )
                return;

            //Get the current marking state...
            Constants.MarkingState newState = Constants.MarkingState.mark;

            if( this.MarkingState == Constants.MarkingState.mark ||
                this.MarkingState == Constants.MarkingState.partial_mark )
            {
                newState = Constants.MarkingState.unmark;
            }
            else
            {
                newState = Constants.MarkingState.mark;
            }

            //Create the children visitor and request an "action" be taken...
            CompositeMarkChildrenVisitor childrenVisitor = this.Root.Session.ChildrenVisitors;
            childrenVisitor.markingState = newState;
            this.Accept( childrenVisitor );

            //Create the parent visitor and request an "action" be taken...
            ParentNode parentNode = this.Parent;
            CompositeMarkParentVisitor parentVisitor = this.Root.Session.ParentVisitors;
            parentVisitor.markingState = newState;
            if( parentNode != null )
                parentNode.Accept( parentVisitor );

            //destination paret & child will adjust marking state at point
            DataNode treeRoot = null;
            bool existInClientTreeFlag = false;

            //If the client child node exist in search page, it should be selected according to parent's state. 

            // During a search operation, a tree
            // is built and the client nodes are
            // grafted onto it. The destination
            // paths contained within the client nodes
            // contain the information of the node
            // that they are supposed to be attached
            // to. A search tree does not have all
            // the partial nodes and that's the reason
            // that we have to determine the lowest partial
            // node between the client node and the destination
            // node and use that as the new destination node.

            DataNode searchTree = this.Root.Session.GetSearchTree( this.BackupTime );
            if( searchTree != null )
            {
                DataNode destTreeNode = searchTree.LoadToPath( this.RawPath );

                if( destTreeNode != null )
                {
                    existInClientTreeFlag = true;
                    treeRoot = destTreeNode;
                    DataNode duplicateNodeTreeNode = null;
                    // If the search tree holds only an ancestor of this node, that ancestor in
                    // this tree is linked as the duplicate; otherwise this node is.
                    if( this.RawPath.Length != treeRoot.RawPath.Length )
                    {
                        duplicateNodeTreeNode = this.GetParentNode( treeRoot.RawPath );
                    }
                    else
                    {
                        duplicateNodeTreeNode = this;
                    }

                    destTreeNode.duplicateNode = duplicateNodeTreeNode;
                    destTreeNode.isDuplicate = true;

                }
            }

            if( existInClientTreeFlag == true )//if this node is in client tree ,set the correponding node's marking state to make it consistent.
            {
                DataNode dupNodePtr = treeRoot.duplicateNode;
                // A partial mark on the duplicate is copied into the search tree as unmark.
                if( dupNodePtr.MarkingState == Constants.MarkingState.partial_mark )
                    treeRoot.SetMark( Constants.MarkingState.unmark );
                else
                    treeRoot.SetMark( dupNodePtr.MarkingState );
            }

            //let database item list update it's marking state
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.mark, "Node is marked.\n", this );
            // The mark notification goes to the root's handler, not this node's.
            if( Root != null && Root.NodeChangeEventHandler != null )
            {
                Root.NodeChangeEventHandler( Root, args );
            }
        }

        /// <summary>
        /// If this command will make all of the parent nodes fully marked, it
        /// will result in a lowest partial mark path being induced for all of
        /// its descendants. This lowest partial path will eventually become a
        /// placeholder of the remaining nodes being marked. In order to mark all
        /// of the nodes up to the node where that path will be moved to a placeholder
        /// node, this method will return that path so that it can be added to the
        /// command.
        /// </summary>
        /// <returns>A path that can be added to the command if RENRILIOTree will wish to change this into a placeholder node.</returns>
        public DataNode TopMostInducedMarkNode()
        {
            // Climbs while the current node is the last unmarked child of its parent. This needs a
            // parent at each step, so IsLastUnmarkedNode is only valid on nodes with a parent.
            DataNode currentNode = this;
            DataNode nextNode = this;

            while( nextNode != null && nextNode.Parent != null && nextNode.IsLastUnmarkedNode() )
            {
                nextNode = currentNode.Parent;
                currentNode = nextNode;
            }

            return currentNode;
        }

        /// <summary>
        /// Returns true if this is last unmarked node
        /// within a set of children of a parent.
        /// </summary>
        /// <returns></returns>
        private bool IsLastUnmarkedNode()
        {
            // Example: with 4 children and 3 fully marked, marking this node would make the parent
            // fully marked.
            return this.Parent.numOfImmeddiateChildren == this.Parent.numOfFullyMarkedChildren + 1;
        }

        public virtual void SetMark( Constants.MarkingState state ) { }

        #region Event Handling
        public virtual void SendNodeUpdateEvent( PlugInConstants.NodeStateChange state )
        {
            switch( state )
            {
                case PlugInConstants.NodeStateChange.mark:
                    Mark();
                    break;
                case PlugInConstants.NodeStateChange.refresh:
                    Refresh();
                    break;
                case PlugInConstants.NodeStateChange.reload:
                    Reload();
                    break;
                case PlugInConstants.NodeStateChange.remove:
                    Remove();
                    break;
                case PlugInConstants.NodeStateChange.removeChildren:
                    RemoveChildren();
                    break;
                case PlugInConstants.NodeStateChange.updateicon:
                    UpdateIcon();
                    break;
                case PlugInConstants.NodeStateChange.update_state_image:
                    UpdateStateImage();
                    break;
                case PlugInConstants.NodeStateChange.updateName:
                    UpdateName();
                    break;
                case PlugInConstants.NodeStateChange.expand:
                    Expand();
                    break;
                case PlugInConstants.NodeStateChange.deselect:
                    DeSelect();
                    break;
            }
        }


        /// <summary>
        /// Sends an update event notification of the requested type.
        /// </summary>
        /// <param name="state"></param>
        public virtual void SendNodeUpdateEvent( object source_data, PlugInConstants.NodeStateChange state )
        {
            switch( state )
            {
                case PlugInConstants.NodeStateChange.insertChild:
                    InsertChild( source_data );
                    break;
                case PlugInConstants.NodeStateChange.mark:
                    Mark( source_data );
                    break;
                case PlugInConstants.NodeStateChange.refresh:
                    Refresh( source_data );
                    break;
                case PlugInConstants.NodeStateChange.reload:
                    Reload( source_data );
                    break;
                case PlugInConstants.NodeStateChange.remove:
                    Remove( source_data );
                    break;
                case PlugInConstants.NodeStateChange.removeChildren:
                    RemoveChildren( source_data );
                    break;
                case PlugInConstants.NodeStateChange.updateicon:
                    // This overload ignores source_data for icon updates.
                    UpdateIcon();
                    break;
                case PlugInConstants.NodeStateChange.update_state_image:
                    UpdateStateImage( source_data );
                    break;
                case PlugInConstants.NodeStateChange.updateName:
                    UpdateName( source_data );
                    break;
            }
        }

        /// <summary>
        /// Update to the whole node is needed.
        /// </summary>
        protected virtual void Reload()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.reload, "Node needs to be reloaded.\n", this );

            if( this.NodeChangeEventHandler != null )
            {
                this.NodeChangeEventHandler( this, args );
            }

        }

        protected virtual void Reload( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.reload, "Node needs to be reloaded.\n", source_data );

            if( this.NodeChangeEventHandler != null )
            {
                this.NodeChangeEventHandler( this, args );
            }

        }



        /// <summary>
        /// Sends the request for the user to send a refresh request
        /// to the node in the tree.
        /// </summary>
        protected virtual void Refresh()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.refresh, "Node needs to be refreshed.\n", this );
            if( this.NodeChangeEventHandler != null )
            {
                this.NodeChangeEventHandler( this, args );
            }
        }

        protected virtual void Refresh( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.refresh, "Node needs to be refreshed.\n", source_data );
            if( this.NodeChangeEventHandler != null )
            {
                this.NodeChangeEventHandler( this, args );
            }
        }

        protected virtual void Remove( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.remove, "Node needs to be removed.\n", source_data );

            if( this.NodeChangeEventHandler != null )
            {
                this.NodeChangeEventHandler( this, args );
            }
        }

        protected virtual void InsertChild( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.insertChild, "Node needs to be inserted.\n", source_data );

            if( this.NodeChangeEventHandler != null )
            {
                this.NodeChangeEventHandler( this, args );
            }
        }

        /// <summary>
        /// expand node
        /// </summary>
        protected virtual void Expand()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.expand, "Node needs to be expanded.\n", this );
            if( this.NodeChangeEventHandler != null )
            {
                this.NodeChangeEventHandler( this, args );
            }
        }

        /// <summary>
        /// Sends event to remove itself.
        /// </summary>
        protected virtual void Remove()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.remove, "Node needs to be removed.\n", this );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        /// <summary>
        /// Sends an event to remove all its immediate children
        /// only.
        /// </summary>
        protected virtual void RemoveChildren()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.removeChildren, "Children needs to be removed.\n", this );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        /// <summary>
        /// Sends an event to remove all its immediate children
        /// only.
        /// </summary>
        protected virtual void RemoveChildren( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.removeChildren, "NoChildrende needs to be removed.\n", source_data );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        /// <summary>
        /// Sends request to refrtesh only the icon. An icon can change
        /// if the system state has changed for example.
        /// </summary>
        protected virtual void UpdateIcon()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.updateicon, "Icon needs to be updated.\n", this );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        protected virtual void UpdateIcon( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.updateicon, "Icon needs to be updated.\n", source_data );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        protected virtual void DeSelect()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.deselect, "Node needs to be deselected.\n", this );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        /// <summary>
        /// Updates the marking state of the mode though the checkbox was not updated.
        /// </summary>
        protected virtual void UpdateStateImage()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.update_state_image, "State image needs to be updated.\n", this );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        protected virtual void UpdateStateImage( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.update_state_image, "State image needs to be updated.\n", source_data );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        /// <summary>
        /// Sends event to update name.
        /// </summary>
        protected virtual void UpdateName()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.updateName, "Name needs to be updated.\n", this );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        protected virtual void UpdateName( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.updateName, "Name needs to be updated.\n", source_data );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        protected virtual void Mark()
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.mark, "Node is marked.\n", this );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        protected virtual void Mark( object source_data )
        {
            NodeChangeEventArgs args = new NodeChangeEventArgs( PlugInConstants.NodeStateChange.mark, "Node is marked.\n", source_data );

            if( this.NodeChangeEventHandler != null )
                this.NodeChangeEventHandler( this, args );
        }

        #endregion

        public virtual void Accept( NodeVisitor visitor )
        {
            visitor.traverseAndVisit( this );
        }

        public virtual bool Match( NwAttrList criteria )
        {
            return true;
        }

        public override bool Equals( object obj )
        {
            if( !( obj is DataNode ) )
                return false;

            return this.Path.Equals( ( (DataNode)obj ).Path );
        }

        /// <summary>
        /// Returns a list of event handlers which will be created by RENRILIOTree based on criteria.
        /// The criteria is usually some state like the state of a trace log flags, debug flags, etc.
        /// </summary>
        /// <returns></returns>
        public virtual List<Type> GetNodeEventHandlers()
        {
            List<Type> listOfHandlers = new List<Type>();

            // The diagnostic handler is offered only when the Debug registry value exists; its
            // content is not looked at.
            object diagnosticObject = Registry.GetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Legato\RalsaFen", "Debug", null );
            if( diagnosticObject != null )
            {
                listOfHandlers.Add( typeof( DiagnosticHandler ) );
            }

            return listOfHandlers;
        }

        public override int GetHashCode()
        {
            // Hashing matches the object Equals through Path. Path should not change while the
            // node is held in a hash set.
            return this.Path.ToString().GetHashCode();
        }


        /// <summary>
        /// This is used by the node event handler manager to find all of the handlers related to this node.
        /// It can also be used for diagnostics purposes to client developers.
        /// </summary>
        /// <returns></returns>
        public Delegate[] GetNodeChangeInvocationList()
        {
            if( NodeChangeEventHandler != null )
                return NodeChangeEventHandler.GetInvocationList();

            return null;
        }

        public void RaiseNodeChangeEvent( PlugInConstants.NodeStateChange state )
        {
            this.SendNodeUpdateEvent( state );
        }

        public void RaiseNodeChangeEvent( object source_data, PlugInConstants.NodeStateChange state )
        {
            this.SendNodeUpdateEvent( source_data, state );
        }

        protected void SetDisplayName( string name )
        {
            displayName = name;
        }

        /// <summary>
        /// Walks the ancestors for an exact RawPath match and returns null if none matches.
        /// </summary>
        private DataNode GetParentNode( string rawPath )
        {
            DataNode tempParent;
            for( tempParent = this.Parent; tempParent != null; tempParent = tempParent.Parent )
            {
                if( tempParent.RawPath.Equals( rawPath ) )
                {
                    break;
                }
            }
            return tempParent;
        }

        #endregion

        #region IEquatable<DataNode> Members

        /// <summary>
        /// Throws on a null node or a null name; a null DisplayName on this node throws
        /// NullReferenceException instead.
        /// </summary>
        public int CompareTo( DataNode rhs )
        {
            if( rhs == null || rhs.DisplayName == null )
            {
                throw new ArgumentNullException( "DataNode.CompareTo() was passed a null node/name to compare to." );
            }

            return DisplayName.CompareTo( rhs.DisplayName );
        }

        public bool Equals( DataNode rhs )
        {
            if( rhs == null || rhs.DisplayName == null )
            {
                throw new ArgumentNullException( "DataNode.Equals() was passed a null node/name to compare to." );
            }

            return DisplayName.Equals( rhs.DisplayName );
        }

        #endregion

    }


    
}
