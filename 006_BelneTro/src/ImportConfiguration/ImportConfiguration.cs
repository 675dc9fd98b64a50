/*
 * Implements a PowerShell cmdlet that gathers Exchange backup settings into one Hashtable and
 * emits them as a single ImportJobOutput object. The settings come from one of three sources. The
 * first is a key=value config file. The second, for backup, is the configrecords table of a local
 * SQLite database, filtered by asset names and PROTECTION. The third, for restore, is that table
 * or a PersistedSettings.xml fallback. Unless the file supplies one, ClientName is derived from
 * the host's Database Availability Group membership, queried over a remote Exchange PowerShell
 * session. When several storage targets qualify, the user picks one from a console menu.
 * BeginProcessing and ProcessRecord only validate, while EndProcessing does the import and writes
 * the result once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using BelneTro;
using System.Xml;
using System.Linq;
using System.DirectoryServices.ActiveDirectory;
using System.Net;
using BelneTro.ImportData;
using System.Security.Principal;
using System.Data.SQLite;
using System.Runtime.InteropServices;
using System.Management.Automation.Host;
using System.Globalization;
using System.Net.NetworkInformation;

namespace BelneTro.ImportConfiguration
{
    /// <summary>
    /// Registers the Import-ExchangeBackupConfigFile cmdlet; every collected setting lives in this
    /// instance's fields until EndProcessing turns them into a single ImportJobOutput.
    /// </summary>
    [Cmdlet(VerbsData.Import, "ExchangeBackupConfigFile")]
    [OutputType(typeof(ImportJobOutput))]
    public class ImportConfiguration : CommonCmdlet
    {
        /// <summary>
        /// Renames config-file keys to the names used in the Hashtable and on ImportJobOutput, so
        /// DEVICE_HOST=x is stored as DataDomainHost. The lookup uses the default case-sensitive
        /// comparer, so only keys spelled exactly like these are renamed; any other spelling is
        /// stored as written.
        /// </summary>
        public Dictionary<String, String> replaceDict = new Dictionary<String, String>(){  { "DDBOOST_USER", "DataDomainUser" },
                                                                                            { "DEVICE_HOST", "DataDomainHost" },
                                                                                            { "DEVICE_PATH", "DataDomainHostPath" },
                                                                                            { "LOCKBOX_PATH", "LockBoxPath" },
                                                                                            { "CLIENT", "ClientName" },
                                                                                            { "DEBUG_LEVEL", "DebugLevel" },
                                                                                            { "SERVER_ORDER_LIST", "ServerOrderList" },
                                                                                            { "DEVICE_FC_SERVICE", "DataDomainFibreChannelHost" },
                                                                                            { "DELETE_DEBUG_LOGS_DAYS", "DeleteDebugLogsInDays" }
                                                                                         };
         /// <summary>
         /// Pairs configrecords column names with the output parameter names they correspond to.
         /// </summary>
         public Dictionary<String, String> sqliteColumnToParameter = new Dictionary<String, String>(){ { "username", "DataDomainUser" },
                                                                                                        { "ddHost", "DataDomainHost" },
                                                                                                        { "devicePath", "DataDomainHostPath" },
                                                                                                        { "retentionPeriod", "Retention" },
                                                                                                        { "debug", "DebugLevel" },
                                                                                                     };
        /// <summary>
        /// Set through ref arguments by GetDagDetails: true only when the local short host name
        /// appears among its DAG's servers.
        /// </summary>
        private bool isDag;
        /// <summary>
        /// Set by GetDagDetails from the DAG's IP address list; it changes which DAG name becomes
        /// ClientName.
        /// </summary>
        private bool isIPLess;
        /// <summary>
        /// Central store of every setting, keyed by output parameter name with string values;
        /// multi-valued DataDomain keys hold comma-joined lists, and CreateImportDataObject reads
        /// it all at the end.
        /// </summary>
        private Hashtable hash = new Hashtable();
        private Dictionary<String, List<StorageDetails>> assetToStorageDict = new Dictionary<String, List<StorageDetails>>();
        /// <summary>
        /// Active configrecords rows for the backup path, one per asset name; a second active row
        /// for the same asset makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<String, StorageDetails> activeAssetToStorageDict = new Dictionary<String, StorageDetails>();
        /// <summary>
        /// Restore candidates in order of first appearance, each a "host + unit + user + retention
        /// + debug" string that is later split on '+'.
        /// </summary>
        private List<string> distinctStorageList = new List<string>();
        /// <summary>
        /// Maps each distinctStorageList entry to the backupTarget of the row that first produced
        /// it, used to tag replication targets in the restore menu.
        /// </summary>
        private Dictionary<String, String> storageProtectionDict = new Dictionary<String, String>();
        /// <summary>
        /// File and folder names joined into the SQLite and XML paths built in EndProcessing.
        /// </summary>
        private string CONFIGDB = "configinfo.db";
        private string CONFIGFOLDER = "config";
        private string COMMONFOLDER = "common";
        private string LOCKBOXFOLDER = "lockbox";
        private string PERSISTEDXML = "PersistedSettings.xml";
        private string SQLITEVERSION = "3";
        /// <summary>
        /// Values for the backupTarget filter: backup reads only PROTECTION rows, restore reads
        /// PROTECTION and REPLICATION, which ConstructSqliteQuery splits on the comma into two IN
        /// items.
        /// </summary>
        private string BACKUPTARGET = "PROTECTION";
        private string BACKUPTARGET_RESTORE = "PROTECTION,REPLICATION";
        /// <summary>
        /// Column names used as keys of the condition map handed to ConstructSqliteQuery.
        /// </summary>
        private string COLUMN_ASSETNAME = "assetName";
        private string COLUMN_BACKUPTARGET = "backupTarget";
        /// <summary>
        /// Filled by GetDagDetails; they stay empty when the host is not in a DAG.
        /// </summary>
        private string dagName = "";
        private string dagGuid = "";
        private string dagFQDN = "";
        /// <summary>
        /// Immutable value holding one storage target from configrecords, with retention already
        /// converted to days by the caller. A default instance has null strings, zero debug level
        /// and false.
        /// </summary>
        private struct StorageDetails
        {
            private string storageUnit;
            private string hostName;
            private string username;
            private string retention;
            private int debugLevel;
            private bool isActive;
            public StorageDetails(string su, string host, string user, string ret, int debug, bool isActive)
            {
                this.storageUnit = su;
                this.hostName = host;
                this.username = user;
                this.retention = ret;
                this.debugLevel = debug;
                this.isActive = isActive;
            }
            public string getStorageUnit()
            {
                return this.storageUnit;
            }

            public string getHostName()
            {
                return this.hostName;
            }

            public string getUsername()
            {
                return this.username;
            }

            public string getRetention()
            {
                return this.retention;
            }

            public int getDebugLevel()
            {
                return this.debugLevel;
            }

            public bool getIsActive()
            {
                return this.isActive;
            }

        }
        #region Properties

        /// <summary>
        /// Asset names to import; when given, the backup path is taken even without -Backup, and
        /// each name must match an active configrecords row.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, Mandatory = false,
                    HelpMessageResourceId = "ImportIdentityHelpMessage",
                    HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public String[] Identity { get; set; }

        /// <summary>
        /// Path of a key=value file; when non-empty it replaces the database lookup, and Backup and
        /// Identity then only influence how ClientName is derived.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true, Mandatory = false,
                    HelpMessageResourceId = "ConfigFileHelpMessage",
                    HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public String ConfigFile { get; set; }

        /// <summary>
        /// Selects the SQLite backup path when no ConfigFile is given.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true,
                    HelpMessageResourceId = "BackupImportHelpMessage",
                    HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public SwitchParameter Backup { get; set; }

        /// <summary>
        /// Only satisfies the ProcessRecord check; with no ConfigFile, Backup or Identity the
        /// restore path is taken whether or not this is set.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true,
                      HelpMessageResourceId = "RestoreImportHelpMessage",
                      HelpMessageBaseName = "BelneTro.Properties.Resources")]
        public SwitchParameter Restore { get; set; }

        #endregion
        #region Virtual Functions

        /// <summary>
        /// Stops the cmdlet with a terminating InvalidData error naming the rejected key and value;
        /// ThrowTerminatingError does not return, so parsing ends at the first bad value.
        /// </summary>
        protected void PrintInvalidValueMsg(string key, string value)
        {
            string errorMessage = string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidParameterValue, key, value);
            base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(errorMessage),
                                                                                     "ExchangeFailure-InvalidKeyPairValue", ErrorCategory.InvalidData,
                                                                                     this));
        }

        /// <summary>
        /// Ordinal, culture-independent comparison; lvalue must not be null.
        /// </summary>
        protected bool CompareIgnoreCase(string lvalue, string rvalue)
        {
            return lvalue.Equals(rvalue, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Trims both parts and ignores an empty value. The four DataDomain keys accumulate: a
        /// second DataDomainHost of b after a gives "a,b", which GetHashListValues later splits
        /// back. Any other key goes through Hashtable.Add, which throws ArgumentException when the
        /// key is already present.
        /// </summary>
        protected void AddToHashTable(string key, string value)
        {
            key = key.Trim();
            value = value.Trim();
            if (!string.IsNullOrEmpty(value))
            {
                if ((key == "DataDomainHost")
                    || (key == "DataDomainHostPath")
                    || (key == "DataDomainUser")
                    || (key == "DataDomainVDiskUser"))
                {
                    if (hash.ContainsKey(key))
                    {
                        hash[key] = hash[key] + "," + value;
                    }
                    else
                    {
                        hash.Add(key, value);
                    }
                }
                else
                {
                    hash.Add(key, value);
                }
            }
        }

        // get the FQDN of the computer
        private string GetFQDN()
        {
            // Appends the IP domain name unless the host name already contains it: host h in
            // domain d gives h.d. An empty domain name is contained in every string, so the bare
            // host name is returned then.
            string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hostName = Dns.GetHostName();

            string fqdn = string.Empty;
            if (!hostName.Contains(domainName))
            {
                fqdn = hostName + "." + domainName;
            }
            else
            {
                fqdn = hostName;
            }
            return fqdn;
        }

        /* Returns false if the exchange cmdlets could not be run, and sets errMsg then.
            * if the host is part of a dag , isDag will be true. Otherwise it will remain false.
            * if the dag has no ip configuration, then isIpLess has value true.
            * dagName, dagGuid and dagFQDN are filled in from the dag details.
        */
        protected bool GetDagDetails(ref bool isDag, ref bool isIPLess, ref string dagName, ref string dagFQDN, ref string dagGuid, ref string errMsg)
        {
            // The endpoint URI is resource prefix, FQDN and suffix; the session authenticates with
            // Kerberos using the credentials returned by ReadUserCredentials.
            string fqdn = Properties.Resources.HttpPrefix + GetFQDN() + Properties.Resources.PowershellSufix;
            string connectionScehma = Properties.Resources.ExchangeSchema;
            Runspace runspace = null;
            System.Management.Automation.PowerShell posh = null;
            bool status = true;
            string username;
            string password;
            ReadUserCredentials.GetUserDetails(out username, out password);
            System.Security.SecureString passwordForExchange = new System.Security.SecureString();
            // Copies the plain password character by character into a SecureString, the form
            // PSCredential takes.
            for (int i = 0; i < password.Length; i++)
            {
                passwordForExchange.AppendChar(password[i]);
            }
            PSCredential credentialObj = new PSCredential(username, passwordForExchange);
            WSManConnectionInfo connInfo = new WSManConnectionInfo(new Uri(fqdn), connectionScehma, credentialObj);
            connInfo.AuthenticationMechanism = AuthenticationMechanism.Kerberos;
            runspace = RunspaceFactory.CreateRunspace(connInfo);
            try
            {
                // First query: the mailbox server object for this host, whose
                // DatabaseAvailabilityGroup property names its DAG, if any.
                runspace.Open();
                posh = System.Management.Automation.PowerShell.Create().AddCommand("Get-MailboxServer").AddParameter("Identity", Dns.GetHostName());
                posh.Runspace = runspace;
                Collection<PSObject> result = posh.Invoke();
                // No server object, or no DAG name below, returns true with isDag still false, so
                // the caller treats the host as standalone; the finally block still disposes the
                // session.
                if (result.Count == 0)
                {
                    return status;
                }
                foreach (PSObject outputItem in result)
                {
                    foreach (PSPropertyInfo psPropertyInfo in outputItem.Properties)
                    {
                        // Only a non-null DatabaseAvailabilityGroup value sets dagName, so a
                        // server outside any DAG leaves it empty and the method returns at the
                        // next check.
                        if (psPropertyInfo.Name == "DatabaseAvailabilityGroup")
                        {
                            if (psPropertyInfo.Value != null)
                            {
                                dagName = psPropertyInfo.Value.ToString();
                            }
                        }
                    }
                }
                if (string.IsNullOrEmpty(dagName))
                {
                    return status;
                }
                // Second query on the same runspace reads the DAG's IP addresses, member servers
                // and Guid.
                posh = System.Management.Automation.PowerShell.Create().AddCommand("Get-DatabaseAvailabilityGroup").AddParameter("Identity", dagName);
                posh.Runspace = runspace;
                result = posh.Invoke();
                if (result.Count == 0)
                {
                    return status;
                }
                foreach (PSObject outputItem in result)
                {
                    foreach (PSPropertyInfo psPropertyInfo in outputItem.Properties)
                    {
                        if (psPropertyInfo.Name == "DatabaseAvailabilityGroupIpAddresses")
                        {
                            string dagIpAddresses = psPropertyInfo.Value.ToString();
                            // The address list is compared as one whole string, so only this exact
                            // value marks the DAG as IP-less.
                            if (dagIpAddresses == "255.255.255.255")
                            {
                                isIPLess = true;
                            }
                        }
                        else if (psPropertyInfo.Name == "Servers")
                        {
                            string tmpDomainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                            string tmpHostName = Dns.GetHostName();
                            // Both sides are reduced to the part before the first dot and compared
                            // ignoring case, so server s1.d matches local host S1.
                            if (tmpHostName.Contains('.'))
                            {
                                tmpHostName = tmpHostName.Split('.')[0];
                            }

                            // The Servers value is matched through its string form split on
                            // spaces; the loop stops at the first match.
                            string[] servers = psPropertyInfo.Value.ToString().Split(' ');
                            foreach (string server in servers)
                            {
                                string hostName = server;
                                if (hostName.Contains('.'))
                                {
                                    hostName = hostName.Split('.')[0];
                                }

                                if (CompareIgnoreCase(hostName, tmpHostName))
                                {
                                    isDag = true;
                                    break;
                                }
                            }
                        }
                        else if (psPropertyInfo.Name == "Guid")
                        {
                            // The Guid is kept for restore runs, where an IP-less DAG's ClientName
                            // becomes name_Guid.
                            dagGuid = psPropertyInfo.Value.ToString();
                        }
                    }
                }
                // The DAG FQDN appends the computer's Active Directory domain, so DAG D in domain
                // d gives D.d.
                if (isDag)
                {
                    Domain computerDomain = Domain.GetComputerDomain();
                    dagFQDN = dagName + "." + computerDomain.Name;
                }
            }
            catch (Exception e)
            {
                // Any exception in the session, the queries or the domain lookup becomes errMsg
                // and a false result, which AddClientNameToHashTable turns into a terminating
                // error.
                errMsg = string.Format("Unable to create the runspace and run the exchange cmdlet due to: " + e.Message);
                status = false;
            }
            finally
            {
                // The runspace and the current PowerShell object are disposed on every exit,
                // including the early returns above.
                if (runspace != null)
                {
                    runspace.Dispose();
                    runspace = null;
                }
                if (posh != null)
                {
                    posh.Dispose();
                    posh = null;
                }
            }
            return status;
        }
        /// <summary>
        /// Stores only rows whose isActive, already lower-cased by the caller, is exactly true;
        /// inactive rows are dropped without a trace.
        /// </summary>
        protected void AddassetToStorageDict(String assetName, String storageUnit, String hostName, String user, String retention, int debugLevel, String isActive)
        {
            if (isActive == "true")
            {
                activeAssetToStorageDict.Add(assetName, new StorageDetails(storageUnit, hostName, user, retention, debugLevel, isActive == "true" ? true : false));
            }
        }

        /*
         * This is used for restore jobs
         */
        protected void PrepareDistinctStorageList(String storageUnit, String hostName, String user, String retention, String debugLevel, String backupTarget)
        {
            // Builds the dedup key; the restore menu splits it on '+' and trims each part, giving
            // host, unit, user, retention and debug at indexes 0 to 4. Null arguments, as passed
            // for XML candidates, concatenate as empty text.
            String value = hostName + " + " + storageUnit + " + " + user + " + " + retention + " + " + debugLevel;
            // Duplicate keys are skipped, so storageProtectionDict keeps the backupTarget of the
            // first row seen.
            if (!distinctStorageList.Contains(value))
            {
                distinctStorageList.Add(value);
                storageProtectionDict.Add(value, backupTarget);
            }
        }

        /*
         * This is used for both backup & restore jobs
         */
        protected void AddClientNameToHashTable()
        {
            // A ClientName read from the configuration file takes precedence, so it is computed,
            // and the DAG looked up for it, only when it is absent.
            if (!hash.ContainsKey("ClientName"))
            {
                string error = "";
                // Terminates when the lookup fails; otherwise the DAG fields filled through ref
                // are used to choose the name below.
                if (!GetDagDetails(ref isDag, ref isIPLess, ref dagName, ref dagFQDN, ref dagGuid, ref error))
                {
                    base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(error),
                                                                                 "ExchangeFailure-InvalidFilePath",
                                                                                 ErrorCategory.InvalidData, this));
                }
                // Backup and Identity runs use the plain DAG name for an IP-less DAG, while
                // restore runs append the Guid, so DAG D with Guid g gives D_g. A host outside a
                // DAG always uses its own host name, and a DAG with IP configuration its FQDN.
                if ((this.Backup) || ((Identity != null) && (Identity.Length != 0)))
                {
                    if (!isDag)
                    {
                        hash.Add("ClientName", Dns.GetHostName());
                    }
                    else if (isDag && isIPLess)
                    {
                        hash.Add("ClientName", dagName);
                    }
                    else
                    {
                        hash.Add("ClientName", dagFQDN);
                    }
                }
                else
                {
                    if (!isDag)
                    {
                        hash.Add("ClientName", Dns.GetHostName());
                    }
                    else if (isDag && isIPLess)
                    {
                        hash.Add("ClientName", dagName + "_" + dagGuid);
                    }
                    else
                    {
                        hash.Add("ClientName", dagFQDN);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for a missing key, so absent settings stay null on the output object.
        /// </summary>
        protected string GetHashValue(string hashKey)
        {
            if (hash.ContainsKey(hashKey))
            {
                return hash[hashKey].ToString();
            }
            return null;
        }
        /// <summary>
        /// Returns an empty string for a missing key, which differs from "True" and so yields false
        /// in CreateImportDataObject.
        /// </summary>
        protected string GetHashBoolValue(string hashKey)
        {
            if (hash.ContainsKey(hashKey))
            {
                return hash[hashKey].ToString();
            }
            return "";
        }
        /// <summary>
        /// Splits a comma-joined value into its items, so "a,b" gives a and b; null when the key is
        /// absent.
        /// </summary>
        protected string[] GetHashListValues(string hashKey)
        {
            if (hash.ContainsKey(hashKey))
            {
                string[] values = hash[hashKey].ToString().Split(',');
                return values;
            }
            return null;
        }

        /// <summary>
        /// Builds a SELECT over tableName with one case-insensitive IN clause per map entry, joined
        /// with AND and visited in reverse enumeration order. Each value is a comma list, and
        /// single quotes are doubled. A map enumerating assetName="a,b" then
        /// backupTarget="PROTECTION" gives SELECT * FROM configrecords WHERE "backupTarget" COLLATE
        /// NOCASE IN ('PROTECTION') AND "assetName" COLLATE NOCASE IN ('a','b'). An empty map
        /// yields no WHERE clause.
        /// </summary>
        protected string ConstructSqliteQuery (String tableName, Dictionary<String, String> ColumnToValues)
        {
            string sqliteQry = "SELECT * FROM " + tableName;
            if (ColumnToValues.Count > 0) {
                sqliteQry += " WHERE ";
                for (int i = ColumnToValues.Count - 1 ; i >= 0 ; i --) {
                    sqliteQry += "\"" + ColumnToValues.ElementAt(i).Key + "\" COLLATE NOCASE IN (";
                    string[] valuesList = ColumnToValues.ElementAt(i).Value.Split (',');
                    int len = valuesList.Length;
                    for (int j = 0 ; j < len; j ++) {
                        sqliteQry += "'" + valuesList[j].Replace("'", "''") + "'";
                        if (j < len -1) {
                            sqliteQry += ",";
                        }
                    }
                    sqliteQry += ")";
                    if (i != 0) {
                        sqliteQry += " AND ";
                    }
                }
            }
            return sqliteQry;
        }

        /// <summary>
        /// Copies the Hashtable into an ImportJobOutput: DataDomain keys become arrays, flag keys
        /// are true only when stored as "True", and other values pass through or stay null.
        /// </summary>
        protected ImportJobOutput CreateImportDataObject()
        {
            ImportJobOutput importObj = new ImportJobOutput();
            importObj.DataDomainUser = GetHashListValues("DataDomainUser");

            importObj.DataDomainHost = GetHashListValues("DataDomainHost");
            importObj.DataDomainHostPath = GetHashListValues("DataDomainHostPath");
            importObj.ServerOrderList = GetHashValue("ServerOrderList");

            importObj.BackupViaBlockBasedBackup = (GetHashBoolValue("BackupViaBlockBasedBackup") == true.ToString()) ? true : false;
            importObj.BackupPreferred = (GetHashBoolValue("BackupPreferred") == true.ToString()) ? true : false;
            importObj.BackupPassive = (GetHashBoolValue("BackupPassive") == true.ToString()) ? true : false;
            importObj.BackupActive = (GetHashBoolValue("BackupActive") == true.ToString()) ? true : false;
            importObj.RestoreFromDataDomain = (GetHashBoolValue("RestoreFromDataDomain") == true.ToString()) ? true : false;
            importObj.IncludeStandaloneDatabases = (GetHashBoolValue("IncludeStandaloneDatabases") == true.ToString()) ? true : false;
            importObj.ClientName = GetHashValue("ClientName");
            importObj.DebugLevel = GetHashValue("DebugLevel");
            importObj.LockBoxPath = GetHashValue("LockBoxPath");
            importObj.DataDomainFibreChannelHost = GetHashValue("DataDomainFibreChannelHost");
            importObj.Retention = GetHashValue("Retention");
            
            // DeleteDebugLogsInDays defaults to 30 when not configured; a non-numeric value makes
            // Int32.Parse throw.
            if (hash.ContainsKey("DeleteDebugLogsInDays"))
                importObj.DeleteDebugLogsInDays = Int32.Parse(hash["DeleteDebugLogsInDays"].ToString());
            else
                importObj.DeleteDebugLogsInDays = 30;

            return importObj;
        }

        /// <summary>
        /// Converts a retention in seconds to whole days by integer division by 86400, so 2592000
        /// gives 30 and 100000 gives 1. Non-numeric, oversized or null input ends the cmdlet with a
        /// terminating error instead of returning.
        /// </summary>
        private String ConvertRetentionToDays (String retStr)
        {
            String retentionDays = "";
            try {
                Int64 ret = Int64.Parse(retStr);
                Int64 secondsPerDay = 60 * 60 * 24;
                Int64 retentionInDays = (ret / secondsPerDay);
                retentionDays = Convert.ToString(retentionInDays);
            } catch (FormatException) {
                 string errorMessage = string.Format(CultureInfo.CurrentCulture, "Input string is not a sequence of digits.");
                 base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(errorMessage),
                    "ExchangeFailure-NoValidConfig", ErrorCategory.InvalidData,
                    this));
            } catch (OverflowException) {
                 string errorMessage = string.Format(CultureInfo.CurrentCulture, "The number cannot fit in an Int64.");
                 base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(errorMessage),
                    "ExchangeFailure-NoValidConfig", ErrorCategory.InvalidData,
                    this));
            } catch (Exception) {
                 string errorMessage = string.Format(CultureInfo.CurrentCulture, "Unknown exception caught");
                 base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(errorMessage),
                    "ExchangeFailure-NoValidConfig", ErrorCategory.InvalidData,
                    this));
            }
            return retentionDays;
        }
        #endregion
        #region Overriden Functions
        /// <summary>
        /// Every terminating error raised in this class wraps its message in
        /// ImportConfigurationFailureException through this override.
        /// </summary>
        protected override Exception GetTerminatingException(string message)
        {
            return new ImportConfigurationFailureException(message);
        }
        protected override string GetFailureMessage()
        {
            return Properties.Resources.ImportFailureMessage;
        }
        /// <summary>
        /// Refuses to start while push-upgrade maintenance mode is on, before any parameter is
        /// examined.
        /// </summary>
        protected override void BeginProcessing()
        {
            ExchangePushUpgrade pushUpgradeObject = new ExchangePushUpgrade();
            if (pushUpgradeObject.CheckIsMaintancesModeEnabled())
            {
                string errorMessage = string.Format(CultureInfo.CurrentCulture, "Push upgrade enabled maintenance mode. Hence not proceeding with Import-ExchangeBackupConfigFile.");
                base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(errorMessage),
                errorCategoryPrefix,
                    ErrorCategory.ResourceUnavailable,
                    this));
            }
        }

        /// <summary>
        /// Runs per pipeline record and only validates that at least one of Identity, ConfigFile,
        /// Backup or Restore is present; the import happens once in EndProcessing.
        /// </summary>
        protected override void ProcessRecord()
        {
            if ((Identity == null || Identity.Length == 0) && (ConfigFile == null || ConfigFile.Length == 0))
            {
                if (!this.Backup && !this.Restore)
                {
                    base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(Properties.Resources.EitherOfTheValueErrorMessage),
                    "ExchangeFailure-NoValidPatameter", ErrorCategory.NotSpecified,
                    this));
                }
            }
        }
        protected override void EndProcessing()
        {
            // Three sources: the config file when ConfigFile is non-empty, otherwise the SQLite
            // backup path when -Backup or Identity is given, otherwise the restore path.
            if (ConfigFile != null && ConfigFile.Length > 0)
            {
                if ((File.Exists(ConfigFile) == true))
                {
                    // Lines are trimmed only for the blank and comment test; lines starting with #
                    // are skipped.
                    foreach (string item in File.ReadAllLines(ConfigFile))
                    {
                        string trimmedItem = item.Trim();
                        if (!String.IsNullOrEmpty(trimmedItem) && trimmedItem[0] != '#')
                        {
                            // Each remaining line needs an '=': the key is the text before the
                            // first one and the value the text up to the second, so A=b=c yields
                            // key A and value b. A line without '=' has no second element, and
                            // indexing it throws.
                            string[] currentKeyValuePair = item.Split('=');
                            currentKeyValuePair[0] = currentKeyValuePair[0].Trim();
                            currentKeyValuePair[1] = currentKeyValuePair[1].Trim();
                            if (CompareIgnoreCase(currentKeyValuePair[0], "LOCKBOX_PATH"))
                            {
                                // Surrounding double quotes are removed only from LOCKBOX_PATH, so
                                // "abc" becomes abc; this happens before the key is renamed to
                                // LockBoxPath.
                                currentKeyValuePair[1] = currentKeyValuePair[1].Trim(new Char[] { '\"' });
                            }

                            if (replaceDict.ContainsKey(currentKeyValuePair[0]))
                            {
                                currentKeyValuePair[0] = replaceDict[currentKeyValuePair[0]];
                            }

                            // BACKUP_TYPE and BACKUP_PREFERENCE are not in replaceDict, so they
                            // are matched here and turned into boolean flags; an unsupported value
                            // stops the cmdlet.
                            if (CompareIgnoreCase(currentKeyValuePair[0], "BACKUP_TYPE"))
                            {
                                if (CompareIgnoreCase(currentKeyValuePair[1], "BBB") || CompareIgnoreCase(currentKeyValuePair[1], "BlockBasedBackup"))
                                {
                                    hash.Add("BackupViaBlockBasedBackup", true.ToString());
                                }
                                else
                                {
                                    PrintInvalidValueMsg(currentKeyValuePair[0], currentKeyValuePair[1]);
                                }
                            }
                            else if (CompareIgnoreCase(currentKeyValuePair[0], "BACKUP_PREFERENCE"))
                            {
                                switch (currentKeyValuePair[1].ToLower())
                                {
                                    case "preferred":
                                        hash.Add("BackupPreferred", true.ToString());
                                        break;
                                    case "passive":
                                        hash.Add("BackupPassive", true.ToString());
                                        break;
                                    case "active":
                                        hash.Add("BackupActive", true.ToString());
                                        break;
                                    default:
                                        PrintInvalidValueMsg(currentKeyValuePair[0], currentKeyValuePair[1]);
                                        break;
                                }
                            }
                            else if ((CompareIgnoreCase(currentKeyValuePair[0], "RESTORE_FROM_DD_ONLY")
                                        && CompareIgnoreCase(currentKeyValuePair[1], "TRUE")))
                            {
                                hash.Add("RestoreFromDataDomain", true.ToString());
                            }
                            else if ((CompareIgnoreCase(currentKeyValuePair[0], "INCLUDE_STANDALONE_DATABASES")
                                        && CompareIgnoreCase(currentKeyValuePair[1], "TRUE")))
                            {
                                hash.Add("IncludeStandaloneDatabases", true.ToString());
                            }
                            else if (CompareIgnoreCase(currentKeyValuePair[0], "SERVER_ORDER_LIST"))
                            {
                                hash.Add("SERVER_ORDER_LIST", currentKeyValuePair[1].Trim());
                            }
                            else if ((CompareIgnoreCase(currentKeyValuePair[0], "DataDomainHost"))
                            || (CompareIgnoreCase(currentKeyValuePair[0], "DataDomainHostPath"))
                            || (CompareIgnoreCase(currentKeyValuePair[0], "DataDomainUser"))
                             || (CompareIgnoreCase(currentKeyValuePair[0], "DataDomainVDiskUser")))
                            {
                                AddToHashTable(currentKeyValuePair[0], currentKeyValuePair[1]);
                            }
                            else
                            {
                                // Every other key is stored as is; a key repeated in the file
                                // makes Hashtable.Add throw ArgumentException.
                                hash.Add(currentKeyValuePair[0], currentKeyValuePair[1]);
                            }
                        }
                    }
                    // will add clientName to hashtable only if not provided by the configuration file.
                    AddClientNameToHashTable();
                    // The Fibre Channel host is kept only when DDBOOST_FC equals "true", ignoring
                    // case. The flag itself is always removed afterwards so it never
                    // reaches the output.
                    if (hash.ContainsKey("DDBOOST_FC"))
                    {
                        if (!CompareIgnoreCase(hash["DDBOOST_FC"].ToString(), true.ToString()))
                        {
                            hash.Remove("DataDomainFibreChannelHost");
                        }
                    }
                    hash.Remove("DDBOOST_FC");
                }
                else
                {
                    // A ConfigFile path that does not exist ends the cmdlet, naming the path.
                    string errorMessage = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ConfigFileNotFound, ConfigFile);
                    base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(errorMessage),
                                                                                    "ExchangeFailure-InvalidFilePath", ErrorCategory.InvalidData,
                                                                                    this));
                }
            }
            else
            {
                if ((this.Backup) || ((Identity != null) && (Identity.Length != 0)))
                {
                    // Backup path: block-based backup is always set, and ClientName is derived
                    // before the database is read.
                    hash.Add("BackupViaBlockBasedBackup", true.ToString());
                    AddClientNameToHashTable();
                    // The database is configinfo.db in the config folder under the install
                    // directory; FailIfMissing makes Open throw when it is absent, whereas the
                    // restore path checks for the file first.
                    string sqliteDB = GetDDBMSSInstallDirectory() + CONFIGFOLDER + "\\" + CONFIGDB;
                    string sqliteConnectionString = "Data Source=" + sqliteDB + "; Version=" + SQLITEVERSION + "; FailIfMissing=" + true + "; ForiegnKeys=" + true;
                    Dictionary<String, String> conditionMap = new Dictionary<String, String>();
                    // Identity names join into one comma list for the assetName IN clause;
                    // backupTarget is always restricted to PROTECTION.
                    if ((Identity != null) && (Identity.Length != 0)) {
                        conditionMap.Add (COLUMN_ASSETNAME, String.Join(",", Identity));
                    }
                    conditionMap.Add(COLUMN_BACKUPTARGET, BACKUPTARGET);
                    string sqliteQry = ConstructSqliteQuery ("configrecords", conditionMap);
                    using (SQLiteConnection sqliteConnection = new SQLiteConnection(sqliteConnectionString))
                    {
                        sqliteConnection.Open();
                        using (SQLiteCommand sqliteCommand = new SQLiteCommand(sqliteQry, sqliteConnection))
                        {
                            using (SQLiteDataReader reader = sqliteCommand.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Each row's retention is converted from seconds to days and
                                    // its debug value parsed as an int before
                                    // AddassetToStorageDict applies the active filter.
                                    String retention = ConvertRetentionToDays (reader["retentionPeriod"].ToString());
                                    AddassetToStorageDict (reader["assetName"].ToString(), reader["devicePath"].ToString(),
                                                           reader["ddHost"].ToString(), reader["username"].ToString(),
                                                           retention, Int32.Parse (reader["debug"].ToString()),
                                                           reader["isActive"].ToString().ToLower());
                                }
                            }
                        }
                    }
                    // No active rows ends the cmdlet. If Identity was given and the counts differ,
                    // the first name without an active row ends it, named in the message.
                    if (activeAssetToStorageDict.Count == 0) {
                        base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(Properties.Resources.No_Valid_config),
                            "ExchangeFailure-NoValidConfig", ErrorCategory.InvalidData,
                            this));
                        return;
                    } else if ((Identity != null) && (Identity.Length != 0) && (activeAssetToStorageDict.Count != Identity.Length)) {
                        for (int i = 0 ; i < Identity.Length ; i ++) {
                            if (!activeAssetToStorageDict.ContainsKey(Identity[i]))
                            {
                                string newerrorMessage = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Config_Not_Found_For_Asset, Identity[i]);
                                base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(newerrorMessage),
                                        "ExchangeFailure-NoValidConfig", ErrorCategory.InvalidData,
                                        this));
                                break;
                            }
                        }
                    } else {
                        // Groups active assets by host + unit + user so that assets on the same
                        // storage form one choice; with a single group, selectedStorageDetails is
                        // the last asset enumerated.
                        Dictionary<String, List<string>> keyToAssetMap = new Dictionary<String, List<string>>();
                        StorageDetails selectedStorageDetails = new StorageDetails();
                        foreach (KeyValuePair<String, StorageDetails> keyVal in activeAssetToStorageDict)
                        {
                            String key = keyVal.Value.getHostName() + " + " + keyVal.Value.getStorageUnit() + " + " + keyVal.Value.getUsername();
                            selectedStorageDetails = keyVal.Value;
                            if (keyToAssetMap.ContainsKey(key))
                            {
                                keyToAssetMap[key].Add(keyVal.Key);
                            }
                            else
                            {
                                List<string> assetList = new List<string>();
                                assetList.Add(keyVal.Key);
                                keyToAssetMap.Add(key, assetList);
                            }
                        }
                        // With more than one group, a numbered menu repeats until the user enters
                        // a number from 1 to the group count; the entry must be an integer, since
                        // Int32.Parse throws otherwise.
                        while (keyToAssetMap.Count > 1)
                        {
                            Console.WriteLine();
                            for (int i = 0; i < keyToAssetMap.Count; ++i)
                            {
                                string key = keyToAssetMap.ElementAt(i).Key.ToString();
                                string assetsList = String.Join(",", keyToAssetMap.ElementAt(i).Value.ToArray());
                                int len = key.Length;
                                Console.Write((i + 1) + ".  Storage(DD+SU+USER): " + key + "\t\tAssets: " + assetsList + "\n");
                            }
                            Console.WriteLine("\nSelect an option from above storage options\n");
                            int selection = Int32.Parse(Console.ReadLine());
                            if (selection <= 0 || selection > keyToAssetMap.Count)
                            {
                                Console.WriteLine("Invalid input: " + selection + ". Please select the correct option");
                                continue;
                            }
                            String[] assetNames = keyToAssetMap.ElementAt(selection - 1).Value.ToArray();
                            // Details come from the first asset of the chosen group; its group
                            // shares host, unit and user, but retention and debug level are that
                            // asset's own.
                            selectedStorageDetails = activeAssetToStorageDict[assetNames[0]];
                            break;
                        }
                        // The chosen target fills the DataDomain keys; retention in days is
                        // written as +Nd, so 30 becomes +30d.
                        AddToHashTable("DataDomainHost", selectedStorageDetails.getHostName());
                        AddToHashTable("DataDomainHostPath", selectedStorageDetails.getStorageUnit());
                        AddToHashTable("DataDomainUser", selectedStorageDetails.getUsername());
                        String retention = "+" + selectedStorageDetails.getRetention() + "d";
                        AddToHashTable("Retention", retention);
                        AddToHashTable("DebugLevel", selectedStorageDetails.getDebugLevel().ToString());
                    }
                }
                else
                {
                    // Restore path: same flag and ClientName handling as backup, but candidates
                    // come from the database when the file exists, otherwise from
                    // PersistedSettings.xml.
                    hash.Add("BackupViaBlockBasedBackup", true.ToString());
                    AddClientNameToHashTable();
                    string sqliteDB = GetDDBMSSInstallDirectory() + CONFIGFOLDER + "\\" + CONFIGDB;
                    if (File.Exists(sqliteDB) == true)
                    {
                        string sqliteConnectionString = "Data Source=" + sqliteDB + "; Version=" + SQLITEVERSION + "; FailIfMissing=" + true + "; ForiegnKeys=" + true;
                        Dictionary<String, String> conditionMap = new Dictionary<String, String>();
                        // Restore rows include both PROTECTION and REPLICATION targets; rows with
                        // the same host, unit, user, retention and debug collapse into one
                        // candidate.
                        conditionMap.Add(COLUMN_BACKUPTARGET, BACKUPTARGET_RESTORE);
                        string sqliteQry = ConstructSqliteQuery ("configrecords", conditionMap);
                        using (SQLiteConnection sqliteConnection = new SQLiteConnection(sqliteConnectionString))
                        {
                            sqliteConnection.Open();
                            using (SQLiteCommand sqliteCommand = new SQLiteCommand(sqliteQry, sqliteConnection))
                            {
                                using (SQLiteDataReader reader = sqliteCommand.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        PrepareDistinctStorageList(reader["devicePath"].ToString(), reader["ddHost"].ToString(),
                                                                   reader["username"].ToString(), reader["retentionPeriod"].ToString(),
                                                                   reader["debug"].ToString(), reader["backupTarget"].ToString());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The XML file is looked for under common\lockbox in the directory reached
                        // by two GetDirectoryName steps from the install directory.
                        string installPath = System.IO.Path.GetDirectoryName(GetDDBMSSInstallDirectory());
                        string iMBUParentDir = System.IO.Path.GetDirectoryName(installPath);
                        string xmlPath = iMBUParentDir + "\\" + COMMONFOLDER + "\\" + LOCKBOXFOLDER + "\\" + PERSISTEDXML;
                        // A missing XML file makes XmlReader.Create throw, ending the cmdlet.
                        XmlReader reader = XmlReader.Create(xmlPath);
                        while (reader.Read())
                        {
                            // Each DDRInfo element with attributes contributes its IP,
                            // STORAGE_UNIT and USER_NAME; it carries no retention, debug level or
                            // backup target.
                            if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "DDRInfo") && reader.HasAttributes)
                            {
                                PrepareDistinctStorageList(reader.GetAttribute("STORAGE_UNIT").ToString(),
                                                           reader.GetAttribute("IP").ToString(),
                                                           reader.GetAttribute("USER_NAME").ToString(),
                                                           null, null, null);
                            }
                        }
                    }
                    string[] selectedValues = new string[] { };
                    // Zero candidates ends the cmdlet, one is taken without asking, and several
                    // are listed for the user to choose from.
                    if (distinctStorageList.Count == 0)
                    {
                        base.ThrowTerminatingError(new System.Management.Automation.ErrorRecord(GetTerminatingException(Properties.Resources.No_Valid_config),
                            "ExchangeFailure-NoValidConfig", ErrorCategory.InvalidData,
                            this));
                        return;
                    }
                    else if (distinctStorageList.Count == 1)
                    {
                        // The parts still carry the spaces around '+', which are removed by Trim
                        // below.
                        selectedValues = distinctStorageList[0].Split('+');
                    }
                    else
                    {
                        Console.WriteLine("\nId\t Target(DD+SU+USER)");
                        Console.WriteLine("==\t =================\n");
                        while (true)
                        {
                            for (int i = 0; i < distinctStorageList.Count; ++i)
                            {
                                String[] configList = distinctStorageList[i].Split('+');
                                // Shows only the first three parts, host, unit and user, rejoined
                                // with '+'.
                                Console.Write((i + 1) + ": \t" + configList[0] + "+" + configList[1] + "+" + configList[2]);
                                // Candidates from replication rows are marked in the menu; XML
                                // candidates have a null target and are never marked.
                                if (storageProtectionDict[distinctStorageList[i]] == "REPLICATION") {
                                    Console.Write ("\t" + "(REPLICATION)");
                                }
                                Console.WriteLine();
                            }
                            Console.WriteLine("\nSelect an option from above storage options\n");
                            // Out-of-range numbers reprint the list; a non-integer entry makes
                            // Int32.Parse throw.
                            int selection = Int32.Parse(Console.ReadLine());
                            if (selection <= 0 || selection > distinctStorageList.Count)
                            {
                                Console.WriteLine("Invalid input: " + selection + ". Please select the correct option");
                            }
                            else
                            {
                                selectedValues = distinctStorageList[selection-1].Split('+');
                                break;
                            }
                        }
                    }
                    // Index 0 is host, 1 unit and 2 user, matching the order built by
                    // PrepareDistinctStorageList.
                    AddToHashTable("DataDomainHost", selectedValues[0].Trim());
                    AddToHashTable("DataDomainHostPath", selectedValues[1].Trim());
                    AddToHashTable("DataDomainUser", selectedValues[2].Trim());
                    // Retention and debug level are set only when the database was the source,
                    // since XML candidates leave those parts empty; the stored seconds become +Nd
                    // days.
                    if (File.Exists(sqliteDB) == true) {
                        String retention = "+" + ConvertRetentionToDays (selectedValues[3].Trim()) + "d";
                        AddToHashTable ("Retention", retention);
                        AddToHashTable("DebugLevel", selectedValues[4].Trim().ToString());
                    }
                }
            }
            // Every path ends here: the Hashtable becomes one ImportJobOutput, which is written to
            // the pipeline and then summarised.
            ImportJobOutput importObj = CreateImportDataObject();
            base.WriteObject(importObj);
            importObj.PrintSummary();
        }
        #endregion
    }
}
