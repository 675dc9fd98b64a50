/*
 * Finds the SQL Server instances on this machine by reading the Instance Names\SQL registry key
 * through the 64-bit view and, on 64-bit Windows, its Wow6432Node twin. Each instance becomes a
 * SERVER\INSTANCE path whose server part is the cluster name when the instance has a Cluster
 * subkey, and the machine name otherwise. The string helpers split such paths into server and
 * instance parts, and the logon-name helpers reduce the default instance to its bare server. The
 * query methods open a new connection on every call, using Windows authentication unless a user
 * name is given to the shared Query helper. They run stored procedures or parameterised T-SQL to
 * list databases and their files, read default paths, and check availability-group membership and
 * restore history.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;

namespace SQLUtilNS
{
    public class SQLUtil
    {
        public const string REG_SQL_KEY = @"SOFTWARE\Microsoft\Microsoft SQL Server";
        public const string REG_SQL_WOW_KEY = @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server";
        public const string REG_INSTANCE_KEY = @"InstalledInstances";
        /// <summary>
        /// Value names under this key are taken as instance names, and each value as the folder
        /// name that is appended to REG_MSSQL_SERVER_KEY to reach that instance's own subtree.
        /// </summary>
        public const string REG_SQL_INSTANCES_NAME_KEY = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
        public const string REG_MSSQL_SERVER_KEY = @"SOFTWARE\Microsoft\Microsoft SQL Server\";
        public const string REG_SOFTWARE_MS_KEY = @"SOFTWARE\Microsoft\";
        /// <summary>
        /// Reached through the 64-bit view by its explicit Wow6432Node path, and read only when the
        /// operating system is 64-bit.
        /// </summary>
        public const string REG_SQL_WOW_INSTANCES_NAME_KEY = @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\Instance Names\SQL";
        public const string REG_WOW_MSSQL_SERVER_KEY = @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\";
        public const string REG_WOW_SOFTWARE_MS_KEY = @"SOFTWARE\Wow6432Node\Microsoft\";
        public const string REG_CURRENT_VERSION_KEY = @"\MSSQLServer\CurrentVersion";
        /// <summary>
        /// Appended to REG_MSSQL_SERVER_KEY plus an instance folder; the presence of this key alone
        /// marks the instance as clustered.
        /// </summary>
        public const string REG_KEY_CLUSTER = @"\Cluster";
        public const string REG_KEY_CLUSTER_NAME = @"ClusterName";
        public const string REG_KEY_MSSQLSERVER_1 = @"\MSSQLSERVER\";
        public const string REG_KEY_MSSQLSERVER = @"MSSQLSERVER";
        public const string REG_KEY_CURRENTVERSION = @"CurrentVersion";
        public const string REG_KEY_SQLEXPRESS = @"SQLEXPRESS";
        public const string REG_SQL_SETUP_KEY = @"\Setup";

        #region Registry Keys

        /// <summary>
        /// Returns one HOST\NAME entry for each registry value that is not empty. For example,
        /// value MSSQLSERVER on machine DBHOST with no Cluster subkey gives DBHOST\MSSQLSERVER,
        /// while a Cluster subkey holding ClusterName SQLCL gives SQLCL\MSSQLSERVER. An instance
        /// listed in both views appears twice, and the list is empty when neither key exists.
        /// </summary>
        public static List<string> GetAllSQLInstances()
        {
            // Filled by the 64-bit pass first and then by the Wow6432Node pass, so entries keep
            // that order.
            List<String> SQLInstancesList = new List<string>();
            RegistryKey regKey = null;
            RegistryKey regKey32Bit = null;
            RegistryKey subKey = null;
            RegistryKey subKey32Bit = null;
            
            RegistryKey HklmSelected = null;
            try
            {
                
                //Determine if it is a 64-bit operating system
                if (Environment.Is64BitOperatingSystem)
                {
                    // Opening the 64-bit view explicitly makes the non-Wow paths reach the native
                    // keys even from a 32-bit process, where plain Registry.LocalMachine would be
                    // redirected to Wow6432Node.
                    HklmSelected = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
            RegistryView.Registry64);
                }
                else
                {
                    //It is a 32-bit operating system.
                    //We do not need to specify the registry view on a 32-bit operating system because
                    //it can only access the 32-bit view.
                    HklmSelected = Registry.LocalMachine;
                }

                String instancePath;
                bool isVirtualServer;
                String clusterName;
                //Reading SQL Instances from x64 Registry Location
                try
                {
                    //reading from SQL Instances registry key
                    regKey = HklmSelected.OpenSubKey(REG_SQL_INSTANCES_NAME_KEY);

                    // Null when no instance of this bitness is registered; the pass then adds
                    // nothing and falls through to the finally block.
                    if (regKey != null)
                    {
                        foreach (string name in regKey.GetValueNames())
                        {
                            // The value is the instance's folder name, which builds the Cluster
                            // path below; an empty value skips the instance entirely.
                            instancePath = regKey.GetValue(name).ToString();
                            isVirtualServer = false;

                            if (!string.IsNullOrEmpty(instancePath))
                            {
                                clusterName = string.Empty;
                                //Check whether it is part of cluster
                                subKey = HklmSelected.OpenSubKey(REG_MSSQL_SERVER_KEY + instancePath + REG_KEY_CLUSTER);

                                // A Cluster subkey makes the server part the ClusterName value,
                                // for example SQLCL, joined to the instance name as SQLCL\INST1.
                                if (subKey != null)
                                {
                                    clusterName = subKey.GetValue(REG_KEY_CLUSTER_NAME).ToString();
                                    clusterName = clusterName + "\\" + name;
                                    isVirtualServer = true;
                                    subKey.Close();
                                    // Cleared after closing, so the finally block only closes a
                                    // subkey left open by an exception thrown while it was being
                                    // read.
                                    subKey = null;
                                }

                                if (!isVirtualServer)
                                {
                                    // A standalone instance is named after this machine, for
                                    // example DBHOST\SQLEXPRESS.
                                    clusterName = Environment.MachineName;
                                    clusterName = clusterName + "\\" + name;
                                }

                                if (!string.IsNullOrEmpty(clusterName))
                                {
                                    SQLInstancesList.Add(clusterName);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Releases the instance key and any subkey still open, whether the loop
                    // finished or threw.
                    if (regKey != null)
                        regKey.Close();
                    if (subKey != null)
                        subKey.Close();
                }

                String instancePath32Bit;
                bool isVirtualServer32Bit;
                String clusterName32Bit;
                // Only a 64-bit operating system has a Wow6432Node branch holding 32-bit
                // instances; on 32-bit Windows the first pass has already read the only view.
                if (Environment.Is64BitOperatingSystem)
                {
                    //Reading SQL Instances from x32 Registry Location
                    try
                    {
                        //reading from SQL Instances registry key
                        regKey32Bit = HklmSelected.OpenSubKey(REG_SQL_WOW_INSTANCES_NAME_KEY);

                        if (regKey32Bit != null)
                        {
                            foreach (string name in regKey32Bit.GetValueNames())
                            {
                                // Same rule as the first pass: the value is the folder name looked
                                // up under the Wow6432Node server key.
                                instancePath32Bit = regKey32Bit.GetValue(name).ToString();
                                isVirtualServer32Bit = false;

                                if (!string.IsNullOrEmpty(instancePath32Bit))
                                {
                                    clusterName32Bit = string.Empty;
                                    //Check whether it is part of cluster
                                    subKey = HklmSelected.OpenSubKey(REG_WOW_MSSQL_SERVER_KEY + instancePath32Bit + REG_KEY_CLUSTER);

                                    // The Cluster subkey is checked under the Wow6432Node tree, so
                                    // a 32-bit clustered instance gets its cluster name exactly as
                                    // a 64-bit one does.
                                    if (subKey != null)
                                    {
                                        clusterName32Bit = subKey.GetValue(REG_KEY_CLUSTER_NAME).ToString();
                                        clusterName32Bit = clusterName32Bit + "\\" + name;
                                        isVirtualServer32Bit = true;
                                        subKey.Close();
                                        subKey = null;
                                    }

                                    if (!isVirtualServer32Bit)
                                    {
                                        clusterName32Bit = Environment.MachineName;
                                        clusterName32Bit = clusterName32Bit + "\\" + name;
                                    }

                                    if (!string.IsNullOrEmpty(clusterName32Bit))
                                    {
                                        SQLInstancesList.Add(clusterName32Bit);
                                    }
                                }
                            }
                        }

                    }
                    finally
                    {
                        if (regKey32Bit != null)
                            regKey32Bit.Close();
                        if (subKey32Bit != null)
                            subKey32Bit.Close();
                    }
                }
            }
            finally
            {
                // The base key is closed last, after both passes have released their own keys.
                if (HklmSelected != null)
                    HklmSelected.Close();
            }

            return SQLInstancesList;
        }

        /// <summary>
        /// Splits a path such as SQLCL\INST1 into server SQLCL and instance INST1, then finds INST1
        /// among the value names. Returns true only if that instance's Cluster subkey holds a
        /// ClusterName exactly equal to SQLCL. Either registry view can set the result to true, and
        /// neither pass resets it.
        /// </summary>
        public static bool IsSQLVirtualServerInstance(string instancePath)
        {
            bool isVirtualInstance = false;
            RegistryKey regKey = null;
            RegistryKey regKey32Bit = null;
            RegistryKey subKey = null;
            RegistryKey subKey32Bit = null;
            RegistryKey HklmSelected = null;
            string inputServerName = string.Empty;
            string inputInstanceName = string.Empty;
            try
            {
                // Both helpers split at the first backslash, so a path with no backslash, or one
                // ending in a backslash, leaves a part empty and triggers the ArgumentException
                // below.
                inputServerName = GetServerNameFromPath(instancePath);
                inputInstanceName = GetInstanceNameFromPath(instancePath);

                // This throw happens inside the outer try, so the finally block still runs, with
                // no registry key yet open.
                if (string.IsNullOrEmpty(inputServerName) || string.IsNullOrEmpty(inputInstanceName))
                {
                    throw new ArgumentException("Invalid input parameter");
                }

                //Determine if it is a 64-bit operating system
                if (Environment.Is64BitOperatingSystem)
                {
                    HklmSelected = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
            RegistryView.Registry64);
                }
                else
                {
                    //It is a 32-bit operating system.
                    //We do not need to specify the registry view on a 32-bit operating system because
                    //it can only access the 32-bit view.
                    HklmSelected = Registry.LocalMachine;
                }

                //Reading SQL Instances from x64 Registry Location
                try
                {
                    //reading from SQL Instances registry key
                    regKey = HklmSelected.OpenSubKey(REG_SQL_INSTANCES_NAME_KEY);

                    if (regKey != null)
                    {
                        String instanceName;
                        String clusterName;

                        foreach (string name in regKey.GetValueNames())
                        {
                            // Value names are compared with ==, so the instance part must match
                            // the registry's casing exactly. Every branch below breaks, because
                            // only one value name can match.
                            if (name == inputInstanceName)
                            {
                                // Reads the matched value to get the folder name; an empty folder
                                // leaves the result false for this view.
                                instanceName = regKey.GetValue(inputInstanceName).ToString();

                                if (string.IsNullOrEmpty(instanceName))
                                    break;

                                //Check whether it is part of cluster
                                subKey = HklmSelected.OpenSubKey(REG_MSSQL_SERVER_KEY + instanceName + REG_KEY_CLUSTER);

                                // No Cluster subkey means a standalone instance, so this view does
                                // not mark it virtual.
                                if (subKey == null)
                                    break;

                                clusterName = subKey.GetValue(REG_KEY_CLUSTER_NAME).ToString();

                                // The server part must be the cluster name itself. For example,
                                // DBNODE1\INST1 on a clustered INST1 with ClusterName SQLCL stays
                                // false because DBNODE1 differs from SQLCL.
                                if (string.IsNullOrEmpty(clusterName) || clusterName != inputServerName)
                                    break;

                                isVirtualInstance = true;
                                break;
                            }

                        }
                    }
                }
                finally
                {
                    if (regKey != null)
                        regKey.Close();
                    if (subKey != null)
                        subKey.Close();
                }

                // The 32-bit view runs the same checks under Wow6432Node, and can set true even
                // when the 64-bit pass found nothing.
                if (Environment.Is64BitOperatingSystem)
                {
                    //Reading SQL Instances from x32 Registry Location
                    try
                    {
                        //reading from SQL Instances registry key
                        regKey32Bit = HklmSelected.OpenSubKey(REG_SQL_WOW_INSTANCES_NAME_KEY);

                        if (regKey32Bit != null)
                        {
                            String instanceName;
                            String clusterName;

                            foreach (string name in regKey32Bit.GetValueNames())
                            {
                                if (name == inputInstanceName)
                                {
                                    instanceName = regKey32Bit.GetValue(inputInstanceName).ToString();

                                    if (string.IsNullOrEmpty(instanceName))
                                        break;

                                    //Check whether it is part of cluster
                                    subKey32Bit = HklmSelected.OpenSubKey(REG_WOW_MSSQL_SERVER_KEY + instanceName + REG_KEY_CLUSTER);

                                    if (subKey32Bit == null)
                                        break;

                                    clusterName = subKey32Bit.GetValue(REG_KEY_CLUSTER_NAME).ToString();

                                    if (string.IsNullOrEmpty(clusterName) || clusterName != inputServerName)
                                        break;

                                    isVirtualInstance = true;
                                    break;
                                }

                            }
                        }
                    }
                    finally
                    {
                        if (regKey32Bit != null)
                            regKey32Bit.Close();
                        if (subKey32Bit != null)
                            subKey32Bit.Close();
                    }
                }
            }
            finally
            {
                if (HklmSelected != null)
                    HklmSelected.Close();
            }
            // False unless one of the two passes reached the line that sets it to true.
            return isVirtualInstance;
        }

        /// <summary>
        /// Strips everything through the first backslash, so both MSSQLSERVER and
        /// DBHOST\MSSQLSERVER count as the default instance. The comparison is case-sensitive, so
        /// mssqlserver does not count, and a null name throws from Contains.
        /// </summary>
        public static bool IsSQLDefaultInstance(string instanceName)
        {
            bool bIsDefaultSqlInstance = false;
            if (instanceName.Contains(@"\"))
                instanceName = instanceName.Substring(instanceName.IndexOf(@"\") + 1);

            if (instanceName == REG_KEY_MSSQLSERVER)
            {
                bIsDefaultSqlInstance = true;
            }

            return bIsDefaultSqlInstance;
        }

        #endregion Registry Keys

        #region SQL Queries

        /// <summary>
        /// Runs sp_databases under the caller's Windows credentials and returns the first column,
        /// the database name, of every row in the order the server sends them. Connection or
        /// permission failures surface as SqlException.
        /// </summary>
        public static List<String> GetSQLDatabases(string instanceName)
        {
            List<String> DBList = new List<string>();

            using (SqlConnection conn = new SqlConnection())
            {
                // instanceName is used as the Server value, for example DBHOST or SQLCL\INST1.
                conn.ConnectionString = String.Format("Server={0};Integrated Security=SSPI", instanceName);
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;
                    // StoredProcedure makes CommandText the procedure name rather than a batch of
                    // text.
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = @"sp_databases";
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DBList.Add(reader.GetString(0));
                        }
                    }
                }
            }

            return DBList;
        }


        /// <summary>
        /// Returns name, size and creation date as text, taken from columns 0, 1 and 4 of the first
        /// result set of sp_helpdb. If no row comes back, the empty SQLDB created first is
        /// returned.
        /// </summary>
        public static SQLDB GetSQLDBProperties(string instanceName, string dbName)
        {
            SQLDB sqlDB = new SQLDB();
            using (SqlConnection conn = new SqlConnection())
            {
                conn.ConnectionString = String.Format("Server={0};Integrated Security=SSPI", instanceName);
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = @"sp_helpdb";
                    cmd.Parameters.Add(new SqlParameter("dbname", dbName));
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        // The reader stays on the first result set only, and each row replaces
                        // sqlDB, so the last row read wins.
                        while (reader.Read())
                        {
                            sqlDB = new SQLDB();
                            sqlDB.name = reader.GetString(0);
                            sqlDB.size = reader.GetString(1);
                            sqlDB.creationTime = reader.GetString(4);
                        }
                    }
                }
            }

            return sqlDB;
        }

        /// <summary>
        /// Asks the instance which physical machine it is running on. For a clustered instance
        /// reached by its cluster name, this is the node currently hosting it, not the cluster
        /// name. Returns an empty string when no row is read.
        /// </summary>
        public static String GetInstanceActiveNode(String instanceName)
        {
            String nodeName = string.Empty;
            using (SqlConnection conn = new SqlConnection())
            {
                conn.ConnectionString = String.Format("Server={0};Integrated Security=SSPI", instanceName);
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = @"Select ServerProperty('ComputerNamePhysicalNetBIOS')";
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The query yields a single row, so the loop assigns at most once.
                            nodeName = reader.GetString(0);
                        }
                    }
                }
            }

            return nodeName;
        }

        /// <summary>
        /// Returns the text after the first backslash, so SQLCL\INST1 gives INST1. Without a
        /// backslash the result is empty rather than the whole input, and a null path throws.
        /// </summary>
        public static String GetInstanceNameFromPath(string instancePath)
        {
            string instanceName = string.Empty;
            if (instancePath.Contains(@"\"))
            {
                instanceName = instancePath.Substring(instancePath.IndexOf(@"\") + 1);
            }

            return instanceName;
        }

        /// <summary>
        /// Returns the text before the first backslash, so SQLCL\INST1 gives SQLCL. A bare DBHOST
        /// gives an empty string.
        /// </summary>
        public static string GetServerNameFromPath(string instancePath)
        {
            string serverName = string.Empty;
            if (instancePath.Contains(@"\"))
            {
                serverName = instancePath.Substring(0, instancePath.IndexOf(@"\"));
            }

            return serverName;
        }
        #endregion SQL Queries

        #region Instance Names

        /// <summary>
        /// The local host's fully qualified name, the way clients are named in the backup index.
        /// </summary>
        public static string DisplayLocalHostName()
        {
            // Resolved through DNS, so this can throw SocketException when the local host name
            // cannot be resolved.
            return Dns.GetHostEntry(Dns.GetHostName()).HostName;
        }

        /// <summary>
        /// The name to connect to an instance by: the server alone for the default instance
        /// ("HOST\MSSQLSERVER" gives "HOST"), the whole path for a named one.
        /// </summary>
        public static string GetLogonNameFromPath(string instancePath)
        {
            // The Contains check stops a bare MSSQLSERVER, which IsSQLDefaultInstance also
            // accepts, from being reduced to an empty server name; it is returned unchanged
            // instead.
            return IsSQLDefaultInstance(instancePath) && instancePath.Contains(@"\") ? GetServerNameFromPath(instancePath) : instancePath;
        }

        /// <summary>
        /// The logon names of the instances registered on this machine.
        /// </summary>
        public static List<string> GetRunningInstanceLogonNames()
        {
            // Distinct drops repeats from an instance listed in both registry views, or from two
            // paths that reduce to the same logon name. Equality is ordinal and case-sensitive.
            return GetAllSQLInstances().Select(GetLogonNameFromPath).Distinct().ToList();
        }

        /// <summary>
        /// Doubles single quotes so the text can stand inside a T-SQL string literal.
        /// </summary>
        public static string QuoteDatabaseIdentifier(string identifier)
        {
            // Only quotes are doubled, so Sales'DB becomes Sales''DB and every other character
            // passes through unchanged.
            return identifier.Replace("'", "''");
        }

        #endregion Instance Names

        #region Restore Queries

        public static HashSet<string> FindExistingDatabaseNames(string instanceName)
        {
            // Membership tests ignore case, so sales finds Sales; this inherits the Windows
            // authentication of GetSQLDatabases.
            return new HashSet<string>(GetSQLDatabases(instanceName), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each database of the instance with the physical files it is made of.
        /// </summary>
        public static Dictionary<string, List<string>> GetSQLDatabasesAndFiles(string instanceName)
        {
            // Keys ignore case, so rows for Sales and SALES share one list.
            var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            // sys.master_files has one row per file of every database, so a database with one data
            // file and one log file gets a two-item list. Empty user and password select Windows
            // authentication in Query.
            Query(instanceName, "", "", "SELECT DB_NAME(database_id), physical_name FROM sys.master_files", null, reader =>
            {
                List<string> files;
                // The first file seen for a database creates its list; the assignment inside Add
                // gives files the same list, so the Add below fills it.
                if (!result.TryGetValue(reader.GetString(0), out files))
                    result.Add(reader.GetString(0), files = new List<string>());
                files.Add(reader.GetString(1));
            });
            return result;
        }

        /// <summary>
        /// The instance's default data and log folders; with no user name Windows authentication is used.
        /// </summary>
        public static SQLDefaultPath GetSQLDefaultPaths(string instanceName, string user, string password)
        {
            var paths = new SQLDefaultPath();
            // Both properties are converted to nvarchar because SERVERPROPERTY returns
            // sql_variant, and GetString reads the converted columns as plain strings.
            Query(instanceName, user, password, "SELECT CONVERT(nvarchar(4000), SERVERPROPERTY('InstanceDefaultDataPath')), CONVERT(nvarchar(4000), SERVERPROPERTY('InstanceDefaultLogPath'))", null, reader =>
            {
                // With no row read, both fields keep the defaults of a new SQLDefaultPath.
                paths.data = reader.GetString(0);
                paths.log = reader.GetString(1);
            });
            return paths;
        }

        public static bool IsDbInAAG(string instanceName, string dbName)
        {
            int count = 0;
            // replica_id in sys.databases is set only for databases joined to an availability
            // group on this instance, so a database that is not joined, or does not exist, counts
            // 0 and gives false.
            Query(instanceName, "", "", "SELECT COUNT(*) FROM sys.databases WHERE name = @db AND replica_id IS NOT NULL", new SqlParameter("@db", dbName), reader => count = reader.GetInt32(0));
            return count > 0;
        }

        /// <summary>
        /// True when the availability group replica chosen for the restore seeds its databases
        /// automatically; without a chosen replica there is no group to ask about.
        /// </summary>
        public static bool IsAAGWithAutoSeeding(string instanceName, string selectedReplica)
        {
            if (string.IsNullOrEmpty(selectedReplica))
                return false;
            int count = 0;
            // Counts the replicas with this server name whose seeding mode is AUTOMATIC; a replica
            // name unknown to this instance counts 0.
            Query(instanceName, "", "", "SELECT COUNT(*) FROM sys.availability_replicas WHERE replica_server_name = @replica AND seeding_mode_desc = 'AUTOMATIC'", new SqlParameter("@replica", selectedReplica), reader => count = reader.GetInt32(0));
            return count > 0;
        }

        /// <summary>
        /// True when the database has no full backup taken after its last restore, so a log backup cannot follow.
        /// </summary>
        public static bool QuerySQLForRestoreAfterFullBackup(string instanceName, string dbName, string user, string password)
        {
            int missing = 0;
            // If the last full backup finished on day 10 and a restore into the database was
            // recorded on day 12, EXISTS holds and 1 comes back. With no full backup at all,
            // ISNULL falls back to 1900-01-01, so any recorded restore gives 1.
            Query(instanceName, user, password,
                "SELECT CASE WHEN EXISTS (SELECT 1 FROM msdb.dbo.restorehistory r WHERE r.destination_database_name = @db AND r.restore_date > ISNULL((SELECT MAX(b.backup_finish_date) FROM msdb.dbo.backupset b WHERE b.database_name = @db AND b.type = 'D'), '19000101')) THEN 1 ELSE 0 END",
                new SqlParameter("@db", dbName), reader => missing = reader.GetInt32(0));
            // Only the value 1 means a full backup is still needed; no row at all leaves missing
            // at 0.
            return missing == 1;
        }

        /// <summary>
        /// Shared runner for the restore queries. It takes at most one parameter, runs sql as plain
        /// text, and calls onRow once per row of the first result set. It returns nothing, so
        /// callers capture results in their own closures.
        /// </summary>
        private static void Query(string instanceName, string user, string password, string sql, SqlParameter parameter, Action<SqlDataReader> onRow)
        {
            using (SqlConnection conn = new SqlConnection())
            {
                // An empty or null user selects Windows authentication. Otherwise SQL
                // authentication is built with SqlConnectionStringBuilder, which quotes the server
                // and password values into valid connection-string syntax.
                conn.ConnectionString = string.IsNullOrEmpty(user)
                    ? String.Format("Server={0};Integrated Security=SSPI", instanceName)
                    : new SqlConnectionStringBuilder { DataSource = instanceName, UserID = user, Password = password }.ConnectionString;
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    // Queries that need no parameter pass null, and the command then carries none.
                    if (parameter != null)
                        cmd.Parameters.Add(parameter);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            onRow(reader);
                    }
                }
            }
        }

        #endregion Restore Queries
    }
}
