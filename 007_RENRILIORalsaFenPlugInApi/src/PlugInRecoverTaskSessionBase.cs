using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.ServiceProcess;
using System.Threading;

#pragma warning disable 1591

namespace RENRILIO.RalsaFen.PlugInApi
{
    #region Support types

    /// <summary>
    /// Exception type that carries only a message. It adds no data of its own.
    /// </summary>
    public class ApplicationExitException : Exception
    {
        // The public constructor simply passes the message string to the base (Exception) constructor.
        public ApplicationExitException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Recover mode changed event arguments
    /// </summary>
    public class RecoverModeChangedEventArgs : EventArgs
    {
        private uint recoverMode;

        /// <summary>
        /// Carries the mode value as it was when the event was raised.
        /// </summary>
        public RecoverModeChangedEventArgs(uint mode)
        {
            recoverMode = mode;
        }

        /// <summary>
        /// The recover mode has changed
        /// </summary>
        public uint RecoverMode
        {
            get { return this.recoverMode; }
        }
    }

    #endregion Support types

    #region Class

    /// <summary>
    /// Implements the application recovery task session interface.
    /// </summary>
    public abstract class PlugInRecoverTaskSessionBase : TaskSession
    {
        /// <summary>
        /// Windows service name checked by GetClients. Virtual servers are listed only while this
        /// service is running.
        /// </summary>
        public const string CLUSTER_SERVICE = "ClusSvc";

        #region Data Members

        // The base class must be informed when the client data tree becomes invalid.
        // Application-specific taskes use this notification to free their index entries.
        //
        public delegate void IdxFreeEntriesDelegate();

        // The base class must be informed when the client data tree becomes invalid.
        // This is necesary to shutdown external processes used for index initialization.
        // The external process shutdown does not happen in IdxFreeEntries(), because
        // that routine is also invoked by UninitializeSession().
        public delegate void IdxUninitializeDelegate(bool unInitPit);

        /// <summary>
        /// The two delegates are supplied by the derived class through the constructor and called
        /// in UninitializeSession.
        /// </summary>
        protected IdxFreeEntriesDelegate idxFreeEntries;
        protected IdxUninitializeDelegate idxUninitialize;
        protected RecoverHandlerBase recoverHandler;
        protected uint recoveryMode;

        public delegate void RecoverModeChangeEvent(Object sender, RecoverModeChangedEventArgs e);
        public event RecoverModeChangeEvent RecoverModeChanged;

        #endregion Data Members

        #region Constructor

        protected PlugInRecoverTaskSessionBase()
        {
        }

        /// <summary>
        /// The task type is always Recover. The two delegates are stored as given, with no null
        /// check.
        /// </summary>
        public PlugInRecoverTaskSessionBase(IPlugInApplication plugInApplication, string taskName,
            AppModule module, IdxFreeEntriesDelegate idxFreeEntries, IdxUninitializeDelegate idxUninitialize)
            : base(plugInApplication, taskName, module, PlugInConstants.Task.Recover)
        {
            this.idxFreeEntries = idxFreeEntries;
            this.idxUninitialize = idxUninitialize;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Returns The caption to use for the recover form
        /// </summary>
        public abstract string RecoverOptionsFormCaption { get; }

        /// <summary>
        /// Resets the recover options to their default values.
        /// </summary>
        public abstract void ResetDefaultOptions();

        /// <summary>
        /// The recover handler
        /// </summary>
        public RecoverHandlerBase RecoverHandler
        {
            get { return this.recoverHandler; }
            set { recoverHandler = value; }
        }

        /// <summary>
        /// Recover mode (do trial restore/do not overwrite on recover)
        /// </summary>
        public virtual uint RecoveryMode
        {
            get { return this.recoveryMode; }
            set
            {
                // The event fires only on a real change. Setting the same value again does
                // nothing, so listeners never see duplicate notifications.
                if (this.recoveryMode != value)
                {
                    this.recoveryMode = value;
                    // Raise the event if needed
                    if (this.RecoverModeChanged != null)
                    {
                        RecoverModeChangedEventArgs args = new RecoverModeChangedEventArgs(this.recoveryMode);
                        this.RecoverModeChanged(this, args);
                    }
                }
            }
        }
#endregion // Properties

        #region Methods

        /// <summary>
        /// Checks on the validity of the options provided by the task.
        /// </summary>
        /// <param name="invalidOptions">String of information on why the
        /// options are considered 'invalid'</param>
        /// <returns>True if the options are valid</returns>
        public virtual bool IsRecoverOptionDataValid(ref string invalidOptions)
        {
            // By default the options are always valid, with an empty reason string. Derived
            // classes override this to validate.
            invalidOptions = string.Empty;
            return true;
        }

        /// <summary>
        /// Retrieves the icons to be used for the toolbar buttons. If no toolbar (null returned)
        /// is to be displayed then the 'renrilioRestoreMode' attribute of the plug-in's NSR_RECOVER
        /// define should be set.
        /// </summary>
        /// <returns>The toolbar images, or null</returns>
        public override List<Image> GetToolBarImages()
        {
            // Default is to return no buttons
            return null;
        }

        /// <summary>
        /// Retrieves the tool tip strings for each the toolbar button. The string should have the
        /// same index as in the icon tool bar icon list.
        /// </summary>
        /// <returns>The tool tips, or null</returns>
        public override List<string> GetToolbarToolTips()
        {
            return null;                    // Default is to do nothing
        }

        /// <summary>
        /// Retrieves the list of valid recoveyr client names for this task.
        /// </summary>
        /// <returns>The list of client names</returns>
        public override List<string> GetClients()
        {
            // The list starts empty and only AddVirtualServers fills it, and only while the
            // cluster service is running. With the default no-op, this always returns an empty
            // list.
            List<string> clientList = new List<string>();

            // Check for Cluster Service running
            if (IsServiceRunning(CLUSTER_SERVICE))
            {
                AddVirtualServers(ref clientList);
            }
            return clientList;
        }

        /// <summary>
        /// Fires the RecoverModeChanged event.
        /// </summary>
        protected void InvokeRecoverModeChanged()
        {
            // Unlike the RecoveryMode setter, this raises the event with the current mode even
            // when it has not changed. Derived classes can use it to resend the mode to listeners.
            if (this.RecoverModeChanged != null)
            {
                RecoverModeChangedEventArgs args = new RecoverModeChangedEventArgs(this.recoveryMode);
                this.RecoverModeChanged(this, args);
            }
        }

        /// <summary>
        /// Determines if the servce is installed and running
        /// </summary>
        /// <param name="service_name"></param>
        /// <returns>True of false</returns>
        protected bool IsServiceRunning(string service_name)
        {
            try
            {
                // An unknown service name, a missing service or an access failure all throw here.
                // The catch turns each of these into false, so callers cannot tell "not installed"
                // apart from "stopped".
                using (ServiceController service = new ServiceController(service_name))
                {
                    // if the status is equal to running, then return true
                    return (service.Status == ServiceControllerStatus.Running);
                }
            }
            // All exceptions mean the same thing, the service is not running.
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds virtual servers to the list of clients to display. By default, there are
        /// no virtual servers.
        /// </summary>
        /// <param name="clientList"></param>
        protected virtual void AddVirtualServers(ref List<string> clientList)
        {
            // No-Op
        }

        /// <summary>
        /// Adds a list of virtual servers to the client list.
        /// </summary>
        /// <param name="clientList"></param>
        protected virtual void AddVirtualServersToClientList(ref List<string> clientList, IntPtr vserverList)
        {
            // No-Op
        }

        /// <summary>
        /// Recursive function that searches the node tree rooted at the node passed and
        /// finds the associated client node.
        /// </summary>
        /// <param name="startNode"></param>
        public DataNode GetClientNode(DataNode startNode)
        {
            // This is a depth-first search that returns the first node whose DisplayName equals
            // ClientName, comparing with ordinal case. If an exception happens partway through, it
            // is logged and the method returns null, or the match found before the exception.
            DataNode clientNode = null;

            try
            {
                // return null if no startNode
                if (startNode == null)
                {
                    return null;
                }

                // is the startNode the client we want?
                if (startNode.DisplayName == this.ClientName)
                {
                    return startNode;
                }

                // recursively look thorugh children
                List<DataNode> list = startNode.GetChildren();

                if (list != null)
                {
                    foreach (DataNode currentNode in list)
                    {
                        clientNode = GetClientNode(currentNode);
                        if (clientNode != null)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                plugInApplication.LogError(exception.Message);
            }

            return clientNode;
        }

        /// <summary>
        /// Retrieves the application node from the client node tree
        /// </summary>
        protected DataNode GetApplicationsNode()
        {
            DataNode applicationsNode = null;

            // get the application node from the children of the client node
            DataNode clientNode = GetClientNode(Root);
            if (clientNode == null)
            {
                return null;
            }

            // get the children of the clientNode
            List<DataNode> list = clientNode.GetChildren();

            // get the APPLICATIONS node
            if (list != null)
            {
                foreach (DataNode node in list)
                {
                    if (node.DisplayName == "APPLICATIONS")
                    {
                        applicationsNode = node;
                        break;
                    }
                }
            }

            return applicationsNode;
        }

        /// <summary>
        /// Recursive function used to obtain title node object. For the sql and exchange plugins,
        /// back up file objects are located under a title node.
        /// </summary>
        /// <param name="parent"></param>
        protected ParentNode GetAppNode(ParentNode parent)
        {
            ParentNode node = null;

            if (parent != null)
            {
                List<DataNode> list = null;

                // The root node's children come from GetChildren(); other nodes use
                // GetChildren(1).
                if (parent is RootNode)
                {
                    list = parent.GetChildren();
                }
                else
                {
                    list = parent.GetChildren(1);
                }

                if (list != null && list.Count > 0)
                {
                    // The search always follows the first child only. It stops at a
                    // RestoreWriterGroupBase named "APPLICATIONS". If the first child is not a
                    // ParentNode, the whole result is null. If a node has no children, that node
                    // itself is returned.
                    if (list[0] is ParentNode)
                    {
                        node = (ParentNode)list[0];
                        if (!((node is RestoreWriterGroupBase) && (node.DisplayName == "APPLICATIONS")))
                        {
                            node = GetAppNode(node);
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return node;
        }

        /// <summary>
        /// Default implementation of the EnforceBestPracticeMarking member function.
        /// This function should be overriden in the derived classes to provide any
        /// needed check on the data nodes for supported best practice marking.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="useBestPractice"></param>
        public virtual void EnforceBestPracticeMarking(DataNode parentNode, bool useBestPractice)
        {
            // do nothing
        }

        public virtual void UnmarkBranch(DataNode node)
        {
            // sanity check
            if (node == null || node.MarkingState == RENRILIO.RalsaFen.MarshalUtility.Constants.MarkingState.Unmarked)
            {
                return;
            }

            node.MarkUnmark();
        }

        /// <summary>
        /// Displays a message box indicating the node rejected a mark request
        /// </summary>
        /// <param name="node"></param>
        public void DisplayNodeMarkRejectedDialog(DataNode node)
        {
            if (node != null)
            {
                // The resource string is a format string, and {0} receives the node's display
                // name. A null node shows no dialog.
                System.Text.StringBuilder buffer = new System.Text.StringBuilder();

                buffer.AppendFormat(RENRILIO.RalsaFen.PlugInApi.Properties.Resources.Node_Has_Unmarkable_Descendants
                    , node.DisplayName);

                plugInApplication.ShowMessageBox(buffer.ToString(),
                        RENRILIO.RalsaFen.PlugInApi.Properties.Resources.Node_Cannot_Be_Marked,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
        }

        /// <summary>
        /// base class Exit function, child classes must call this first then do thier own work
        /// </summary>
        public override void Exit()
        {
            // ExitNow is set first so the recover thread and UninitializeSession can see that the
            // session is shutting down. The join below waits at most 2000 ms, and Exit goes on
            // even if the thread is still alive after that.
            this.ExitNow = true;
            if (this.RecoverHandler != null && this.RecoverHandler.TaskThread != null
                && this.RecoverHandler.TaskThread.IsAlive)
            {
                // wait for 2 seconds
                this.RecoverHandler.TaskThread.Join(2000);
            }

            // uninitialize the current session thread if it is still running
            UninitializeSessionThread();

            // call the base class implemntation
            base.Exit();
        }

        #region TaskSession Members

        // Frees the application-specific index entries and uninitializes the index
        // through the delegates supplied by the derived class.
        //
        protected override void UninitializeSession()
        {
            // Order matters: index entries are freed before the index is uninitialized. Passing
            // true asks the uninitialize delegate to shut down external processes too, which is
            // why it is a separate call from idxFreeEntries. Both delegates are called without a
            // null check, so a session built with the protected parameterless constructor must
            // assign them before this runs.
            idxFreeEntries();
            idxUninitialize(true);
            if (!ExitNow)
            {
                // The two-second pause happens only when the session is not exiting, so shutdown
                // is not slowed by it. isInitialized is cleared only after both delegates return;
                // if either throws, the session stays marked as initialized.
                Thread.Sleep(2000);
            }
            this.isInitialized = false;
        }
        #endregion

        /// <summary>
        /// This returns the top most visible node on the client tree. Most applications
        /// have a start menu that is least at the top of the client tree. By default
        /// this member function tries to return the first child of the root node. 
        /// </summary>
        public virtual DataNode GetTopVisibleTreeNode()
        {
            // Returns the first child of ParentOfRootDisplayNode. Returns null if that node is
            // missing or has no children.
            DataNode tempRevealedNode = this.ParentOfRootDisplayNode;
            DataNode clientNode = null;

            if (tempRevealedNode != null)
            {
                List<DataNode> chldList = tempRevealedNode.GetChildren();
                if (chldList != null && chldList.Count > 0)
                {
                    clientNode = chldList[0];
                }
            }

            return clientNode;
        }

        #endregion Methods
    }
#endregion // Class
}
