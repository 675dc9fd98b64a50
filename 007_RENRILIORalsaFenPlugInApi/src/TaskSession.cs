using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

using RENRILIO.RalsaFen.MarshalUtility;
using RENRILIO.RalsaFen.MarshalUtility.HelperClasses;
using RENRILIO.RalsaFen.PlugInApi.Properties;
using RENRILIO.RalsaFen.PlugInUtility;

namespace RENRILIO.RalsaFen.PlugInApi
{
  // TaskSessions are initialized when the home tab of MainForm is loaded. disposed of
  // switched to, and initialized in session's nodeChangeHandler thread
  public abstract class TaskSession
    {
        protected TaskSession() { }
        public TaskSession(
                            IPlugInApplication plugInApplication,
                            string            sessionName,
                            AppModule         module,
                            PlugInConstants.Task task)
        {
            if (plugInApplication == null)
            {
                throw new ArgumentNullException("plugInApplication",
                    "TaskSession.ctor() - plugInApplication is null");
            }

            // An empty name is refused as well, because the name labels the worker thread and the
            // selection tree.
            if (String.IsNullOrEmpty(sessionName))
            {
                throw new ArgumentNullException("strName",
                    "TaskSession.ctor() - strName is null or empty");
            }
                
            this.plugInApplication = plugInApplication;
            this.sessionName       = sessionName;
            this.appModule         = module;
            this.sessionTask       = task;
            hostName               = System.Net.Dns.GetHostName();
            // The worker thread is created for each session and named after it. Jobs reach it only
            // through the RunBackgroundJob methods.
            backThread             = new BackGroundThread(sessionName + " thread");
            
            // set the children visitor functions to mark_positive
            childrenVisitors       = new CompositeMarkChildrenVisitor();
            // By default both children and ancestors are marked positive; a subclass can replace
            // these composites through the setters.
            MarkChildrenVisitor markChildrenVisitor=
                new MarkChildrenVisitor (MarshalUtility.Constants.MarkingState.mark_positive) ; 
            childrenVisitors.addVisitor(markChildrenVisitor);
            
            // set the parent visitor functions to mark_positive
            parentVisitors= new CompositeMarkParentVisitor();
            MarkParentVisitor markParentVisitor=
                new MarkParentVisitor (MarshalUtility.Constants.MarkingState.mark_positive); 
            parentVisitors.addVisitor(markParentVisitor);
        }
        
        // Getters/Setters /////////////////////////////////////////////////////////
        public ITaskSummaryUserControl TaskSummaryUserControl
        {
            get { return _taskSummaryUserControl; }
            set { _taskSummaryUserControl = value; }
        }

        public bool IsPerformingRecovery
        {
            get { return _isPerformingRecovery; }
            set { _isPerformingRecovery = value; }
        }

        public bool IsSessionInitialized { get { return isInitialized; } }
        public PlugInConstants.TaskState TaskState { get { return taskState; } }
            
        public PlugInConstants.Task SessionTask
        { get { return sessionTask; } }
            
        public RootNode Root
        {
            get
            {
                if (rootNode == null)
                {
                    rootNode = GetRootNode();
                    if (rootNode != null)
                    {
                        // Subscribes only on first creation; ResetRoot keeps the same root and
                        // its subscription.
                        rootNode.NodeChange += UpdateSelectionTree;
                        InitilizeExclusionTree();
                    }
                }

                return rootNode;
            }
        }

        public SearchRootNode SearchRoot
        {
            get
            {
                if (searchRootNode == null)
                {
                    searchRootNode = getSearchRootNode();
                }

                return searchRootNode;
            }
        }

        public ParentNode ParentOfRootDisplayNode
        {
            get
            {
                if (parentOfRootDisplayNode != null)
                {
                    // clear the event handler
                    parentOfRootDisplayNode.NodeChange -= UpdateSelectionTree;
                }
                
                // Every read calls GetParentOfRootDisplayNode again and moves the NodeChange
                // handler to the new node, so repeated reads do not pile up subscriptions.
                parentOfRootDisplayNode = GetParentOfRootDisplayNode();
                if (parentOfRootDisplayNode != null)
                {
                    parentOfRootDisplayNode.NodeChange += UpdateSelectionTree;
                }

                return parentOfRootDisplayNode;
            }
        }            
            
        public String SessionName { get { return sessionName; } }
        public Image Image { get { return image; } }
        public AppModule Module { get { return appModule; } }

        public String HostName
        {
            get { return hostName; }
            set { hostName = value; }
        }

        public String ClientName
        {
            get { return clientName; }
            set { clientName = value; }
        }

        public DateTime BrowseTime
        {
            get { return browseTime; }
            set { browseTime = value; }
        }

        // looks like a strange one -- maybe these should be uneditable
        public String RalsaFenServer
        {
            get { return ralsafenServer; }
            set { ralsafenServer = value; }
        }

        public BackGroundThread BgThread
        {
            get { return backThread; }
        }

        // First question - is it Interface(Members(...)) or Members(Interface(...))
        // i.e. does the Accept() method use the Interface method, or does the
        // returned object manipulate the visitor via its methods, which are part
        // of the interface.
        //
        // Second Question - do they use some Singleton, or do they use method
        // argument passing to peer - e.g. a MarkCompositeVisitor which creates
        // MarkParentVisitors in its constructors? Or a MarkParentVisitor that
        // has members like markComposite visitor itself?
        //
        // I will try to avoid globals and Singletons because we can pass the
        // Visitor object from TaskSession, etc to any member of the Visitor set.
        public CompositeMarkChildrenVisitor ChildrenVisitors
        {
            get { return childrenVisitors; }
            set { childrenVisitors = value; }
        }

        public CompositeMarkParentVisitor ParentVisitors
        {
            get { return parentVisitors; }
            set { parentVisitors = value; }
        }

        // A TaskSession is a thread that needs to exit eventually, but this is mostly
        // windev stuff.  See Exit() below.
        public Boolean ExitNow
        {
            get { return exitNow; }
            set { exitNow = value; }
        }

        public bool UIRefresh
        {
            get { return uiRefresh; }
            set { uiRefresh = value; }
        }
        
        public ExclusionTreeNode ExclusionSelection { get { return selectionTree; } }

        public virtual List<UserControl> AdditionalSearchControls { get { return null; } }

        public bool IsLocalHost { get { return isLocalHost; } }

        public bool UserIsNwAdmin
        {
            get { return userIsNwAdmin; }
            set { userIsNwAdmin = value; }
        }

        public bool IsSearching { get { return isSearching; } }

        public virtual bool DirectSearchEnabled
        {
            get { return bDirectSearchEnabled; }
            set { bDirectSearchEnabled = value; }
        }

        /// <summary>
        /// If it returns true, then FindAllItemsInDirectory( DataNode selectNode ) will be called vereywhere in child nodes.
        /// </summary>
        public virtual bool IsAutoLoadGrandChildrens { get { return true; } }

        public virtual bool IsSessionResetRequired
        {
            get { return isSessionResetRequired; }
            set { isSessionResetRequired = value; }
        }

        public abstract string NoDataText { get; }

        public virtual List<Type> GetClickEventHandlers() { return null; }
        public virtual List<Type> GetModeEventHandlers() { return null; }

        public abstract List<Type> GetMainMenuHandlers();
        public abstract List<Type> GetToolBarHandlers();
        public abstract List<Image> GetToolBarImages();
        public abstract List<string> GetToolbarToolTips();
        public abstract List<string> GetClients();

        // methods /////////////////////////////////////////////////////////////////

        #region Delegates, enums, and events

        public delegate void TaskStateChangeEvent(object sender, TaskSessionEventArgs e);
        public event TaskStateChangeEvent taskStateChanged;

        public delegate void SessionResetEvent(object sender, EventArgs e);
        public event SessionResetEvent SessionReset;

        public delegate void textOutCallbackFunction(string s);
        public textOutCallbackFunction textOutCallbackBrowsePane;
        public textOutCallbackFunction textOutCallbackSearchPane;
        public textOutCallbackFunction textOutCallbackTaskPane;
        public textOutCallbackFunction textOutCallbackMonitorWindow;

        // search criteria
        protected enum TaskSessionSearchType
        {
            TS_SEARCHTYPE_CONTAINS,
            TS_SEARCHTYPE_QUOTED,
            TS_SEARCHTYPE_CASEINSENSITIVE,
            TS_SEARCHTYPE_STARTSWITH,
            TS_SEARCHTYPE_ENDSWITH,
            TS_SEARCHTYPE_WILDCARD
        }

        public const        int     SEARCH_MAXRESULTS   = 5000;
        public const        int     DEBUG_LEVEL_FOR_LOG = 3;

        private const               int     maxTasks            = 1;
        protected                   bool    isSessionResetRequired = false; // true if session is reset after context switch
        protected                   bool    userIsNwAdmin = false;

        #endregion

        // data members ////////////////////////////////////////////////////////////
        #region Data Members
        protected   RootNode            rootNode;
        protected   SearchRootNode      searchRootNode;
        protected   AppModule           appModule;
        protected   ParentNode          parentOfRootDisplayNode;

        protected               String  sessionName;
        protected               Image   image;  // a TE specific icon denoting table type

        protected   PlugInConstants.Task sessionTask;

        private     PlugInConstants.TaskState   taskState;

        protected   String      hostName;
        
        // nw server and client for which data is being backed up or viewed in a UI
        private     String      clientName;
        protected   String      ralsafenServer;

        // a tree of NodeTableSelectios used to keep track of NerRoot nodes while the
        // user adds/removes them from a backup SSID list
        private     ExclusionTreeNode     selectionTree;

        private     DateTime    browseTime;

        // Searching
        protected   NwAttrList  searchCriteria;

        private     bool        isSearching;    // is the session actively searching?

        protected   int         searchResults;            

        protected   bool    isLocalHost = true; // is the ralsafenServer on the local host?

        // Used to see if a session is initialized
        // Should only be changed by MainForm
        protected   bool    isInitialized;

        // Sometimes we need this ---
        // A small set of global functions to provide this data are available now.
        // Here's our old TheApp interface to MainForm
        // textOutCallbackProgressWindow     async: control.BeginInvoke(del, data)
        // textOutCallbackTaskPane           sync:  control.Invoke(del, data)
        // textOutCallbackSearchPane         async: same as Progress (it was added afterwards, and has
        //                                          special use in windev)
        // setTaskState()   - these guys used TaskSessionEventArgs
        // SearchItemFound()
        // SetSearchFinished()
        // refreshApplicationPlugIns()
        // refreshTaskSession()             - not sure about this.
        // changeDateTime()
        // clientNameIsUserEditable()   - always returned true
        // ralsafenServerIsUserEditable - always returned false
        // directSearchEnabled()
        // setDirectSearchEnabled()
        // getClients()
        // userModeEntered()                - new
        protected   IPlugInApplication  plugInApplication;

        protected   bool        exitNow;    // If true, PlugInsPane.cs changes sessions

        // This member prevents unnecessary nwlib search calls
        private     NwThread    searchThread;
        
        protected   BackGroundThread    backThread;

        // A bunch of visitor objects to visit the task session node
        private CompositeMarkChildrenVisitor     childrenVisitors;
        private CompositeMarkParentVisitor       parentVisitors;

        /// <summary>
        /// Background action flag used for showing progress bar during backup and restore operation
        /// </summary>
        private bool uiRefresh;

        /// <summary>
        /// Recovery state of a session
        /// </summary>
        private bool _isPerformingRecovery;

        /// <summary>
        /// TaskSummaryUserControl for reporting backup & restore progress.
        /// </summary>
        private ITaskSummaryUserControl _taskSummaryUserControl;

        protected               bool bDirectSearchEnabled = false;

        #endregion

        // plug-in application helpers /////////////////////////////////////////////
        public void RefreshApplicationPlugIns()
        {
            plugInApplication.RefreshPlugins(this);
        }

        public void ChangeDateTime(DateTime dateTime)
        {
            plugInApplication.SetDateTime(dateTime);
        }

        public void LogError(string text)
        {
            plugInApplication.LogError(text);
        }

        public DialogResult ShowErrorMessageBox(string text, string caption)
        {
            LogError(text);

            return plugInApplication.ShowMessageBox(text, caption,
                MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        public DialogResult ShowWarningMessageBox(string text, string caption)
        {
            LogError(text);

            return plugInApplication.ShowMessageBox(text, caption,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
        }

        public DialogResult ShowWarningMessageBox(string text, string caption, MessageBoxButtons buttons)
        {
            LogError(text);

            return plugInApplication.ShowMessageBox(text, caption,
                buttons, MessageBoxIcon.Exclamation);
        }

        public DialogResult ShowInformationMessageBox(string text, string caption)
        {
            LogError(text);

            return plugInApplication.ShowMessageBox(text, caption,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
        }

        public bool IsCurrentTaskSession(TaskSession session)
        {
            return plugInApplication.IsCurrentTaskSession(session);
        }

        public bool IsLocalMachine(string machineName)
        {
            return plugInApplication.IsLocalMachine(machineName);
        }

        public void GetClientsOnServer(string serverName, List<string> clientList)
        {
            plugInApplication.GetClientsOnServer(serverName, clientList);
        }

        public bool CompareMachineNames(string machine1, string machine2)
        {
            return plugInApplication.CompareMachineNames(machine1, machine2);
        }

        public string GetNETBIOSName(string machineName)
        {
            return plugInApplication.GetNETBIOSName(machineName);
        }

        public string GetFQDNName(string machineName)
        {
            return plugInApplication.GetFQDNName(machineName);
        }

        // session initialization //////////////////////////////////////////////////
        protected virtual void InitializeSession()
        {
            UserIsNwAdmin = true;
        }

        protected abstract void UninitializeSession();

        public bool IsUserNWAdmin()
        {
            bool isAdmin = false;

            // A lookup error is logged, but the result still depends on isAdmin, which stays false
            // unless the call set it.
            IntPtr error = MarshaledFunctions.IsUserNWAdmin(RalsaFenServer, ref isAdmin);

            if (IntPtr.Zero != error)
            {
                NwErrInfo errInfo = new NwErrInfo(error);

                LogError(Resources.Error_Checking_User_Privileges + " " + errInfo.Errstr);
            }

            if (!isAdmin)
            {
                StringBuilder msg = new StringBuilder();

                msg.AppendFormat(Resources.User_Not_NW_Admin,
                    Environment.UserDomainName, Environment.UserName, RalsaFenServer);

                LogError(msg.ToString());
            }

            return isAdmin;
        }

        public string CanonicalClientName(string clientname)
        {
            IntPtr canonicalName = IntPtr.Zero;
            string result        = string.Empty;

            IntPtr error = MarshaledFunctions.getcanonical_client_name(RalsaFenServer, clientname, out canonicalName);

            // If the lookup fails, the name is returned as given. On success, the unmanaged buffer
            // is freed here after it is copied.
            if (IntPtr.Zero != error)
            {
                result = clientname;

                NwErrInfo errInfo = new NwErrInfo(error);
                LogError(errInfo.Errstr);
            }
            else
            {
                result = Marshal.PtrToStringUni(canonicalName);
                Marshal.FreeCoTaskMem(canonicalName);
            }

            return result;
        }

        public void AbortTask()
        {
            // The flag is cleared before the thread is aborted, so a search walk that is still
            // running sees the stop at its next check.
            StopSearch();

            if (searchThread != null)
            {
                searchThread.abort();
            }

            // The cast picks the DataNode overload. That overload reports searchFailed and does
            // not call AbortTask again, which the TaskState overload would do.
            SetSearchFinishedState((DataNode)null);
        }

        public void MonitorWriteLine(string msg)
        {
            if (msg == null)
            {
                throw new ArgumentNullException("TaskSession.MonitorWriteLine - msg");
            }

            if (textOutCallbackMonitorWindow != null)
            {
                textOutCallbackMonitorWindow(msg);

                // Adds a newline only when the text lacks one, so each call ends up as exactly one
                // line.
                if (!msg.EndsWith("\n"))
                {
                    textOutCallbackMonitorWindow("\n");
                }
            }
        }

        public void MonitorWriteLine(string msg, int dbglvl)
        {
            // Only messages with a level above DEBUG_LEVEL_FOR_LOG (3) are written; level 4 and
            // higher get through.
            if (dbglvl > DEBUG_LEVEL_FOR_LOG)
            {
                MonitorWriteLine(msg);
            }
        }

        public void ResetSession()
        {
            BusyFeedbackSelectionMgr selectionMgr = new BusyFeedbackSelectionMgr();
            BusyFeedbackHandler      busyHandler  = new BusyFeedbackHandler(this, selectionMgr);

            try
            {
                busyHandler.BroadcastBusy();

                if (IsSessionInitialized)
                {
                    UninitializeSessionThread();
                }

                InitializeSessionThread();

                ResetRoot();

                // Loads the root's children and their children synchronously, so the reload event
                // fires on a tree that is already populated two levels deep.
                List<DataNode> children = Root.GetChildrenWaitForReturn();
                if (children != null)
                {
                    foreach (DataNode child in children)
                    {
                        ParentNode parent = child as ParentNode;
                        if (parent != null)
                        {
                            parent.GetChildrenWaitForReturn();
                        }
                    }
                }

                if (ParentOfRootDisplayNode != null &&
                    !ReferenceEquals(ParentOfRootDisplayNode, Root))
                {
                    ParentOfRootDisplayNode.GetChildren(2);
                }

                Root.RaiseNodeChangeEvent(PlugInConstants.NodeStateChange.reload);

                if (SessionReset != null)
                {
                    SessionReset(this, new EventArgs());
                }

                // This flag is cleared only after the whole reset succeeds.
                IsSessionResetRequired = false;
            }
            catch (Exception ex)
            {
                // The reset stopped part way, so its error is shown.
                ShowErrorMessageBox(ex.Message, Resources.Index_Init_Failed + SessionName);
            }
            finally
            {
                busyHandler.BroadcastFinished(PlugInConstants.TaskState.runSucceededButKeepCurrentState);
            }
        }

        protected virtual void InitializeSessionThread()
        {
            RunBackgroundJobWaitForReturn(new BackGroundThread.execute_func(InitializeSession));
        }

        protected virtual void UninitializeSessionThread()
        {
            RunBackgroundJobWaitForReturn(new BackGroundThread.execute_func(UninitializeSession));
        }

        // RunBackgroundJobWithDoEvent and RunBackgroundJobWaitForReturn ///////////
        public void RunBackgroundJobWithDoEvent(BackGroundThread.execute_func f)
        {
            BackGroundThread bgThread = BgThread;

            // Waits while the worker is alive but not yet parked in a wait, so a busy worker
            // finishes its job before this one is handed over.
            while (backThread.isAlive &&
                    ((bgThread.threadState & System.Threading.ThreadState.WaitSleepJoin) == 0))
                Thread.Sleep(5);

            if (!backThread.isAlive)
                return;

            bgThread.setExecuteFunc(f);

            bgThread.startWaitHandle.Set();
                    
            while (backThread.isAlive &&
                    !bgThread.finishWaitHandle.WaitOne(1, false))
            {
                Application.DoEvents();
            }

            bgThread.finishWaitHandle.Reset();
        }

        public void RunBackgroundJobWaitForReturn(BackGroundThread.execute_func f)
        {            
            BackGroundThread bgThread = BgThread;

            // Spins until the worker is parked in WaitSleepJoin, which is taken to mean it is idle
            // and waiting on startWaitHandle. Handing over a new function while it still runs the
            // previous one would overwrite the pending job.
            while (backThread.isAlive &&
                    ((bgThread.threadState & System.Threading.ThreadState.WaitSleepJoin) == 0))
            {
                Thread.Sleep(5);

                // Application.DoEvents can let message handlers change the cursor, so the busy
                // cursor is saved and put back around each pump.
                Cursor currentCursor = Cursor.Current;
                Application.DoEvents();
                Cursor.Current = currentCursor;
            }

            // A dead worker can never set finishWaitHandle, so returning here avoids waiting
            // forever; the job is then silently not run.
            if (!backThread.isAlive)
            {
                return;
            }

            BgThread.setExecuteFunc(f);

            BgThread.startWaitHandle.Set();

            // The UI thread pumps messages while it waits in 1 ms slices, so the form stays
            // responsive and callbacks that marshal to the UI thread cannot deadlock against this
            // wait.
            while (backThread.isAlive &&
                    !BgThread.finishWaitHandle.WaitOne(1, false))
            {
                Cursor currentCursor = Cursor.Current;
                Application.DoEvents();
                Cursor.Current = currentCursor;
            }
                   
            // finishWaitHandle is reset by the caller rather than by the worker, so the next job
            // waits for a fresh signal and not a stale one.
            BgThread.finishWaitHandle.Reset();
        }

        protected virtual void Search()
        {

            textOutCallbackSearchPane("Search started in a separate thread");
            SetTaskState(
                PlugInConstants.TaskState.searching,            // naming convention here is off
                "Searching started.",
                null);              // no object should be used to set search done state!

            // current assumptions
            //
            // 1) there is only one search criterion

            NwValue nodeNameValue = searchCriteria.findSingleValueForAttr(PlugInConstants.NODE_NAME);
            NwValue pathValue     = searchCriteria.findSingleValueForAttr(PlugInConstants.START_PATH);

            if (nodeNameValue == null || pathValue == null)
            {
                throw new ApplicationException("TaskSession.Search() - invalid nodeName or pathValue");
            }

            // we have been searching for foo\ and foo\bar\ while the
            // node name stored in memory is foo and foo\bar
            // check the ending backslash and remove it if necessary
            // it's easier to remove the slash than to append an additional one
            if ((pathValue.getStringValue().EndsWith("\\")) &&
                (!pathValue.getStringValue().EndsWith(":\\")))
            {
                pathValue.setStringValue(pathValue.getStringValue().TrimEnd('\\'));
            }

            // always start searching from the very beginning 
            // this is much simple and more capable of leveling down in the future
            DataNode startNode  = Root.FindNode(pathValue.ToString());

            // we round off the corners with brute force,
            // at this point startNode is not anything found in memory, we need to load
            // the dir path with a tailing \            
            DataNode lastResult = null;
            // If the trimmed path is not in memory, the lookup is retried with the backslash
            // restored. After that the path is loaded from the index, and as a last resort the
            // root is used, so the search always has a start node.
            if (startNode == null)
            {
                pathValue.setStringValue(pathValue.getStringValue() + "\\");
                startNode = Root.FindNode(pathValue.ToString());
                if (startNode == null)
                {
                    startNode  = Root.LoadToPath(pathValue.ToString());
                    if (startNode == null)
                    {
                        startNode = rootNode;
                    }
                }
            }
            
            // though it might prevent the search from being initiated before any node
            // expansion occurs, it does save a lot of unnecessary network\nwlib
            // overhead
            if (startNode != null)
            {
                // For the root itself, each top-level child is searched instead, so the root is
                // never tested as a match.
                if(startNode is RootNode)
                {
                    List<DataNode> children = startNode.TheChildren;
                    
                    if (children != null)
                    {
                        foreach (DataNode item in children)
                            Find(item, ref lastResult, nodeNameValue.ToString());
                    }
                }
                else
                {
                    Find(startNode, ref lastResult, nodeNameValue.ToString());
                }

                CheckSearchMaxResult();
            }

            SetSearchFinishedState(lastResult);
        }

        protected virtual void CheckSearchMaxResult()
        { 
            if (searchResults >= SEARCH_MAXRESULTS)
            { 
                StringBuilder reachedLimitMsg = new StringBuilder(); 
                reachedLimitMsg.AppendFormat(Resources.SearchResults_ExceededMaximum,
                    SEARCH_MAXRESULTS.ToString()); 
                ShowErrorMessageBox(
                    reachedLimitMsg.ToString(), 
                    Resources.SearchResults_ExceededMaximum_Title); 
            } 
        }

        // for -f dump file, it's very similar to the previous one
        protected virtual void DumpToFileThreadFunc()
        {
            #region setup
            textOutCallbackSearchPane("DumpToFileThreadFunc started in a separate thread");
            SetTaskState(
                PlugInConstants.TaskState.searching,
                "DumpToFileThreadFunc started.",
                null);
            
            NwValue nodeNameValue = searchCriteria.findSingleValueForAttr(PlugInConstants.NODE_NAME);
            NwValue pathValue     = searchCriteria.findSingleValueForAttr(PlugInConstants.START_PATH);

            // 1) there is only one search criterion
            // 2) there is a start directory
            // 3) there is a dump file 
            NwValue fileValue     = searchCriteria.findSingleValueForAttr(PlugInConstants.DUMP_FILE);
            
            // assert these values have been set by DumpToFile() calls
            if (nodeNameValue == null || pathValue == null || fileValue == null)
            {
                throw new ApplicationException("TaskSession.DumpToFileThreadFunc() - invalid nodeName or pathValue");
            }

            // we have been searching for foo\ and foo\bar\while the
            // node name stored in memory is foo and foo\bar
            // check the ending backslash and remove it if necessary

            // it's easier to remove the slash than to append an additional one.
            // an extra slash might cause data loss panel box
            if ((pathValue.getStringValue().EndsWith("\\")) &&
                (!pathValue.getStringValue().EndsWith(":\\")))
            {
                pathValue.setStringValue(pathValue.getStringValue().TrimEnd('\\'));
            }
            #endregion
            
            // always start searching from the very beginning,
            // assume the node is already in our memory
            // this is much simple and more capable of leveling down in the future
            // we might need more complicated searching algorithm like
            // FSARBRWS_0 if a specific point in time is specified
            // basically we need to find the branch to start with
            DataNode startNode  = Root.FindNode(pathValue.ToString());

            // we round off the corners with brute force,
            // at this point startNode is not anything found in memory, we need to load
            // the dir path with a tailing \
            DataNode lastResult = null;
            if (startNode == null)
            {
                pathValue.setStringValue(pathValue.getStringValue() + "\\");
                startNode = Root.FindNode(pathValue.ToString());
                if (startNode == null)
                {
                    startNode  = Root.LoadToPath(pathValue.ToString());
                }
            }

            // Unlike Search, this method does not fall back to the root. A path that cannot be
            // found or loaded is reported as not found, and no file is written.
            if (startNode != null)
            {
                // The dump file is created or overwritten at the path given in DUMP_FILE. The
                // finally block closes it even if the tree walk throws.
                StreamWriter fileStream = new StreamWriter(fileValue.ToString());
                
                try
                {
                    if(startNode is RootNode)
                    {
                        List<DataNode> children = startNode.TheChildren;
                        if (children != null)
                        {
                            foreach (DataNode item in children)
                            {
                                DumpIndexToFile(item, ref lastResult,nodeNameValue.ToString(),
                                    fileStream, 0);
                            }
                        }
                    }
                    else
                    {
                        DumpIndexToFile(startNode, ref lastResult,nodeNameValue.ToString(),
                            fileStream, 0);
                    }
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Dispose();
                    }
                }
                
                ShowInformationMessageBox("Finished dumping RalsaFen indexes", Resources.DumpSucceeded);
                textOutCallbackSearchPane("Finished dumping RalsaFen indexes");
            }
            else
            {
                // No data found at the path, log and report it
                ShowInformationMessageBox("Path not found in index database", Resources.DumpFailed);
                textOutCallbackSearchPane("Path not found in index database");
            }
            
            SetSearchFinishedState(lastResult);
        }
        
        // By default, this function searches on IndexBrowserSession
        protected void Find(DataNode startNode, ref DataNode lastResult, String searchCriteria)
        {
            bool limitReached = false;    // error condition encountered

            String compareString = "";
            
            int searchCriteriaType = DetermineSearchType(searchCriteria);

            // shortcircuit the search operation on a user abort.
            if (!isSearching)
                return;

            switch (searchCriteriaType)
            {
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_CONTAINS: // % %
                    if (searchCriteria.Length >= 2)
                    {
                        // The leading and trailing marker are cut off; for "%doc%" the compare
                        // string is "doc". A criterion of exactly "%" leaves an empty string,
                        // which every name contains.
                        compareString = searchCriteria.Substring(1, searchCriteria.Length - 2); // trim

                        if (startNode.DisplayName.ToLower().Contains(compareString.ToLower()))
                        {
                            // SearchItemFound returns the running count. Once it passes
                            // SEARCH_MAXRESULTS, this node stops recursing; sibling calls still
                            // run and each adds one more hit before it returns.
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            lastResult = startNode;
                            textOutCallbackSearchPane(startNode.DisplayName);
                        }
                    }
                    break;
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_QUOTED: // "  "
                    if (searchCriteria.Length >= 2)
                    {
                        compareString = searchCriteria.Substring(1, searchCriteria.Length - 2); // trim

                        if (startNode.DisplayName == compareString)
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            lastResult = startNode;
                            textOutCallbackSearchPane(startNode.DisplayName);
                        }
                    }
                    break;
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_STARTSWITH: // %
                    if (searchCriteria.Length >= 2)
                    {
                        // Only the trailing "%" is removed; "rep%" becomes "rep".
                        compareString = searchCriteria.Substring(0, searchCriteria.Length - 1); // trim

                        if (startNode.DisplayName.ToLower().StartsWith(compareString.ToLower()))
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            lastResult = startNode;
                            textOutCallbackSearchPane(startNode.DisplayName);
                        }
                    }
                    break;
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_ENDSWITH: // %
                    if (searchCriteria.Length >= 2)
                    {
                        // Substring(1, Length - 1) keeps everything after the leading "%"; "%.log"
                        // becomes ".log".
                        compareString = searchCriteria.Substring(1, searchCriteria.Length - 1);     // trim

                        if (startNode.DisplayName.ToLower().EndsWith(compareString.ToLower()))
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            lastResult = startNode;
                            textOutCallbackSearchPane(startNode.DisplayName);
                        }
                    }
                    break;
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_WILDCARD: // * ?
                    if (searchCriteria.Length >= 1)
                    {
                        // The criterion is escaped first, then only the escaped "*" and "?" become
                        // ".*" and "."; every other regex meta character stays literal. For "a?b*"
                        // the pattern is "^a.b.*$", and it must match the whole display name.
                        String pattern = "^" + Regex.Escape(searchCriteria).Replace(@"\*",
                                                ".*").Replace(@"\?",
                                                ".")
                                        + "$";

                        Regex  rex = new Regex(pattern, RegexOptions.IgnoreCase);
                        Match match = rex.Match(startNode.DisplayName);

                        if (match.Success)
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            lastResult = startNode;

                            textOutCallbackSearchPane(startNode.DisplayName);
                        }
                    }
                    break;
                 default:
                    if (startNode.DisplayName.ToLower() == searchCriteria.ToLower())
                    {
                        limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                        if (limitReached)
                            return;
                        lastResult = startNode;

                        textOutCallbackSearchPane(startNode.DisplayName);
                    }
                    break;
            }

            // Children are fetched and searched depth first. GetChildren may load nodes from the
            // index, so a deep start path can be costly. Clearing isSearching through StopSearch
            // ends the walk at the next node.
            if ((!limitReached) && (isSearching))
            {
                List<DataNode> children = startNode.GetChildren();
                if (children != null)
                {
                    foreach (DataNode item in children)
                    {
                        textOutCallbackSearchPane(item.DisplayName);
                        Find(item, ref lastResult, searchCriteria);
                    }
                }
            }
        }
        
        //*****************************************************************
        // Finds search criteria in a specific directory of the file system
        //*****************************************************************
        protected void FindDirect(DataNode startNode, String searchCriteria)
        {
            bool limitReached = false;    // error condition encountered

            String compareString = "";
            
            int searchCriteriaType = DetermineSearchType(searchCriteria);

            // shortcircuit the search operation on a user abort.
            if (!isSearching)
                return;

            switch (searchCriteriaType)
            {
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_CONTAINS: // % %
                    if (searchCriteria.Length >= 2)
                    {
                        compareString = searchCriteria.Substring(1, searchCriteria.Length - 2);    // trim

                        if (startNode.DisplayName.ToLower().Contains(compareString.ToLower()))
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            // Unlike Find, FindDirect tests only the given node and never
                            // recurses. A match returns at once.
                            if (limitReached)
                                return;
                            textOutCallbackSearchPane(startNode.DisplayName);
                            return;
                        }
                    }
                    break;
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_QUOTED: // "  "
                    if (searchCriteria.Length >= 2)
                    {
                        compareString = searchCriteria.Substring(1, searchCriteria.Length - 2);         // trim

                        if (startNode.DisplayName == compareString)
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            textOutCallbackSearchPane(startNode.DisplayName);
                            return;
                        }
                    }
                    break;
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_STARTSWITH: // %
                    if (searchCriteria.Length >= 2)
                    {
                        compareString = searchCriteria.Substring(0, searchCriteria.Length - 1);         // trim

                        if (startNode.DisplayName.ToLower().StartsWith(compareString.ToLower()))
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            textOutCallbackSearchPane(startNode.DisplayName);
                            return;
                        }
                    }
                    break;
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_ENDSWITH: // %
                    if (searchCriteria.Length >= 2)
                    {
                        compareString = searchCriteria.Substring(1, searchCriteria.Length - 1);         // trim

                        if (startNode.DisplayName.ToLower().EndsWith(compareString.ToLower()))
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            textOutCallbackSearchPane(startNode.DisplayName);
                            return;
                        }
                    }
                    break;
                case (int)TaskSessionSearchType.TS_SEARCHTYPE_WILDCARD: // * ?
                    if (searchCriteria.Length >= 1)
                    {
                        String pattern = "^" + Regex.Escape(searchCriteria).Replace(@"\*",
                                                ".*").Replace(@"\?",
                                                ".")
                                        + "$";

                        Regex  rex = new Regex(pattern, RegexOptions.IgnoreCase);
                        Match match = rex.Match(startNode.DisplayName);

                        if (match.Success)
                        {
                            limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                            if (limitReached)
                                return;
                            textOutCallbackSearchPane(startNode.DisplayName);
                            return;
                        }
                    }
                    break;
                 default:
                    if (startNode.DisplayName.ToLower() == searchCriteria.ToLower())
                    {
                        limitReached = SearchItemFound(startNode) > SEARCH_MAXRESULTS;
                        if (limitReached)
                            return;
                        textOutCallbackSearchPane(startNode.DisplayName);
                    }
                    break;
            }
        }

        // for -f dump file, it's very similar to the previous one
        // by default, this function searches on IndexBrowserSession
        protected virtual void DumpIndexToFile(DataNode startNode,
                                               ref DataNode lastResult,
                                               String   searchCriteria,
                                               StreamWriter fileStream,
                                               int      indent)
        {
            // Only the call itself is made here; its result is not used, and the dump ignores the
            // search criterion.
            DetermineSearchType(searchCriteria);

            // shortcircuit the search operation on a user abort.
            if (!isSearching)
                return;
            else
            {
                lastResult = startNode;
            }

            // Nodes with a child list are written as "\-path" and leaves as "|-path". Each level
            // adds four spaces of indent, so a node at depth 2 gets 8 spaces.
            List<DataNode> children  = startNode.GetChildren();
            if (children != null)
            {
                for (int i = 0; i < indent; i++)
                {
                    fileStream.Write("    ");
                }

                fileStream.WriteLine(@"\-" + startNode.Path);

                indent++;

                foreach (DataNode item in children)
                {
                    DumpIndexToFile(item, ref lastResult, searchCriteria, fileStream, indent);
                }
            }
            else
            {
                for (int i = 0; i < indent; i++)
                {
                    fileStream.Write("    ");
                }

                fileStream.WriteLine(@"|-" + startNode.Path);
            }
        }

        // enables search types like partial, wildcard, or casesensitive
        protected int DetermineSearchType(String searchCriteria)
        {
            //Check for user's switches
            int searchType = (int)TaskSessionSearchType.TS_SEARCHTYPE_CONTAINS;
            
            // The order of these tests decides the type. "%abc%" is CONTAINS, "\"abc\"" is QUOTED,
            // "abc%" is STARTSWITH, "a*c" is WILDCARD, "%abc" is ENDSWITH, and anything else is an
            // exact case-insensitive match. An empty string throws in Substring, and a lone "%"
            // counts as CONTAINS.
            if (searchCriteria.EndsWith("%") && 
                               searchCriteria.Substring(0,1) == "%")              
            {
                searchType = (int)TaskSessionSearchType.TS_SEARCHTYPE_CONTAINS;
            }
            else if (searchCriteria.EndsWith("\"") && 
                searchCriteria.Substring(0,1) == "\"")               
            {
                searchType = (int)TaskSessionSearchType.TS_SEARCHTYPE_QUOTED;
            }
            else if ((!searchCriteria.StartsWith("%")) && 
                                            (searchCriteria.EndsWith("%")))
            {
                searchType = (int)TaskSessionSearchType.TS_SEARCHTYPE_STARTSWITH;
            }
            else if ((searchCriteria.Contains("*")) || 
                            (searchCriteria.Contains("?")))
            {
                searchType = (int)TaskSessionSearchType.TS_SEARCHTYPE_WILDCARD;
            }
            else if ((searchCriteria.StartsWith("%")) && 
                                            (!searchCriteria.EndsWith("%")))
            {
                searchType = (int)TaskSessionSearchType.TS_SEARCHTYPE_ENDSWITH;
            }
            else
            {
                searchType = (int)TaskSessionSearchType.TS_SEARCHTYPE_CASEINSENSITIVE;
            }

            return searchType;
        }
        
        // Should be thread savers - accepted onle by MainForm
        // Should return other statuses along with errorstatus
        public Boolean AddNewSearchBranch(DataNode resultNode)
        {
            bool aborted = false;

            String msg = string.Empty;

            if (resultNode == null)
            {
                throw new ApplicationException("TaskSession.AddNewSearchBranch() - invalid resultNode");
            }

            // itemFound will happen on every item found, let's alleviate the chores on 
            // MainForm a bit, and add a decent bunch here
            // this is cheating a bit but do not let the user add a search root if a $ is searched
            if ((resultNode.DisplayName.ToUpper() == Root.DisplayName.ToUpper()) ||
                (resultNode.DisplayName.ToUpper() == resultNode.Root.DisplayName.ToUpper()))
            {
                return false;
            }

            // Past SEARCH_MAXRESULTS nothing is reported, and true tells the caller to stop the
            // search.
            if (searchResults < SEARCH_MAXRESULTS)
            {
                PlugInConstants.TaskState status = PlugInConstants.TaskState.unknown;

                if (resultNode != null)
                {
                    status = PlugInConstants.TaskState.searching;
                    msg = Resources.SearchSucceeded;
                }
                
                SetTaskState(status, Resources.SearchSucceeded, resultNode);
            }
            else
            {
                // abort will resort to MainForm.StopSearch()
                aborted = true;
            }

            return aborted;
        }

        public int SearchItemFound(DataNode item)
        {
            searchResults++;
                
            // Info on new search result.
            PlugInConstants.TaskState status = PlugInConstants.TaskState.searchItemFound;

            SetTaskState(status, null, item);

            return searchResults;
        }

        public int searchCounts { get { return searchResults; } }

        protected void SetSearchFinishedState(DataNode resultNode)
        {
            isSearching = false;
    
            string msg = string.Empty;
            PlugInConstants.TaskState status = PlugInConstants.TaskState.unknown;

            if (resultNode == null)
            {
                status = PlugInConstants.TaskState.searchFailed;
                msg = Resources.SearchFailed;
            }
            else
            {
                status = PlugInConstants.TaskState.searchSucceeded;
                msg = Resources.SearchSucceeded;
            }

            SetTaskState(status, msg, resultNode);
        }

        protected void SetSearchFinishedState(PlugInConstants.TaskState resultState)
        {
            isSearching = false;
    
            string msg = string.Empty;

            if (resultState == PlugInConstants.TaskState.searchFailed)
            {
                msg = Resources.SearchFailed;
            }
            else
            {
                msg = Resources.SearchSucceeded;
            }

            // This overload reports against Root and then calls AbortTask, so it must not be
            // reached from inside AbortTask with this signature. AbortTask calls the DataNode
            // overload instead.
            SetTaskState(resultState, msg, Root);
            
            // aborting search thread
            AbortTask();
        }
        
        public void SetTaskState(
                        PlugInConstants.TaskState action,
                        string                    message,
                        object                    obj)
        {
            taskState = action;

            if (taskStateChanged != null)
            {
                TaskSessionEventArgs info = new TaskSessionEventArgs(action, message, obj);

                // The state is stored before any subscriber is told of it, so handlers read the
                // new TaskState.
                taskStateChanged(this, info);
            }
        }

        // these next two just startup and manage the search_thread
        //
        // Search() uses recursive implementation of this
        // The IndexBrowser definition is in the IndexBrowser module, and
        // works similarly to Search().
        public int Search(NwAttrList criteria)
        {
            // Each search resets the counter and clears earlier results from SearchRoot before the
            // thread starts. Any exception from starting the thread is swallowed, and the result
            // is always 0.
            searchResults = 0;

            if (SearchRoot != null)
                SearchRoot.ClearChildren();

            searchCriteria = getSearchCriteria(criteria);

            isSearching = true;
                                        
            try
            {
                searchThread = new NwThread(new ThreadStart(this.Search), "Search thread");
                searchThread.start();
            }
            catch (Exception)
            {
            }

            return 0; // some error status
        }

        // Now after all those changes this function is not different enough from Search()
        // to warrant a separate function. This is a bit too hacked up and based on replicated
        // code, but was meant to allow replacement of the thread/function it calls.
        public int DumpToFile(NwAttrList criteria)
        {
            searchResults = 0;

            if (SearchRoot != null)
                SearchRoot.ClearChildren();

            searchCriteria = getSearchCriteria(criteria);

            isSearching = true;
                                        
            try
            {
                searchThread = new NwThread(new ThreadStart(this.DumpToFileThreadFunc),
                                            "Dump to file thread");
                searchThread.start();
            }
            catch (Exception)
            {
            }

            return 0; // some error status
        }

        public virtual NwAttrList getSearchCriteria(NwAttrList criteria) { return criteria; }

        public virtual void StopSearch() { isSearching = false; }
    
        // Create a selection of nodes that will be marked to be saved.
        protected virtual void UpdateSelectionTree(object sender, NodeChangeEventArgs e)
        {
            // do not raise an event for a stop mark
            DataNode refNode = (DataNode) e.data;
            PlugInConstants.NodeStateChange change = e.action;

            // Only mark changes update the selection tree; reload and other node events are
            // ignored.
            if (change != PlugInConstants.NodeStateChange.mark) return;
            OnExclusionMark(e);
        }

        // PostConditions: 
        //      selectionTree consistent with markingState of nodes at all times
        // Proof Sketch
        // 1. ParentNode.setMarkingState -> reset children MarkingStates then upward propagation
        // 2. downward, selectionTreeUpdated
        // 3. DataNode.setMarkingState -> reset all parent.MarkingState = DEFAULT
        //    and change myMarkingState no Event
        // 4. Upward propagation visitor does not update SelectionTree
        //    but since it handles anscestor nodes, it alters its markingState too.
        //    Again setMarkingState checks -> if equul next if not, change & call parent..
        private void OnExclusionMark(NodeChangeEventArgs e)
        {
            if (selectionTree == null)
            {
                InitilizeExclusionTree();
                if (selectionTree == null)
                {
                    return;
                }
            }

            DataNode theNode = (DataNode) e.data;
            ExclusionTreeNode tNode = selectionTree.FindNode(theNode.RawPath);
            
            // Case 1 a sibling is already an inclusion, remove that
            DataNode parent = theNode.Parent;
            DataNode child = theNode;
            
            // Walks up while each ancestor's inclination has stayed the same. child ends at the
            // highest node whose subtree the marking change reaches, and that subtree is
            // re-derived below.
            while (parent != null)
            {
                if (parent.MarkingInclination != parent.PreviousMarkingInclination)
                {   
                    break;
                }
                child = parent;
                parent = parent.Parent;
            }

            // The stale entry for that subtree, or else the entry for the node itself, is removed
            // before DoExclusionSelection adds entries again, so there are no duplicates. The
            // root has no entry: its subtree is the whole tree, which starts afresh.
            ExclusionTreeNode cNode = selectionTree.FindNode(child.RawPath);

            if (child.Parent == null)
            {
                InitilizeExclusionTree();
            }
            else if (cNode != null)
            {
                selectionTree.Remove(cNode);
            }
            // else if theNode was the parent of a previous exclusion change,
            // then tNode will not be null AND cNode will be null
            // Maybe we can size and order the selectionTree to find parents quickly
            else if (tNode != null)
            {
                selectionTree.Remove(tNode);
            }
            
            // propagate consistent node data inclusion to selection tree
            DoExclusionSelection(child);
        }
        
        // This function translates DataNode inclusion exclusion state to 
        // ExclusionTreeNode inclusion exclusion state. 
        // It expects a single DataNode with the correct state
        private void DoExclusionSelection(DataNode node)
        {
            if (node == null) return;

            ParentNode parent = node.Parent;

            // if the node is the root or a child of root, there is nothing to be done
            // except that a positive node is included (top-level nodes are always
            // part of the selection tree)
            if (parent == null || parent.Parent == null)
            {
                if (node.MarkingInclination == PlugInConstants.MarkingInclination.positive_inclined)
                {
                    selectionTree.Include(node.RawPath);
                }

                // no else code for exclusion since root children are always in a list
            }
            else if (node.MarkingInclination != parent.MarkingInclination)
            {
                if (node.MarkingInclination == PlugInConstants.MarkingInclination.positive_inclined)
                {
                    selectionTree.Include(node.RawPath);
                }
                else
                {
                    selectionTree.Exclude(node.RawPath);
                }
            }

            // Only children already loaded through TheChildren are visited; nothing is fetched
            // from the index here.
            List<DataNode> children = node.TheChildren;

            if ((children == null) || (children.Count == 0)) return;

            foreach (DataNode cnode in children)
            {
                DoExclusionSelection(cnode);
            }
        }

        public ExclusionTreeNode GetExclusionSelection() { return selectionTree; }

        // Searching, Data Retrieval Logic subsystem skeleton methods

        protected virtual DataNode RunSearchEngine(NwAttrList criteria) { return null; }

        // single function dealing with all commands, defined per subclass of TaskSession.
        // Commands are specified for entities like %New Catalog session%, %New Node%,...
        // Maybe this is no longer necessary and can be replaced with flow of control switch
        // and call to methods directly on the TaskSession subclass - but that would
        // be inconsistent
        public virtual void RespondToCommand(object       sender,
                                             Command      command,
                                             List<object> parameters) {}

        // This was to accomodate something later - the fact that getRootNode does not
        // need or take a parameter.
        protected virtual SearchRootNode getSearchRootNode() { return null; }
        
        protected virtual RootNode GetRootNode() { return null; }

        protected virtual ParentNode GetParentOfRootDisplayNode()
        {
            return GetRootNode();
        }
        
        public virtual Boolean ShouldTreeBeExpanded() { return false; }

        // Configurable settings
        public virtual void SetConfigParam(NwAttrList list)
        {
            bool changed = false;

            int scount = list.Count;

            for (int i = 0; i < scount; i++)
            {
                // A null entry or an empty value list throws. Settings handled before that entry
                // stay applied, and no reset is run.
                if (list[i] == null)
                {
                    string msg = string.Format(
                        "TaskSession.setConfigParam() - list[{0}] is null", i);

                    throw new ApplicationException(msg);
                }

                string  name   = list[i].getName();
                NwValueList values = list[i].getValueList();

                if ((values == null) || (values.Count == 0) || 
                    (values[0] == null))
                {
                    throw new ApplicationException(
                        "TaskSession.setConfigParam() - invalid valueList array or element");
                }
                
                // Each setting triggers its change hook only when the value really changes.
                // ResetSession runs once at the end, however many settings changed.
                if (name.Equals(PlugInConstants.ConfigurationCategory.BackupServerName.ToString()))
                {
                    if (SetRalsaFenServer(values[0].getStringValue()))
                    {
                        changed = true;
                        
                        ServerNameChanged();
                    }
                }
                else if (name.Equals(PlugInConstants.ConfigurationCategory.BrowseTime.ToString()))
                {
                    if (SetBrowseTime(values[0].getDateTimeValue()))
                    {
                        changed = true;
                        BrowseTimeChanged();

                        // Search for the first instance of refresh
                        for (int j = 0; j < scount; j++)
                        {                            
                            if (list[j].getName().Equals(
                                        PlugInConstants.ConfigurationCategory.Refresh.ToString()))
                            {
                                NwValueList value = list[j].getValueList();
                                UIRefresh = value[0].getBoolValue();
                            }
                        }
                    }
                }
                else if (name.Equals(PlugInConstants.ConfigurationCategory.ClientName.ToString()) && 
                        (SetClientName(values[0].getStringValue())))
                {
                    changed = true;
                    ClientNameChanged();
                }
            }
            
            if (changed)
            {
                ResetSession();
            }
        }

        public virtual bool PreConfigChange(PlugInConstants.ConfigurationCategory category) { return true; }
        public virtual bool PreTaskSessionChange() { return true; }
        public virtual bool PreRecoveryModeChange() { return true; }

        protected bool SetRalsaFenServer(string server)
        {
            string currentServer  = RalsaFenServer;
            string potentialName  = server;

            try
            {
                // The name is resolved through DNS and stored in its canonical host name form. If
                // the lookup fails, an error box is shown, false is returned, and the server stays
                // unchanged.
                if (currentServer == null)
                {
                    RalsaFenServer = System.Net.Dns.GetHostEntry(server).HostName;

                    return true;
                }

                potentialName =  System.Net.Dns.GetHostEntry(server).HostName;

                if (!currentServer.Equals(potentialName))
                {
                    RalsaFenServer = potentialName;

                    return true;
                }
            }
            catch (Exception ex)
            {
                StringBuilder msg = new StringBuilder();

                msg.AppendFormat(Resources.DNS_Lookup_Failed_Msg, server, ex.Message);

                ShowErrorMessageBox(msg.ToString(), Resources.DNS_Lookup_Failed);
            }

            return false;
        }

        protected virtual bool SetClientName(string client)
        {
            string currentClient = clientName;
            string potentialName = client;
            bool   changed       = false;

            // translate blank clients to our Machine, due source backups (save -s) 
            // justify the name differently and change ssid id
            if (client.Length < 1)
                potentialName = System.Environment.MachineName;

            if (currentClient != potentialName) 
            {  
                clientName = CanonicalClientName(potentialName);
                changed = true;
            }
            // isLocalHost is recomputed even when the name did not change.
            isLocalHost = RENRILIO.RalsaFen.MarshalUtility.HelperFunctions.is_myname(clientName);

            return changed;
        }

        protected Boolean SetBrowseTime(DateTime time)
        {
            if (browseTime.CompareTo(time) == 0)
                return false;

            browseTime = time;

            return true;
        }

        protected virtual void ServerNameChanged() {}

        protected virtual void BrowseTimeChanged() {}

        protected virtual void ClientNameChanged() {}

        // Exit this TaskSession - not WindowsForms.Application specific. 
        //
        // The reason this is defined as an abstract function is that this object has
        // three "methods" or ways to get Exit called.
        // 1. MainForm.ChangeTaskSession thread calls session.Exit();
        // 2. The MainForm Exitting thread calls Exit(). It calls exit for each taskSession in the array
        // 3. BackgroundThread.execute_func delegates can call it
        //
        // Note bgThread will not be initialized unless explicitly called
        public virtual void Exit()
        {
        // Signaling started in MainForm.cs - kill thread, wait till the thread is dead
        // Before this was here the BackgroundThread.execute_func function that used
        // bgThread toget executed would not (could not?) exit.
            if (this.backThread != null && this.backThread.isAlive)
            {
                // The worker is aborted and then joined, so when Exit returns the thread is dead
                // and no queued job is still running.
                this.backThread.abort();

                this.backThread.join();
            }
        }

        public void ResetRoot()
        {
            if (rootNode == null)
            {
              this.rootNode = Root;
            }
            else
            {
              Root.Reset();

              InitilizeExclusionTree();
            }
        }

        // can be used to created an empty selection tree;
        internal void InitilizeExclusionTree()
        {
            // rootNode must be set before this is called. When the root has no loaded children,
            // selectionTree is left as it was, which may be null.
            List<DataNode> children = rootNode.TheChildren;

            if (children == null)
            {
                return;
            }

            selectionTree = ExclusionTreeNode.CreateRootNode("Root Selection Node for " + SessionName);
                        
            // Initialize all the root children so that they are included in the 
            // exclusion tree which in turn makes them participate in the backup
            foreach (DataNode child in children)
            {
                // Every top-level child gets an entry, so all of them take part in the backup by
                // default.
                selectionTree.AddTopLevelChild(child.RawPath, NodeType.type_standard);
            }
        }

        // Override the object toString() for debugging
        public override String ToString()
        {
            StringBuilder strBuffer = new StringBuilder();

            strBuffer.Append("Class: " + base.ToString());
            strBuffer.Append("\n");
            strBuffer.Append("Name:" + SessionName);

            return strBuffer.ToString();
        }
        
       public virtual DataNode GetSearchTree(string saveTime)
       {		
            List<DataNode> matches;

            if (SearchRoot != null)
            {
                matches = SearchRoot.GetChildren();
                if (matches != null && matches.Count != 0)
                {
                    // find the desired node for comparison
                    foreach (DataNode item in matches)
                    {
                        // Compares BackupTime with the given string using Equals, so the two must
                        // match exactly in type and value.
                        if (item.BackupTime.Equals(saveTime))
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        // postcondition: 
        //      1. returns true iff 
        //          either found a match nodes that is
        //          explicitly marked then match false
        //          or found a mismatch node that is marked
        //       reset each mark at the mismatch node
        // 
        public bool AnyExplicitMarkedSearchTwin(DataNode match)
        {
            // note: Make sure that match parent is the root node,
            // at caller case

            bool mark = false;

            List<DataNode> nodes = GetAllTwinNodes(match);

            if (nodes == null || nodes.Count == 0)
            {
                return mark;
            }

            foreach (DataNode node in nodes)
            {
                // Under forcemarking, a positively marked twin whose parent is not positive counts
                // as an explicit mark. Under nomarking, the parent's internal state is checked
                // instead.
                if (node.Parent.MarkingType == PlugInConstants.MarkingType.forcemarking)
                {
                    if (node.MarkingState == Constants.MarkingState.mark_positive &&
                        (node.Parent.MarkingState != Constants.MarkingState.mark_positive))
                    {
                        mark = true;
                        break;
                    }
                }
                else if (node.Parent.MarkingType == PlugInConstants.MarkingType.nomarking &&
                        node.MarkingState == Constants.MarkingState.mark_positive &&
                        node.Parent.InternalMarkingState != Constants.MarkingState.mark_positive)
                {
                    mark = true;
                    break;
                }
            }

            return mark;
        }

        private void GetMatchNodes(DataNode match, DataNode node, ref List<DataNode> nodes)
        {
            // A twin has the same RawPath but a different BackupTime. Once a twin is found, its
            // subtree is not searched further.
            if (match.RawPath.Equals(node.RawPath) &&
                !match.BackupTime.Equals(node.BackupTime))
            {
                nodes.Add(node);
                return;
            }

            if (node.TheChildren != null)
            {
                foreach (DataNode child in node.TheChildren)
                {
                    GetMatchNodes(match, child, ref nodes);
                }
            }
        }

        private List<DataNode> GetAllTwinNodes(DataNode match)
        {
            List<DataNode> nodes = new List<DataNode>();

            if (SearchRoot.TheChildren != null)
            {
                foreach (DataNode node in SearchRoot.TheChildren)
                {
                    GetMatchNodes(match, node, ref nodes);
                }
            }

            return nodes;
        }

        public List<DataNode> RetrieveMarkedSearchItems()
        {
            List<DataNode> RetrievedItems = new List<DataNode>();

            DataNode masterParent = searchRootNode;

            if (masterParent != null)
            {
                List<DataNode> children = masterParent.GetChildren();

                if (children != null)
                {
                    foreach (DataNode child in children)
                    {
                        RetrieveMarkedSearchItems(child, ref RetrievedItems);
                    }
                }
            }

            return RetrievedItems;
        }

        private void RetrieveMarkedSearchItems(DataNode startNode, ref List<DataNode> RetrievedItems)
        {
            try
            {
                // A marked non-duplicate is collected without its children, so a marked folder is
                // returned once and not item by item. Duplicates are always descended into.
                if (!startNode.IsDuplicate)
                {
                    // check to see the duplicated node is checked - loaded markingstate
                    //
                    if (startNode.MarkingState == Constants.MarkingState.mark_positive ||
                        startNode.MarkingState == Constants.MarkingState.mark_loaded_positive)
                    {
                        RetrievedItems.Add(startNode);
                        return;
                    }
                }

                List<DataNode> children = startNode.GetChildren();
                if (children != null)
                {
                    foreach (DataNode child in startNode.GetChildren())
                    {
                        RetrieveMarkedSearchItems(child, ref RetrievedItems);
                    }
                }
            }            
            catch (Exception ex)
            {
                this.LogError(ex.Message);

                ShowErrorMessageBox(Resources.Error_Starting_Restore_Desc, Resources.Error_Starting_Restore);
            }
        }

        public void RefreshToolBarHandlers()
        {
            SetTaskState(PlugInConstants.TaskState.toolBarHandlerChange,
                "Refreshing ToolBarButtons",
                this);                    
        }
        
        /// <summary>
        /// Reports a failed session initialization to the monitor window.
        /// </summary>
        /// <param name="error"></param>
        /// <param name="sessionName"></param>
        protected virtual void InitializationFailed(IntPtr error, String sessionName)
        {
            if (IntPtr.Zero != error)
            {
                NwErrInfo errInfo = new NwErrInfo(error);

                string errMsg = Environment.NewLine + Resources.Index_Init_Failed +
                        sessionName + ": \n" + errInfo.Errstr;

                MonitorWriteLine(errMsg);

                // isInitialized is cleared only when an error pointer is given. A zero pointer
                // leaves the state unchanged.
                isInitialized = false;
            }
        }

        public virtual void OnTaskSessionChanged(TaskSession newSession) { }
    }
}
