/*
 * Drives a version-browser dialog for restoring SQL Server backups. Each public method reads the
 * current selections from the PPVersionBrowser, runs any loading as a Task, and writes the results
 * back to the browser's properties on the UI synchronization context. The flow runs from storage
 * target to client list, then to backup records for the client in a date window. Those records are
 * turned into instance, database and version objects, and the view is then narrowed to one
 * instance and one database. Each step reads selections that the results of the previous step let
 * the user make. The continuations use OnlyOnRanToCompletion, so a failed or canceled load leaves
 * the browser's previous lists in place.
 */
using System;
using System.Threading.Tasks;
using NWSSMSAddinApp.Common;
using NWSSMSAddinApp.Common.BusinessLogic;
using System.Collections.Generic;
using NWSSMSAddinApp.Common.Model;
using System.Linq;
using SQLUtilNS;
using System.Windows.Forms;
using NWSSMSAddinApp.ProtectPoint.UI;
using System.Threading;
using NWSSMSAddinApp.ProtectPoint.MSAgentAdmin;
using System.Windows.Forms.VisualStyles;
using RENRILIO.RalsaFen.MarshalUtility.HelperClasses;
using System.Data.SqlClient;
using NWSSMSAddinApp.Properties;

namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    class PPVersionBrowserController
    {
        /// <summary>
        /// Marker index name that the AAG lookup result is compared against; when it is returned,
        /// the preferred name is just the short client name with no instance part.
        /// </summary>
        private const string AAG_DEFAULT_INDEX = "_d3defaultinstance#AAG@3index$";
        public UI.PPVersionBrowser VersionBrowser
        {
            get;
            private set;
        }

        /// <summary>
        /// The browser is the only state kept: every method reads its current selections and pushes
        /// results back to it.
        /// </summary>
        public PPVersionBrowserController(UI.PPVersionBrowser versionBrowser)
        {
            this.VersionBrowser = versionBrowser;
            
        }

        /// <summary>
        /// Every path returns a Task so callers can chain them the same way; the placeholder tasks
        /// finish at once, or come back canceled if the token is already canceled.
        /// </summary>
        public Task LoadFiles(SqlNWDataManager dataManager, NWSqlInstance instance, NWSqlDatabase database, CancellationToken cancelToken)
        {
            // nothing more to do.
            if (VersionBrowser.UsageModel != UsageModel.Hybrid)
            {
                return Task.Factory.StartNew(() => { }, cancelToken);
            }

            // no need to load files now because no recover is needed.
            if (null != database.SelectedSqlVersion
                && BackupLevel.Full == database.SelectedSqlVersion.BackupLevel)
            {
                return Task.Factory.StartNew(() => { }, cancelToken);
            }

            NWClientResource client = VersionBrowser.SelectedClient;
            DDRInfo dataDomain = VersionBrowser.SelectedDataDomain;
            DateTime browseEnd = VersionBrowser.BrowseDate;
            DateTime browseStart = browseEnd.AddDays(-VersionBrowser.DaysOfBackupHistory);

            // Only reached in Hybrid mode when no version is selected or the selected one is not
            // Full.
            return dataManager.LoadDDDatabaseFiles(dataDomain, client, instance, database, cancelToken, true);
        }

        /// <summary>
        /// Writes the storage target details into the label synchronously, so this must be called
        /// on the UI thread. The client list is replaced only after LoadPPClients completes, and it
        /// is read back from dataDomain.ClientResources on the UI context.
        /// </summary>
        public Task ReloadClientList(SqlNWDataManager dataManager, Label lblDDServer, CancellationToken cancelToken)
        {
            DDRInfo dataDomain = VersionBrowser.SelectedDataDomain;

            lblDDServer.Text = string.Format(
                Resources.DDServerFormat,
                dataDomain.IP,
                dataDomain.STORAGE_UNIT,
                dataDomain.USER_NAME);

            return dataManager
                .LoadPPClients(dataDomain, cancelToken)
                .ContinueWith(
                    prev => { VersionBrowser.Clients = dataDomain.ClientResources; },
                    cancelToken,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// This is a three-stage chain: list backup records, build the instance/database/version
        /// model on the default scheduler, then assign VersionBrowser.Instances on the UI context.
        /// If a stage faults or is canceled, the OnlyOnRanToCompletion continuations after it are
        /// canceled and the browser keeps its old instances.
        /// </summary>
        public Task ReloadVersions(SqlNWDataManager dataManager, CancellationToken cancelToken)
        {
            // Selections are read here on the calling thread and captured by the lambdas, so later
            // changes in the browser do not affect this load.
            NWClientResource selectedClient = VersionBrowser.SelectedClient;
            DDRInfo dataDomain = VersionBrowser.SelectedDataDomain;

            DateTime browseEnd = VersionBrowser.BrowseDate;
            // The window ends at BrowseDate and starts DaysOfBackupHistory days earlier, e.g. 7
            // days of history gives the 7 days ending at BrowseDate.
            DateTime browseStart = browseEnd.AddDays(-VersionBrowser.DaysOfBackupHistory);

            Task<List<BackupRecord>> task1 = Task.Factory.StartNew(() =>
            {
                BackupRecordAccumulator accumulator = new BackupRecordAccumulator();
                MSAgentAdminProcess adminTool = new MSAgentAdminProcess();

                adminTool.ListByTimeRange(selectedClient.Name, dataDomain, browseStart, browseEnd, accumulator);

                // In VM mode an empty time window triggers a Yes/No prompt. On Yes, the records
                // come from a fresh accumulator filled by a count-limited query for 1 record
                // ending at browseEnd.
                if (Program.LaunchAppMode == AppMode.VM &&
                    accumulator.GetBackupRecords().Count <= 0)
                {
                    DialogResult dr = MessageBox.Show(this.VersionBrowser, Resources.LoadLatestVersionQuestion,
                        Program.MessageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                    {
                        accumulator = new BackupRecordAccumulator();
                        adminTool.ListByRecordCount(selectedClient.Name, dataDomain, browseEnd, 1, accumulator);
                    }
                }

                return accumulator.GetBackupRecords();
            }, cancelToken);

            return task1
                .ContinueWith(t =>
                    {
                        Dictionary <string, NWSqlInstance> instanceMap = new Dictionary<string, NWSqlInstance>();
                        Dictionary<string, NWSqlDatabase> databaseMap = new Dictionary<string, NWSqlDatabase>();

                        Dictionary<string, string> dirDbMapping = new Dictionary<string, string>();

                        // AAG mode for the whole list is decided from the first database record
                        // only; an empty list leaves it false when it is passed to
                        // GetMSSQLInstances.
                        bool isAAg = false;
                        BackupRecord tmpAAGRecord = t.Result.Where(BackupRecord.IsDatabaseRecord).ElementAtOrDefault(0);
                        if (tmpAAGRecord != null)
                        {
                            isAAg = tmpAAGRecord.IsVMDirectAAGRecord();
                        }

                        // The Begin/End pair brackets the instance refresh on the client;
                        // tmpSQLInstances is read afterwards and used only for subspace lookups.
                        selectedClient.BeginAddSqlInstances();
                        dataManager.GetMSSQLInstances(cancelToken, dataDomain, selectedClient, isAAg);
                        selectedClient.EndAddSqlInstances();

                        List<NWSqlInstance> tmpSQLInstances = selectedClient.SqlInstances;


                        foreach (BackupRecord record in t.Result.Where(BackupRecord.IsDatabaseRecord))
                        {
                            // instanceName stays empty unless this record creates a new instance;
                            // later records of the same instance rebuild it below from
                            // preferredName or Name.
                            string instanceName = string.Empty;
                            NWSqlInstance instance;

                            if (!instanceMap.TryGetValue(record.InstanceName, out instance))
                            {
                                instance = new NWSqlInstance { Name = record.InstanceName };
                                instanceMap.Add(record.InstanceName, instance);

                                instanceName = instance.Name;
                                // for AAG ...
                                if (record.IsVMDirectAAGRecord())
                                {
                                    // preferredName is computed once per instance through the
                                    // native index lookup; on an error or an empty result it stays
                                    // unset and the raw instance name is kept.
                                    if (string.IsNullOrEmpty(instance.preferredName))
                                    {
                                        string libPath = DDBMAUtil.GetLBLibPath();
                                        string lockboxDir = DDBMAUtil.GetLBPath();

                                        string indexName;

                                        IntPtr pError = NWInterop.idxbrowse_get_instance_name_for_aag(instance.Name,
                                                selectedClient.Name,
                                                libPath, lockboxDir, dataDomain.IP, dataDomain.STORAGE_UNIT, dataDomain.USER_NAME,
                                                out indexName);

                                        if (pError != IntPtr.Zero)
                                        {
                                            NwErrInfo err = Common.BusinessLogic.Utilities.GetError(pError);
                                            // we will use instance name instead.
                                        }
                                        else if (!string.IsNullOrEmpty(indexName))
                                        {
                                            // Example: client "node1.domain" gives "NODE1". The
                                            // default marker yields "NODE1", and any other index
                                            // "X" yields "NODE1\X".
                                            string clientToAppend = selectedClient.Name.Split('.')[0].ToUpper();

                                            if (indexName.Equals(AAG_DEFAULT_INDEX))
                                            {
                                                instance.preferredName = clientToAppend;
                                            }
                                            else
                                            {
                                                instance.preferredName = clientToAppend + @"\" + indexName;
                                            }


                                            instanceName = instance.preferredName;

                                        }
                                    }
                                    else
                                    {
                                        instanceName = instance.preferredName;
                                    }

                                }

                                // Builds the index path prefix once per displayed name.
                                // "HOST\INST" (not a virtual server) gives "MSSQL$INST:/", while a
                                // name without a backslash, or a virtual server name, gives
                                // "MSSQL:/".
                                int index = instanceName.IndexOf('\\');

                                if (index >= 0 && !SQLUtil.IsSQLVirtualServerInstance(instanceName))
                                {
                                    if (!dirDbMapping.ContainsKey(instanceName))
                                        dirDbMapping.Add(instanceName, "MSSQL$" + instanceName.Substring(index + 1) + @":/");
                                }
                                else
                                {
                                    if (!dirDbMapping.ContainsKey(instanceName))
                                        dirDbMapping.Add(instanceName, "MSSQL:/");
                                }
                            }

                            // Runs for every record, not only the first one of an instance, so
                            // each replica seen is passed to AddSecondaryName.
                            if (record.IsVMDirectAAGRecord() &&
                                !string.IsNullOrEmpty(record.SecondaryInstanceName))
                            {
                                // save secondary name for AAG
                                instance.AddSecondaryName(record.SecondaryInstanceName);
                            }

                            if (string.IsNullOrEmpty(instanceName))
                            {
                                if (string.IsNullOrEmpty(instance.preferredName))
                                {
                                    instanceName = instance.Name;
                                }
                                else
                                {
                                    instanceName = instance.preferredName;
                                }
                            }

                            NWSqlDatabase database;

                            // Databases are keyed by raw instance name plus database name, so
                            // several records for one database add versions to a single
                            // NWSqlDatabase, whose Files come from the first such record only.
                            if (!databaseMap.TryGetValue(record.InstanceName + record.DatabaseName, out database))
                            {
                                // AAG is decided here per record from AGName, unlike the list-wide
                                // flag above.
                                bool isAag = !string.IsNullOrEmpty(record.AGName);
                                string subspace = GetSubSpaceName(tmpSQLInstances, instance, record.DatabaseName, selectedClient.Name.Split('.')[0].ToUpper(),isAag);
                                // IndexPath joins the dirDbMapping prefix and the database name,
                                // e.g. "MSSQL$INST:/" and "sales" give "MSSQL$INST:/sales". The
                                // lookup needs instanceName to have been registered when the
                                // instance was first seen.
                                database = new NWSqlDatabase
                                {
                                    Subspace = subspace,
                                    IndexPath = dirDbMapping[instanceName] + record.DatabaseName,
                                    Name = record.DatabaseName,
                                    Files = record.CreateFiles().ToList()
                                };

                                databaseMap.Add(record.InstanceName + record.DatabaseName, database);
                                instance.SqlDatabases.Add(database);
                            }


                            // Each record yields one Full-level version at record.Time. For AAG
                            // records with a secondary, the replica name goes into the second
                            // argument so it stays attached to that version.
                            NWSqlVersion version = null;
                            if (record.IsVMDirectAAGRecord() &&
                                !string.IsNullOrEmpty(record.SecondaryInstanceName))
                            {
                                // save replica info in SQLVersion
                                version = new NWSqlVersion(
                                    string.Empty,
                                    record.SecondaryInstanceName,
                                    BackupLevel.Full,
                                    record.Time,
                                    Int32.MaxValue);
                            }
                            else
                            {
                                version = new NWSqlVersion(
                                    string.Empty,
                                    string.Empty,
                                    BackupLevel.Full,
                                    record.Time,
                                    Int32.MaxValue);
                            }

                            database.Versions.Add(version);
                        }

                        // One entry per distinct record.InstanceName, in dictionary enumeration
                        // order; no sorting is done here.
                        return instanceMap.Values.ToList();
                    }, cancelToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default)
            .ContinueWith(t => { VersionBrowser.Instances = t.Result; },
            cancelToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Versions are shown only when exactly one database is selected; zero or several clear the
        /// list and return a no-op task.
        /// </summary>
        public Task UpdateDisplayedVersions(SqlNWDataManager dataManager, CancellationToken cancelToken)
        {
            List<NWSqlDatabase> selectedDatabases = VersionBrowser.SelectedDatabases;

            if (selectedDatabases.Count != 1)
            {
                VersionBrowser.Versions = new List<NWSqlVersion>();

                return Task.Factory.StartNew(() => { }, cancelToken);
            }

            NWSqlInstance instance = VersionBrowser.SelectedInstance;
            NWSqlDatabase selectedDatabase = selectedDatabases.Single();

            Task loadTask;

            switch (VersionBrowser.UsageModel)
            {
                case UsageModel.Hybrid:
                    NWClientResource client = VersionBrowser.SelectedClient;
                    DDRInfo dataDomain = VersionBrowser.SelectedDataDomain;

                    DateTime browseEnd = VersionBrowser.BrowseDate;
                    DateTime browseStart = browseEnd.AddDays(-VersionBrowser.DaysOfBackupHistory);

                    // Hybrid mode needs at least one version already on the database, since Min
                    // throws on an empty sequence; databases built by ReloadVersions always have
                    // one. The range from the oldest known version to browseEnd is then loaded.
                    DateTime earliestDate = selectedDatabase.Versions.Min(v => v.BackupTime);

                    loadTask = dataManager.LoadVDIVersions(cancelToken, dataDomain, client, instance, selectedDatabase, earliestDate, browseEnd);

                    break;
                case UsageModel.Simple:
                    loadTask = Task.Factory.StartNew(() => { }, cancelToken);
                    break;
                default:
                    // Any other UsageModel throws here synchronously, before any task is returned.
                    throw new InvalidOperationException("Unexpected usage model: " + VersionBrowser.UsageModel);
            }
            // Runs on the UI context: it warns when nothing was found, then sorts newest first and
            // stores the same list on both the database and the browser.
            return loadTask.ContinueWith(p => {

                if (selectedDatabase.Versions.Count == 0)
                {
                    DialogResult dr = MessageBox.Show(this.VersionBrowser, Resources.NoVersionsError,
                        Program.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                VersionBrowser.Versions = selectedDatabase.Versions = selectedDatabase.Versions.OrderByDescending(version => version.BackupTime).ToList();
                }, cancelToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }
        
        /// <summary>
        /// Label and database list are updated synchronously on the calling thread; the returned
        /// task does no work and only lets callers chain this like the other methods.
        /// </summary>
        public Task UpdateDisplayedDatabases(Label lblSQLInstance, CancellationToken cancelToken, bool showSystemDatabases = true)
        {
            NWSqlInstance instance = VersionBrowser.SelectedInstance;
            lblSQLInstance.Text = instance.Name;

            // master, msdb and model are hidden only when showSystemDatabases is false in VM mode.
            // The comparison ignores case, so "MASTER" is filtered too. In all other cases the
            // instance's own list is shown as is.
            if (!showSystemDatabases && Program.LaunchAppMode == AppMode.VM)
            {
                List<NWSqlDatabase> dbNoSystemDBs = new List<NWSqlDatabase>();
                foreach (NWSqlDatabase db in instance.SqlDatabases)
                {
                    if (!db.Name.Equals("master", StringComparison.InvariantCultureIgnoreCase) &&
                        !db.Name.Equals("msdb", StringComparison.InvariantCultureIgnoreCase) &&
                        !db.Name.Equals("model", StringComparison.InvariantCultureIgnoreCase))
                    {
                        dbNoSystemDBs.Add(db);
                    }
                }
                VersionBrowser.Databases = dbNoSystemDBs;
            }
            else
                VersionBrowser.Databases = instance.SqlDatabases;

            return Task.Factory.StartNew(() =>
            {
            }, cancelToken);
        }
        
        /// <summary>
        /// GetSubSpaceName
        /// Looks up the subspace name of a database in the instance list; outside VM mode,
        /// falls back to the saveset root, the instance name and the uppercase database name.
        /// </summary>
        /// <param name="tmpSQLInstances"></param>
        /// <param name="instance"></param>
        /// <param name="dbName"></param>
        /// <param name="clientName"></param>
        /// <param name="isAAg"></param>
        private string GetSubSpaceName(List<NWSqlInstance> tmpSQLInstances, NWSqlInstance instance, string dbName, string clientName, bool isAAg)
        {
            // Returns empty for a null instance or an empty instance or database name.
            string subspacename = string.Empty;

            if (instance == null || string.IsNullOrEmpty(instance.Name) || string.IsNullOrEmpty(dbName))
            {
                return subspacename;
            }

            string instanceName = instance.Name;
            // In VM mode a set preferred name replaces the raw name for the lookup.
            if (Program.LaunchAppMode == AppMode.VM &&
                    !string.IsNullOrEmpty(instance.preferredName))
            {
                instanceName = instance.preferredName;
            }

            // try to get this mapping from the SQLInstance list
            if (null != tmpSQLInstances)
            {
                // is it in the list?
                var instanceToFind = new NWSqlInstance() { Name = instanceName }; // temp
                int backslashIndex;
                // Virtual server names are cut to the part after the backslash before searching,
                // e.g. "VS\INST" becomes "INST".
                if ( SQLUtil.IsSQLVirtualServerInstance(instanceToFind.Name) )
                {
                    backslashIndex = instanceToFind.Name.IndexOf('\\');
                    instanceToFind.Name = instanceToFind.Name.Substring(backslashIndex + 1);
                }


                // AAG: the _d3defaultinstance#AAG@3index$(server).  or server\_d3defaultinstance#AAG@3index$(server)
                // looks like the list of SQL instance names is returning
                // the listener name even though this database is no longer there
                // hack: convert the listener name to the computer name
                if (Program.LaunchAppMode == AppMode.ProtectPoint && isAAg)
                {
                    // treat this as a virtual client
                    instanceToFind.Name = clientName;
                    // Keeps the instance part of the original name: "LSNR\INST" with clientName
                    // "NODE1" becomes "NODE1\INST", and a name without a backslash becomes just
                    // "NODE1".
                    if (instance.Name.Contains(@"\"))
                    {
                        instanceToFind.Name += instance.Name.Substring(instance.Name.IndexOf('\\'));
                    }
                }

                // The probe carries only a name, so a match depends on NWSqlInstance's Equals.
                // When the database is absent from DirDbNames, TryGetValue sets subspacename to
                // null, which VM mode then returns.
                var index = tmpSQLInstances.IndexOf(instanceToFind);

                if (index != -1)
                {
                    if (tmpSQLInstances[index].DirDbNames.TryGetValue(dbName, out subspacename))
                        return subspacename;
                }
            }


            // Need to guess, e.g. subspace:/<host>$<instance>:dbname
            if (Program.LaunchAppMode == AppMode.VM)
            {
                // VM mode never builds a guessed name; it returns whatever the lookup left.
                return subspacename;
            } 

            // A name without a backslash is treated as the default instance, e.g. "HOST" becomes
            // "HOST\MSSQLSERVER".
            string MSSQLInstance = instance.Name.Contains("\\") ?
                instance.Name : instance.Name + "\\MSSQLSERVER";

            string mssqlHostName = SQLUtil.GetLogonNameFromPath(MSSQLInstance);

            // "%3a" is a percent-encoded ':' placed before the upper-cased database name, e.g.
            // default instance "HOST" with "sales" gives SavesetRoot + "%3aSALES".
            subspacename = Resources.SavesetRoot;

            // Append virtualserver of instance
            if (SQLUtil.IsSQLVirtualServerInstance(MSSQLInstance))
            {
                subspacename += ("%3a" + dbName.ToUpper());
            }
            // Append server of instance
            else if (SQLUtil.IsSQLDefaultInstance(MSSQLInstance))
            {
                subspacename += ("%3a" + dbName.ToUpper());
            }
            // Append server$instance:
            else
            {
                // Named instances insert "$" and the instance part from GetInstanceNameFromPath,
                // giving SavesetRoot + "$" + that part + "%3aSALES".
                subspacename += "$" + SQLUtil.GetInstanceNameFromPath(MSSQLInstance) + "%3a" + dbName.ToUpper();
            }

            return subspacename;
        }


    }
}
