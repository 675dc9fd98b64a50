using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.Model;
using System.Threading;
using System.Threading.Tasks;
using NWSSMSAddinApp.Properties;
using RENRILIO.RalsaFen.MarshalUtility; // for MarshaledFunctions
using RENRILIO.RalsaFen.MarshalUtility.HelperClasses; // for NwErrInfo
using RENRILIO.RalsaFen.PlugInUtility; // for NwTime
using SQLUtilNS; // for SQLUtil

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    public class SqlNWDataManager : BaseDataManager
    {

        #region Constants

        /// <summary>
        /// Definition from _ERROR_CODES enum
        /// </summary>
        public const int NSR_BSA_RC_OBJECT_NOT_FOUND = 26;

        /// <summary>
        /// Definition from _ERROR_CODES enum
        /// </summary>
        public const int NSR_BSA_RC_NULL_STREAM = 69;

        /// <summary>
        /// Definition from s_objectStructName[] array
        /// </summary>
        public const string BSMSQL_FILE_META = "%/files.";

        /// <summary>
        /// MSSQL namespace used by the storage index browse library
        /// </summary>
        private const int MSSQL_NAMESPACE = 5;

        /// <summary>
        /// MSSQL client application type
        /// </summary>
        private const int NSRFXAPP_MSSQL = 14;

        #endregion

        /// <summary>
        /// Builds an already-completed task holding the given value. Task.FromResult does not exist
        /// in .NET 4.0.
        /// </summary>
        public static Task<T> FromResult<T>(T value)
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetResult(value);
            return tcs.Task;
        }

        #region Member Variables

        /// <summary>
        /// A dictionary that allows us to store the most recent CancellationTokenSource for each operation
        /// </summary>
        private Dictionary<string, CancellationTokenSource> _CancellationTokenSources = new Dictionary<string, CancellationTokenSource>();

        /// <summary>
        /// A special factory we'll use to run all Ralsafen Query operations (which are rumored to have isssues running concurrently)
        /// </summary>
        private TaskFactory _NWQueryTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler());

        /// <summary>
        /// A task that has already completed
        /// </summary>
        private static Task completedTask = FromResult<bool>(false);

        #endregion

        #region Delegates

        public delegate void AddVersionInfoCallback(ulong savetime, IntPtr level, IntPtr saveset_name, IntPtr saveset_desc);

        public delegate IntPtr LibraryInit(NWClientResource client);

        #endregion

        #region Events
        /// <summary>
        /// Event that fires when a new Network server is discovered.
        /// </summary>
        private event Action<NWServer> m_OnAddServer;

        /// <summary>
        /// Event that fires when a new client resource has been discovered
        /// </summary>
        private event Action<NWClientResource> m_OnAddClientResource;

        /// <summary>
        /// Event that fires when a new SQL instance is discovered
        /// </summary>
        private event Action<NWSqlInstance> m_OnAddSqlInstance;

        /// <summary>
        /// Event that fires when a new database is discovered
        /// </summary>
        private event Action<NWSqlDatabase> m_OnAddSqlDatabase;

        /// <summary>
        /// Event that fires when a new version is discovered
        /// </summary>
        private event Action<NWSqlVersion> m_OnAddSqlDatabaseVersion;
        #endregion

        #region Public Methods
        public SqlNWDataManager(string filePath) : base()
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Cancels any currently outstanding task with the same key and returns a new token for the task you are starting.
        /// </summary>
        public CancellationToken GetCancellationToken(string key)
        {
            CancellationTokenSource TokenSource;
            // The lock makes remove, cancel and add one step, so two callers using the same key
            // cannot both keep a live source.
            lock (_CancellationTokenSources)
            {
                if (_CancellationTokenSources.TryGetValue(key, out TokenSource))
                {
                    _CancellationTokenSources.Remove(key);
                    // Cancel(true) throws an aggregate of any exceptions raised by registered
                    // callbacks, and that would propagate out of this method while the lock is
                    // held.
                    TokenSource.Cancel(true); // just cancel the stuff, and don't bother w/ try-catch for proper disposal cuz I am lazy (it is being tossed away anyways, so whatever)
                }

                TokenSource = new CancellationTokenSource();
                _CancellationTokenSources.Add(key, TokenSource);
                return TokenSource.Token;
            }
        }

        #endregion

        #region Protected Methods

        #region Overrides

        #region Storage Helper

        /// <summary>
        /// Local Storage helper
        /// </summary>
        private UIPersistentStorage PersistentStorage
        {
            // The cast assumes Storage always holds a UIPersistentStorage or null. Any other type
            // throws InvalidCastException.
            get { return (UIPersistentStorage)Storage; }
            set { Storage = value; }
        }

        #endregion

        /// <summary>
        /// Initializes the manager
        /// </summary>
        protected override void DoInitialize()
        {
            // initialize the storage so we don't have to deal with null references........
            if (PersistentStorage == null)
            {
                PersistentStorage = new UIPersistentStorage();
            }
        }

        /// <summary>
        /// Load the backed up database from disk
        /// </summary>
        /// <param name="filePath">The path to the file to load from</param>
        /// <returns>an instance of a BaseObjectModel or null if an error occurred</returns>
        public override BaseObjectModel LoadFromDisk(string filePath)
        {
            // we don't have to do anything here (for now at least).
            // The point to this method is to allow you to backup/restore data if needed.
            // We can't reasonably backup server meaningfully, so if data doesn't exist on disk we just return blank, since we can just look up what we have in Ralsafen.
            return null;
        }

        /// <summary>
        /// Save the current version of the database to disk.
        /// </summary>
        /// <param name="filePath">The file path to save to</param>
        /// <param name="storage">A reference to the BaseObjectModel being saved</param>
        public override void SaveToDisk(string filePath, BaseObjectModel storage)
        {
            // we don't have to do anything here (for now at least).
            // The point to this method is to allow you to backup/restore data if needed.
            // We can't reasonably backup server meaningfully, so if data doesn't exist on disk we just return blank, since we can just look up what we have in Ralsafen.
        }

        /// <summary>
        /// Validates the cached data for the data manager (the database loaded from disk) so it is synchronized with the current state of the ralsafen server.
        /// This method does not actually perform an update of information already loaded (the PersistentStorage.LoadedStatus will not change)
        /// It should really only be used at the start of the program.
        /// </summary>
        public override Task ValidateCachedData()
        {
            // Without storage there is nothing to check, so an already-completed task is returned.
            if (PersistentStorage != null)
            {
                return ValidatePersistentStorage(PersistentStorage);
            }

            return completedTask;
        }

        #endregion

        #region Synchronous Tasks

        // This method spins up the idxbrowse library for the specific thread.
        private static IntPtr InitializeBrowserLibraryForThread(NWServer server, NWClientResource client)
        {
            string clnt = client.Name;
            // Get the bytes of the string
            byte[] bytesClnt = Encoding.UTF8.GetBytes(clnt);

            // Get a UTF-8 encoding object and decode the bytes
            Encoding eClnt = Encoding.GetEncoding("utf-8");
            clnt = eClnt.GetString(bytesClnt);

            // Any earlier session on this thread is shut down first, so every initialization
            // starts from a clean library state.
            NWInterop.idxbrowse_uninitialize(false);
            // Browsing uses the nwmssql application with the MSSQL client application type,
            // against the given server.
            IntPtr error = NWInterop.idxbrowse_initialize("nwmssql", clnt, server.Name, false, NSRFXAPP_MSSQL);
            return error;
        }


        // This method spins up the idxbrowse library for the specific thread.
        private static IntPtr InitializeSIBrowserLibraryForThread(DDRInfo dataDomain, NWClientResource client, string indexSubSpace = null)
        {
            // Get library paths
            string libPath = DDBMAUtil.GetLBLibPath();
            string lockboxDir = DDBMAUtil.GetLBPath();

            // The previous session is torn down before the storage-index session is opened.
            NWInterop.idxbrowse_uninitialize(false);
            string clnt = client.Name;
            // Get the bytes of the string
            byte[] bytesClnt = Encoding.UTF8.GetBytes(clnt);

            // Get a UTF-8 encoding object and decode the bytes
            Encoding eClnt = Encoding.GetEncoding("utf-8");
            clnt = eClnt.GetString(bytesClnt);

            IntPtr error = NWInterop.idxbrowse_SI_initialize(
                                                            libPath,
                                                            lockboxDir,
                                                            "DDBMSQL",
                                                            clnt,
                                                            dataDomain.IP,
                                                            dataDomain.FC_SERVICE_NAME,
                                                            dataDomain.STORAGE_UNIT,
                                                            dataDomain.USER_NAME,
                                                            false,
                                                            MSSQL_NAMESPACE,
                                                            dataDomain.USE_FC(),
                                                            indexSubSpace);
            return error;
        }



        #region Loading

        #region Ralsafen Servers

        /// <summary>
        /// Task to Load all available ralsafen servers from the network that we have AD domain-level access to
        /// </summary>
        internal Task LoadNWServers()
        {
            CancellationToken canceltoken = GetCancellationToken("cancelTokenLoadNWServer");
            return LoadNWServers(canceltoken, true);
        }

        /// <summary>
        /// Task to Load all available ralsafen servers from the network that we have AD domain-level access to
        /// </summary>
        /// <param name="canceltoken">Allows the method to get cancel notifications</param>
        /// <param name="userInitiated">Whether the task was started by the user</param>
        private Task LoadNWServers(CancellationToken canceltoken, bool userInitiated=false)
        {
            LogStatusMessage("Discovering available ralsafen servers...");

            Action task = () =>
            {
                try
                {
                    PersistentStorage.LoadingStatus = LoadStatus.Loading;


                    List<string> servers = RalsafenQueries.GetNWServerList();
                    // A cancel request that arrives after the query keeps the new list from being
                    // stored. The finally block still sets the status to Loaded.
                    canceltoken.ThrowIfCancellationRequested();

                    // The server list is replaced as a whole, not merged, and each server starts
                    // in the New state.
                    PersistentStorage.Servers = servers.Select(x => new NWServer() { Name = x, LoadingStatus = LoadStatus.New }).ToList();
                    if (m_OnAddServer != null)
                    {
                        foreach (NWServer server in PersistentStorage.Servers)
                        {
                            m_OnAddServer(server);
                        }
                    }
                    LogStatusMessage("Finished discovering available ralsafen servers");
                }
                finally
                {
                    PersistentStorage.LoadingStatus = LoadStatus.Loaded;
                }
            };

            // User-started loads go through StartUITask, and all other loads go through
            // StartBackgroundTask.
            if (userInitiated)
                return NWTask.StartUITask(task, "LoadNWServers", canceltoken);
            else
                return NWTask.StartBackgroundTask(task, "LoadNWServers", canceltoken);
        }

        #endregion

        #region Backup Pools

        /// <summary>
        /// Task to Load all available backup pools from the network that we have AD domain-level access to
        /// </summary>
        internal Task LoadBackupPools(NWServer server)
        {
            CancellationToken canceltoken = GetCancellationToken("cancelTokenLoadBackupPools");
            return LoadBackupPools(server, canceltoken, true);
        }

        /// <summary>
        /// Task to Load all available backup pools of a ralsafen server
        /// </summary>
        /// <param name="nwServer">The server to make the RPC call against</param>
        /// <param name="canceltoken">Allows the method to get cancel notifications</param>
        /// <param name="userInitiated">Whether the task was started by the user</param>
        private Task LoadBackupPools(NWServer nwServer, CancellationToken canceltoken, bool userInitiated=false)
        {
            LogStatusMessage("Loading available backup pools... You can continue working while the information loads.");

            Action task = () =>
            {
                try
                {
                    PersistentStorage.LoadingStatus = LoadStatus.Loading;

                    List<string> logs = RalsafenQueries.GetBackupPools(nwServer.Name);
                    canceltoken.ThrowIfCancellationRequested();

                    PersistentStorage.LogPools = logs;
                    LogStatusMessage("Finished loading available backup pools");
                }
                finally
                {
                    PersistentStorage.LoadingStatus = LoadStatus.Loaded;
                }
            };

            string descr = string.Format("LoadBackupPools {0}", nwServer);
            if (userInitiated)
                return NWTask.StartUITask(task, descr, canceltoken);
            else
                return NWTask.StartBackgroundTask(task, descr, canceltoken);
        }

        #endregion

        #region Client Resources

        /// <summary>
        /// Task to Load all the available client resources for a given server
        /// </summary>
        /// <param name="server">The server to load the client resources from</param>
        internal Task LoadClientResources(NWServer server)
        {
            CancellationToken canceltoken = GetCancellationToken("cancelTokenLoadClientResource");
            return LoadClientResources(server, canceltoken, true);
        }

        /// <summary>
        /// Task to Load all the available client resources for a given server
        /// </summary>
        /// <param name="server">The server to load the client resources from</param>
        /// <param name="canceltoken">Allows the method to get cancel notifications</param>
        /// <param name="userInitiated">Whether the task was started by the user</param>
        private Task LoadClientResources(NWServer server, CancellationToken canceltoken, bool userInitiated=false)
        {
            LogStatusMessage("Loading available client resources for {0}... You can continue working while the information loads.", server);

            Action task = () =>
            {
                try
                {
                    server.LoadingStatus = LoadStatus.Loading;

                    List<string> clients = new List<string>();
                    NWInterop.getClientsOnServer(server.Name, out clients);
                    // Clients are sorted by name before they are stored and announced.
                    clients.Sort();

                    canceltoken.ThrowIfCancellationRequested();

                    server.ClientResources = clients.Select(x => new NWClientResource() { Name = x, LoadingStatus = LoadStatus.New }).ToList();
                    if (m_OnAddClientResource != null)
                    {
                        foreach (NWClientResource client in server.ClientResources)
                        {
                            m_OnAddClientResource(client);
                        }
                    }
                    string message;
                    // The singular and plural messages are separate resources.
                    if (server.ClientResources.Count == 1)
                    {
                        message = string.Format(Resources.FinishedLoadingSingleClientResource, server.ClientResources.Count, server);
                    }
                    else
                    {
                        message = string.Format(Resources.FinishedLoadingMultipleClientResources, server.ClientResources.Count, server);
                    }
                    LogStatusMessage(message);
                }
                finally
                {
                    server.LoadingStatus = LoadStatus.Loaded;
                }
            };

            string descr = string.Format("LoadClientResources {0}", server);
            if (userInitiated)
                return NWTask.StartUITask(task, descr, canceltoken);
            else
                return NWTask.StartBackgroundTask(task, descr, canceltoken);
        }

        /// <summary>
        /// Task to Load all the available client resources for a given data-domain
        /// </summary>
        /// <param name="server">The server to load the client resources from</param>
        internal Task LoadDDClientResources(DDRInfo server)
        {
            CancellationToken canceltoken = GetCancellationToken("cancelTokenLoadDDClientResource");
            // Clients are listed from a session opened for the local host with subspace ".",
            // because no real client has been chosen yet.
            LibraryInit init = (client) =>
            {
                return SqlNWDataManager.InitializeSIBrowserLibraryForThread(server, client, ".");
            };

            return LoadDDClientResources(init, server, canceltoken, NSRFXAPP_MSSQL, true);
        }

        /// <summary>
        /// Task to Load all the available client resources for a given data-domain
        /// </summary>
        /// <param name="init">Initializes the browse library for a client</param>
        /// <param name="server">The server to load the client resources from</param>
        /// <param name="canceltoken">Allows the method to get cancel notifications</param>
        /// <param name="appDomain">The client application type to list the clients for</param>
        /// <param name="userInitiated">Whether the task was started by the user</param>
        internal Task LoadDDClientResources(LibraryInit init, DDRInfo server, CancellationToken canceltoken, uint appDomain, bool userInitiated = false)
        {
            LogStatusMessage("Loading available PowerProtect DD System client resources for {0}... You can continue working while the information loads.", server);

            Action task = () =>
            {
                try
                {
                    server.LoadingStatus = LoadStatus.Loading;

                    // The local host name serves both as the client for the first session and as
                    // the preferred selection afterwards.
                    NWClientResource dummy = new NWClientResource { Name = SQLUtil.DisplayLocalHostName() };
                    IntPtr error = init(dummy);
                    // On an initialization error the message has already been shown and the
                    // session is closed. The load ends with the status set to Loaded and no client
                    // list assigned.
                    if (DataManagerVerifyError(error))
                    {
                        NWInterop.idxbrowse_uninitialize(false);
                        server.LoadingStatus = LoadStatus.Loaded;
                        return;
                    }

                    List<string> clients;
                    NWInterop.ddindex_display_client_names(appDomain, out clients);
                    clients.Sort();

                    canceltoken.ThrowIfCancellationRequested();

                    server.ClientResources = clients.Select(x => new NWClientResource() { Name = x, LoadingStatus = LoadStatus.New }).ToList();
                    if (m_OnAddClientResource != null)
                    {
                        foreach (NWClientResource client in server.ClientResources)
                        {
                            m_OnAddClientResource(client);
                        }
                    }
                    if (server.ClientResources.Count > 0)
                    {
                        int target = -1;

                        // try to select the localhost to save time
                        if ((target = server.ClientResources.IndexOf(dummy)) >= 0)
                            server.SelectedClientResourceIndex = target;
                        else
                            server.SelectedClientResourceIndex = 0;
                    }

                    // report
                    LogStatusMessage("Finished loading {0} available client resources for {1}", server.ClientResources.Count, server);
                }
                finally
                {
                    server.LoadingStatus = LoadStatus.Loaded;
                }
            };

            string descr = string.Format("LoadClientResources {0}", server);
            if (userInitiated)
                return NWTask.StartUITask(task, descr, canceltoken);
            else
                return NWTask.StartBackgroundTask(task, descr, canceltoken);
        }
        #endregion

        #region SQL Instances

        /// <summary>
        /// Task to Load all the backed up SQL instances for a given client
        /// </summary>
        /// <param name="server">The server to load the sql instances from</param>
        /// <param name="client">The client to load the sql instance from</param>
        internal Task LoadNWInstances(NWServer server, NWClientResource client)
        {
            CancellationToken canceltoken = GetCancellationToken("cancelTokenLoadNWInstance");
            return LoadNWInstances(server, client, canceltoken, true);
        }

        /// <summary>
        /// Task to Load all the backed up SQL instances for a given client
        /// </summary>
        /// <param name="server">The server to load the sql instances from</param>
        /// <param name="client">The client to load the sql instance from</param>
        /// <param name="canceltoken">Allows the method to get cancel notifications</param>
        /// <param name="userInitiated">Whether the task was started by the user</param>
        private Task LoadNWInstances(NWServer server, NWClientResource client, CancellationToken canceltoken, bool userInitiated=false)
        {
            LogStatusMessage("Loading backed up SQL instances for {0} on {1}... You can continue working while the information loads.", client, server);

            Action task = () =>
            {
                try
                {
                    client.LoadingStatus = LoadStatus.Loading;

                    IntPtr error = SqlNWDataManager.InitializeSIBrowserLibraryForThread((DDRInfo)server, client);
                    if (DataManagerVerifyError(error))
                    {
                        NWInterop.idxbrowse_uninitialize(false);
                        client.LoadingStatus = LoadStatus.Loaded;
                        return;
                    }

                    canceltoken.ThrowIfCancellationRequested();
                    // Adding is bracketed by Begin and End calls on the client. An exception
                    // between the two leaves End uncalled, although LoadingStatus still returns to
                    // Loaded in the finally block.
                    client.BeginAddSqlInstances();

                    string computerName = client.Name;
                    // The value is the size of both arrays the native call fills. On return,
                    // entryCount holds the number of entries actually written.
                    int entryCount = 3280;
                    string[] arrFullEntries = new string[entryCount];
                    string[] arrEntries = new string[entryCount];
                    error = NWInterop.idxbrowse_get_mssql_top_dir_entries(client.Name, arrFullEntries, arrEntries, out entryCount);
                    if (error != IntPtr.Zero)
                    {
                        MarshaledFunctions.FreePointer(error);
                        throw new ApplicationException("idxbrowse_get_mssql_top_dir_entries failed");
                    }

                    canceltoken.ThrowIfCancellationRequested();

                    for (int i = 0; i < entryCount; i++)
                    {
                        // Get instance name from the entry
                        string instanceName, databaseName;
                        // Entries that yield no database name are skipped, and so are entries with
                        // no colon.
                        GetEntInstDb(arrEntries[i], out instanceName, out databaseName);

                        if (!string.IsNullOrEmpty(databaseName))
                        {
                            // Create the full instance name with server. Nwcomputer_name\my_instance
                            string fullInstanceName = computerName.ToUpper();
                            if (!string.IsNullOrEmpty(instanceName))
                            {
                                fullInstanceName += "\\" + instanceName;
                            }

                            // Create the sql instance
                            NWSqlInstance sqlInstance = new NWSqlInstance { Name = fullInstanceName };

                            // Add the dir (NSR:/mssql:/instance) and dbname info to the instance object
                            NWSqlInstance actualInstance = client.AddSqlInstanceIfNotExist(sqlInstance);
                            // DirDbNames maps each database name to its full entry. Dictionary.Add
                            // throws if a database name repeats within one instance.
                            actualInstance.DirDbNames.Add(databaseName, arrFullEntries[i]);

                            // notify
                            if (m_OnAddSqlInstance != null)
                            {
                                // The event fires once per database entry, so the same instance
                                // can be reported more than once.
                                m_OnAddSqlInstance(actualInstance);
                            }
                        }
                    }

                    client.EndAddSqlInstances();

                    // report
                    LogStatusMessage("Finished Loading {0} backed up SQL instances for {1} on {2}", client.SqlInstances.Count, client, server);
                }
                finally
                {
                    client.LoadingStatus = LoadStatus.Loaded;
                }
            };

            string descr = string.Format("LoadNWInstances {0} {1}", server, client);
            if (userInitiated)
                return NWTask.StartUITask(task, descr, canceltoken);
            else
                return NWTask.StartBackgroundTask(task, descr, canceltoken);
        }

        #endregion

        #region SQL Databases

        /// <summary>
        /// Task to Load all the backed up SQL databases for a given SQL instance
        /// </summary>
        /// <param name="sqlInstance">The sql instance to load the databases information from</param>
        /// <param name="client">The client to load the database from</param>
        /// <param name="server">The server to load the database from</param>
        internal Task LoadNWDatabases(NWServer server, NWClientResource client, NWSqlInstance sqlInstance)
        {
            CancellationToken canceltoken = GetCancellationToken("cancelTokenLoadNWDatabase");
            return LoadNWDatabases(server, client, sqlInstance, canceltoken, true);
        }

        /// <summary>
        /// Task to Load all the backed up SQL databases for a given SQL instance
        /// </summary>
        /// <param name="server">The server to load the sql databases from</param>
        /// <param name="client">The client to load the sql database from</param>
        /// <param name="sqlInstance">The sql instance to load the databases information from</param>
        /// <param name="canceltoken">Allows the method to get cancel notifications</param>
        /// <param name="userInitiated">Whether the task was started by the user</param>
        private Task LoadNWDatabases(NWServer server, NWClientResource client, NWSqlInstance sqlInstance, CancellationToken canceltoken, bool userInitiated=false)
        {
            LogStatusMessage("Loading backed up SQL databases for {0} on {1}... You can continue working while the information loads.", sqlInstance, server);

            Action task = () =>
            {
                try
                {
                    IntPtr error = SqlNWDataManager.InitializeSIBrowserLibraryForThread((DDRInfo)server, client);
                    if (DataManagerVerifyError(error))
                    {
                        NWInterop.idxbrowse_uninitialize(false);
                        sqlInstance.LoadingStatus = LoadStatus.Loaded;
                        return;
                    }

                    // Databases are added between Begin and End. The database callback both stores
                    // each database and notifies listeners.
                    sqlInstance.BeginAddDatabases();

                    this.DoLoadDatabase(sqlInstance, canceltoken, (NWSqlDatabase database) =>
                    {
                        sqlInstance.AddDatabase(database);
                        if (m_OnAddSqlDatabase != null)
                        {
                            m_OnAddSqlDatabase(database);
                        }
                        return true;
                    });
                    sqlInstance.EndAddDatabases();

                    // report
                    LogStatusMessage("Finished loading {0} backed up databases for {1} on {2}", sqlInstance.SqlDatabases.Count, sqlInstance, server);
                }
                finally
                {
                    sqlInstance.LoadingStatus = LoadStatus.Loaded;
                }
            };
            string descr = string.Format("LoadNWDatabases {0} {1} {2}", server, client, sqlInstance);
            if (userInitiated)
                return NWTask.StartUITask(task, descr, canceltoken);
            else
                return NWTask.StartBackgroundTask(task, descr, canceltoken);
        }
        #endregion

        #region Private Helpers

        /// <summary>
        /// Creates the subspace the database is contained in for the backup query
        /// </summary>
        /// <param name="sqlInstance">An instance of a NWSqlInstance</param>
        /// <param name="dbName">The name of the sql database instance</param>
        /// <returns>The subspace associated w/ this specific database</returns>
        static private string GetSubspaceName(NWSqlInstance sqlInstance, string dbName)
        {
            bool namedInst = false;
            bool clustered = false;
            return GetSubspaceName(sqlInstance, dbName, ref namedInst, ref clustered);
        }

        /// <summary>
        /// Creates the subspace the database is contained in for the backup query
        /// </summary>
        /// <param name="sqlInstance">An instance of a NWSqlInstance</param>
        /// <param name="dbName">The name of the sql database instance</param>
        /// <param name="namedInst">Set when the instance is a named instance</param>
        /// <param name="clustered">Set when the instance is a clustered instance</param>
        /// <returns>The subspace associated w/ this specific database</returns>
        static private string GetSubspaceName(NWSqlInstance sqlInstance, string dbName, ref bool namedInst, ref bool clustered)
        {
            string subspace = GetPathPrefix(sqlInstance, ref namedInst, ref clustered);
            subspace += dbName;
            return subspace;
        }

        /// <summary>
        /// Creates the full path to the db instance's filelist
        /// </summary>
        /// <param name="sqlInstance">An instance of a NWSqlInstance</param>
        /// <param name="dbName">The name of the sql database instance</param>
        /// <returns>The file path to the application specific filelist for a given DB instance</returns>
        static private string GetDbFileName(NWSqlInstance sqlInstance, string dbName)
        {
            bool namedInst = false;
            bool clustered = false;
            return GetDbFileName(sqlInstance, dbName, ref namedInst, ref clustered);
        }

        /// <summary>
        /// Creates the full path to the db instance's filelist
        /// </summary>
        /// <param name="sqlInstance">An instance of a NWSqlInstance</param>
        /// <param name="dbName">The name of the sql database instance</param>
        /// <param name="namedInst">Set when the instance is a named instance</param>
        /// <param name="clustered">Set when the instance is a clustered instance</param>
        /// <returns>The file path to the application specific filelist for a given DB instance</returns>
        static private string GetDbFileName(NWSqlInstance sqlInstance, string dbName, ref bool namedInst, ref bool clustered)
        {
            string filename = GetPathPrefix(sqlInstance, ref namedInst, ref clustered);
            filename = filename + "/" + dbName;
            return filename;
        }

        /// <summary>
        /// Get the Instance and Database parts from an entry
        /// </summary>
        /// <param name="dent">the entire thing</param>
        /// <param name="inst">The instance part of the entry (out)</param>
        /// <param name="db">The db name from the entry (out)</param>
        public static void GetEntInstDb(string dent, out string inst, out string db)
        {
            inst = string.Empty;
            db = string.Empty;

            const char C_DELIMITER = ':';
            int Found = -1;
            if (-1 != (Found = dent.IndexOf(C_DELIMITER)))
            {
                string TopDir = dent.Substring(0, Found);
                // Only the first colon splits the entry, so any later colons stay part of the
                // database name.
                db = dent.Substring(Found + 1);

                if (-1 != (Found = TopDir.IndexOf('$')))
                {
                    inst = TopDir.Substring(Found + 1);
                }
            }
        }

        /// <summary>
        /// The prefix is the saveset root followed by ":" for virtual-server (clustered) and
        /// default instances. For a named instance it is the root followed by "$name:", and
        /// namedInst is set.
        /// </summary>
        static private string GetPathPrefix(NWSqlInstance sqlInstance, ref bool namedInst, ref bool clustered)
        {
            // A name with no backslash is treated as the default instance, MSSQLSERVER, on that
            // host.
            string InstFullName = sqlInstance.Name.Contains("\\") ? sqlInstance.Name : sqlInstance.Name + "\\MSSQLSERVER";
            string stdlogon = SQLUtil.GetLogonNameFromPath(InstFullName);

            string subspace = Resources.SavesetRoot;
            namedInst = false;
            clustered = false;

            if (SQLUtil.IsSQLVirtualServerInstance(InstFullName))
            {
                clustered = true;
                subspace += ":";
            }
            else if (SQLUtil.IsSQLDefaultInstance(InstFullName))
            {
                subspace += ":";
            }
            else
            {
                subspace += "$" + SQLUtil.GetInstanceNameFromPath(InstFullName) + ":";
                namedInst = true;
            }
            return subspace;
        }

        /// <summary>
        /// Enumerates the backed up databases of an instance
        /// </summary>
        /// <param name="sqlInstance">The instance whose databases are enumerated</param>
        /// <param name="canceltoken">Allows the method to get cancel notifications</param>
        /// <param name="onFoundDatabase">Callback made each time a new datbase is found</param>
        private void DoLoadDatabase(NWSqlInstance sqlInstance, CancellationToken canceltoken, Func<NWSqlDatabase, bool> onFoundDatabase)
        {
            IntPtr error = IntPtr.Zero, outError = IntPtr.Zero;
            string inst = String.Empty, db = String.Empty, subspace = String.Empty, filename = String.Empty;

            if (onFoundDatabase == null)
            {
                throw new ArgumentNullException("onFoundDatabase is Null");
            }

            // A null instance ends the enumeration quietly, but only after the callback has been
            // checked for null.
            if (sqlInstance == null) return;

            inst = sqlInstance.Name;
            // This uses the same default-instance rule as GetPathPrefix. Nothing below reads the
            // result.
            string InstFullName = inst.Contains("\\") ? inst : inst + "\\MSSQLSERVER";
            var clientName = Utilities.GetSelectedClient().Name;

            canceltoken.ThrowIfCancellationRequested();

            NWInterop.idxbrowse_free_entries();

            canceltoken.ThrowIfCancellationRequested();

            foreach (var p in sqlInstance.DirDbNames)
            {
                canceltoken.ThrowIfCancellationRequested();

                string dbName = null;

                // Do parse name
                if (p.Value.StartsWith("MSSQL2"))
                {
                    dbName = p.Key;
                }
                else
                {
                    if (string.IsNullOrEmpty(dbName))
                    {
                        filename = GetDbFileName(sqlInstance, p.Key);
                        dbName = NWInterop.idxbrowse_get_dbname_for_mssql(p.Value, filename);
                    }
                }

                // Check dbname
                if (string.IsNullOrEmpty(dbName)) continue;

                // Setup the index path
                int v = sqlInstance.Name.IndexOf('\\');
                var indexPath = "";
                // v > 0 excludes a leading backslash, which falls back to the default-instance
                // form.
                if (v > 0)
                {
                    var verInstName = sqlInstance.Name.Substring(v + 1);
                    indexPath = "MSSQL$" + verInstName + ":/" + dbName;
                }
                else
                {

                    indexPath = "MSSQL:/" + dbName;
                }

                NWSqlDatabase database = new NWSqlDatabase()
                {
                    Name = dbName,
                    Subspace = p.Value,
                    LoadingStatus = LoadStatus.New,
                    IndexPath = indexPath,
                    FileIndexPath = null
                };

                var shouldContinue = onFoundDatabase(database);
                // A callback that returns false stops the enumeration. The callback in
                // LoadNWDatabases always returns true.
                if (shouldContinue == false)
                    break;
            }
        }


        #endregion

        #region Database Files

        /// <summary>
        /// Task to Load all physical database file infromation for a given database on a given db instance.
        /// </summary>
        /// <param name="sqlDatabase">The database to load the file information from</param>
        /// <param name="client">The client to load the database information from</param>
        /// <param name="server">The server to load the database information from</param>
        internal Task LoadNWDatabaseFiles(NWServer server, NWClientResource client, NWSqlInstance sqlInstance, NWSqlDatabase sqlDatabase)
        {
            CancellationToken canceltoken = GetCancellationToken("cancelTokenLoadNWDatabaseFiles");
            return LoadDDDatabaseFiles(server, client, sqlInstance, sqlDatabase, canceltoken, true);
        }

        /// <summary>
        /// Task to Load the physical file information of the selected database version.
        /// </summary>
        public Task LoadDDDatabaseFiles(NWServer server, NWClientResource client, NWSqlInstance sqlInstance, NWSqlDatabase database, CancellationToken canceltoken, bool userInitiated=false)
        {
            LogStatusMessage("Loading PowerProtect DD System physical file information for SQL database {0} from {1}... You can continue working while the information loads.", database, server);
            // The status is set to Loading on the calling thread, before the task is queued.
            database.FileLoadingStatus = LoadStatus.Loading;

            Action task = () =>
            {
                // if we pass the subspace here (per save set) into idxbrowse_SI_initialize, then we will get an optimized connection to DD
                // otherwise we will get an out of memory error condition from the lockbox session.
                string subspace = database.Subspace;

                SqlNWDataManager.InitializeSIBrowserLibraryForThread((DDRInfo)server, client, subspace);


                List<BSMSQL_LfList> filesLocal = null;

                uint backupTime;
                string lFilesIndexPath;
                BuildLFilesIndexPath(database, out lFilesIndexPath, out backupTime);

                IntPtr error = NWInterop.idxbrowse_get_mssql_index_Lfile_list2(lFilesIndexPath, backupTime, out filesLocal);

                if (IntPtr.Zero != error)
                {
                    NwErrInfo err = Utilities.GetError(error);

                    // read the exception value on the tail
                    string errtext = err.Errstr;
                    // The last two characters of the error text are read as a decimal return code,
                    // so the text must end in two digits. For example, text ending in "26" is
                    // treated as object-not-found, and text ending in "69" as a null stream.
                    int n = Convert.ToInt32(errtext.Substring(errtext.Length - 2));
                    if (n == SqlNWDataManager.NSR_BSA_RC_OBJECT_NOT_FOUND)
                    {
                        // pretend like we found one since this is okay, I guess...
                        database.Files = new List<NWSqlDatabaseFile>();
                    }
                    else if (n == SqlNWDataManager.NSR_BSA_RC_NULL_STREAM)
                    {
                        MessageBox.Show(Resources.NoBackupVersionFound, Program.MessageBoxCaption, MessageBoxButtons.OK);
                    }
                    else
                    {
                        MessageBox.Show(err.Errstr, Program.MessageBoxCaption, MessageBoxButtons.OK);
                    }
                }

                // The fresh list comes first. Files already on the database are kept only when no
                // fresh entry has the same OSPath, so a reload updates existing paths and never
                // duplicates them.
                List<NWSqlDatabaseFile> tempFiles = filesLocal.Select(file => new NWSqlDatabaseFile { FileName = file.m_szLFileName, FileGroupName = file.m_szFileGroupName, OSPath = file.m_szOsPath, Size = file.m_nSize }).ToList();
                tempFiles.AddRange(database.Files.Where(f2 => tempFiles.All(f1 => f1.OSPath != f2.OSPath)));
                // The old list is cleared only after the merge above has read from it.
                database.Files.Clear();
                database.Files = tempFiles;
                database.FileLoadingStatus = LoadStatus.Loaded;

                // report
                LogStatusMessage("Finished loading {0} PowerProtect DD System physical databases files for {1} on {2}", database.Files.Count, database, server);
            };

            string descr = string.Format("LoadNWDatabaseFiles {0} {1} {2} {3}", server, client, sqlInstance, database);            
            if(userInitiated)
                return NWTask.StartUITask(task, descr, canceltoken);
            else
                return NWTask.StartBackgroundTask(task, descr, canceltoken);
        }

        private void BuildLFilesIndexPath(NWSqlDatabase database, out string lFilesIndexPath, out uint backupTime)
        {
            lFilesIndexPath = database.IndexPath;

            // determine which save time we're going to query, if nothing selected, we'll select the top one.
            if (null != database.SelectedSqlVersion)
            {
                // Convert.ToUInt32 throws OverflowException for a save time that is negative or
                // above uint.MaxValue.
                backupTime = Convert.ToUInt32(database.SelectedSqlVersion.RalsafenBackupTime);
            }
            else if (database.Versions.Count > 0)
            {
                backupTime = Convert.ToUInt32(database.Versions[0].RalsafenBackupTime);
            }
            else
            {
                backupTime = Convert.ToUInt32(NwTime.ConvertDateTimeToUnixTime(DateTime.Now.ToUniversalTime()));
            }

            // the lfilesIndexPath is essentially a "directory" path, so we need to add the proper "file"  name on it
            // mssql:/db/files.version.version+1
            lFilesIndexPath += BSMSQL_FILE_META;
            lFilesIndexPath += Convert.ToString(backupTime);
            lFilesIndexPath += '.';
            // backupTime is a uint, so backupTime + 1 wraps to 0 at uint.MaxValue.
            lFilesIndexPath += Convert.ToString(backupTime + 1);
        }
        #endregion

        #region Versions

        /// <summary>
        /// Task to Load all available versions for a given database backed up on a given instance.
        /// </summary>
        internal Task LoadNWDatabaseVersions(NWServer server, NWClientResource client, NWSqlInstance sqlInstance, NWSqlDatabase database, long lookup_time)
        {
            var token = GetCancellationToken("cancelTokenLoadNWDatabaseVersion");

            // capture the current version load status now on the main thread because it might have changed by the time 
            // we deal with it on the call back if we were to pass a reference to the actual database. =S
            LoadStatus saveStatus = database.VersionLoadingStatus;

            Action<NWSqlVersion> addVersion = (version) =>
            {
                database.AddDatabaseVersion(version);
                // notify listeners
                if (m_OnAddSqlDatabaseVersion != null)
                {
                    m_OnAddSqlDatabaseVersion(version);
                }
            };

            Action<NWSqlDatabase> startProcessing = (NWSqlDatabase db) =>
            {
                db.BeginAddVersions();
            };

            Action<NWSqlDatabase> endProcessing = (NWSqlDatabase db) =>
            {
                // Clean up/prep for sorting
                db.EndAddVersions();

                // On a normal finish the status becomes Loaded. A cancelled load restores the
                // status captured before the load began, so an aborted load does not mark versions
                // as loaded.
                if (!token.IsCancellationRequested)
                {
                    database.VersionLoadingStatus = LoadStatus.Loaded;
                }
                else
                {
                    database.VersionLoadingStatus = saveStatus;
                }
            };
            LibraryInit init;
            // Only the DD and ProtectPoint launch modes have a library initializer here. Any other
            // mode throws before a task is started.
            switch (Program.LaunchAppMode)
            {
                case AppMode.DD:
                case AppMode.ProtectPoint:
                    // The initializer captures the database so that every session it opens is
                    // scoped to that database's subspace.
                    init = CreateLibraryInit((DDRInfo)server, sqlInstance, database);
                    break;
                default:
                    throw new InvalidOperationException("unknown launch mode " + Program.LaunchAppMode);
            }

            return LoadNWDatabaseVersions(init, server, client, sqlInstance, database, lookup_time, token, true, startProcessing, endProcessing, addVersion);
        }

        public LibraryInit CreateLibraryInit(DDRInfo server, NWSqlInstance sqlInstance, NWSqlDatabase database)
        {
            LibraryInit init = (client) =>
            {
                string subspace = database.Subspace;
                return SqlNWDataManager.InitializeSIBrowserLibraryForThread(server, client, subspace);
            };
            return init;
        }

        /// <summary>
        /// This initializer opens sessions with no subspace, covering the whole index.
        /// </summary>
        public LibraryInit CreateLibraryInit(DDRInfo server)
        {
            LibraryInit init = (client) =>
            {
                string subspace = null;
                return SqlNWDataManager.InitializeSIBrowserLibraryForThread(server, client, subspace);
            };
            return init;
        }

        internal Task GetLatestVersion(CancellationToken cancelToken, LibraryInit init, NWClientResource client, NWSqlDatabase db, Action<NWSqlVersion> onVersionFound)
        {
            Action task = () =>
            {

                // Wrap the method to a callback that avoids unsafe methods
                NWInterop.MSSQL_VERSION_CALLBACK versionFound =
                    (long savetime, string level, string ssName, string ssDesc, long expiryTime) =>
                    {
                        BackupLevel backupLevel = Utilities.ConvertToBackupLevel(level);
                        NWSqlVersion version = new NWSqlVersion(ssName, ssDesc, backupLevel, savetime, expiryTime);

                        // notify listeners
                        onVersionFound(version);

                        // Cancellation is checked after the version has already been passed to the
                        // listener, so the version that was current when cancel arrived is still
                        // reported.
                        cancelToken.ThrowIfCancellationRequested();
                    };

                // The browse library is initialized on the thread that runs the query. A failure
                // is shown to the user and ends the task without querying.
                IntPtr error = init(client);
                if (Utilities.DispError(error))
                {
                    return;
                }

                // Querying from DateTime.MaxValue with a page of 1 returns only the newest
                // version.
                DateTime dtMax = DateTime.MaxValue;
                long queryTime = NwTime.ConvertDateTimeToUnixTime(dtMax.ToUniversalTime());
                error = NWInterop.idxbrowse_get_entry_versions_for_mssql(db.IndexPath, versionFound, queryTime, 1);
                Utilities.DispError(error);

                return;
            };

            // Run the task in the background so we don't "hang" the UI while this gets all the version information
            string descr = string.Format("GetLatestVersion {0} {1}", client, db);
            return NWTask.StartUITask(task, descr, cancelToken);
        }

        internal Task GetLastFullBackup(CancellationToken cancelToken, LibraryInit init, NWClientResource client, NWSqlDatabase db, long startTime, Action<NWSqlVersion> onVersionFound)
        {
            Action task = () =>
            {
                // The loop below stops when the callback sees a Full backup, when a query fails,
                // or when a pass returns fewer entries than the page holds. Each pass re-queries
                // from startTime with a larger page.
                bool foundFull = false;
                int pageSize = 0;
                int entries = 0;

                // Wrap the method to a callback that avoids unsafe methods
                NWInterop.MSSQL_VERSION_CALLBACK versionFound =
                    (long savetime, string level, string ssName, string ssDesc, long expiryTime) =>
                    {
                        BackupLevel backupLevel = Utilities.ConvertToBackupLevel(level);
                        NWSqlVersion version = new NWSqlVersion(ssName, ssDesc, backupLevel, savetime, expiryTime);

                        entries++;
                        if (backupLevel == BackupLevel.Full)
                        {
                            foundFull = true;

                            // notify listeners.. make sure to pass the database in right away so that we can update UI element association properly...
                            onVersionFound(version);
                        }

                        // Throwing from inside the native callback is the only way a cancel
                        // request takes effect during the query.
                        cancelToken.ThrowIfCancellationRequested();
                    };

                IntPtr error = init(client);
                if (Utilities.DispError(error))
                {
                    return;
                }

                // PAGE_KLUDGE: We are artificially limited by the Ralsafen protocol to 3280 entries at a time because they pre-allocate the datastruct for it. =S
                // 0x7FFF is the maximum df_datasize for a client to send to the server, so they designed in such a way as to limit themselves from growing the dataset
                // beyond the maximum size if sent from client to the server.
                // For the long term, we might consider block processing on the LD_PARTIAL block instead, since the updated code supports having a very large number of entries. (I think..)
                // we can kludge this for now by using a "work around" that allows us to basically page through the data manually one block at a time.
                while (!foundFull)
                {
                    // keep expanding 1 "network block" at a time until we find the first full backup.
                    pageSize += Utilities.GetQueryPageSize();
                    entries = 0;

                    error = NWInterop.idxbrowse_get_entry_versions_for_mssql(db.IndexPath, versionFound, startTime, pageSize);
                    if (Utilities.DispError(error) || entries < pageSize)
                        break;
                }

                return;
            };

            // Run the task in the background so we don't "hang" the UI while this gets all the version information
            string descr = string.Format("GetLastFullBackup {0} {1}", client, db);
            return NWTask.StartUITask(task, descr, cancelToken);
        }


        private Task LoadNWDatabaseVersions(LibraryInit init,
                                            NWServer server,
                                            NWClientResource client,
                                            NWSqlInstance sqlInstance,
                                            NWSqlDatabase database,
                                            long lookup_time,
                                            CancellationToken canceltoken,
                                            bool userInitiated = false,
                                            Action<NWSqlDatabase> onBeginProcessingDB = null,
                                            Action<NWSqlDatabase> onEndProcessingDB = null,
                                            Action<NWSqlVersion> onFoundVersion = null)
        {
            LogStatusMessage("Loading available versions for {0} starting {1}... You can continue working while the information loads.", database, lookup_time);

            database.VersionLoadingStatus = LoadStatus.Loading;
            int count = 0;

            // Exceptions from building a version or from the listener are swallowed. One bad entry
            // then does not abort the native enumeration that is calling back. Note that count is
            // incremented before any failure can occur.
            NWInterop.MSSQL_VERSION_CALLBACK AddVersionInfo = (long savetime, string backup_level, string ssName, string ssDesc, long expiryTime) =>
            {
                try
                {
                    count++;
                    NWSqlVersion version = new NWSqlVersion(ssName, ssDesc, Utilities.ConvertToBackupLevel(backup_level), savetime, expiryTime);

                    // notify listeners
                    if (onFoundVersion != null)
                    {
                        onFoundVersion(version);
                    }
                }
                catch (Exception)
                {
                }
            };

            Action task = () =>
            {
                try
                {
                    IntPtr error = init(client);
                    if (Utilities.DispError(error))
                    {
                        return;
                    }

                    // We have to spin up the database first
                    if (onBeginProcessingDB != null)
                    {
                        onBeginProcessingDB(database);
                    }

                    IntPtr addVersionInfoPtr = IntPtr.Zero;

                    // PAGE_KLUDGE: We are artificially limited by the Ralsafen protocol to 3280 entries at a time because they pre-allocate the datastruct for it. =S
                    // 0x7FFF is the maximum df_datasize for a client to send to the server, so they designed in such a way as to limit themselves from growing the dataset
                    // beyond the maximum size if sent from client to the server.
                    // For the long term, we might consider block processing on the LD_PARTIAL block instead, since the updated code supports having a very large number of entries. (I think..)
                    // we can kludge this for now by using a "work around" that allows us to basically page through the data manually one block at a time.
                    int pageSize = Utilities.GetQueryPageSize();
                    addVersionInfoPtr = NWInterop.idxbrowse_get_entry_versions_for_mssql(database.IndexPath, AddVersionInfo, lookup_time, pageSize);
                    Utilities.DispError(addVersionInfoPtr);

                    // Cancellation is checked only after the native query returns. The native call
                    // itself is not interrupted by the token.
                    canceltoken.ThrowIfCancellationRequested();

                    // report
                    LogStatusMessage("Finished loading {0} available versions for {1}", count, database);

                    return;
                }
                finally
                {
                    if (onEndProcessingDB != null)
                    {
                        onEndProcessingDB(database);
                    }
                }
            };

            string descr = string.Format("LoadNWDatabaseVersions {0} {1} {2} {3}", server, client, sqlInstance, database);

            // Run the task in the background so we don't "hang" the UI while this gets all the version information
            if (userInitiated)
                return NWTask.StartUITask(task, descr, canceltoken);
            else
                return NWTask.StartBackgroundTask(task, descr, canceltoken);
        }
        #endregion

        #endregion
        #endregion
        #endregion

        #region Events
        #region Servers

        /// <summary>
        /// Notify listeners that we have added a server.  Notify listeners that we added everything in our persistent storage
        /// </summary>
        /// <param name="action">The action to invoke the notification on</param>
        public void OnAddServer(Action<NWServer> action)
        {
            m_OnAddServer -= action;
            m_OnAddServer += action;
            if (action != null)
            {
                foreach (NWServer server in PersistentStorage.Servers)
                {
                    action(server);
                }
            }
        }

        /// <summary>
        /// Add a server to the return list when it is discovered
        /// </summary>
        public void AddServer(NWServer server)
        {
            PersistentStorage.Servers.Add(server);
            if (m_OnAddServer != null)
            {
                m_OnAddServer(server);
            }
        }
        #endregion

        #region Client Resources

        /// <summary>
        /// Notify listeners that we have added a client resource.  Notify listeners that we added everything in our persistent storage
        /// </summary>
        /// <param name="action">The action to invoke the notification on</param>
        public void OnAddClientResource(Action<NWClientResource> action)
        {
            m_OnAddClientResource -= action;
            m_OnAddClientResource += action;
            if (action != null)
            {
                foreach (NWServer server in PersistentStorage.Servers)
                {
                    if (server != null)
                    {
                        foreach (NWClientResource client in server.ClientResources)
                        {
                            if (client != null)
                            {
                                action(client);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Sql Instances

        /// <summary>
        /// Notify listeners that we have added a sql instance.  Notify listeners that we added everything in our persistent storage
        /// </summary>
        /// <param name="action">The action to invoke the notification on</param>
        public void OnAddSqlInstance(Action<NWSqlInstance> action)
        {
            m_OnAddSqlInstance -= action;
            m_OnAddSqlInstance += action;

            if (action != null)
            {
                foreach (NWServer server in PersistentStorage.Servers)
                {
                    if (server != null)
                    {
                        foreach (NWClientResource client in server.ClientResources)
                        {
                            if (client != null)
                            {
                                foreach (NWSqlInstance instance in client.SqlInstances)
                                {
                                    action(instance);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Sql Databases

        /// <summary>
        /// Notify listeners that we have added a sql database.  Notify listeners that we added everything in our persistent storage
        /// </summary>
        /// <param name="action">The action to invoke the notification on</param>
        public void OnAddSqlDatabase(Action<NWSqlDatabase> action)
        {
            m_OnAddSqlDatabase -= action;
            m_OnAddSqlDatabase += action;

            if (action != null)
            {
                foreach (NWServer server in PersistentStorage.Servers)
                {
                    foreach (NWClientResource client in server.ClientResources)
                    {
                        foreach (NWSqlInstance instance in client.SqlInstances)
                        {
                            foreach (NWSqlDatabase database in instance.SqlDatabases)
                            {
                                action(database);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Sql Versions

        /// <summary>
        /// Notify listeners that we have added a sql backup version.  Notify listeners that we added everything in our persistent storage
        /// </summary>
        /// <param name="action">The action to invoke the notification on</param>
        public void OnAddSqlDatabaseVersion(Action<NWSqlVersion> action)
        {
            m_OnAddSqlDatabaseVersion -= action;
            m_OnAddSqlDatabaseVersion += action;
            if (action != null)
            {
                foreach (NWServer server in PersistentStorage.Servers)
                {
                    foreach (NWClientResource client in server.ClientResources)
                    {
                        foreach (NWSqlInstance instance in client.SqlInstances)
                        {
                            foreach (NWSqlDatabase database in instance.SqlDatabases)
                            {
                                foreach (NWSqlVersion version in database.Versions)
                                {
                                    action(version);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Cache Helpers
        #region Cached List
        /// <summary>
        /// Validates the persistent storage and automatically updates listeners when an update occurs
        /// </summary>
        /// <param name="storage">The Persistent storage</param>
        private Task ValidatePersistentStorage(UIPersistentStorage storage)
        {
            Action task = () =>
            {
                if (storage != null)
                {
                    // Validation fans out one task per server and blocks until all of them finish.
                    // Each level below repeats this fan-out for its own children, down to the
                    // databases.
                    List<Task> TaskList = new List<Task>();

                    foreach (NWServer server in storage.Servers)
                    {
                        TaskList.Add(ValidateNWServer(server));
                    }

                    //wait for all the validation to complete (allow the tasks to return exceptions)
                    Task.WaitAll(TaskList.ToArray());
                }
            };
            // This runs on the default scheduler, not on NWTask, so validation tasks are not
            // affected by NWTask.Reset.
            return Task.Factory.StartNew(task);
        }

        /// <summary>
        /// Validates the Server List and automatically updates listeners when an update occurs
        /// </summary>
        /// <param name="server">The server</param>
        private Task ValidateNWServer(NWServer server)
        {
            Action task = () =>
            {
                if (server != null)
                {
                    List<Task> TaskList = new List<Task>();

                    foreach (NWClientResource clientResource in server.ClientResources)
                    {
                        TaskList.Add(ValidateNWClientResource(server, clientResource));
                    }

                    //wait for all the validation to complete (allow the tasks to return exceptions)
                    Task.WaitAll(TaskList.ToArray());
                }
            };
            return Task.Factory.StartNew(task);
        }

        /// <summary>
        /// Validates the Client List and automatically updates listeners when an update occurs
        /// </summary>
        /// <param name="client">The client</param>
        private Task ValidateNWClientResource(NWServer server, NWClientResource client)
        {
            Action task = () =>
            {
                if (client != null)
                {
                    List<Task> TaskList = new List<Task>();

                    foreach (NWSqlInstance instance in client.SqlInstances)
                    {
                        TaskList.Add(ValidateNWSqlInstance(server, client, instance));
                    }

                    //wait for all the validation to complete (allow the tasks to return exceptions)
                    Task.WaitAll(TaskList.ToArray());
                }
            };
            return Task.Factory.StartNew(task);
        }

        /// <summary>
        /// Validates the Instance List and automatically updates listeners when an update occurs
        /// </summary>
        /// <param name="instance">The instance</param>
        private Task ValidateNWSqlInstance(NWServer server, NWClientResource client, NWSqlInstance instance)
        {
            Action task = () =>
            {
                if (instance != null)
                {
                    List<Task> TaskList = new List<Task>();

                    foreach (NWSqlDatabase db in instance.SqlDatabases)
                    {
                        TaskList.Add(ValidateNWSqlDatabase(server, client, instance, db));
                    }

                    //wait for all the validation to complete (allow the tasks to return exceptions)
                    Task.WaitAll(TaskList.ToArray());
                }
            };
            return Task.Factory.StartNew(task);
        }

        /// <summary>
        /// Validates the Database List and automatically updates listeners when an update occurs
        /// </summary>
        /// <param name="db">The database</param>
        private Task ValidateNWSqlDatabase(NWServer server, NWClientResource client, NWSqlInstance instance, NWSqlDatabase db)
        {
            Action task = () =>
            {
                if (db != null)
                {
                    //sort the list of versions by date
                    IOrderedEnumerable<NWSqlVersion> sortedVersions = db.Versions.OrderByDescending(x => x.RalsafenBackupTime);

                    NWSqlVersion lastVersion = sortedVersions.LastOrDefault();
                    long minDate = (lastVersion != null) ? lastVersion.RalsafenBackupTime : 0;

                    // verify the end date we're going to search against
                    NWSqlVersion firstVersion = sortedVersions.FirstOrDefault();
                    long maxDate = (firstVersion != null) ? firstVersion.RalsafenBackupTime : 0;

                    bool foundDB = false;
                    // handler to add the db if it doesn't already exist
                    Action<NWSqlDatabase> startProcessing = (database) =>
                    {
                        // This is set inside the begin callback, which runs only after the browse
                        // library has initialized for the client.
                        foundDB = true;
                        database.BeginAddVersions();
                    };
                    // Handler to normalize the new data after it gets added
                    Action<NWSqlDatabase> endProcessing = (database) =>
                    {
                        // Clean up/prep for sorting
                        database.EndAddVersions();
                    };
                    Action<NWSqlVersion> onVersionFound = (version) =>
                    {
                        if (version.RalsafenBackupTime >= minDate) // don't add duplicates.
                        {
                            db.AddDatabaseVersion(version);
                        }

                        // update this so we can keep sucking up previous backup history
                        maxDate = (version.RalsafenBackupTime < maxDate) ? version.RalsafenBackupTime : maxDate;
                    };

                    LibraryInit init;
                    switch (Program.LaunchAppMode)
                    {
                        case AppMode.DD:
                        case AppMode.ProtectPoint:
                            init = CreateLibraryInit((DDRInfo)server, instance, db);
                            break;
                        default:
                            throw new InvalidOperationException("Unexpected app mode " + Program.LaunchAppMode);
                    }

                    // only when versions have already been loaded
                    if (maxDate > 0)
                    {
                        // Each pass waits for its query before the loop condition reads maxDate.
                        // The loop stops once the oldest time returned is at or below the oldest
                        // cached time, or when a pass does not lower maxDate. For example, with
                        // cached times 500 to 900, the passes continue until some callback reports
                        // a time of 500 or less.
                        long prevMax;
                        do
                        {
                            prevMax = maxDate;
                            // CancellationToken.None is passed because cache validation is not
                            // user initiated and must not be cut short by user load tokens.
                            Task task2 = LoadNWDatabaseVersions(init, server, client, instance, db, maxDate, CancellationToken.None, false, startProcessing, endProcessing, onVersionFound);
                            task2.Wait();
                        } while (maxDate > minDate && maxDate < prevMax);

                        // Delete the Db if it we didn't find any versions for it! 
                        if (foundDB == false)
                        {
                            instance.RemoveDatabase(db);
                        }
                        db.LoadingStatus = LoadStatus.Loaded;
                    }
                }
            };

            string descr = string.Format("ValidateNWSqlDatabase {0} {1} {2} {3}", server, client, instance, db);
            // Cache validation is never user initiated, so it runs in the background with no
            // cancellation token.
            return NWTask.StartBackgroundTask(task, descr, CancellationToken.None); // not user initiated so fixed token
        }
        #endregion

        /// <summary>
        /// This method cancels the outstanding caching processes with our best effort.
        /// </summary>
        public void Reset()
        {
            Action<CancellationTokenSource> compensate = (token) =>
            {
                if (token != null)
                {
                    token.Cancel(true);
                }
            };

            NWTask.Reset();
            lock (_CancellationTokenSources)
            {
                // ForAll runs the cancellations on worker threads, while this thread keeps holding
                // the lock until all of them have finished.
                _CancellationTokenSources.Values.AsParallel().ForAll(compensate);
                _CancellationTokenSources.Clear();
            }

            PersistentStorage.Reset();
        }

        #endregion

        #region Error Handling

        /// <summary>
        /// Returns true when the pointer describes an error, after showing it to the user. A
        /// missing-lockbox error also cancels all loads and clears the cache before the message
        /// appears.
        /// </summary>
        public bool DataManagerVerifyError(IntPtr error)
        {
            bool bDispError = false;
            NwErrInfo er = Utilities.GetError(error);
            if (er != null)
            {
                if (er != null && er.Errstr.StartsWith("Lockbox does not exist in the directory", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Reset cancels every outstanding token and clears cached data, so every load
                    // in flight stops as well.
                    Reset();
                }
                MessageBox.Show(er.Errstr, Program.MessageBoxCaption, MessageBoxButtons.OK);
                bDispError = true;
            }
            return bDispError;
        }
         #endregion
        #region Static/Cloud tiering routines

        public bool IsCloudTiered(DDRInfo dataDomain, NWClientResource client, NWSqlInstance instance, NWSqlDatabase db, long saveTime)
        {
            bool cloudTiered = false;
            IntPtr error = IntPtr.Zero;
            // Missing arguments, or a zero save time, make this return false without touching the
            // browse library.
            if (dataDomain == null || client == null || instance == null || db == null || saveTime == 0)
                return cloudTiered;
            else
            {
                LibraryInit init = this.CreateLibraryInit(dataDomain, instance, db);
                error = init(client);

                // If initialization fails, the error is shown and the result is false.
                if (Utilities.DispError(error))
                    return cloudTiered;
                error = NWInteropInternal.idxbrowse_is_cloud_tiered(saveTime, ref cloudTiered);

                NwErrInfo er = Utilities.GetError(error);
                return cloudTiered;
            }
        }

        #endregion

        #region Snapshot (ProtectPoint) browse

        /// <summary>
        /// Lists the clients with SQL backups on the data domain, the way LoadDDClientResources does.
        /// </summary>
        internal Task LoadPPClients(DDRInfo dataDomain, CancellationToken cancelToken)
        {
            return LoadDDClientResources(client => InitializeSIBrowserLibraryForThread(dataDomain, client, "."), dataDomain, cancelToken, NSRFXAPP_MSSQL, true);
        }

        /// <summary>
        /// Loads the client's backed up instances and stages them again, so that a caller's own
        /// Begin/EndAddSqlInstances around this call keeps them.
        /// </summary>
        internal void GetMSSQLInstances(CancellationToken cancelToken, DDRInfo dataDomain, NWClientResource client, bool isAAG)
        {
            LoadNWInstances(dataDomain, client, cancelToken).Wait();
            foreach (NWSqlInstance instance in client.SqlInstances.ToList())
                client.AddSqlInstance(instance);
        }

        /// <summary>
        /// Loads the streamed versions of the database backed up up to the end of the range.
        /// </summary>
        internal Task LoadVDIVersions(CancellationToken cancelToken, DDRInfo dataDomain, NWClientResource client, NWSqlInstance instance, NWSqlDatabase database, DateTime from, DateTime to)
        {
            return LoadNWDatabaseVersions(dataDomain, client, instance, database, NwTime.ConvertDateTimeToUnixTime(to.ToUniversalTime()));
        }

        #endregion
    }
}
