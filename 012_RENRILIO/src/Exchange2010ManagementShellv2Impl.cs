/*
 * Turns Exchange management cmdlets, run through RunPowershellCommand, into queries and actions on
 * mailbox, public folder and recovery databases, database availability groups (DAGs), servers,
 * mailboxes and mailbox restore requests. Most methods build a list of name/value argument pairs,
 * run one cmdlet, and hand the returned PSObjects with a property name to
 * Utils.GetPSPropertyInfoStringValues, then return the first value or the whole array. Two lazily
 * filled caches, the public folder database names and the DAG names, decide which cmdlet many
 * methods run. Mount, dismount, overwrite and forest-scope setters confirm their outcome by
 * querying the state again after the change. The constructor registers an AssemblyResolve handler
 * that loads Exchange assemblies from the management tools folder.
 */
using System;
using System.Management.Automation;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections.ObjectModel;
using RENRILIO.Properties;
using System.Security.Principal;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace RENRILIO
{
    /// <summary>
    /// Fixed COM identity for the class. Changing the GUID changes the identity that COM
    /// registration and clients use to find it.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("AE80B432-13D5-4A2D-B446-266226656815")]
    public class Exchange2010ManagementShellv2Impl : RemotePowershellBase, IExchangeManagementShellv2, IDisposable
    {
        /// <summary>
        /// GetExchangeVersionEnum returns these values as plain ints. EXCH_NONE is 0 and the rest
        /// count up from it in declared order, so EXCH_2010 is 1 and EXCH_2019 is 4. Inserting or
        /// reordering members changes the numbers callers receive.
        /// </summary>
        public enum ExchangeVersion
        {
            EXCH_NONE = 0,
            EXCH_2010,
            EXCH_2013,
            EXCH_2016,
            EXCH_2019,
        }

        /// <summary>
        /// Registry key read for three values: Path, the log directory; NMM_DBG, the debug dump
        /// switch; and CMD_RETRIES, the mount poll count. Path is joined to "applogs\\" by plain
        /// concatenation, so the stored value must end in a separator.
        /// </summary>
        public const String RalsafenRegistryKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Legato\\RalsaFen";
        /// <summary>
        /// Public folder database names, loaded by IsPublicFolder on its first call and never
        /// refreshed afterwards. Public folder databases created or removed later in this
        /// instance's lifetime are not seen.
        /// </summary>
        private string[] publicFolderDBList;
        /// <summary>
        /// DAG names, loaded by IsDAG on first use and kept for the life of the instance, like
        /// publicFolderDBList.
        /// </summary>
        private string[] dagroupList;
        /// <summary>
        /// Number of status polls WaitForMountCompletion makes when CMD_RETRIES is absent from the
        /// registry. With a 5-second sleep after each Unknown status, 12 polls sleep up to 60
        /// seconds in total.
        /// </summary>
        int cmdRetries = 12;

        public Exchange2010ManagementShellv2Impl()
            : base()
        {
            // The handler is registered for the whole AppDomain. Microsoft.Exchange assemblies
            // that fail normal loading are then taken from the Exchange bin folder. Each new
            // instance adds another subscription, and Dispose does not remove it.
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver);
        }

        /// <summary>
        /// Returns the first matched property's value as text. A null collection or a null value
        /// gives an empty string. Index 0 is read without checking Count, so the property must be
        /// present on the object being matched.
        /// </summary>
        protected string StringFromPSPropertyInfoValue(ReadOnlyPSMemberInfoCollection<PSPropertyInfo> info)
        {
            string retVal = String.Empty;
            if (info != null)
            {
                if (info[0].Value != null)
                {
                    retVal = info[0].Value.ToString();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs Get-ADPermission on serverName for the configured user. Returns true only when two
        /// kinds of entry are both found: a Receive-As entry and a Send-As entry. Each must be an
        /// ExtendedRight that is not inherited, not a deny, and whose Identity equals serverName
        /// ignoring case. For example, Receive-As and Send-As entries that both qualify give true,
        /// while a qualifying Send-As alone gives false.
        /// </summary>
        public bool GetSendAsReceiveAsPermissions(string serverName)
        {
            string userName = String.Empty;
            string password = String.Empty;
            bool receiveAs = false;
            bool sendAs = false;
            // The user name is passed as -user; the password is not used here.
            ReadUserCredentials.GetUserDetails(out userName, out password);
            // Parameter names here carry a leading dash, unlike most other methods in this class,
            // which pass bare names such as Identity.
            List<KeyValuePair<string, object>> inputObj = new List<KeyValuePair<string, object>>();
            inputObj.Add(new KeyValuePair<string, object>("-identity", serverName));
            inputObj.Add(new KeyValuePair<string, object>("-user", userName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-ADPermission", inputObj);
            if (results != null && results.Count > 0)
            {
                foreach (PSObject item in results)
                {
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> pIdentity = item.Properties.Match("Identity");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> pExtendedRights = item.Properties.Match("ExtendedRights");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> pAccessRights = item.Properties.Match("AccessRights");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> pIsInherited = item.Properties.Match("IsInherited");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> pDeny = item.Properties.Match("Deny");
                    string identity = string.Empty;
                    string extRights = this.StringFromPSPropertyInfoValue(pExtendedRights);
                    string accessRights = this.StringFromPSPropertyInfoValue(pAccessRights);
                    string isInherited = this.StringFromPSPropertyInfoValue(pIsInherited);
                    string deny = this.StringFromPSPropertyInfoValue(pDeny);
                    // Identity is read with 'as string', so a non-string Identity value leaves
                    // identity empty and the empty check below skips the entry.
                    if (pIdentity != null && pIdentity[0].Value != null)
                    {
                        identity = pIdentity[0].Value as string;
                    }
                    // All five texts must be non-empty and must match. ExtendedRights is compared
                    // as a whole string against one right name, so text listing several rights
                    // equals neither Receive-As nor Send-As.
                    if (!String.IsNullOrEmpty(identity) && !String.IsNullOrEmpty(extRights)
                        && !String.IsNullOrEmpty(accessRights) && !String.IsNullOrEmpty(isInherited)
                        && !String.IsNullOrEmpty(deny)
                        && (serverName.Equals(identity, StringComparison.CurrentCultureIgnoreCase))
                        && (accessRights.Equals("ExtendedRight", StringComparison.CurrentCultureIgnoreCase))
                        && (isInherited.Equals("False", StringComparison.CurrentCultureIgnoreCase)
                        && (deny.Equals("False", StringComparison.CurrentCultureIgnoreCase))))
                    {
                        if (extRights.Equals("Receive-As", StringComparison.CurrentCultureIgnoreCase))
                        {
                            receiveAs = true;
                        }
                        else if (extRights.Equals("Send-As", StringComparison.CurrentCultureIgnoreCase))
                        {
                            sendAs = true;
                        }
                    }
                    // Scanning stops once both flags are set. Entry order does not matter, because
                    // each flag only ever changes from false to true.
                    if (receiveAs)
                    {
                        if (sendAs)
                        {
                            // break out when both the required permission are obtained.
                            break;
                        }
                    }
                }
            }
            if (receiveAs)
            {
                return sendAs;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Collects the DisplayName of each mailbox statistics entry in the database whose
        /// IsArchiveMailbox value is the boolean true. Values that are not a bool are skipped. The
        /// result is an empty array, not null, when nothing matches.
        /// </summary>
        public string[] GetArchivedMailboxesInDatabase(string dbName)
        {
            ArrayList results = new ArrayList();

            // A null or empty name throws before any cmdlet runs. The exception message comes from
            // the Resources strings.
            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException(Resources.GetArchivedMailboxesInDatabaseArgError);
            }

            Collection<PSObject> mailboxResults = this.GetMailboxStatistics(dbName);

            if (mailboxResults != null && mailboxResults.Count > 0)
            {
                for (int i = 0; i < mailboxResults.Count; i++)
                {
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> isArchiveMailbox = mailboxResults[i].Properties.Match("IsArchiveMailbox");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> displayName = mailboxResults[i].Properties.Match("DisplayName");

                    // The 'is bool' test comes before the cast, so a null or text value makes the
                    // condition false instead of throwing.
                    if (isArchiveMailbox[0].Value is bool && (bool)isArchiveMailbox[0].Value)
                    {
                        results.Add(displayName[0].Value);
                    }
                }
            }
            return (string[])results.ToArray(typeof(string));
        }
        /// <summary>
        /// Checks the local machine, passing Environment.MachineName, the computer's NetBIOS name,
        /// as the server.
        /// </summary>
        public bool IsMounted(string dbName)
        {
            string serverName = Environment.MachineName;
            return IsMountedOnServer(dbName, serverName);
        }

        /// <summary>
        /// A public folder database counts as mounted when Mounted reads True and its first Servers
        /// value equals serverName. Any other database counts as mounted when the dbName\serverName
        /// copy status reads Mounted. A database that is neither a public folder database nor has a
        /// copy on that server gives false.
        /// </summary>
        public bool IsMountedOnServer(string dbName, string serverName)
        {
            if (String.IsNullOrEmpty(dbName) || String.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("IsMounted dbName or serverName null or empty.");
            }

            if (IsPublicFolderDatabase(dbName))
            {
                /* check of public folder db */
                Collection<PSObject> results = GetPublicFolderDatabase2010(dbName);
                string[] pMount = Utils.GetPSPropertyInfoStringValues(results, "Mounted", null);
                string[] pServers = Utils.GetPSPropertyInfoStringValues(results, "Servers", null);
                // Missing Mounted or Servers values count as not mounted, so an unknown name
                // returns false instead of failing on index 0.
                if (pMount == null || pMount.Length == 0 ||
                    pServers == null || pServers.Length == 0)
                {
                    return false;
                }
                else if (String.Compare("True", pMount[0], StringComparison.OrdinalIgnoreCase) == 0 &&
                         String.Compare(serverName, pServers[0], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (this.IsDatabaseOnDAGServer(dbName, serverName))
            {
                // The copy identity is database, backslash, server, for example "DB01\MBX1", so
                // the Status read belongs to that one copy only.
                Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName + '\\' + serverName);
                string[] pStatus = Utils.GetPSPropertyInfoStringValues(results, "Status", null);
                if (pStatus == null || pStatus.Length == 0)
                {
                    return false;
                }
                else if (String.Compare("Mounted", pStatus[0], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns one FQDN for every copy of a mailbox database. It keeps the part after the
        /// backslash of each copy Name (database\server) and appends '.' and the computer's domain
        /// name. For example, "DB01\MBX1" in domain D gives "MBX1.D". Public folder databases and
        /// databases with no copies give null.
        /// </summary>
        public string[] GetServersForDBInDag(string dbName)
        {
            if (IsPublicFolderDatabase(dbName))
            {
                /* public folder are mounted on all cluster nodes */
                return null;
            }

            Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName);

            if (results == null || results.Count == 0)
            {
                return null;
            }

            char[] delimiter = new char[] { '\\' };
            string[] serverList = Utils.GetPSPropertyInfoStringValues(results, "Name", null);
            string[] strValues = new string[serverList.Length];
            for (int i = 0; i < serverList.Length; i++)
            {
                string[] values = serverList[i].Split(delimiter);
                // A name with one backslash gives its server part, and a name with no backslash is
                // used whole. Any other name becomes an empty string, which keeps the output the
                // same length as the copy list.
                if (values.Length == 2)
                {
                    // Domain.GetComputerDomain is called once per entry and throws when the
                    // machine is not joined to a domain.
                    strValues[i] = values[1] + "." + Domain.GetComputerDomain().Name;
                }
                else if (values.Length == 1)
                {
                    strValues[i] = values[0] + "." + Domain.GetComputerDomain().Name; ;
                }
                else
                {
                    strValues[i] = string.Empty;
                }

            }
            return strValues;
        }

        /// <summary>
        /// NOTE: Assumes that there can only be one instance of a (named) public folder in
        /// a DAG. Hence returns only one "Server" (even though Property returns a single
        /// "string" and not a "string[]").
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public string[] GetServerForPFDatabase(string dbName)
        {
            // Reads the Server value of a public folder database and turns it into an FQDN the
            // same way GetServersForDBInDag does. Any name that is not a public folder database
            // yields null, because GetPublicFolderDatabase2010 returns null for it.
            Collection<PSObject> results = GetPublicFolderDatabase2010(dbName);

            if (results == null || results.Count == 0)
            {
                return null;
            }

            char[] delimiter = new char[] { '\\' };
            string[] serverList = Utils.GetPSPropertyInfoStringValues(results, "Server", null);
            string[] strValues = new string[serverList.Length];
            for (int i = 0; i < serverList.Length; i++)
            {
                // A Server value without a backslash, for example "PF1", becomes "PF1" plus '.'
                // and the domain name.
                string[] values = serverList[i].Split(delimiter);
                if (values.Length == 2)
                {
                    strValues[i] = values[1] + "." + Domain.GetComputerDomain().Name;
                }
                else if (values.Length == 1)
                {
                    strValues[i] = values[0] + "." + Domain.GetComputerDomain().Name; ;
                }
                else
                {
                    strValues[i] = string.Empty;
                }

            }
            return strValues;
        }

        /// <summary>
        /// Returns the ServerRole text of one Exchange server split on commas, or null when the
        /// value is absent.
        /// </summary>
        public string[] GetServerRoles(string serverName)
        {
            string[] result = GetExchangeServerProperty(serverName, "ServerRole");
            if (result == null || result.Length == 0)
            {
                return null;
            }
            string res = result[0];
            // The pieces are not trimmed. A hypothetical "Mailbox, ClientAccess" would give
            // "Mailbox" and " ClientAccess", keeping the leading space.
            string[] roles = res.Split(',');
            return roles;
        }

        /// <summary>
        /// True when Get-ClientAccessServer returns at least one object for the identity. An empty
        /// or null result gives false.
        /// </summary>
        public bool IsClientAccessServer(string serverName)
        {
            List<KeyValuePair<string, object>> inputObj = new List<KeyValuePair<string, object>>();
            inputObj.Add(new KeyValuePair<string, object>("Identity", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-ClientAccessServer", inputObj);
            if (results != null && results.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same test as IsClientAccessServer, but for a client access array name through
        /// Get-ClientAccessArray.
        /// </summary>
        public bool IsClientAccessArray(string casArrayName)
        {
            List<KeyValuePair<string, object>> inputObj = new List<KeyValuePair<string, object>>();
            inputObj.Add(new KeyValuePair<string, object>("Identity", casArrayName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-ClientAccessArray", inputObj);
            if (results != null && results.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the local machine, using Environment.MachineName as the server.
        /// </summary>
        public bool IsActive(string dbName)
        {
            return this.IsActiveOnServer(dbName, Environment.MachineName);
        }

        /// <summary>
        /// When the database has a copy on serverName, it is active there if that copy's
        /// ActiveDatabaseCopy equals serverName. A public folder database is active there if its
        /// Server equals serverName. The copy check runs before the public folder check here, which
        /// is the reverse of the order in IsMountedOnServer.
        /// </summary>
        public bool IsActiveOnServer(string dbName, string serverName)
        {
            if (String.IsNullOrEmpty(dbName) || String.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("IsActive dbName or serverName null or empty.");
            }

            if (this.IsDatabaseOnDAGServer(dbName, serverName))
            {
                Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName + '\\' + serverName);
                string[] pActiveCopy = Utils.GetPSPropertyInfoStringValues(results, "ActiveDatabaseCopy", null);
                if (pActiveCopy == null || pActiveCopy.Length == 0)
                {
                    return false;
                }
                else if (String.Compare(serverName, pActiveCopy[0], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (this.IsPublicFolderDatabase(dbName))
            {
                /* check if public folder db */
                List<KeyValuePair<string, object>> inputObj = new List<KeyValuePair<string, object>>();
                inputObj.Add(new KeyValuePair<string, object>("Identity", dbName));
                Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-PublicFolderDatabase", inputObj);
                string[] pServer = Utils.GetPSPropertyInfoStringValues(results, "Server", null);
                if (pServer == null || pServer.Length == 0)
                {
                    return false;
                }
                else if (String.Compare(serverName, pServer[0], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                /* not db on DAG */
                return false;
            }
        }

        /// <summary>
        /// Unlike IsActiveOnServer, this reads only the Status of the dbName\serverName copy and
        /// treats "Mounted", ignoring case, as active. It does not first check whether the database
        /// has a copy there.
        /// </summary>
        public bool IsDBActiveOnNamedServer(string dbName, string serverName)
        {
            if (String.IsNullOrEmpty(dbName) || String.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("Status dbName or serverName null or empty.");
            }
            Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName + '\\' + serverName);
            string[] pStatus = Utils.GetPSPropertyInfoStringValues(results, "Status", null);
            if (pStatus == null || pStatus.Length == 0)
            {
                return false;
            }
            else if (String.Compare("Mounted", pStatus[0], StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only a copy Status of "Healthy" counts as passive. Mounted, Suspended and every other
        /// status return false.
        /// </summary>
        public bool IsDBPassiveOnNamedServer(string dbName, string serverName)
        {
            if (String.IsNullOrEmpty(dbName) || String.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("Status dbName or serverName null or empty.");
            }
            Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName + '\\' + serverName);
            string[] pStatus = Utils.GetPSPropertyInfoStringValues(results, "Status", null);
            if (pStatus == null || pStatus.Length == 0)
            {
                return false;
            }
            else if (String.Compare("Healthy", pStatus[0], StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Passing null leaves arguments null inside GetServerRDBs, so the Name of every recovery
        /// database on every server is returned.
        /// </summary>
        public string[] GetAllRDBs()
        {
            /*
             * Why empty name is passed to GetServerRDBs?
             * On cluster setup, two types of RDBs are created:
             * 1. RDB on primary node: works as standalone RDB, doesn't know about clus. In this case,
             * if we pass the node name, GetServerRDBs will throw error as RDB is not on clustered MDBAvail group.
             * 2. RDB on PAM node: In this case, RDB is on MDBAvail group, but it's not on that PAM server.
             * If we pass primary node name, GetServerRDBs will throw error as RDB is not on that node.
             */

            return this.GetServerRDBs(null);
        }

        /// <summary>
        /// Lists recovery databases on this machine. It runs Get-MailboxDatabase with Status and
        /// the local Server, then reads Name with ("Recovery","True") as the extra argument list
        /// for Utils.GetPSPropertyInfoStringValues. It returns null, not an empty array, when no
        /// names come back.
        /// </summary>
        public string[] GetLocalRDBs()
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            List<KeyValuePair<string, object>> arguments2;
            arguments.Add(new KeyValuePair<string, object>("Status", null));
            arguments.Add(new KeyValuePair<string, object>("Server", Environment.MachineName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabase", arguments);
            arguments2 = new List<KeyValuePair<string, object>>();
            arguments2.Add(new KeyValuePair<string, object>("Recovery", "True"));
            string[] dbList = Utils.GetPSPropertyInfoStringValues(results, "Name", arguments2);
            if (dbList == null || dbList.Length == 0)
            {
                return null;
            }
            else
            {
                return dbList;
            }
        }

        /// <summary>
        /// First resolves serverName to the first Name that Get-MailBoxServer reports for it. It
        /// then reads Name from the recovery databases of GetRecoveryDatabases, passing ("Server",
        /// resolved name) as the extra argument list. With an empty serverName, no list is passed.
        /// </summary>
        public string[] GetServerRDBs(string serverName)
        {
            List<KeyValuePair<string, object>> arguments = null;

            if (!string.IsNullOrEmpty(serverName))
            {
                string serverNameNoDomain = this.StripDomainNameFromServer(serverName);
                // If the server lookup finds nothing, arguments stays null. The method then lists
                // the recovery databases of all servers, not none.
                if (serverNameNoDomain != null)
                {
                    arguments = new List<KeyValuePair<string, object>>();
                    arguments.Add(new KeyValuePair<string, object>("Server", serverNameNoDomain));
                }
            }
            Collection<PSObject> results = GetRecoveryDatabases();

            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "Name", arguments);
            return valueList;
        }

        /// <summary>
        /// Runs Get-MailboxDatabase with Status for serverName and returns the first Name read with
        /// Server, Mounted True and Recovery True as the extra argument list. It returns null when
        /// no name comes back.
        /// </summary>
        public string GetMountedRDBonServer(string serverName)
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            List<KeyValuePair<string, object>> arguments2 = null;
            if (!string.IsNullOrEmpty(serverName))
            {
                arguments2 = new List<KeyValuePair<string, object>>();
                arguments2.Add(new KeyValuePair<string, object>("Server", serverName));
                arguments2.Add(new KeyValuePair<string, object>("Mounted", "True"));
                arguments2.Add(new KeyValuePair<string, object>("Recovery", "True"));
            }
            arguments.Add(new KeyValuePair<string, object>("Status", null));
            // Server is added even when serverName is null or empty. The check above only decides
            // whether the second list exists.
            arguments.Add(new KeyValuePair<string, object>("Server", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabase", arguments);
            string[] valueList;
            valueList = Utils.GetPSPropertyInfoStringValues(results, "Name", arguments2);
            if (valueList == null || valueList.Length == 0)
            {
                return null;
            }
            else
            {
                return valueList[0];
            }
        }

        /// <summary>
        /// Creates a database as a recovery database on the local server
        /// </summary>
        /// <param name="dbName"></param> name of the database to be created
        /// <param name="edbFilePath"></param> path of the EDB file. Can be null if default path need to be used.
        /// <param name="logFolderPath"></param> path of the log folder. Can be null if default path need to be used.
        /// <returns></returns>
        public bool CreateRDB(string dbName, string edbFilePath, string logFolderPath)
        {
            // Creates the recovery database on this machine by delegating with
            // Environment.MachineName as the server.
            return (this.CreateRDBOnServer(dbName, Environment.MachineName, edbFilePath, logFolderPath));
        }

        /// <summary>
        /// Runs New-MailBoxDatabase with Name, Server and Recovery. EdbFilePath and LogFolderPath
        /// are added only when given, so the cmdlet's defaults apply otherwise. Success means the
        /// first Identity returned equals dbName ignoring case. An empty result or any other
        /// identity returns false.
        /// </summary>
        public bool CreateRDBOnServer(string dbName, string server, string edbFilePath,
                                                   string logFolderPath)
        {
            if (string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("CreateRDB dbName or server name is null or empty.");
            }

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Name", dbName));
            arguments.Add(new KeyValuePair<string, object>("Server", server));
            // Recovery is added with a null value and no other value, in the same way Status is
            // passed to Get-MailboxDatabase elsewhere in this class.
            arguments.Add(new KeyValuePair<string, object>("Recovery", null));
            if (!string.IsNullOrEmpty(edbFilePath))
            {
                arguments.Add(new KeyValuePair<string, object>("EdbFilePath", edbFilePath));
            }
            if (!string.IsNullOrEmpty(logFolderPath))
            {
                arguments.Add(new KeyValuePair<string, object>("LogFolderPath", logFolderPath));
            }
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("New-MailBoxDatabase", arguments);
            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Identity", null);

            if (propValues == null || propValues.Length == 0)
            {
                return false;
            }
            else if (String.Compare(propValues[0], dbName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads AllowFileRestore from Get-PublicFolderDatabase or Get-MailboxDatabase, depending
        /// on the cached public folder check. Returns true only when the first value is exactly
        /// "True".
        /// </summary>
        public bool CheckDatabaseOverwrite(string dbName)
        {
            bool rcOverwrite = false;

            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("CheckDatabaseOverwrite dbName is null or empty");
            }
            Collection<PSObject> results;
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));

            if (this.IsPublicFolderDatabase(dbName))
            {
                results = this.RunPowershellCommand<PSObject>("Get-PublicFolderDatabase", arguments);
            }
            else
            {
                results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabase", arguments);
            }
            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "AllowFileRestore", null);
            // string.Compare without options is case-sensitive, so only "True" with that exact
            // casing sets the flag.
            if (propValues.Length != 0 && string.Compare(propValues[0], "True") == 0)
            {
                rcOverwrite = true;
            }
            else
            {
                rcOverwrite = false;
            }
            return rcOverwrite;
        }

        /// <summary>
        /// Returns false without running anything when the name is not a recovery database, so this
        /// path never removes an ordinary mailbox database. Otherwise it runs
        /// Remove-MailBoxDatabase and returns true once that call returns. The cmdlet's output is
        /// not inspected.
        /// </summary>
        public bool DeleteRDB(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("DeleteRDB dbName null or empty.");
            }

            if (!this.IsRDB(dbName))
            {
                return false;
            }

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
            // confirm is given a false SwitchParameter, the equivalent of -Confirm:$false, so the
            // cmdlet does not stop to prompt.
            arguments.Add(new KeyValuePair<string, object>("confirm", new SwitchParameter(false)));

            /*
             * Remove-Recoverydatabase cmdlet also deletes all database files and log files. 
             * Instead of deleting the DB completely, Remove-DBcmdlet should remove the DB 
             * entry from AD only. 
             */
            this.RunPowershellCommand<PSObject>("Remove-MailBoxDatabase", arguments);

            return true;
        }

        /// <summary>
        /// Mounts, then checks with IsMounted, which always looks at the local machine. A database
        /// that mounts on another server is therefore reported as false.
        /// </summary>
        public bool MountDB(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("MountRDB dbName null or empty.");
            }

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));

            this.RunPowershellCommand<PSObject>("Mount-Database", arguments);
            return IsMounted(dbName);
        }

        /// <summary>
        /// Acts only on recovery databases. Instead of one check, it waits through
        /// WaitForMountCompletion, which keeps polling while the local copy status reads Unknown.
        /// </summary>
        public bool MountRDB(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("MountRDB dbName null or empty.");
            }

            if (!this.IsRDB(dbName))
            {
                return false;
            }
            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));

            this.RunPowershellCommand<PSObject>("Mount-Database", arguments);

            return this.WaitForMountCompletion(dbName);
        }

        /// <summary>
        /// All three arguments are required. The identity combines them as server, storage group
        /// and database, for example "MBX1\SG1\RDB1". The outcome is checked with IsMountedOnServer
        /// using dbName and server separately, not the three-part identity.
        /// </summary>
        public bool MountRDBOnServer(string dbName, string server, string storageGrp)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("MountRDBOnServer dbName null or empty.");
            }
            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("MountRDBOnServer server null or empty.");
            }
            if (string.IsNullOrEmpty(storageGrp))
            {
                throw new ArgumentNullException("MountRDBOnServer storageGrp null or empty.");
            }

            // Both separators are single backslashes in the resulting text. The doubled
            // backslashes are only C# string escapes.
            String dbServerStorage = server + "\\" + storageGrp + "\\" + dbName;

            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbServerStorage));
            // Confirmation is turned off by putting "Confirm:$false" in the parameter name with a
            // null value. The mount methods above use a "confirm" key with a false SwitchParameter
            // instead.
            arguments.Add(new KeyValuePair<string, object>("Confirm:$false", null));
            this.RunPowershellCommand<PSObject>("Mount-Database", arguments);

            return IsMountedOnServer(dbName, server);
        }

        /// <summary>
        /// Returns true when IsMounted on the local machine reports false after Dismount-Database.
        /// A database that was never mounted locally also yields true.
        /// </summary>
        public bool DismountDB(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("DismountDB dbName null or empty.");
            }

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
            arguments.Add(new KeyValuePair<string, object>("confirm", new SwitchParameter(false)));
            this.RunPowershellCommand<PSObject>("Dismount-Database", arguments);

            return !IsMounted(dbName);
        }

        /// <summary>
        /// Works like DismountDB, but returns false without acting when dbName is not a recovery
        /// database.
        /// </summary>
        public bool DismountRDB(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("DismountRDB dbName null or empty.");
            }

            if (!this.IsRDB(dbName))
            {
                return false;
            }

            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
            arguments.Add(new KeyValuePair<string, object>("confirm", new SwitchParameter(false)));
            this.RunPowershellCommand<PSObject>("Dismount-Database", arguments);

            return !this.IsMounted(dbName);
        }

        /// <summary>
        /// Uses the same server\storageGrp\dbName identity and "Confirm:$false" form as
        /// MountRDBOnServer. Success means IsMountedOnServer then reports false for dbName on
        /// server.
        /// </summary>
        public bool DismountRDBOnServer(string dbName, string server, string storageGrp)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("DismountRDBOnServer dbName null or empty.");
            }
            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("DismountRDBOnServer server null or empty.");
            }
            if (string.IsNullOrEmpty(storageGrp))
            {
                throw new ArgumentNullException("DismountRDBOnServer storageGrp null or empty.");
            }

            String dbServerStorage = server + "\\" + storageGrp + "\\" + dbName;

            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbServerStorage));
            arguments.Add(new KeyValuePair<string, object>("Confirm:$false", null));
            this.RunPowershellCommand<PSObject>("Dismount-Database", arguments);

            return !IsMountedOnServer(dbName, server);
        }


        /// <summary>
        /// Appends '.' and the computer's domain name to the DAG name of serverName. For example,
        /// DAG "DAG1" in domain D becomes "DAG1.D". Returns null when the server belongs to no DAG.
        /// </summary>
        public string GetServersDAGFQDN(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("GetServersDAGFQDN serverName null or empty.");
            }
            string name = GetServersDAG(serverName);
            if (name == null)
            {
                return null;
            }
            return name + "." + Domain.GetComputerDomain().Name;
        }

        /// <summary>
        /// Uses Domain.GetCurrentDomain, the domain of the current user context, rather than the
        /// computer's domain. When GetDatabaseDAG returns null, the concatenation still yields "."
        /// followed by the domain name.
        /// </summary>
        public string GetDatabaseDAGFQDN(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetDatabaseDAGFQDN dbName null or empty.");
            }

            return GetDatabaseDAG(dbName) + "." + Domain.GetCurrentDomain().Name;

        }

        /// <summary>
        /// Chooses Get-PublicFolderDatabase or Get-MailboxDatabase by the cached public folder
        /// check and returns the first DistinguishedName, or null when none is found.
        /// </summary>
        public string GetDatabaseDistinguishedName(string dbName)
        {
            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetDatabaseDistinguishedName dbName null or empty.");
            }

            Collection<PSObject> results = null;

            if (this.IsPublicFolder(dbName))
            {
                results = this.GetPublicFolderDatabases(dbName);
            }
            else
            {
                results = this.GetMailboxDatabase(dbName);
            }

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "DistinguishedName", null);
            if (propValues == null || propValues.Length == 0)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }

        /// <summary>
        /// Returns the Server of a public folder database. Any other name gives null, because
        /// GetPublicFolderDatabase2010 skips non-public-folder names.
        /// </summary>
        public string GetPublicFoldersServer(string dbName)
        {
            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetDatabaseDistinguishedName dbName null or empty.");
            }

            Collection<PSObject> results = GetPublicFolderDatabase2010(dbName);
            if (results == null || results.Count == 0)
            {
                return null;
            }

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Server", null);
            if (propValues == null || propValues.Length == 0)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }


        /// <summary>
        /// Splits the first ObjectClass value on spaces and returns the first token equal, ignoring
        /// case, to msExchPrivateMDB or msExchPublicMDB. For example, "top msExchMDB
        /// msExchPrivateMDB" yields "msExchPrivateMDB". No such token gives null.
        /// </summary>
        public string  GetDatabaseObjectClass(string dbName)
        {
            ArrayList results = new ArrayList();
            char[] delimiter = new char[] { ' ' };
           
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetDatabaseObjectClass dbName null or empty.");
            }

            Collection<PSObject> resultValues = null;

            
            if (this.IsPublicFolder(dbName))
            {
                resultValues = this.GetPublicFolderDatabases(dbName);
            }
            else
            {
                resultValues = this.GetMailboxDatabase(dbName);
            }

            /*
             * Following is what happens in the case of Public Folder DAG:
             * Get-PublicFolderDatabase command utilized by this method returns 5 different properties associated with all the
             * Public Folder DBs that are part of the PF DAG.
             * The result obj is being parsed to extract objectClass property. For each PF DB, this property holds 4 different values.
             * However, only one is Object Class: msExchPubicMDB and that is the value that we derive within this method.
             * In addition to this, we have a check if we have an empty array from deriveValue, we return null instead.
             */


            string[] propValues = Utils.GetPSPropertyInfoStringValues(resultValues, "ObjectClass", null);

            if (propValues == null || propValues.Length == 0)
            {
                return null;
            }
            else
            {
                // Repeated spaces produce empty tokens. These never equal either class name, so
                // the loop passes over them.
                string[] objectValue = propValues[0].Split(delimiter);
                for (int i = 0; i < objectValue.Length; i++)
                {
                    if (String.Compare(objectValue[i], "msExchPrivateMDB", StringComparison.OrdinalIgnoreCase) == 0 ||
                        String.Compare(objectValue[i], "msExchPublicMDB", StringComparison.OrdinalIgnoreCase) == 0)
                        return objectValue[i];
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the first MasterServerOrAvailabilityGroup value from Get-MailboxDatabase, read
        /// with ("MasterType","DatabaseAvailabilityGroup") as the extra argument list, or null.
        /// </summary>
        public string GetDatabaseDAG(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetDatabaseDAG dbName null or empty.");
            }

            Collection<PSObject> results = GetMailboxDatabase(dbName);

            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("MasterType", "DatabaseAvailabilityGroup"));

            // Public folder names go straight to Get-MailboxDatabase here; unlike the
            // DistinguishedName and ObjectClass methods, there is no type check first.
            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "MasterServerOrAvailabilityGroup", arguments);

            if (propValues == null || propValues.Length == 0)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }

        /// <summary>
        /// Writes every property of every result to a timestamped file under the RalsaFen applogs
        /// directory, for example "GetServersDAG010120241530.log". A second call within the same
        /// minute overwrites the file.
        /// </summary>
        void Print_dbg_info(Collection<PSObject> results, string name)
        {         
            // Writes nothing for null results or an empty name.
            if (results == null || String.IsNullOrEmpty(name))
            {
                return;
            }
            // If the registry key or its Path value is missing, GetValue returns null.
            // Concatenation then treats it as empty, so the file lands under "applogs\\" relative
            // to the working directory.
            string loggingDirectory = (string)Microsoft.Win32.Registry.GetValue(RalsafenRegistryKey, "Path", null);
            string dbg_out_file = loggingDirectory + "applogs\\" + name + DateTime.Now.ToString("ddMMyyyyHHmm") + ".log";
            using (TextWriter tw = new StreamWriter(dbg_out_file))
            {
                for (int i = 0; i < results.Count; i++)
                {
                    // Each object is written as one Name:Value line per property, with a blank
                    // line between objects. Null values appear as the word null.
                    PSMemberInfoCollection<PSPropertyInfo> textProperties = results[i].Properties;
                    foreach (PSPropertyInfo prop in textProperties)
                    {
                        if (prop != null)
                        {
                            if (prop.Value == null)
                            {
                                tw.WriteLine(prop.Name.ToString() + ":" + "null");
                            }
                            else
                            {
                                tw.WriteLine(prop.Name.ToString() + ":" + prop.Value.ToString());
                            }
                        }
                    }
                    tw.WriteLine();
                }
                tw.Close();
            }
        }

        /// <summary>
        /// Writes the same Name:Value dump as Print_dbg_info, but into a writer the caller opens
        /// and closes. Nothing is written unless both the results and the writer are non-null.
        /// </summary>
        void Print_log_info(Collection<PSObject> results, StreamWriter writer)
        {
            if ((results != null) && (writer != null))
            {
                for (int i = 0; i < results.Count; i++)
                {
                    PSMemberInfoCollection<PSPropertyInfo> textProperties = results[i].Properties;
                    foreach (PSPropertyInfo prop in textProperties)
                    {
                        if (prop != null)
                        {
                            if (prop.Value == null)
                            {
                                writer.WriteLine(prop.Name.ToString() + ":" + "null");
                            }
                            else
                            {
                                writer.WriteLine(prop.Name.ToString() + ":" + prop.Value.ToString());
                            }
                        }
                    }
                    writer.WriteLine();
                }
            }
        }

        /// <summary>
        /// Returns the first DatabaseAvailabilityGroup value of Get-MailboxServer for serverName,
        /// or null when there is none. GetMailboxServer returns null when serverName matches a DAG
        /// name.
        /// </summary>
        public string GetServersDAG(string serverName)
        {
            string dagName = String.Empty;
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("GetServersDAG serverName null or empty.");
            }

            /* Debug dump */
            Collection<PSObject> Values = GetMailboxServer(serverName);
            string debugDump;
            // Any non-empty NMM_DBG registry value turns on a full dump of the Get-MailboxServer
            // output to a log file before the value is read.
            debugDump = (string)Microsoft.Win32.Registry.GetValue(RalsafenRegistryKey, "NMM_DBG", null);
            if (!string.IsNullOrEmpty(debugDump) && Values != null)
            {
                Print_dbg_info(Values, "GetServersDAG");
            }
            /* end Debug and return */
            string[] propValues = Utils.GetPSPropertyInfoStringValues(Values, "DatabaseAvailabilityGroup", null);
            if (propValues == null || propValues.Length == 0)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }


        /// <summary>
        /// Returns the Name of every DAG from an unfiltered Get-DatabaseAvailabilityGroup. IsDAG
        /// caches this array.
        /// </summary>
        public string[] GetDAGs()
        {
            Collection<PSObject> results = GetDatabaseAvailabilityGroup();
            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Name", null);
            return propValues;
        }

        /// <summary>
        /// Checks name against each cached DAG name, first as is and then with '.' and the
        /// computer's domain appended, both ignoring case. For example, with DAG1 cached, both
        /// "dag1" and "DAG1." plus the domain give true.
        /// </summary>
        public bool IsDAG(string name)
        {
            if (dagroupList == null)
            {
                dagroupList = GetDAGs();
            }
            for (int i = 0; i < dagroupList.Length; i++)
            {
                if (string.Equals(dagroupList[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                // Domain.GetComputerDomain runs on each pass where the short name did not match,
                // so a miss costs one domain lookup per cached DAG.
                string fqdn = dagroupList[i] + "." + Domain.GetComputerDomain().Name;
                if (string.Equals(fqdn, name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cuts the name at its first dot, so "DAG1.D" becomes "DAG1". It then returns only the
        /// first DatabaseAvailabilityGroupIpAddresses value.
        /// </summary>
        public string GetDAGIP(string dagName)
        {
            int index = -1;
            if (string.IsNullOrEmpty(dagName))
            {
                throw new ArgumentNullException("GetDAGIP dagName null or empty.");
            }
            /* DAG name can contain multiple '.' characters and hence we can not use FindLast */
            if ((index = (dagName.IndexOf("."))) != -1)
            {
                dagName = dagName.Substring(0, index);
            }

            // GetDatabaseAvailabilityGroup runs the query only when IsDAG recognises the shortened
            // name, and returns null otherwise.
            Collection<PSObject> results = GetDatabaseAvailabilityGroup(dagName);
            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "DatabaseAvailabilityGroupIpAddresses", null);
            if (propValues == null)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }

        /// <summary>
        /// Returns a DAG's member servers. The name is shortened at its first dot and only the
        /// first Servers value is split, so the whole member list must arrive as one
        /// space-separated string. A null or empty Servers array is returned as it is.
        /// </summary>
        public string[] GetServersInDAG(string dagName)
        {
            ArrayList aryResults = new ArrayList();
            char[] delimiter = new char[] { ' ' };
            int index = -1;
            if (string.IsNullOrEmpty(dagName))
            {
                throw new ArgumentNullException("GetDAGServerNames dagName null or empty.");
            }
            /* DAG name can contain multiple '.' characters and hence we can not use FindLast */
            if ((index = (dagName.IndexOf("."))) != -1)
            {
                dagName = dagName.Substring(0, index);
            }

            Collection<PSObject> results = GetDatabaseAvailabilityGroup(dagName);

            // The Servers lookup goes through GetDatabaseAvailabilityGroup, so names IsDAG does
            // not know give no server list.
            string[] serverList = Utils.GetPSPropertyInfoStringValues(results, "Servers", null);

            if (serverList == null || serverList.Length == 0)
            {
                return serverList;
            }

            /* 
             * Exchange may return the list of servers with multiple spaces between
             * them; the blanks are dropped so that no empty server names are returned.
             * 
             * Example
             * if the passive server list is [ " mail     mail 2         "] and we split using 
             * white space as delimiter, we get for empty spaces: ["","","","",".."] which actually
             * need to be removed.
             */
            aryResults.AddRange(serverList[0].Split(delimiter, StringSplitOptions.RemoveEmptyEntries));

            return (string[])aryResults.ToArray(typeof(string));
        }

        /// <summary>
        /// Runs Get-PublicFolderDatabase -Server for each DAG member and merges the returned names
        /// into one array without duplicates. The order is first-seen, server by server. A DAG
        /// without members gives an empty array.
        /// </summary>
        public string[] GetPFDatabasesInDAG(string dagName)
        {
            ArrayList aryResults = new ArrayList();
            int index = -1;
            if (string.IsNullOrEmpty(dagName))
            {
                throw new ArgumentNullException("GetPFDatabasesInDAG dagName null or empty.");
            }
            /* DAG name can contain multiple '.' characters and hence we can not use FindLast */
            if ((index = (dagName.IndexOf("."))) != -1)
            {
                dagName = dagName.Substring(0, index);
            }

            /*
             * A PF database might only be mounted on some but not all the nodes at any 
             * given point of time. Hence Get-PublicFolderDatabase is run for every server
             * in the DAG and the names found are merged.
             */
            string[] servList = GetServersInDAG(dagName);
            if (servList != null)
            {
                foreach (string srvrName in servList)
                {
                    List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
                    arguments.Add(new KeyValuePair<string, object>("Server", srvrName));
                    Collection<PSObject> dbList = this.RunPowershellCommand<PSObject>("Get-PublicFolderDatabase", arguments);
                    if (dbList.Count > 0)
                    {
                        string[] pfList = Utils.GetPSPropertyInfoStringValues(dbList, "Name", null);
                        if (pfList != null)
                        {
                            foreach (string pf in pfList)
                            {
                                // ArrayList.Contains uses string equality, which is
                                // case-sensitive, so "PF1" and "pf1" reported by different servers
                                // would both be kept.
                                if (!aryResults.Contains(pf))
                                {
                                    aryResults.Add(pf);
                                }
                            }
                        }
                    }
                }
            }

            return (string[])aryResults.ToArray(typeof(string));
        }

        /// <summary>
        /// Runs Get-MailboxDatabaseCopyStatus -Server for each DAG member and merges the
        /// DatabaseName values. Recovery databases and duplicates are left out, so a database with
        /// copies on MBX1 and MBX2 appears once.
        /// </summary>
        public string[] GetDatabasesInDAG(string dagName)
        {
            ArrayList aryResults = new ArrayList();
            int index = -1;
            if (string.IsNullOrEmpty(dagName))
            {
                throw new ArgumentNullException("GetDatabasesInDAG dagName null or empty.");
            }
            /* DAG name can contain multiple '.' characters and hence we can not use FindLast */
            if ((index = (dagName.IndexOf("."))) != -1)
            {
                dagName = dagName.Substring(0, index);
            }

            string[] servList = GetServersInDAG(dagName);
            if (servList != null)
            {
                foreach (string srvrName in servList)
                {
                    List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
                    arguments.Add(new KeyValuePair<string, object>("Server", srvrName));
                    Collection<PSObject> dbList = this.RunPowershellCommand<PSObject>("Get-MailboxDatabaseCopyStatus", arguments);
                    if (dbList.Count > 0)
                    {
                        string[] dbNames = Utils.GetPSPropertyInfoStringValues(dbList, "DatabaseName", null);
                        if (dbNames != null)
                        {
                            foreach (string dbName in dbNames)
                            {
                                // IsRDB is evaluated first, so every name seen costs one
                                // Get-MailBoxDatabase query, repeats included.
                                if (!IsRDB(dbName) && !aryResults.Contains(dbName))
                                {
                                    aryResults.Add(dbName);
                                }
                            }
                        }
                    }
                }
            }
            return (string[])aryResults.ToArray(typeof(string));
        }

        /*
         * GetDatbasesOnServer -> Return all the mailbox databases (active and passive) on
         * a given server.
         */
        public string[] GetDatabasesOnServer()
        {
            string machineName = Environment.MachineName;
            return GetDatabasesOnServer(machineName);
        }

        /// <summary>
        /// Returns the DatabaseName of every copy status entry for the server. Active, passive and
        /// recovery databases are all included.
        /// </summary>
        public string[] GetDatabasesOnServer(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("GetDatabasesOnServer serverName null or empty.");
            }

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Server", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabaseCopyStatus", arguments);

            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "DatabaseName", null);
            return valueList;
        }


        /// <summary>
        /// Uses the local machine name as the server.
        /// </summary>
        public string[] GetMountedDatabases()
        {
            string machineName = Environment.MachineName;
            return GetMountedDatabases(machineName);
        }

        /*
         * GetMountedDatabase -> Return all the mailbox databases that are active and mounted
         * on a given server.
         */
        public string[] GetMountedDatabases(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("GetMountedDatabases serverName null or empty.");
            }

            // Reads copy status for the server and takes DatabaseName with ("Status","Mounted") as
            // the extra argument list. Recovery databases are then removed with one IsRDB query
            // per name.
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Server", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabaseCopyStatus", arguments);

            List<KeyValuePair<string, object>> arguments2 =
                      new List<KeyValuePair<string, object>>();
            arguments2.Add(new KeyValuePair<string, object>("Status", "Mounted"));

            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "DatabaseName", arguments2);

            /*Never return a RDB name as its mounted and Active */
            List<string> stateValues = new List<string>();
            foreach (string value in valueList)
            {
                if (!this.IsRDB(value))
                {
                    stateValues.Add(value);
                }
            }
            return stateValues.ToArray();
        }

        /// <summary>
        /// True only when the database has a copy on serverName and that copy's Status is
        /// Suspended, ignoring case.
        /// </summary>
        public bool IsSuspendedOnServer(string dbName, string serverName)
        {
            if (String.IsNullOrEmpty(dbName) || String.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("IsMounted dbName or serverName null or empty.");
            }

            if (IsDatabaseOnDAGServer(dbName, serverName))
            {
                Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName + '\\' + serverName);
                string[] pStatus = Utils.GetPSPropertyInfoStringValues(results, "Status", null);
                if (pStatus == null || pStatus.Length == 0)
                {
                    return false;
                }
                else if (String.Compare("Suspended", pStatus[0], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                /* return false for public folder or non-dag db */
                return false;
            }
        }


        /// <summary>
        /// Uses the local machine name as the server.
        /// </summary>
        public string[] GetActiveDatabases()
        {
            string machineName = Environment.MachineName;
            return GetActiveDatabasesOnServer(machineName);
        }


        /// <summary>
        /// Same structure as GetMountedDatabases, but uses ("ActiveCopy","True") as the extra
        /// argument list. Recovery databases are removed in the same way.
        /// </summary>
        public string[] GetActiveDatabasesOnServer(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("GetPassiveDatabase serverName null or empty.");
            }

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Server", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabaseCopyStatus", arguments);

            List<KeyValuePair<string, object>> arguments2 = new List<KeyValuePair<string, object>>();
            arguments2.Add(new KeyValuePair<string, object>("ActiveCopy", "True"));
            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "DatabaseName", arguments2);

            /* Never return a RDB name among the active databases */
            List<string> stateValues = new List<string>();
            foreach (string value in valueList)
            {
                if (!this.IsRDB(value))
                {
                    stateValues.Add(value);
                }
            }
            return stateValues.ToArray();
        }

        /*
         * GetPassiveDatabases -> Return databases that have a passive instance on 
         * local MBX server
         */

        public string[] GetPassiveDatabases()
        {
            // Uses the local machine name as the server.
            string machineName = Environment.MachineName;
            return GetPassiveDatabasesOnServer(machineName);

        }


        /// <summary>
        /// Uses ("ActiveCopy","False") as the extra argument list. Unlike the active and mounted
        /// lists, recovery databases are not removed here.
        /// </summary>
        public string[] GetPassiveDatabasesOnServer(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("GetPassiveDatabaseOnServer serverName null or empty.");
            }

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Server", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabaseCopyStatus", arguments);

            List<KeyValuePair<string, object>> arguments2 = new List<KeyValuePair<string, object>>();
            arguments2.Add(new KeyValuePair<string, object>("ActiveCopy", "False"));
            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "DatabaseName", arguments2);
            return valueList;
        }


        /// <summary>
        /// Treats a mailbox database as replicated when the copy status query returns more than one
        /// entry. Public folder databases always give false.
        /// </summary>
        public bool IsReplicated(string dbName)
        {
            bool retVal = false;

            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("IsReplicated dbName null or empty.");
            }

            if (!this.IsPublicFolder(dbName))
            {
                Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName);
                /*
                 * In 2010, even if a non-HA database is dismounted on some node, an instance will be
                 * returned by Get-MailboxDatabaseCopyStatus, and therefore even a non-HA
                 * database will return more than one entry in the results.
                 */
                this.DumpResults(results);
                // The public folder check above keeps GetMailboxDatabaseCopyStatus off its null
                // branch, so Count is read from an actual query.
                if (results.Count > 1)
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sets strDAGName from GetServersDAG and returns whether a DAG was found. An empty server
        /// name throws ApplicationException rather than the ArgumentNullException used elsewhere in
        /// this class.
        /// </summary>
        public bool IsDAGMember(string strServer, out string strDAGName)
        {
            if (String.IsNullOrEmpty(strServer))
            {
                throw new ApplicationException("IsDAGMember - Server name can not be null or empty");
            }

            bool rc = false;
            strDAGName = null;

            strDAGName = this.GetServersDAG(strServer);
            if (strDAGName != null)
            {
                rc = true;
            }
            return rc;
        }

        /// <summary>
        /// Runs Get-PublicFolderDatabase with Identity and Status only for names in the cached
        /// public folder list. Other names return null, so callers can pass any database name and
        /// test for null.
        /// </summary>
        public Collection<PSObject> GetPublicFolderDatabase2010(string dbName)
        {
            if (this.IsPublicFolder(dbName))
            {
                List<KeyValuePair<string, object>> arguments =
                          new List<KeyValuePair<string, object>>();

                arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
                arguments.Add(new KeyValuePair<string, object>("Status", null));

                return (this.RunPowershellCommand<PSObject>("Get-PublicFolderDatabase", arguments));
            }
            else
            {
                /* 2010 public folder commands can not be invoked for non-pf databases */
                return null;
            }
        }

        /// <summary>
        /// Uses the cached list, where matching is exact and case-sensitive, so "pf1" does not
        /// match a public folder database named "PF1".
        /// </summary>
        public bool IsPublicFolderDatabase(string dbName)
        {
            return this.IsPublicFolder(dbName);
        }


        /// <summary>
        /// When the EDB path ends in .edb, cuts it at the last separator. For example,
        /// "D:\DB\DB01.edb" becomes "D:\DB", with no trailing separator. Other paths, and null, are
        /// returned unchanged.
        /// </summary>
        public string GetEDBDirectory(string strDBName)
        {
            string edbPath = this.GetEDBPath(strDBName);
            if (!string.IsNullOrEmpty(edbPath))
            {
                /* Remove the trailing \DBName.edb in the EDBPath */
                if (edbPath.EndsWith(".edb", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Path.DirectorySeparatorChar is the backslash on Windows, which matches the
                    // paths Exchange reports.
                    int i = edbPath.LastIndexOf(Path.DirectorySeparatorChar);
                    edbPath = edbPath.Remove(i, edbPath.Length - i);
                }
            }

            return (edbPath);
        }
        /// <summary>
        /// Chooses the public folder or mailbox query by the cached type check and returns the
        /// first EdbFilePath. An unknown database or an empty result gives null.
        /// </summary>
        public string GetEDBPath(string dbName)
        {
            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetEDBPath dbName null of empty");
            }

            Collection<PSObject> results;

            if (this.IsPublicFolderDatabase(dbName))
            {
                results = this.GetPublicFolderDatabase2010(dbName);
            }
            else
            {
                results = this.GetMailboxDatabase(dbName);
            }

            if (results == null || results.Count == 0)
            {
                return null;
            }

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "EdbFilePath", null);
            if (propValues == null)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }

        /// <summary>
        /// Follows the same type check and null handling as GetEDBPath, but returns the first
        /// LogFolderPath.
        /// </summary>
        public string GetLogFolderPath(string dbName)
        {
            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetLogFolderPath dbName null of empty");
            }

            Collection<PSObject> results;

            if (this.IsPublicFolderDatabase(dbName))
            {
                results = this.GetPublicFolderDatabase2010(dbName);
            }
            else
            {
                results = this.GetMailboxDatabase(dbName);
            }

            if (results == null || results.Count == 0)
            {
                return null;
            }

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "LogFolderPath", null);
            if (propValues == null)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }

        }

        /// <summary>
        /// Follows the same pattern as GetEDBPath, but returns the first LogFilePrefix.
        /// </summary>
        public string GetLogPrefix(string dbName)
        {
            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetLogPrefix dbName null of empty");
            }

            Collection<PSObject> results;
            if (this.IsPublicFolderDatabase(dbName))
            {
                results = this.GetPublicFolderDatabase2010(dbName);
            }
            else
            {
                results = this.GetMailboxDatabase(dbName);
            }

            if (results == null || results.Count == 0)
            {
                return null;
            }

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "LogFilePrefix", null);
            if (propValues == null)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }

        /// <summary>
        /// Follows the same pattern as GetEDBPath, but returns the database's first Guid as text.
        /// </summary>
        public string GetGUID(string dbName)
        {
            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetGUID dbName null of empty");
            }

            Collection<PSObject> results;

            if (this.IsPublicFolderDatabase(dbName))
            {
                results = this.GetPublicFolderDatabase2010(dbName);
            }
            else
            {
                results = this.GetMailboxDatabase(dbName);
            }

            if (results == null || results.Count == 0)
            {
                return null;
            }

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Guid", null);
            if (propValues == null)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }

        /// <summary>
        /// Existence is tested only with Get-MailboxDatabase. A public folder database name counts
        /// as existing only if that cmdlet also returns it.
        /// </summary>
        public bool CheckDBExists(string name)
        {
            bool exists = false;

            Collection<PSObject> results = GetMailboxDatabase(name);
            if (results != null && results.Count > 0)
            {
                exists = true;
            }
            return exists;
        }

        /// <summary>
        /// Tries Get-MailboxDatabase first and falls back to Get-PublicFolderDatabase when nothing
        /// comes back. Returns whether the first CircularLoggingEnabled value is True, ignoring
        /// case. No result from either query gives false.
        /// </summary>
        public bool CheckDBCircularLoggingEnabled(string name)
        {
            Collection<PSObject> results = GetMailboxDatabase(name);

            if (results == null || results.Count < 1)
            {
                List<KeyValuePair<string, object>> inputObj =
                          new List<KeyValuePair<string, object>>();
                // Here Identity carries a leading dash, while GetMailboxDatabase passes it without
                // one.
                inputObj.Add(new KeyValuePair<string, object>("-Identity", name));

                results = this.RunPowershellCommand<PSObject>("Get-PublicFolderDatabase", inputObj);
                if (results == null || results.Count < 1)
                {
                    return false;
                }
            }
            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "CircularLoggingEnabled", null);
            if (propValues == null || propValues.Length == 0)
            {
                return false;
            }
            else if (String.Compare("True", propValues[0], StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the Name of every mailbox database from an unfiltered Get-MailboxDatabase, with
        /// recovery databases removed when excludeRDB is true. Mount state is never read, despite
        /// the method name. Each name costs one IsRDB query when excluding.
        /// </summary>
        public string[] GetMountedDBList(bool excludeRDB)
        {
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabase", null);
            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Name", null);

            /* Leave out RDBs when excludeRDB is set */
            List<string> excludeRDBList = new List<string>();
            foreach (string propValue in propValues)
            {
                if (excludeRDB)
                {
                    if (!IsRDB(propValue))
                    {
                        excludeRDBList.Add(propValue);
                    }
                }
                else
                {
                    excludeRDBList.Add(propValue);
                }
            }
            return excludeRDBList.ToArray();
        }

        /// <summary>
        /// Returns a code. 0 means a public folder database, or a database active on this machine
        /// with at most one Mounted or Healthy copy. 1 means not active on this machine. 2 means
        /// active here with more than one Mounted or Healthy copy. For example, active copies
        /// reading Mounted, Healthy and Suspended count 2, giving 2.
        /// </summary>
        public int CheckDBReplicationSuspended(string dbName)
        {
            int res = 0;
            int numReps = 0;

            if (this.IsPublicFolderDatabase(dbName))
            {
                /* 
                 * Public folders can not be replicated. Never return 1 for pf.
                 */
                return 0;
            }


            string dbStatus = this.GetDBStatus(dbName);
            // The activity check always uses the local machine name, so the codes describe this
            // machine's view of the database.
            if (!this.IsActiveOnServer(dbName, Environment.MachineName))
            {
                res = 1;
                return res;
            }

            numReps = this.DBReplicationCount(dbName);
            if (numReps > 1)
            {
                res = 2;
                return res;
            }
            return res;
        }

        /// <summary>
        /// Returns the Status of this machine's copy, read with ("MailboxServer", machine name) as
        /// the extra argument list. A database with one copy status entry or none returns null
        /// before any status is read.
        /// </summary>
        public string GetDBStatus(string dbName)
        {
            Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName);
            if (results.Count <= 1)
            {
                return null;
            }

            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("MailboxServer", Environment.MachineName));

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Status", arguments);

            if (propValues == null || propValues.Length == 0)
            {
                return null;
            }
            else
            {
                return propValues[0];
            }
        }

        /// <summary>
        /// Counts copies whose Status is Mounted or Healthy. Suspended and every other status are
        /// not counted, and other statuses are printed to the console.
        /// </summary>
        public int DBReplicationCount(string dbName)
        {
            int numHealthyReplicas = 0;
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("CheckDBReplicationSuspended dbName null or empty.");
            }

            Collection<PSObject> results = GetMailboxDatabaseCopyStatus(dbName);
            // One entry or none returns 1 without reading status, so a database with a single copy
            // counts as one healthy replica even when dismounted.
            if (results.Count <= 1)
            {
                return 1;
            }

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Status", null);

            foreach (string prop in propValues)
            {
                if ((prop.Equals("Suspended", StringComparison.OrdinalIgnoreCase)))
                {
                    /* Suspended copies are not counted */
                }
                else if ((prop.Equals("Mounted", StringComparison.OrdinalIgnoreCase)) ||
                         (prop.Equals("Healthy", StringComparison.OrdinalIgnoreCase)))
                {
                    numHealthyReplicas++;
                }
                else
                {
                    /* This can go over to logs */
                    if (!prop.Equals("Suspended", StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Database copy status: " + prop);
                    }
                }
            }
            return numHealthyReplicas;
        }

        /// <summary>
        /// Returns the Name of every Exchange server from an unfiltered Get-ExchangeServer.
        /// </summary>
        public string[] GetExchangeServers()
        {
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-ExchangeServer", null);

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Name", null);
            return propValues;
        }

        /// <summary>
        /// Turns AllowFileRestore on for the database and reports whether the change took.
        /// </summary>
        public bool DatabaseOverwriteEnable(string dbName)
        {
            return (SetOverwriteFlag(dbName, true));
        }

        /// <summary>
        /// Sets AllowFileRestore and reads it back with CheckDatabaseOverwrite. True means the
        /// read-back agrees with allow: allow false with read-back false gives true, while allow
        /// true with read-back false gives false.
        /// </summary>
        public bool SetOverwriteFlag(string dbName, bool allow)
        {
            bool rcOverwrite = false;


            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("AllowFileRestore", allow));
            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
            // Set-MailboxDatabase is used for every name, while the read-back chooses its cmdlet
            // by the public folder check.
            this.RunPowershellCommand<PSObject>("Set-MailboxDatabase", arguments);

            bool result = this.CheckDatabaseOverwrite(dbName);
            if (allow)
            {
                if (result)
                {
                    return true;
                }
            }
            else if (!allow && !result)
            {
                return true;
            }
            return rcOverwrite;
        }

        /// <summary>
        /// Formats LastErrorId as uppercase hexadecimal, so 255 becomes "FF". Zero means no error
        /// and returns null.
        /// </summary>
        public string GetLastError()
        {
            if (this.LastErrorId == 0)
            {
                return null;
            }

            return this.LastErrorId.ToString("X");
        }

        /// <summary>
        /// Collects the DisplayName of each mailbox statistics entry in dbName whose DisconnectDate
        /// is set. The database name is not validated before the query.
        /// </summary>
        public string[] GetDisconnectedUsers(string dbName)
        {
            ArrayList outputValues = new ArrayList();

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Database", dbName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxStatistics", arguments);

            if (results != null && results.Count > 0)
            {
                for (int i = 0; i < results.Count; i++)
                {
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> disconnectDate = results[i].Properties.Match("DisconnectDate");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> displayName = results[i].Properties.Match("DisplayName");
                    if (disconnectDate[0].Value != null)
                    {
                        outputValues.Add(displayName[0].Value);
                    }
                }
            }
            return (string[])outputValues.ToArray(typeof(string));

        }

        /// <summary>
        /// Returns the DisplayName of every mailbox. An empty result gives null instead of an empty
        /// array.
        /// </summary>
        public string[] GetMailboxUsersList()
        {
            string strCmd = "Get-Mailbox";
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            /* Ref: msdn documentation: In a multi-domain environment, the default value is Unlimited. */
            arguments.Add(new KeyValuePair<string, object>("ResultSize", "Unlimited"));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>(strCmd, arguments);

            if (results.Count > 0)
            {
                string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "DisplayName", null);
                return propValues;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns all values of a property the caller names for one mailbox, for example
        /// PrimarySmtpAddress. A mailbox that is not found gives null.
        /// </summary>
        public string[] GetMailboxUser(string name, string field)
        {
            string strCmd = "Get-Mailbox";
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Identity", name));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>(strCmd, arguments);

            if (results.Count > 0)
            {
                string[] propValues = Utils.GetPSPropertyInfoStringValues(results, field, null);
                return propValues;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the Fqdn of the first client access array. When there is none, it returns an
        /// empty string, not null.
        /// </summary>
        public string GetClientAccessArray()
        {
            string retValue = string.Empty;
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-ClientAccessArray", null);

            string[] fqdns = Utils.GetPSPropertyInfoStringValues(results, "Fqdn", null);
            if (fqdns == null || fqdns.Length == 0)
            {
                return retValue;
            }
            else
            {
                return fqdns[0];
            }
        }

        /// <summary>
        /// Sets the same RPC client access server on every recovery database of this machine, one
        /// Set-MailboxDatabase call per database.
        /// </summary>
        public void SetCAStoRDBs(string CASServerName)
        {
            List<string> listDBValues =
                      new List<string>((IEnumerable<string>)this.GetServerRDBs(Environment.MachineName));
            for (int i = 0; i < listDBValues.Count; i++)
            {
                this.SetRPCClientAccessServer(listDBValues[i], CASServerName);
            }
        }

        /// <summary>
        /// Sets RPCClientAccessServer on one database. The value is not read back.
        /// </summary>
        public void SetRPCClientAccessServer(string dbName, string clientAccessServerName)
        {
            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
            arguments.Add(new KeyValuePair<string, object>("RPCClientAccessServer", clientAccessServerName));
            this.RunPowershellCommand<PSObject>("Set-MailboxDatabase", arguments);
        }


        /// <summary>
        /// Reads mailbox statistics for the user name from ReadUserCredentials and returns the
        /// first MailboxGuid. An empty OriginatingServer also yields null, even though only the
        /// GUID is returned.
        /// </summary>
        public string GetRPCServerGuid()
        {
            string userName = string.Empty;
            string password = string.Empty;
            string cmd = "Get-MailboxStatistics";
            try
            {
                // The user name is used as the mailbox identity.
                ReadUserCredentials.GetUserDetails(out userName, out password);
                List<KeyValuePair<string, object>> arguments =
                          new List<KeyValuePair<string, object>>();
                arguments.Add(new KeyValuePair<string, object>("Identity", userName));
                Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

                if (results.Count > 0)
                {
                    string[] GUIDs = Utils.GetPSPropertyInfoStringValues(results, "MailboxGuid", null);
                    if (GUIDs == null || GUIDs.Length == 0)
                        return null;

                    // OriginatingServer is required here but not returned.
                    string[] retValues = Utils.GetPSPropertyInfoStringValues(results, "OriginatingServer", null);
                    if (retValues == null || retValues.Length == 0)
                        return null;

                    string retValue = GUIDs[0];

                    return retValue;
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return null;
        }

        /// <summary>
        /// Reads the first InternalHostname from Outlook Anywhere settings, with ADPropertiesOnly
        /// set.
        /// </summary>
        public string GetRPCProxyServer(string serverName)
        {
            String cmd = "get-outlookanywhere";
            try
            {
                List<KeyValuePair<string, object>> arguments =
                                 new List<KeyValuePair<string, object>>();
                arguments.Add(new KeyValuePair<string, object>("ADPropertiesOnly", null));
                // Server is added only when the name is a client access server. Otherwise the
                // query is unfiltered and the first value across all returned settings is used.
                if (this.IsClientAccessServer(serverName))
                {
                    arguments.Add(new KeyValuePair<string, object>("Server", serverName));
                }
                Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

                if (results.Count > 0)
                {
                    string[] retValues = Utils.GetPSPropertyInfoStringValues(results, "InternalHostname", null);

                    /*
                     * if results are returned, hostnames MUST be populated because it is a mandatory arg.
                     * Fail if not populated or empty.
                     */
                    if (retValues == null || retValues.Length == 0)
                    {
                        return null;
                    }

                    string proxyServerName = retValues[0];

                    return proxyServerName;
                }
            }

            catch (Exception err)
            {
                throw err;
            }
            return null;
        }

        /// <summary>
        /// Returns the first PrimarySmtpAddress of the mailbox matching userName, or null when no
        /// mailbox or no address comes back.
        /// </summary>
        public string GetUserSMTPAddress(string userName)
        {
            String cmd = "get-mailbox";
            try
            {
                List<KeyValuePair<string, object>> arguments =
                                 new List<KeyValuePair<string, object>>();
                arguments.Add(new KeyValuePair<string, object>("identity", userName));

                Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

                if (results.Count > 0)
                {
                    string[] retValues = Utils.GetPSPropertyInfoStringValues(results, "PrimarySmtpAddress", null);

                    /*
                     * Fail if not populated or empty.
                     */
                    if (retValues == null || retValues.Length == 0)
                    {
                        return null;
                    }

                    string userSMTPAddr = retValues[0];

                    return userSMTPAddr;
                }
            }

            catch (Exception err)
            {
                throw err;
            }
            return null;
        }
        /// <summary>
        /// Removes the restore request without confirmation, then turns ViewEntireForest off if it
        /// is on. An empty identity returns false. Otherwise the result is true whatever the cmdlet
        /// returned.
        /// </summary>
        public bool RemoveRestoreRequest(string identity)
        {
            if (string.IsNullOrEmpty(identity))
            {
                return false;
            }

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", identity));
            arguments.Add(new KeyValuePair<string, object>("confirm", new SwitchParameter(false)));
            this.RunPowershellCommand<PSObject>("Remove-MailboxRestoreRequest", arguments);

            // The read before the write means Set-AdServerSettings runs only when the forest-wide
            // view is actually on.
            if (this.GetViewEntireForestPermission())
            {
                this.SetViewEntireForestPermission(false);
            }
            return true;
        }

        /// <summary>
        /// Looks up the restore request named "NMMRDBRecover-" plus this machine's name, the name
        /// CopyRDBContents gives its request. With status false, it returns the request's Identity.
        /// With status true, it builds text such as "InProgress, 40% complete, 2 bad items
        /// encountered", or "Completed, 3 bad items encountered" for finished requests. Any missing
        /// value gives null.
        /// </summary>
        public string GetRestoreStatusOrId(bool status)
        {
            String Identity = string.Empty;
            String Id = string.Empty;
            String Status = string.Empty;
            String percentComplete = string.Empty;
            String Bad = string.Empty;
            String returnValue = string.Empty;

            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            Identity = "NMMRDBRecover-" + Environment.MachineName;
            arguments.Add(new KeyValuePair<string, object>("Name", Identity));

            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxRestoreRequest", arguments);
            if (results == null || results.Count == 0)
            {
                return null;
            }

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Identity", null);
            if (propValues == null || propValues.Length == 0)
            {
                return null;
            }
            else
            {
                Id = propValues[0];
                if (status == false)
                {
                    return Id;
                }

                propValues = Utils.GetPSPropertyInfoStringValues(results, "Status", null);
                if (propValues == null || propValues.Length == 0)
                {
                    return null;
                }
                else
                {
                    Status = propValues[0];
                }
            }

            /*
             * Now call Get-MailboxRestoreRequestStatistics to get %complete and bad items.
             */
            arguments.Clear();
            arguments.Add(new KeyValuePair<string, object>("Identity", Id));
            results = this.RunPowershellCommand<PSObject>("Get-MailboxRestoreRequestStatistics", arguments);

            if (results == null || results.Count == 0)
            {
                return null;
            }
            else
            {
                propValues = Utils.GetPSPropertyInfoStringValues(results, "PercentComplete", null);
                if (propValues == null || propValues.Length == 0)
                {
                    return null;
                }
                else
                {
                    percentComplete = propValues[0];
                    // Bad items are read only when progress is not zero; at 0% the count is set to
                    // "0" without reading it. Convert.ToInt32 throws on text that is not a number.
                    if (Convert.ToInt32(percentComplete) != 0)
                    {
                        propValues = Utils.GetPSPropertyInfoStringValues(results, "BadItemsEncountered", null);
                        if (propValues == null || propValues.Length == 0)
                        {
                            return null;
                        }
                        else
                        {
                            Bad = propValues[0];
                        }
                    }
                    else
                    {
                        Bad = "0";
                    }
                }
            }

            // The comparison is exact and case-sensitive. Only Completed and Failed drop the
            // percentage from the message.
            if ((Status == "Completed") || (Status == "Failed"))
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("{0}, {1} bad items encountered", Status, Bad);
                returnValue = builder.ToString();
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("{0}, {1}% complete, {2} bad items encountered", Status, percentComplete, Bad);
                returnValue = builder.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// True only when the first ViewEntireForest value is exactly "True", compared
        /// case-sensitively.
        /// </summary>
        bool GetViewEntireForestPermission()
        {
            bool retVal = false;

            Collection<PSObject> results =
                                 this.RunPowershellCommand<PSObject>("Get-AdServerSettings", null);

            string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "ViewEntireForest", null);
            if (propValues.Length != 0 && (string.Compare(propValues[0], "True") == 0))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Sets ViewEntireForest and reads it back. Returns true when the read-back value agrees
        /// with allow.
        /// </summary>
        bool SetViewEntireForestPermission(bool allow)
        {
            bool retVal = false;

            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("ViewEntireForest", allow));
            this.RunPowershellCommand<PSObject>("Set-AdServerSettings", arguments);

            bool result = this.GetViewEntireForestPermission();
            if ((allow && ((result) != false)) ||
                (!allow && !result))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Starts a New-MailboxRestoreRequest that copies sourceMailbox from the recovery database
        /// into targetMailbox. The FLDR= path in targetFolder is turned into a root folder and an
        /// include filter. Returns true only when exactly one object comes back, and any exception
        /// becomes false. The request name is fixed per machine, so GetRestoreStatusOrId can track
        /// one request at a time.
        /// </summary>
        public bool CopyRDBContents(string dbName, string sourceMailbox, string targetFolder,
                                                     string targetMailbox)
        {
            int index;
            string sourceFolder = targetFolder;
            string domainFolder = string.Empty;
            string dstFolder = string.Empty;
            string reqName = string.Empty;

            if (string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(sourceMailbox) ||
                string.IsNullOrEmpty(targetFolder) || string.IsNullOrEmpty(targetMailbox))
            {
                throw new ArgumentNullException("One of the parameters of CopyRDBContents is null or empty.");
            }

            /*
             * FLDR= is the delimiter used by Get-MailboxRestoreRequest.
             * 
             * Following is how we are trying to construct the target folder in the
             * target mailbox.
             * 
             * For target mailbox to be
             *            domain\mbx
             * and the target folder to be in the inbox (which is typical for most mbx)
             *            domain\mbx\FLDR=inbox
             * the value of TargetRootFolder we pass to new-mbxrestorereq would be:
             *            /inbox/FLDR=mbx
             *     
             *      
             * if we want the folder structure: domain\mbx\FLDR=inbox\FLDR=a\FLDR=b\FLDR=c,
             * then we would need to create 'c' under domain\mbx\FLDR=inbox\FLDR=a\FLDR=b\FLDR=c.
             * 
             * The targetfolder in NMM needs to be specified in this fashion: 
             * domain\mbx\FLDR=inbox\FLDR=a\FLDR=b\FLDR=c.
             * Hence we need to extract everything upto inbox and/or create a folder c after which
             * NMMRDBRecover will be recovered in the manner above.
             */
            /* Start working on targetFolder */
            index = targetFolder.IndexOf("FLDR=");
            // For example, "dom\mbx\FLDR=inbox\FLDR=a" gives domainFolder "dom\mbx\" and leaves
            // "a". With a single marker, as in "dom\mbx\FLDR=inbox", nothing is left after it, so
            // the folder becomes empty. Without any marker, the whole text is kept.
            if (index != -1)
            {
                /*
                 * If we found FLDR=, remove everything upto FLDR=mbx and on the rest
                 * prepend \FLDR=mbx
                 */
                domainFolder = targetFolder.Substring(0, index);

                targetFolder = targetFolder.Substring(index + 5);
                index = targetFolder.IndexOf("FLDR=");
                if (index != -1)
                {
                    targetFolder = targetFolder.Substring(index + 5);
                }
                else
                {
                    targetFolder = "";
                }
            }
            targetFolder = targetFolder.Replace("\\", "\\\\");
            targetFolder = targetFolder.Replace("/", "\\/");
            targetFolder = targetFolder.Replace("FLDR=", "/");
            targetFolder = targetFolder + "/*";

            /*
            * postfix the sourceMailbox to domainFolder. This might be necessary when the user recovers
            * from an alternate location
            */
            dstFolder = domainFolder + "FLDR=" + sourceMailbox;
            // With domainFolder "dom\mbx\" and sourceMailbox "user1", dstFolder becomes
            // "dom\\mbx\\/user1". With no FLDR= in targetFolder, domainFolder is empty and the
            // result is "/user1".
            dstFolder = dstFolder.Replace("\\", "\\\\");
            dstFolder = dstFolder.Replace("/", "\\/");
            dstFolder = dstFolder.Replace("FLDR=", "/");

            /* Call New-MailboxRestoreRequest */
            bool rc = false;

            try
            {
                reqName = "NMMRDBRecover-" + Environment.MachineName;
                List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();

                arguments.Add(new KeyValuePair<string, object>("SourceDatabase", dbName));
                arguments.Add(new KeyValuePair<string, object>("SourceStoreMailbox", sourceMailbox));
                arguments.Add(new KeyValuePair<string, object>("TargetMailbox", targetMailbox));
                arguments.Add(new KeyValuePair<string, object>("Targetrootfolder", dstFolder));
                arguments.Add(new KeyValuePair<string, object>("IncludeFolders", targetFolder));
                arguments.Add(new KeyValuePair<string, object>("Name", reqName));
                /*
                 * Allow a mismatch between the mailbox legacy DN and the folder on which
                 * the restore request is made.
                 */
                arguments.Add(new KeyValuePair<string, object>("AllowLegacyDnMismatch", new SwitchParameter(true)));
                arguments.Add(new KeyValuePair<string, object>("ExcludeDumpster", new SwitchParameter(false)));

                Collection<PSObject> results = this.RunPowershellCommand<PSObject>("New-MailboxRestoreRequest", arguments);

                // Exactly one returned object counts as success. Zero or several leave rc false.
                if (results != null && results.Count == 1)
                {
                    rc = true;
                }
            }
            catch (Exception)
            {
                if (rc)
                {
                    this.SetViewEntireForestPermission(false);
                }
                // Any exception from the request, including a rejected parameter, is reported only
                // as false.
                rc = false;
            }
            return rc;
        }

        /// <summary>
        /// Disable Indexing of RPCs done on RDB. This results in the RDB mount 
        /// to happen much faster and is preferred for user scenario recoveries.
        /// </summary>

        public void DisableIndexSearching(string rdbName)
        {
            /* Disable DB Level Feature */
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            // Nothing is read back after the change, so callers do not learn whether the setting
            // took.
            arguments.Add(new KeyValuePair<string, object>("Identity", rdbName));
            /* Disables the Indexing of search using RPCs for unindexed outlook clients (2000,2003) */
            arguments.Add(new KeyValuePair<string, object>("IndexEnabled", new SwitchParameter(false)));
            this.RunPowershellCommand<PSObject>("Set-MailboxDatabase", arguments);
        }

        /// <summary>
        /// Finds the recovery database mounted on this machine and returns its
        /// RpcClientAccessServer cut at the first dot. For example, "cas1.D" gives "cas1". No
        /// mounted recovery database, or no value, gives null.
        /// </summary>
        public string GetClientAccessServerForMountedRDB()
        {
            string rdb = this.GetMountedRDBonServer(Environment.MachineName);
            if (string.IsNullOrEmpty(rdb))
            {
                return null;
            }

            try
            {
                Collection<PSObject> results = GetMailboxDatabase(rdb);
                if (results != null && results.Count > 0)
                {
                    string[] rpcServers = Utils.GetPSPropertyInfoStringValues(results, "RpcClientAccessServer", null);
                    if (rpcServers == null || rpcServers.Length == 0)
                    {
                        return null;
                    }
                    // A value without a dot is returned whole.
                    int start = rpcServers[0].IndexOf('.');
                    if (start == -1)
                    {
                        return rpcServers[0];
                    }
                    return rpcServers[0].Substring(0, start);
                }
            }
            catch(Exception err)
            {
                throw err;
            }
            return null;
        }

        /// <summary>
        /// Returns the DisplayName of the mailboxes that Get-Mailbox -Monitoring reports.
        /// </summary>
        public string[] GetHealthMailboxes()
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Monitoring", null));

            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-Mailbox", arguments);

            List<KeyValuePair<string, object>> arguments2 = new List<KeyValuePair<string, object>>();
            /* Returns only Display name now, needs to be extended if need arises */
            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "DisplayName", null);

            return valueList;
        }

        /// <summary>
        /// Returns the DisplayName of mailboxes whose RecipientTypeDetails is DiscoveryMailbox.
        /// </summary>
        public string[] GetDiscoveyMailboxes()
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("RecipientTypeDetails", "DiscoveryMailbox"));

            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-Mailbox", arguments);

            List<KeyValuePair<string, object>> arguments2 = new List<KeyValuePair<string, object>>();
            /* Returns only Display name now, needs to be extended if need arises */
            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "DisplayName", null);

            return valueList;
        }

        /// <summary>
        /// Returns the DisplayName of the mailboxes that Get-Mailbox -Arbitration reports.
        /// </summary>
        public string[] GetArbitrationMailboxes()
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Arbitration", null));

            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-Mailbox", arguments);

            List<KeyValuePair<string, object>> arguments2 = new List<KeyValuePair<string, object>>();
            /* Returns only Display name now, needs to be extended if need arises */
            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "DisplayName", null);

            return valueList;
        }

        /// <summary>
        /// Works like GetUserSMTPAddress, but for the user name read by
        /// ReadUserCredentials.GetUserDetails. The password output is not used.
        /// </summary>
        public string GetLoggedUserSMTPAddress()
        {
            String cmd = "get-mailbox";

            try
            {
                string userName = string.Empty;
                string password = string.Empty;
                ReadUserCredentials.GetUserDetails(out userName, out password);

                List<KeyValuePair<string, object>> arguments =
                                 new List<KeyValuePair<string, object>>();
                arguments.Add(new KeyValuePair<string, object>("identity", userName));

                Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

                if (results.Count > 0)
                {
                    string[] retValues = Utils.GetPSPropertyInfoStringValues(results, "PrimarySmtpAddress", null);

                    /*
                     * Fail if not populated or empty.
                     */
                    if (retValues == null || retValues.Length == 0)
                    {
                        return null;
                    }

                    string userSMTPAddr = retValues[0];

                    return userSMTPAddr;
                }
            }

            catch (Exception err)
            {
                throw err;
            }
            return null;
        }

        /// <summary>
        /// Fills the out parameters with the first external and internal client authentication
        /// methods from Outlook Anywhere. Returns true only when all four values exist and at least
        /// one of ExternalClientsRequireSsl or InternalClientsRequireSsl is True. With SSL off on
        /// both, the out values are filled but false is returned. If any value is missing, both
        /// stay empty.
        /// </summary>
        public bool GetAuthenticationInfo(string serverName, out string externalClientAuthenticationMethod, out string internalClientAuthenticationMethod)
        {
            bool retVal = false;
            String cmd = "get-outlookanywhere";
            externalClientAuthenticationMethod = string.Empty;
            internalClientAuthenticationMethod = string.Empty;

            try
            {
                List<KeyValuePair<string, object>> arguments =
                                 new List<KeyValuePair<string, object>>();
                arguments.Add(new KeyValuePair<string, object>("ADPropertiesOnly", null));
                if (this.IsClientAccessServer(serverName))
                {
                    arguments.Add(new KeyValuePair<string, object>("Server", serverName));
                }
                Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

                if (results.Count > 0)
                {
                    string[] externalAuthMethods = Utils.GetPSPropertyInfoStringValues(results, "ExternalClientAuthenticationMethod", null);
                    string[] internalAuthMethods = Utils.GetPSPropertyInfoStringValues(results, "InternalClientAuthenticationMethod", null);
                    string[] externalSslReq = Utils.GetPSPropertyInfoStringValues(results, "ExternalClientsRequireSsl", null);
                    string[] internalSslReq = Utils.GetPSPropertyInfoStringValues(results, "InternalClientsRequireSsl", null);

                    /*
                     * Fail if not populated or empty.
                     */
                    if (externalAuthMethods == null || externalAuthMethods.Length == 0 ||
                        internalAuthMethods == null || internalAuthMethods.Length == 0 ||
                        externalSslReq == null || externalSslReq.Length == 0 ||
                        internalSslReq == null || internalSslReq.Length == 0)
                    {
                        return retVal;
                    }
                    externalClientAuthenticationMethod = externalAuthMethods[0];
                    internalClientAuthenticationMethod = internalAuthMethods[0];
                    // A single side requiring SSL is enough for true. The two flags are combined
                    // with OR.
                    if (externalSslReq[0].Equals("True", StringComparison.OrdinalIgnoreCase) ||
                        internalSslReq[0].Equals("True", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            catch (Exception err)
            {
                throw err;
            }
            return retVal;
        }

        /// <summary>
        /// Retrieve exchange server's LegacyDN from AD
        /// </summary>
        /// <param name="serverName">Name of the Cas server</param>
        /// <returns></returns>
        public string GetLegacyDN(bool casArray, string serverName)
        {
            // With casArray true, the identity is looked up as a client access array instead of an
            // Exchange server. The first ExchangeLegacyDN from either cmdlet is returned, or null.
            String cmd = "Get-ExchangeServer";
            if (casArray)
            {
                cmd = "Get-ClientAccessArray";
            }

            try
            {
                List<KeyValuePair<string, object>> arguments =
                                 new List<KeyValuePair<string, object>>();
                arguments.Add(new KeyValuePair<string, object>("Identity", serverName));

                Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

                if (results.Count > 0)
                {
                    string[] retValues = Utils.GetPSPropertyInfoStringValues(results, "ExchangeLegacyDN", null);

                    /*
                     * Fail if not populated or empty.
                     */
                    if (retValues == null || retValues.Length == 0)
                    {
                        return null;
                    }

                    string cmsLegDN = retValues[0];

                    return cmsLegDN;
                }
            }

            catch (Exception err)
            {
                throw err;
            }
            return null;
        }

        /// <summary>
        /// Returns the mailbox database name and server name that the given user's mailbox resides in
        /// </summary>
        /// <param name="userName">User Name of the user exchange mailbox whose mailbox database and server name is sought</param>
        /// <param name="databaseName">name of the mailbox database the user mailbox resides in</param>
        /// <param name="serverName">name of the exchange server where the user mailbox database located</param>
        /// <returns></returns>
        public bool GetUserMailboxDatabaseNServer(string userName, out string databaseName, out string serverName)
        {
            // Both out values start empty. They are set, and true returned, only when both
            // Database and ServerName come back for the mailbox.
            databaseName = string.Empty;
            serverName = string.Empty;
            bool retVal = false;

            string cmd = "Get-Mailbox";

            try
            {
                List<KeyValuePair<string, object>> arguments =
                                 new List<KeyValuePair<string, object>>();
                arguments.Add(new KeyValuePair<string, object>("Identity", userName));

                Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

                if (results.Count > 0)
                {
                    string[] retValuesDBName = Utils.GetPSPropertyInfoStringValues(results, "Database", null);
                    string[] retValuesServerName = Utils.GetPSPropertyInfoStringValues(results, "ServerName", null);

                    /*
                     * Fail if not populated or empty.
                     */
                    if (retValuesDBName == null || retValuesDBName.Length == 0 ||
                        retValuesServerName == null || retValuesServerName.Length == 0)
                    {
                        return retVal;
                    }
                    databaseName = retValuesDBName[0];
                    serverName = retValuesServerName[0];
                    return true;
                }
            }

            catch (Exception err)
            {
                throw err;
            }
            return retVal;
        }

        /// <summary>
        /// dbNServerName is a copy identity such as "DB01\MBX1" and goes straight to
        /// Get-MailboxDatabaseCopyStatus. The first ContentIndexState is returned, or null.
        /// </summary>
        public string GetContentIndexState(string dbNServerName)
        {
            String cmd = "Get-MailboxDatabaseCopyStatus";
            try
            {
                List<KeyValuePair<string, object>> arguments =
                                 new List<KeyValuePair<string, object>>();
                arguments.Add(new KeyValuePair<string, object>("Identity", dbNServerName));

                Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

                if (results.Count > 0)
                {
                    string[] retValues = Utils.GetPSPropertyInfoStringValues(results, "ContentIndexState", null);

                    /*
                     * Fail if not populated or empty.
                     */
                    if (retValues == null || retValues.Length == 0)
                    {
                        return null;
                    }

                    string indexState = retValues[0];

                    return indexState;
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return null;
        }

        /// <summary>
        /// Returns the names of the public folder databases that Get-PublicFolderDatabase reports
        /// for serverName. arguments2 stays null, so no extra argument list is passed.
        /// </summary>
        public string[] GetPublicFolderDatabasesOnServer(string serverName)
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            List<KeyValuePair<string, object>> arguments2 = null;

            arguments.Add(new KeyValuePair<string, object>("server", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-PublicFolderDatabase", arguments);

            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, "Name", arguments2);
            return valueList;
        }

        /*
         * Size is returned in Bytes and hence needs to be divided by 1,024 * 1,024 to get size is mb
         */
        public long GetDatabaseSize()
        {
            // Adds up DatabaseSize over every mailbox database returned with Status, then turns
            // the byte total into whole megabytes by integer division.
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Status", null));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabase", arguments);
            long dbSize = 0;
            if (results != null && results.Count > 0)
            {
                string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "DatabaseSize", null);
                foreach (String value in propValues)
                {
                    String s = "";
                    // The regex takes the text after "(" up to the last whitespace before the
                    // final word. For example, "1.5 GB (1,610,612,736 bytes)" captures
                    // "1,610,612,736".
                    Regex regEx = new Regex(@"\((.*)\s\S*", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    MatchCollection matches = regEx.Matches(value);

                    // After commas are removed, "1610612736" is parsed. A value with no "(" leaves
                    // no match, and indexing matches[0] then throws.
                    s = matches[0].Groups[1].Value.Replace(",", "");
                    dbSize += long.Parse(s);
                }
                // Division happens once, on the total. 1610612736 bytes gives 1536. Two databases
                // of 600,000 bytes each count as 1 MB together, where each alone would round down
                // to 0.
                dbSize = dbSize / 1024 / 1024;
            }
            return dbSize;
        }

        /// <summary>
        /// Builds a four-part version from AdminDisplayVersion, joining the first number pair and
        /// the last number pair with a dot.
        /// </summary>
        public string GetFullExchangeVersion(string serverName)
        {
            string fullExchangeVersion;
            string[] propValues = GetExchangeServerProperty(serverName, "AdminDisplayVersion");

            Regex regEx = new Regex(@"(\d+\.\d+).*\s(\d+\.\d+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            MatchCollection matches = regEx.Matches(propValues[0]);
            fullExchangeVersion = (matches[0].Groups[1]).ToString() + "." + (matches[0].Groups[2]).ToString();
             
            return fullExchangeVersion;
        }

        /// <summary>
        /// Looks up the computer account by the first label of computerName in the current domain,
        /// then reads userAccountControl fresh over LDAP. Any failure is traced and returns false,
        /// including an account that is not found, where computerPrin is null.
        /// </summary>
        public bool IsTrustedForDelegation(string computerName)
        {
            //We will check whether the trusted for delegation flag is set for the specified computername 

            bool trustedForDelegationflag = false;

            try
            {
                int TrustedForDelegationFlagVal = 0x80000;
                string computerDistinguishedName = string.Empty;
                int uac = 0;

                if (!string.IsNullOrEmpty(computerName))
                {
                    string[] splitValues = computerName.Split('.');
                    using (PrincipalContext ctx = new PrincipalContext(ContextType.Domain))
                    {
                        // Only the text before the first dot is used, so "mbx1.D" and "mbx1" find
                        // the same account.
                        using (ComputerPrincipal computerPrin = ComputerPrincipal.FindByIdentity(ctx, splitValues[0]))
                        {
                            computerDistinguishedName = computerPrin.DistinguishedName;

                            using (DirectoryEntry de = new DirectoryEntry("LDAP://" + computerDistinguishedName))
                            {
                                de.RefreshCache(new string[] { "userAccountControl" });
                                uac = (int)de.Properties["userAccountControl"].Value;
                                Trace.WriteLine("Value of UAC: " + uac.ToString("X")); 
                                // This is a bit test against the mask. For example, 0x81000 has
                                // bit 0x80000 set and gives true, while 0x1000 gives false.
                                if ((uac & TrustedForDelegationFlagVal) == TrustedForDelegationFlagVal)
                                    trustedForDelegationflag = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
              Trace.WriteLine("Error Information: " + ex.ToString());
            }
            return trustedForDelegationflag;
        }
        /// <summary>
        /// Maps AdminDisplayVersion text to an ExchangeVersion int: "Version 14." is 1 (2010),
        /// "Version 15.0" is 2, "15.1" is 3 and "15.2" is 4. An empty server name or no matching
        /// text gives 0.
        /// </summary>
        public int GetExchangeVersionEnum(string serverName)
        {
            int exchangeVersion = (int)ExchangeVersion.EXCH_NONE;

            if (String.IsNullOrEmpty(serverName))
            {
                return exchangeVersion;
            }
            string[] adminDisplayVersions = GetExchangeServerProperty(serverName, "AdminDisplayVersion");
            // When several values come back, each match overwrites the previous one, so the last
            // matching value wins.
            foreach (string val in adminDisplayVersions)
            {
                if (val.Contains("Version 14."))
                {
                    exchangeVersion = (int)ExchangeVersion.EXCH_2010;
                }
                else if (val.Contains("Version 15.0"))
                {
                    exchangeVersion = (int)ExchangeVersion.EXCH_2013;
                }
                else if (val.Contains("Version 15.1"))
                {
                    exchangeVersion = (int)ExchangeVersion.EXCH_2016;
                }
                else if (val.Contains("Version 15.2"))
                {
                    exchangeVersion = (int)ExchangeVersion.EXCH_2019;
                }
            }
            return exchangeVersion;
        }

        /// <summary>
        /// Calls ReleasePowerShell and suppresses finalization. The AssemblyResolve subscription
        /// added in the constructor is not removed.
        /// </summary>
        public void Dispose()
        {
            this.ReleasePowerShell();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs Get-ExchangeServer for one identity and returns every value of the named property.
        /// GetFullExchangeVersion reads index 0 of this array directly.
        /// </summary>
        private string[] GetExchangeServerProperty(string serverName, string PropertyName)
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Identity", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-ExchangeServer", arguments);
            string[] valueList = Utils.GetPSPropertyInfoStringValues(results, PropertyName, null);
            return valueList;
        }


        /// <summary>
        /// Returns the server's first Guid as text. A result with no objects or no Guid gives null.
        /// </summary>
        public string GetExchangeServerGUID(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("Unable to obtain Exchange Server GUID because server name is NULL or empty");
            }

            string serverGuid = null;
            Collection<PSObject> results;
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Identity", serverName));
            results = this.RunPowershellCommand<PSObject>("Get-ExchangeServer", arguments);

            string[] propValues = null;
            if (results != null && results.Count != 0)
            {
                propValues = Utils.GetPSPropertyInfoStringValues(results, "Guid", null);
            }
            else
            {
                return null;
            }

            if (propValues != null)
            {
                serverGuid = propValues[0];
            }

            return serverGuid;
        }

        /// <summary>
        /// Returns the DAG's first Guid. Names IsDAG does not recognise give null, because
        /// GetDatabaseAvailabilityGroup then skips the query.
        /// </summary>
        public string GetExchangeDagGUID(string DagName)
        {
            string DagGuid = null;
            if (string.IsNullOrEmpty(DagName))
            {
                throw new ArgumentNullException("Unable to obtain Exchange DAG GUID because server name is NULL or empty");
            }

            Collection<PSObject> results = GetDatabaseAvailabilityGroup(DagName);
            if (results == null || results.Count == 0)
            {
                return null;
            }

            string[] propResult = Utils.GetPSPropertyInfoStringValues(results, "Guid", null);
            if (propResult == null)
            {
                return null;
            }
            else
            {
                DagGuid = propResult[0];
            }
            return DagGuid;
        }

        /*
         * helper functions
         */
        protected Collection<PSObject> GetMailboxStatistics(string dbName)
        {
            // Returns statistics for every mailbox in dbName, using the lower-case database
            // parameter.
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("database", dbName));
            return this.RunPowershellCommand<PSObject>("Get-MailboxStatistics", arguments);
        }

        /// <summary>
        /// Runs Get-MailboxDatabase with Identity dbName, with no public folder check first.
        /// </summary>
        protected Collection<PSObject> GetMailboxDatabase(string dbName)
        {
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
            return this.RunPowershellCommand<PSObject>("Get-MailboxDatabase", arguments);
        }

        /// <summary>
        /// Queries one DAG only when IsDAG accepts the name, short or qualified with the computer's
        /// domain. The name is passed on as given.
        /// </summary>
        protected Collection<PSObject> GetDatabaseAvailabilityGroup(string dagName)
        {
            if (this.IsDAG(dagName))
            {
                List<KeyValuePair<string, object>> arguments =
                          new List<KeyValuePair<string, object>>();

                arguments.Add(new KeyValuePair<string, object>("Identity", dagName));
                return this.RunPowershellCommand<PSObject>("Get-DatabaseAvailabilityGroup", arguments);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unfiltered query whose names fill the DAG cache through GetDAGs.
        /// </summary>
        protected Collection<PSObject> GetDatabaseAvailabilityGroup()
        {
            return this.RunPowershellCommand<PSObject>("Get-DatabaseAvailabilityGroup", null);
        }

        /// <summary>
        /// Keeps the Get-MailboxDatabase -Status objects whose Recovery value reads True, ignoring
        /// case. Returns an empty collection, never null.
        /// </summary>
        protected Collection<PSObject> GetRecoveryDatabases()
        {
            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Status", null));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabase", arguments);

            Collection<PSObject> recoveryDatabases = new Collection<PSObject>();

            if (results != null && results.Count > 0)
            {
                for (int i = 0; i < results.Count; i++)
                {
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> props = results[i].Properties.Match("Recovery");
                    // Objects without a Recovery property have Count 0 and are skipped before the
                    // value is read.
                    if (props.Count != 0 && string.Compare(props[0].Value.ToString(), "True", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        recoveryDatabases.Add(results[i]);
                    }
                }
            }
            return recoveryDatabases;
        }

        /// <summary>
        /// Returns null when servername matches a DAG name, so DAG names never reach
        /// Get-MailboxServer. GetServersDAG then finds no DAG for them.
        /// </summary>
        protected Collection<PSObject> GetMailboxServer(string servername)
        {
            if (!this.IsDAG(servername))
            {
                List<KeyValuePair<string, object>> arguments =
                          new List<KeyValuePair<string, object>>();

                arguments.Add(new KeyValuePair<string, object>("Identity", servername));
                return this.RunPowershellCommand<PSObject>("Get-MailboxServer", arguments);
            }
            else
            {
                /* trying to run a command for a DAG. Return null results */
                return null;
            }
        }

        /// <summary>
        /// Runs the copy status query only for names not in the public folder cache. A copy
        /// identity such as "DB01\MBX1" is compared whole against the cached names.
        /// </summary>
        protected Collection<PSObject> GetMailboxDatabaseCopyStatus(string dbName)
        {
            if (!this.IsPublicFolder(dbName))
            {
                List<KeyValuePair<string, object>> arguments =
                          new List<KeyValuePair<string, object>>();

                arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
                return this.RunPowershellCommand<PSObject>("Get-MailboxDatabaseCopyStatus", arguments);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Loads the public folder database names once with an unfiltered Get-PublicFolderDatabase,
        /// then compares dbName exactly and case-sensitively. An empty name returns false before
        /// anything is loaded.
        /// </summary>
        protected bool IsPublicFolder(string dbName)
        {
            if (String.IsNullOrEmpty(dbName))
            {
                return false;
            }

            // The list is loaded only while it is null. A null result from
            // Utils.GetPSPropertyInfoStringValues would leave it null, and the query would run
            // again on the next call.
            if (this.publicFolderDBList == null)
            {
                Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-PublicFolderDatabase", null);
                this.publicFolderDBList = Utils.GetPSPropertyInfoStringValues(results, "Name", null);
            }
            foreach (String name in this.publicFolderDBList)
            {
                if (dbName == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Differs from GetPublicFolderDatabase2010 in two ways: it omits Status and throws on an
        /// empty name. Names that are not public folder databases give null.
        /// </summary>
        protected Collection<PSObject> GetPublicFolderDatabases(string dbName)
        {
            if (String.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("GetPublicFolderDatabases dbName null or empty.");
            }

            if (this.IsPublicFolder(dbName))
            {
                List<KeyValuePair<string, object>> arguments =
                          new List<KeyValuePair<string, object>>();

                arguments.Add(new KeyValuePair<string, object>("Identity", dbName));
                return this.RunPowershellCommand<PSObject>("Get-PublicFolderDatabase", arguments);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Asks for the copy dbName\serverName and returns true when any returned Name starts with
        /// dbName, ignoring case, before its first backslash. For example, Name "DB01\MBX1" matches
        /// dbName "db01". Empty inputs give false without a query, and public folder names are not
        /// excluded.
        /// </summary>
        private bool IsDatabaseOnDAGServer(string dbName, string serverName)
        {
            if( String.IsNullOrEmpty(dbName) ||
                String.IsNullOrEmpty(serverName))
            {
                return false;
            }

            // retrieve all copies on that server
            string identity = dbName + '\\' + serverName;
            List<KeyValuePair<string, object>> arguments =
                   new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Identity", identity));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailboxDatabaseCopyStatus", arguments);

            string[] pNames = Utils.GetPSPropertyInfoStringValues(results, "Name", null);

            foreach (string pName in pNames)
            {
                // A Name without a backslash is compared whole.
                string[] pNameValues = pName.Split('\\');
                if (String.Compare(pNameValues[0], dbName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks, after a mount, whether it took on this machine. A public folder database is
        /// checked once through Mounted. For a database with a local copy, the copy Status is
        /// polled: Unknown logs and sleeps, Mounted returns true, and any other status or no status
        /// returns false at once. A database with neither returns false.
        /// </summary>
        private bool WaitForMountCompletion(string dbName)
        {
            string serverName = Environment.MachineName;
            if (String.IsNullOrEmpty(dbName) ||
                String.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("IsMounted dbName or serverName null or empty.");
            }

            if (IsPublicFolderDatabase(dbName))
            {
                /* check of public folder db */
                Collection<PSObject> results = GetPublicFolderDatabase2010(dbName);
                string[] pMount = Utils.GetPSPropertyInfoStringValues(results, "Mounted", null);
                if (pMount == null || pMount.Length == 0)
                {
                    return false;
                }
                else if (String.Compare("True", pMount[0], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (this.IsDatabaseOnDAGServer(dbName, serverName))
            {
                Collection<PSObject> results;
                string[] pStatus;
                string lLogPath = null;
                string lLogMsg = null;
                // The poll count comes from CMD_RETRIES in the registry, with cmdRetries as the
                // default when the value is absent.
                int mountRetry = (int)Microsoft.Win32.Registry.GetValue(RalsafenRegistryKey, "CMD_RETRIES", cmdRetries);
                // The post-decrement runs the body exactly mountRetry times. With 12, twelve
                // Unknown readings log "MountRetries : 11" down to 0, sleep 60 seconds in total,
                // and then fall through to false.
                while (mountRetry-- > 0)
                {
                    results = GetMailboxDatabaseCopyStatus(dbName + '\\' + serverName);
                    pStatus = Utils.GetPSPropertyInfoStringValues(results, "Status", null);
                    if (pStatus == null || pStatus.Length == 0)
                    {
                        mountRetry = 0;
                        return false;
                    }
                    else if (String.Compare("Unknown", pStatus[0], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The log path is built on the first Unknown reading and reused for later
                        // polls in the same call.
                        if (lLogPath == null)
                        {
                            string loggingDirectory = (string)Microsoft.Win32.Registry.GetValue(RalsafenRegistryKey, "Path", null);
                            lLogPath = loggingDirectory + "applogs\\NMMPowershell.log";
                        }
                        if (lLogPath != null)
                        {
                            // The log is opened in append mode and closed after each write, so
                            // entries from repeated mounts accumulate in one file.
                            using (StreamWriter lLogWriter = new StreamWriter(lLogPath, true))
                            {
                                this.Print_log_info(results, lLogWriter);
                                lLogWriter.WriteLine("Retrying after 5 seconds. MountRetries : " + mountRetry);
                            }
                            System.Threading.Thread.Sleep(5000);
                        }
                    }
                    else
                    {
                        mountRetry = 0;
                        if (String.Compare("Mounted", pStatus[0], StringComparison.OrdinalIgnoreCase) == 0)
                        {

                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first Name that Get-MailBoxServer reports for the given identity, or null
        /// when nothing is found. GetServerRDBs uses it to turn the caller's server name into the
        /// form the database objects carry.
        /// </summary>
        protected string StripDomainNameFromServer(string serverName)
        {
            List<KeyValuePair<string, object>> arguments =
                      new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", serverName));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>("Get-MailBoxServer", arguments);
            if (results != null && results.Count != 0)
            {
                string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Name", null);
                return propValues[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Return true if the given database is a recovery database, false otherwise
        /// 
        /// </summary>
        /// <param name="dbId">name of the database in the form of database[\server]</param>
        /// <returns>true if the database is a recovery database, false otherwise</returns>
        public bool IsRDB(string dbId)
        {
            // Returns true only when the first Recovery value is exactly "True", compared
            // case-sensitively. No result or any other value means not a recovery database.
            // Several list methods call this once per name, so each entry costs one query.
            string cmd = "Get-MailBoxDatabase";

            List<KeyValuePair<string, object>> arguments =
            new List<KeyValuePair<string, object>>();

            arguments.Add(new KeyValuePair<string, object>("Identity", dbId));
            Collection<PSObject> results = this.RunPowershellCommand<PSObject>(cmd, arguments);

            if (results != null && results.Count != 0)
            {
                string[] propValues = Utils.GetPSPropertyInfoStringValues(results, "Recovery", null);
                if (propValues != null && propValues.Length != 0)
                {
                    // The comparison has no StringComparison argument, so it is case-sensitive.
                    return (String.Compare(propValues[0], "True") == 0 ? true : false);
                }
            }
            return (false);
        }

        /// <summary>
        /// Turns BackgroundDatabaseMaintenance off on the named database with a false
        /// SwitchParameter. Nothing is read back afterwards.
        /// </summary>
        public void DisableMaintenanceSchedule(string rdbName)
        {
            /* Disable DB Level Feature */
            List<KeyValuePair<string, object>> arguments = new List<KeyValuePair<string, object>>();
            arguments.Add(new KeyValuePair<string, object>("Identity", rdbName));
            arguments.Add(new KeyValuePair<string, object>("BackgroundDatabaseMaintenance", new SwitchParameter(false)));
            this.RunPowershellCommand<PSObject>("Set-MailboxDatabase", arguments);
        }

        /// <summary>
        /// Handles failed loads of any assembly whose name contains Microsoft.Exchange. It loads
        /// the dll named by the first comma-separated part of the full name from the V14 bin folder
        /// under Program Files. For example, "Microsoft.Exchange.Data, Version=..." loads
        /// Microsoft.Exchange.Data.dll. Other names return null, so the normal load failure goes
        /// ahead.
        /// </summary>
        internal static Assembly AssemblyResolver(object obj, ResolveEventArgs args)
        {
            if (args.Name.Contains("Microsoft.Exchange"))
            {
                // get the Program Files directory where exchange management tools are installed
                string pfDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

                // constuct the path to the dlls
                // of the form C:\Program Files\Microsoft\Exchange Server\V14\bin\Microsoft.Exchange.Clients.Outlook.Common.dll
                string fullPath = pfDir + @"\Microsoft\Exchange Server\V14\bin\";

                // The full display name includes version and culture, so only the part before the
                // first comma is used as the file name.
                string assemblyToLoad = args.Name;

                // strip the version number and load it
                return Assembly.LoadFrom(Path.Combine(fullPath, assemblyToLoad.Split(',')[0] + ".dll"));
            }
            return null;
        }
    }
}
