/*
 * Drives Exchange management cmdlets through one shared in-process PowerShell runspace to query
 * and change storage groups, mailbox and public folder databases, recovery storage groups,
 * mailboxes and Active Directory permissions. The static constructor opens that runspace with the
 * Exchange admin snap-in before any member runs, and hooks an assembly resolver that loads
 * Exchange assemblies from the Exchange bin folder. Every cmdlet goes through RunCommand, which
 * builds one quoted command line from a name and key/value parameters, retries on exceptions after
 * rebuilding the runspace, and returns null when the retries run out. Results are PSObject
 * collections read through Utils.GetPSPropertyInfoStringValues or direct property lookups. Most
 * public members throw ArgumentNullException on empty input, then return a bool, a string array,
 * or an error message string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Collections.ObjectModel;
using System.Threading;
using System.IO;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Reflection;
using RENRILIO;

namespace RENRILIO
{
    /// <summary>
    /// Fixes the type's GUID for the class that implements IExchange2007ManagementShellv2; only a
    /// few members are instance methods, and all of them share the static runspace below.
    /// </summary>
    [Guid("F1B9AE18-C8CC-46B3-9E61-40968E5598BB")]
    public class MonadSupportv2 : IExchange2007ManagementShellv2
    {
        /// <summary>
        /// Runs once before the first member or instance of the type is used, so every method can
        /// rely on runspaceInvoke being ready without calling Initialize itself.
        /// </summary>
        static MonadSupportv2()
        {
            //
            //  Initialize the Exchange Shell.
            //
            Initialize();
        }

        /// <summary>
        /// Passed as the retries argument to RunCommand; with 5, a command that keeps throwing is
        /// attempted 6 times before RunCommand gives up.
        /// </summary>
        private const int retryCount = 5;

        /// <summary>
        /// Shared by every call in the process; Initialize replaces it with a new opened runspace
        /// after each failed attempt in RunCommand.
        /// </summary>
        static private Runspace runspace;
        /// <summary>
        /// Wraps the current runspace; RunCommand invokes all command text through this object.
        /// </summary>
        static private RunspaceInvoke runspaceInvoke;
        /// <summary>
        /// Holds the configuration that carries the Exchange admin snap-in; it is rebuilt on every
        /// Initialize call.
        /// </summary>
        static private RunspaceConfiguration runspaceConfig = null;


        /// <summary>
        /// Decides from the SummaryCopyStatus of a clustered, non-recovery storage group whether
        /// its copies block the operation. The result starts equal to bRecovery and keeps that
        /// value for a recovery storage group, an unclustered one, or one with no copy status. On
        /// backup it becomes true once a copy is not Healthy; on recovery it becomes false once a
        /// copy is not Suspended. Values Disabled and NotSupported are ignored in both modes.
        /// </summary>
        public bool CheckSGCopySuspended(string sgFullName, bool bRecovery)
        {
            bool result = false;

            string psObjectProp = "SummaryCopyStatus";
            if (bRecovery)
                result = true;
            else
                result = false;

            if (string.IsNullOrEmpty(sgFullName))
                throw new ArgumentNullException("CheckSGCopySuspended sgFullName null or empty.");

            // If the SG is clustered. 
            if (!IsRSG(sgFullName) && IsClustered(sgFullName))
            {
                // IsRSG and IsClustered each run their own Get-StorageGroup call before this third
                // query runs.
                Collection<PSObject> psObjects = GetStorageGroupCopyStatus(sgFullName);
                if (psObjects.Count > 0)
                {
                    string[] values = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                          psObjectProp, null);
                    // Example on backup: values Healthy then Failed give true at the second value;
                    // on recovery, Suspended then Healthy give false at the second value.
                    foreach (string value in values)
                    {
                        // A copy reported as Disabled or NotSupported does not take part, so a
                        // storage group whose copies all have these values keeps the starting
                        // result.
                        if (!value.Equals("Disabled", StringComparison.OrdinalIgnoreCase) &&
                            !value.Equals("NotSupported", StringComparison.OrdinalIgnoreCase))
                        {
                            // The loop stops at the first value that decides the outcome, so later
                            // copies are never inspected.
                            if (bRecovery)
                            {
                                // During recovery, backup must be in Suspended.
                                if (value.Equals("Suspended", StringComparison.OrdinalIgnoreCase))
                                    continue;
                                else
                                {
                                    result = false;
                                    break;
                                }
                            }
                            else // On Backup
                            {
                                // During Backup, backup must be in Healthy
                                if (!(value.Equals("Healthy", StringComparison.OrdinalIgnoreCase)))
                                {
                                    // Any status other than Healthy, including Suspended, makes a
                                    // backup report the copy as blocking.
                                    result = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Also reached when Get-StorageGroupCopyStatus returns nothing, in which case the
            // caller gets bRecovery back unchanged.
            return result;
        }


        /// <summary>
        /// Reads CircularLoggingEnabled for one storage group and compares only the first returned
        /// value, ignoring case, with True. It returns false when the cmdlet returns no object or
        /// no value for the property.
        /// </summary>
        public bool isSGCircularLoggingEnabled(string SG)
        {
            string logProp = "CircularLoggingEnabled";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();

            if (string.IsNullOrEmpty(SG))
            {
                throw new ArgumentNullException("SG", "isSGCircularLoggingEnabled() : SG == null");
            }

            argsList.Add(new KeyValuePair<string, object>("Identity", SG));
            string cmd = "Get-StorageGroup";
            // The identity is sent quoted, for example Get-StorageGroup -Identity 'EX1\SG1' for SG
            // EX1\SG1.
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);

            if (psObjects.Count < 1)
                return false;
            string[] logProps = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                   logProp, null);
            if (logProps == null || logProps.Length == 0)
                return false;
            // A value of true or TRUE both count, because the comparison uses OrdinalIgnoreCase.
            return (0 == String.Compare("True", logProps[0],
                                            StringComparison.OrdinalIgnoreCase));

        }

        /// <summary>
        /// Handles AppDomain.AssemblyResolve for assemblies whose display name contains
        /// Microsoft.Exchange, loading the DLL of the same simple name from Microsoft\Exchange
        /// Server\bin under Program Files. Returning null leaves the runtime to report the load
        /// failure as it would without a handler.
        /// </summary>
        static internal Assembly AssemblyResolver(Object obj, ResolveEventArgs args)
        {
            try
            {
                // Requests for other assemblies are declined so the runtime's normal probing
                // result stands.
                if (args.Name.Contains("Microsoft.Exchange"))
                {
                    string strExchangeInstallLoc = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    String strCmdletsDir = strExchangeInstallLoc + @"\Microsoft\Exchange Server\bin\";
                    // The simple name is the text before the first comma: Microsoft.Exchange.Data,
                    // Version=..., Culture=neutral becomes Microsoft.Exchange.Data.dll in that
                    // folder.
                    return Assembly.LoadFrom(Path.Combine(strCmdletsDir, args.Name.Split(',')[0] + ".dll"));
                }
                return null;
            }
            catch (Exception)
            {
                // A missing file or a failed load is turned into null, so the resolver itself
                // never throws into the runtime.
                return null;
            }
        }

        static private string QuoteArgument(string value)
        {
            // Wraps a value in single quotes and doubles any inner single quote, so the value is
            // read as one literal argument: O'Brien becomes 'O''Brien', and null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Builds one command line from the cmdlet name and the parameter pairs, in list order, and
        /// invokes it in the shared runspace. Success on any attempt returns that attempt's
        /// results, possibly an empty collection. When an attempt throws, it waits one second,
        /// rebuilds the runspace and tries again; after retries + 1 failed attempts it returns
        /// null. Callers therefore read null as failure and an empty collection as a command that
        /// ran but found nothing.
        /// </summary>
        static protected Collection<PSObject> RunCommand(
                                           string strCommand,
                                           System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>> parameters,
                                           int retries)
        {
            Collection<PSObject> results = null;
            string cmd = strCommand;

            int count = 0;
            // With null parameters, strCommand is run as given, which is how callers that build
            // their own argument text pass it through.
            if (parameters != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, object> kvp in parameters)
                {
                    cmd = cmd + " -" + kvp.Key;
                    // A pair with a null value becomes a bare switch such as -Recovery or
                    // -Confirm:$false, which is why keys like Confirm:$false carry the value in
                    // the key itself; any other value is converted with ToString and quoted,
                    // giving for example -Identity 'EX1\SG1'.
                    if (kvp.Value != null)
                    {
                        cmd = cmd + " " + QuoteArgument(kvp.Value.ToString());
                    }
                }
            }
            //
            //  Run the command in a retry loop.
            //
            while (true)
            {
                // results is only assigned when Invoke returns, so after exhausting the retries it
                // is still null.
                try
                {
                    results = runspaceInvoke.Invoke(cmd);
                    count++;
                }
                catch (Exception)
                {
                    // Trace with retries 5: failures one to five give count 1 to 5 and lead to
                    // another attempt; the sixth failure makes count 6, which is greater than 5,
                    // and ends the loop.
                    count++;
                    if (count > retries)
                    {
                        //
                        //  Failed after retries.
                        //
                        break;
                    }
                    // Pausing before rebuilding gives the next attempt a fresh runspace instead of
                    // the one that just failed.
                    Thread.Sleep(1000);
                    Initialize();
                    continue;
                }
                break;
            }
            // The exception of the last attempt is not passed on; only the null result reports the
            // failure.
            return results;
        }

        /// <summary>
        /// Builds the shared runspace state: it subscribes the Exchange assembly resolver, creates
        /// a configuration with the Exchange admin snap-in, opens a runspace on it and wraps it for
        /// invocation. The static constructor calls it once and RunCommand calls it again after
        /// each failed attempt.
        /// </summary>
        static private void Initialize()
        {
            // Subscribed before the snap-in is added, so any Exchange assembly the snap-in loads
            // can be located through AssemblyResolver; each call, including those during retries,
            // adds another subscription.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver);
            runspaceConfig = RunspaceConfiguration.Create();
            PSSnapInException error = null;

            // Any snap-in problem reported through error is not checked here; a failure would then
            // surface when the cmdlets are invoked.
            runspaceConfig.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.Admin", out error);
            runspace = RunspaceFactory.CreateRunspace(runspaceConfig);
            runspace.Open();
            // runspaceInvoke is reassigned last, so until this line RunCommand still points at the
            // previous runspace.
            runspaceInvoke = new RunspaceInvoke(runspace);
        }

        /// <summary>
        /// Reads the stored Exchange administrator credentials through ReadUserCredentials, refuses
        /// to continue if either part is empty, and then delegates to the overload that takes them
        /// explicitly. The credentials are only used if a database's mount status has to be read
        /// under impersonation.
        /// </summary>
        public string IsSGDBMounted(string sgName, string serverName, out bool isMounted)
        {
            string adminUserName = string.Empty;
            string adminPassWord = string.Empty;
            // The out variables start as empty strings, so an account that was never stored leads
            // to the exceptions below rather than to a call with blank credentials.
            ReadUserCredentials.GetUserDetails(out adminUserName, out adminPassWord);

            if (string.IsNullOrEmpty(adminUserName))
            {
                throw new Exception("The Exchange Administrator user name has not been entered by the NMM installation program.");
            }

            if (string.IsNullOrEmpty(adminPassWord))
            {
                throw new Exception("The Exchange Administrator password has not been entered by the NMM installation program.");
            }
            
            // The returned string is an error message, empty when every check succeeded; the mount
            // state comes back through isMounted.
            return IsSGDBMounted(sgName, serverName, adminUserName, adminPassWord, out isMounted);
        }
        

        /// <summary>
        /// Reports whether every database of storage group sgName on serverName is mounted.
        /// isMounted starts true, so a storage group without databases reports mounted, and the
        /// loop stops at the first database found dismounted. Any exception from the lookup or the
        /// status read is turned into the returned message, with isMounted left as the last value
        /// written.
        /// </summary>
        public string IsSGDBMounted(string sgName, string serverName,
                                    string adminUserName, string adminPassWord, 
                                    out bool isMounted)
        {
            isMounted = true;
            string errMsg = string.Empty;

            if (string.IsNullOrEmpty(sgName))
            {
                throw new ArgumentNullException(RENRILIO.Properties.Resources.IsSGMountedSGName);
            }

            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException(RENRILIO.Properties.Resources.IsSGMountedServerName);
            }

            try
            {
                // Database identities come from Get-MailBoxDatabase filtered by the StorageGroup
                // serverName\sgName.
                string[] dbNames = get_storage_group_database(serverName, sgName);
                foreach (string dbName in dbNames)
                {
                    errMsg = IsMounted(dbName, adminUserName, adminPassWord, out isMounted);
                    // Stopping here keeps the false state and that database's message; errMsg
                    // otherwise holds the result for the last database checked.
                    if (!isMounted)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // IsMounted(dbName, ...) sets isMounted to false before it can throw, so a thrown
                // lookup typically leaves isMounted false alongside the message.
                errMsg = e.Message;
            }
            return errMsg;

        }

        /// <summary>
        /// Runs Get-StorageGroupCopyStatus for one storage group; CheckSGCopySuspended reads
        /// SummaryCopyStatus from the result.
        /// </summary>
        static protected Collection<PSObject> GetStorageGroupCopyStatus(string sgFullName)
        {
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();

            if (string.IsNullOrEmpty(sgFullName))
            {
                throw new ArgumentNullException("sgFullName", "GetStorageGroupCopyStatus() : sgFullName == null");
            }

            argsList.Add(new KeyValuePair<string, object>("Identity", sgFullName));
            string cmd = "Get-StorageGroupCopyStatus";
            return RunCommand(cmd, argsList, retryCount);
        }


        /// <summary>
        /// Lists the storage group identities of one server, passing a Recovery/False pair to the
        /// property reader alongside the Identity name. Returns null when the server has no storage
        /// groups.
        /// </summary>
        public string[] GetStorageGroupsForBackup(string strServer)
        {
            List<KeyValuePair<string, object>> argsList = null;

            if (string.IsNullOrEmpty(strServer))
            {
                throw new ArgumentNullException("strServer", "GetStorageGroupsForBackup() : strServer == null");
            }

            argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Server", strServer));

            string cmd = "Get-StorageGroup";
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);

            if (psObjects.Count > 0)
            {
                argsList = new List<KeyValuePair<string, object>>();
                // A new list is created because the first one still holds the Server argument used
                // by the cmdlet.
                argsList.Add(new KeyValuePair<string, object>("Recovery", "False"));
                string[] toReturn = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                        "Identity", argsList);
                return toReturn;
            }
            // Callers see null here, not an empty array, when Get-StorageGroup returns no objects.
            return null;
        }
        /// <summary>
        /// Sets AllowFileRestore on database server\rsgName\dbName to true or false with
        /// Set-MailboxDatabase. The command text is built here and passed to RunCommand with null
        /// parameters, so it runs as written.
        /// </summary>
        public static bool SetOverwriteFlag(string server, string rsgName, string dbName,
                                                                                bool setOverwrite)
        {
            string command = "Set-MailboxDatabase -Identity ";
            string overWrite;
            bool result = false;

            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("server", "SetOverwriteFlag() : server == null");
            }
            if (string.IsNullOrEmpty(rsgName))
            {
                throw new ArgumentNullException("rsgName", "SetOverwriteFlag() : rsgName == null");
            }
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("dbName", "SetOverwriteFlag() : dbName == null");
            }

            // The colon form binds the boolean to the switch in one token, such as
            // -AllowFileRestore:$TRUE.
            if (setOverwrite)
                overWrite = @" -AllowFileRestore:$TRUE";
            else
                overWrite = @" -AllowFileRestore:$FALSE";
            // Example: server EX1, rsgName RSG, dbName DB1 and true give Set-MailboxDatabase
            // -Identity 'EX1\RSG\DB1' -AllowFileRestore:$TRUE.
            command = command + QuoteArgument(server + @"\" + rsgName + @"\" + dbName) + overWrite;

            // Success means the command did not fail on every attempt; an empty result collection
            // still counts as success.
            if (RunCommand(command, null, retryCount) != null)
                result = true;
            return result;
 
        }

        /// <summary>
        /// Reads LogFolderPath and SystemFolderPath of one storage group into the ref arguments and
        /// returns true when the group was found. When Get-StorageGroup returns nothing, both ref
        /// values are left as the caller passed them and the result is false.
        /// </summary>
        public static bool GetStorageGroupFolders(string storageGroup,
                                                    ref string logFolderPath,
                                                    ref string systemFolderPath)
        {
           
            bool result = false;

            if (String.IsNullOrEmpty(storageGroup))
            {
                throw new ArgumentNullException("storageGroup", "GetStorageGroupFolders() : storageGroup == null");
            }

            string cmd = "Get-StorageGroup -Identity " + QuoteArgument(storageGroup);
            Collection<PSObject> psObjects = RunCommand(cmd, null, retryCount);
            // Only the first returned object is read, so an identity matching several storage
            // groups reports the first one's folders.
            if (psObjects.Count > 0)
            {
                result = true;

                // Only one rec expected.
                ReadOnlyPSMemberInfoCollection<PSPropertyInfo> values = psObjects[0].Properties.Match("LogFolderPath");
                // Properties.Match returns a collection of matches; the first match's value is
                // converted to its string form.
                logFolderPath = values[0].Value.ToString();

                values = psObjects[0].Properties.Match("SystemFolderPath");

                systemFolderPath = values[0].Value.ToString();
            }
            return result;
        }

        /// <summary>
        /// Returns one string per storage group on the server, in the order Get-StorageGroup
        /// returns them.
        /// </summary>
        public static Collection<string> GetStorageGroupsForServer(string strServer)
        {
            Collection<string> toReturn = new Collection<string>();

            if (string.IsNullOrEmpty(strServer))
            {
                throw new ArgumentNullException("strServer", "GetStorageGroupsForServer() : strServer == null");
            }
            string cmd = "Get-StorageGroup -Server " + QuoteArgument(strServer);
            Collection<PSObject> psObjects = RunCommand(cmd, null, retryCount);
            foreach (PSObject psObject in psObjects)
            {
                // The PSObject's own ToString is used instead of a named property, so the text is
                // whatever the returned object reports as its string form.
                toReturn.Add(psObject.ToString());
            }
            return toReturn;
        }

        /// <summary>
        /// Dismounts database strServer\strStorageGroup\strDatabase and returns null on success,
        /// the FailDatabaseDismount resource text when the database still reports mounted, or an
        /// exception's message when one is thrown.
        /// </summary>
        public static string dismount_recover_db(string strServer,
                                                 string strStorageGroup,
                                                 string strDatabase)
        {
            if (string.IsNullOrEmpty(strServer))
            {
                throw new ArgumentNullException("strServer", "dismount_recover_db() : strServer == null");
            }
            if (string.IsNullOrEmpty(strStorageGroup))
            {
                throw new ArgumentNullException("strStorageGroup", "dismount_recover_db() : strStorageGroup == null");
            }
            if (string.IsNullOrEmpty(strDatabase))
            {
                throw new ArgumentNullException("strDatabase", "dismount_recover_db() : strDatabase == null");
            }
            
            string errMsg = null;
            try
            {
                // Example: EX1, RSG and DB1 give the identity EX1\RSG\DB1.
                string idParameter = strServer + @"\" + strStorageGroup + @"\" + strDatabase;
                if (!DismountDatabase(idParameter))
                {
                    // DismountDatabase judges success by reading the mount state after the cmdlet,
                    // not by the cmdlet's own result.
                    errMsg = RENRILIO.Properties.Resources.FailDatabaseDismount;
                }
            }
            catch (Exception e)
            {
                errMsg = e.Message;
            }
            return errMsg;
        }

        /// <summary>
        /// Mounts database strServer\strStorageGroup\strDatabase and returns null on success, the
        /// FailDatabaseMount resource text when it does not report mounted afterwards, or an
        /// exception's message.
        /// </summary>
        public static string mount_recover_db(string strServer,
                                              string strStorageGroup,
                                              string strDatabase)
        {
            if (string.IsNullOrEmpty(strServer))
            {
                throw new ArgumentNullException("strServer", "mount_recover_db() : strServer == null");
            }
            if (string.IsNullOrEmpty(strStorageGroup))
            {
                throw new ArgumentNullException("strStorageGroup", "mount_recover_db() : strStorageGroup == null");
            }
            if (string.IsNullOrEmpty(strDatabase))
            {
                throw new ArgumentNullException("strDatabase", "mount_recover_db() : strDatabase == null");
            }
            //
            //  Build the parameters for the cmdlets we're about to call.
            //
            string errMsg = null;
            try
            {
                string idParameter = strServer + @"\" + strStorageGroup + @"\" + strDatabase;
                // MountDatabase reads the status again after Mount-Database, so this reflects the
                // database state rather than whether the cmdlet itself succeeded.
                if (!MountDatabase(idParameter))
                {
                    errMsg = RENRILIO.Properties.Resources.FailDatabaseMount;
                }
            }
            catch (Exception e)
            {
                errMsg = e.Message;
            }
           return errMsg;
        }

        /// <summary>
        /// Reads ClusteredMailboxServerName from Get-ClusteredMailboxServerStatus into
        /// exchVirtServer and returns null on success or the exception message on failure;
        /// exchVirtServer stays empty when nothing is returned.
        /// </summary>
        public static string get_exch_virt_server(out string exchVirtServer)
        {
            string errMsg = null;
            exchVirtServer = string.Empty;

            try
            {
                //
                //  Run get-ClusteredMailbox properties.
                //
                string cmd = "Get-ClusteredMailboxServerStatus";
                Collection<PSObject> psObjects = RunCommand(cmd, null, retryCount);

                // With several returned objects the last one's name wins; any exception while
                // running the cmdlet or reading the property is caught below.
                foreach (PSObject psObject in psObjects)
                {
                    exchVirtServer =
                        psObject.Properties["ClusteredMailboxServerName"].Value.ToString();
                }
            }
            catch (Exception e)
            {
                errMsg = e.Message;
            }
            return errMsg;
        }

        /// <summary>
        /// Reads ClusteredStorageType of the named mailbox server into clusStorageType, returning
        /// null on success or an exception message; clusStorageType stays empty when no server
        /// object comes back.
        /// </summary>
        public static string get_exch_clus_storage_type(string strServer,
                                                        out string clusStorageType)
        {
            if (string.IsNullOrEmpty(strServer))
            {
                throw new ArgumentNullException("strServer", "get_exch_clus_storage_type() : strServer == null");
            }

            string errMsg = null;
            clusStorageType = string.Empty;

            try
            {
                //
                //  Run Get-MailboxServer properties.
                //
                string cmd = "Get-MailboxServer -Identity " + QuoteArgument(strServer);
                Collection<PSObject> psObjects = RunCommand(cmd, null, retryCount);
                foreach (PSObject psObject in psObjects)
                {
                    clusStorageType =
                        psObject.Properties["ClusteredStorageType"].Value.ToString();
                }
            }
            catch (Exception e)
            {
                errMsg = e.Message;
            }
            return errMsg;
        }

        /// <summary>
        /// Returns the identity of recovery storage group server\name, creating it with the given
        /// log and system folders only when a lookup finds nothing. Calling it twice therefore
        /// returns the same identity without a second create. Returns null when creation returns no
        /// object. The ArgumentNullException names name even when another argument is the empty
        /// one.
        /// </summary>
        public static string create_recovery_storage_group(string name,
                                                           string server,
                                                           string logPath,
                                                           string systemPath)
        {
            if (string.IsNullOrEmpty(name) ||
                string.IsNullOrEmpty(server) ||
                string.IsNullOrEmpty(logPath) ||
                string.IsNullOrEmpty(systemPath))
            {
                throw new ArgumentNullException("name", "create_recovery_storage_group() : name || server || logPath || systemPath == null");
            }

            //
            //  Look up the storage group by identity and create it if needed.
            //
            string cmd = "Get-storagegroup";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            // The identity is server\name, for example EX1\RSG.
            argsList.Add(new KeyValuePair<string, object>("Identity", server + @"\" + name));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            // The existing group is returned as-is, whatever its folders or Recovery setting are.
            if (psObjects != null && psObjects.Count != 0)
            {
                return Utils.GetPSPropertyInfoStringValues(psObjects,
                                                           "Identity",
                                                           null)[0];
            }
            // Clearing the list reuses it for New-storagegroup, whose arguments differ completely
            // from the lookup.
            argsList.Clear();

            //
            //  Create the storage group.
            //
            cmd = "New-storagegroup";
            argsList.Add(new KeyValuePair<string, object>("Name", name));
            argsList.Add(new KeyValuePair<string, object>("Server", server));
            argsList.Add(new KeyValuePair<string, object>("LogFolderPath", logPath));
            argsList.Add(new KeyValuePair<string, object>("SystemFolderPath", systemPath));
            // A null value turns Recovery into a bare switch, giving for example New-storagegroup
            // -Name 'RSG' -Server 'EX1' -LogFolderPath 'L:\Logs' -SystemFolderPath 'L:\Sys'
            // -Recovery.
            argsList.Add(new KeyValuePair<string, object>("Recovery", null));
            psObjects = RunCommand(cmd, argsList, retryCount);
            if (psObjects != null && psObjects.Count != 0)
            {
                return Utils.GetPSPropertyInfoStringValues(psObjects,
                                                          "Identity",
                                                           null)[0];
            }
            return null;
        }


        /// <summary>
        /// Removes storage group server\name, but only after IsRSG confirms it is a recovery
        /// storage group; an ordinary storage group makes the method return false without running
        /// Remove-storagegroup.
        /// </summary>
        public static bool delete_recovery_storage_group(string name,
                                                         string server)
        {
            if (string.IsNullOrEmpty(name) ||
                string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("name", "delete_recovery_storage_group() : name || server == null");
            }

            // The same server\name identity is used for the check and for the removal, so both
            // refer to one group.
            if (!IsRSG(server + @"\" + name))
            {
                return false;
            }

            //
            //  delete the storage group.
            //
            string cmd = "Remove-storagegroup";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", server + @"\" + name));
            // Confirm:$false is passed as a bare token so the cmdlet does not stop to ask for
            // confirmation in a runspace with no one to answer.
            argsList.Add(new KeyValuePair<string, object>("Confirm:$false", null));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            // Only null, meaning every attempt threw, is treated as failure; removal normally
            // returns no objects, so an empty collection counts as success.
            if (psObjects == null)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Convenience overload for the local computer: the server part of the storage group filter
        /// is Environment.MachineName.
        /// </summary>
        public static string[] get_storage_group_database(string storageGroup)
        {
            if (string.IsNullOrEmpty(storageGroup))
            {
                throw new ArgumentNullException("storageGroup", "get_storagegroup_database() : storageGroup == null");
            }

            // Example: on computer EX1 with storageGroup SG1 the filter becomes EX1\SG1.
            return get_storage_group_database(System.Environment.MachineName, storageGroup);
        }

        /// <summary>
        /// Validates the server name and returns the identities of its public folder databases
        /// through get_publicfolder_dbList.
        /// </summary>
        public static string[] get_publicfolder_databaseList(string server)
        {
            if (string.IsNullOrEmpty(server))
            {
                throw new ArgumentNullException("server", "get_publicfolder_databaseList() : server == null");
            }

            return get_publicfolder_dbList(server);
        }

        /// <summary>
        /// Gets the databases of a storage group.
        /// </summary>
        /// <param name="serverName">Server name (without domain name).</param>
        /// <param name="storageGroup">Storage group name (without serverName)</param>
        /// <returns>Identities of the mailbox databases under the specified storage group.</returns>
        public static string[] get_storage_group_database(string serverName, string storageGroup)
        {
            // Both parts are required because the StorageGroup filter is built as
            // serverName\storageGroup.
            if (string.IsNullOrEmpty(serverName) ||
                string.IsNullOrEmpty(storageGroup))
            {
                throw new ArgumentNullException("storageGroup", "get_storagegroup_database() : storageGroup || serverName == null");
            }

            // Example: EX1 and SG1 give Get-MailBoxDatabase -StorageGroup 'EX1\SG1'; the Identity
            // of each returned database is collected.
            string cmd = "Get-MailBoxDatabase";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            if (serverName != null)
                argsList.Add(new KeyValuePair<string, object>("StorageGroup",
                                                              serverName + "\\" + storageGroup));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            return Utils.GetPSPropertyInfoStringValues(psObjects,
                                                       "Identity",
                                                       null);
        }


        /// <summary>
        /// Runs Get-PublicFolderDatabase -server for one server and returns the Identity value of
        /// each returned database.
        /// </summary>
        public static string[] get_publicfolder_dbList(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentNullException("serverName", "get_publicfolder_dbList() : serverName == null");
            }
            string cmd = "Get-PublicFolderDatabase";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("server", 
                                                          serverName));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);

            return Utils.GetPSPropertyInfoStringValues(psObjects,
                                                       "Identity",
                                                       null);
        }

        /// <summary>
        /// Creates a mailbox database named dbName in storage group sgId at edbFilePath, linked
        /// through MailboxDatabaseToRecover to the database being recovered. Returns true only when
        /// New-MailBoxDatabase returns at least one object; a null or empty result gives false.
        /// </summary>
        public static bool create_database(string sgId, string dbName,
                                           string dbToRecover, string edbFilePath)
        {
            if (string.IsNullOrEmpty(sgId) ||
                string.IsNullOrEmpty(dbName) ||
                string.IsNullOrEmpty(dbToRecover) ||
                string.IsNullOrEmpty(edbFilePath))
            {
                throw new ArgumentNullException("create_database", "create_database() : sgId || dbName || dbToRecover || EdbFilePath == null");
            }

            string cmd = "New-MailBoxDatabase";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("StorageGroup", sgId));
            argsList.Add(new KeyValuePair<string, object>("Name", dbName));
            // The database to recover is passed as a quoted string like every other value, for
            // example -MailboxDatabaseToRecover 'EX1\SG1\DB1'.
            argsList.Add(new KeyValuePair<string, object>("MailboxDatabaseToRecover", dbToRecover));
            argsList.Add(new KeyValuePair<string, object>("EdbFilePath", edbFilePath));
            argsList.Add(new KeyValuePair<string, object>("Confirm:$false", null));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            // Unlike the remove methods, an empty result counts as failure, because a successful
            // create returns the new database.
            if (psObjects == null || psObjects.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes mailbox database dbId only when IsRSGDb reports its Recovery property as True;
        /// any other database makes it return false without running Remove-MailBoxDatabase.
        /// </summary>
        public static bool delete_database(string dbId)
        {
            if (string.IsNullOrEmpty(dbId))
            {
                throw new ArgumentNullException("dbId", "delete_database() : dbId == null");
            }

            // Because IsRSGDb runs its own lookup first, an unknown identity also ends here with
            // false.
            if (!IsRSGDb(dbId))
            {
                return false;
            }

            string cmd = "Remove-MailBoxDatabase";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbId));
            argsList.Add(new KeyValuePair<string, object>("Confirm:$false", null));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            if (psObjects == null)
                return false;
            return true;
        }

        /// <summary>
        /// Returns the EdbFilePath of the first database matching dbId, or null when the lookup
        /// failed on every attempt or yields no value.
        /// </summary>
        public static string get_database_debfilepath(string dbId)
        {
            if (string.IsNullOrEmpty(dbId))
            {
                throw new ArgumentNullException("dbId", "get_database_debfilepath() : dbId == null");
            }

            string cmd = "Get-MailBoxDatabase";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbId));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            if (psObjects == null)
                return null;
            // The same argsList, still holding the Identity pair, is handed to the property reader
            // as its third argument.
            string[] toReturn = Utils.GetPSPropertyInfoStringValues(psObjects, 
                                                                    "EdbFilePath",
                                                                    argsList);
            if (toReturn != null && toReturn.Length != 0)
            {
                return (toReturn[0]);
            }
            return null;
        }

        /// <summary>
        /// Checks one database by full identity; IsMounted chooses the public folder or mailbox
        /// status cmdlet for it.
        /// </summary>
        public static bool Is_Mounted(string fullDBName)
        {
            if (string.IsNullOrEmpty(fullDBName))
            {
                throw new ArgumentNullException("IsMounted fullDBName is null or empty.");
            }

            return IsMounted(fullDBName);
        }
        /// <summary>
        /// Composes strServer\strStorageGroup\strDatabase and reports whether that database is
        /// mounted.
        /// </summary>
        public static bool Is_Mounted(string strServer,
                                      string strStorageGroup,
                                      string strDatabase)
        {
            if (string.IsNullOrEmpty(strServer) ||
                string.IsNullOrEmpty(strStorageGroup) ||
                string.IsNullOrEmpty(strDatabase))
            {
                throw new ArgumentNullException("IsMounted strServer or strStorageGroup or strDatabase is null or empty.");
            }
            string commandStr;

            // Example: EX1, SG1 and DB1 give EX1\SG1\DB1.
            commandStr = strServer +
                                  @"\" +
                                  strStorageGroup +
                                  @"\" +
                                  strDatabase;
            return IsMounted(commandStr);
        }

        // This method is supported only for exchange versions greater than Exchange 2003. 
        public static string GetDatabaseForMailBoxUser(string mailBoxDisplayName)
        {
            // Looks up mailboxes by ambiguous name resolution and returns the last
            // backslash-separated segment of the first match's Database value, or null when
            // nothing is found.
            char[] pathSeparator = {'\\'};
            if (string.IsNullOrEmpty(mailBoxDisplayName))
            {
                throw new ArgumentNullException("mailBoxDisplayName", "mailBoxDisplayName() : mailBoxDisplayName == null");
            }

            string cmd = "Get-mailbox";

            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            // Anr can match several mailboxes; only the first returned Database value is used
            // below.
            argsList.Add(new KeyValuePair<string, object>("Anr", mailBoxDisplayName));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            if (psObjects == null)
                return null;
            string[] toReturn = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                    "Database",
                                                                     null);
            if (toReturn != null && toReturn.Length != 0)
                {
                     // Example: EX1\SG1\DB1 yields DB1; a value without a backslash is returned
                     // whole.
                     string[] databaseName = toReturn[0].Split(pathSeparator);
                     if (databaseName.Length >= 1)
                         {
                             return (databaseName[databaseName.Length-1]);
                         }
                }
                return null;
        }

           
        /// <summary>
        /// Reports whether storage group sgId has its Recovery property set; false when the group
        /// is not found or has no value.
        /// </summary>
        public static bool IsRSG(string sgId)
        {
            if (string.IsNullOrEmpty(sgId))
            {
                throw new ArgumentNullException(RENRILIO.Properties.Resources.RSG_NAME_NULL);
            }

            string cmd = "Get-StorageGroup";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();

            argsList.Add(new KeyValuePair<string, object>("Identity", sgId));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            if (psObjects != null && psObjects.Count != 0)
            {
                string[] toReturn = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                   "Recovery",
                                                                    null);
                if (toReturn != null && toReturn.Length != 0)
                {
                    // string.Compare here is case-sensitive, so only the exact text True counts,
                    // unlike the case-insensitive checks used for Mounted and
                    // CircularLoggingEnabled.
                    return (0 == string.Compare(toReturn[0], 
                                                "True"));
                }
            }
            return false;
        }

        /// <summary>
        /// Reports whether storage group sgId has Replicated equal to Clustered; false when the
        /// group is not found. CheckSGCopySuspended uses it to decide whether copy status applies.
        /// </summary>
        protected static bool IsClustered(string sgId)
        {
            //
            //  Run Get-Storage group properties.
            //
            string cmd = "Get-StorageGroup";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", sgId));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);
            if (psObjects != null && psObjects.Count != 0)
            {
                string[] toReturn = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                   "Replicated",
                                                                    null);
                if (toReturn != null && toReturn.Length != 0)
                {
                    // The comparison is case-sensitive, so only the exact text Clustered gives
                    // true.
                    return (0 == string.Compare(toReturn[0],
                                                "Clustered"));
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the DisplayName of every mailbox, or null when there are none.
        /// </summary>
        public static string[] GetMailboxUsersList()
        {
            string cmd1 = "Get-Mailbox";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            // ResultSize 'Unlimited' lifts the cmdlet's default cap on how many mailboxes it
            // returns.
            argsList.Add(new KeyValuePair<string, object>("ResultSize", "Unlimited"));
            Collection<PSObject> psObjects = RunCommand(cmd1, argsList, retryCount);

            if (psObjects.Count > 0)
            {
                string[] mailboxUserList = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                                  "DisplayName",
                                                                                  null);
                return mailboxUserList;
            }
            return null;
        }

        /// <summary>
        /// Finds mailboxes by ambiguous name resolution on name and returns the chosen field's
        /// value for each match, or null when nothing matches.
        /// </summary>
        public static string[] GetMailboxUser(string name, string field)
        {
            string cmd1 = "Get-Mailbox";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("anr", name));
            Collection<PSObject> psObjects = RunCommand(cmd1, argsList, retryCount);

            if (psObjects.Count > 0)
            {
                string[] mailboxUserList = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                                  field,
                                                                                  null);
                return mailboxUserList;
            }
            return null;
        }

        
        /// <summary>
        /// Copies sourceFolder of sourceMailbox from recovery database dbName into targetFolder of
        /// recoveryMailbox through Restore-Mailbox. All five arguments are required and none is
        /// checked further here.
        /// </summary>
        public static bool CopyRSGContents(string dbName, string sourceMailbox, string sourceFolder, string targetFolder, string recoveryMailbox)
        {
            if (string.IsNullOrEmpty(dbName) || string.IsNullOrEmpty(sourceMailbox) || string.IsNullOrEmpty(sourceFolder) || string.IsNullOrEmpty(targetFolder) || string.IsNullOrEmpty(recoveryMailbox))
            {
                throw new ArgumentNullException("One of the parameters of CopyRSGContents is null or empty.");
            }

            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", sourceMailbox));
            argsList.Add(new KeyValuePair<string, object>("RSGDatabase", dbName));
            argsList.Add(new KeyValuePair<string, object>("IncludeFolders", sourceFolder));
            argsList.Add(new KeyValuePair<string, object>("TargetFolder", targetFolder));
            argsList.Add(new KeyValuePair<string, object>("RSGMailbox", recoveryMailbox));
            // Without confirm:$False the cmdlet would prompt, which the runspace cannot answer.
            argsList.Add(new KeyValuePair<string, object>("confirm:$False", null));

            string cmd1 = "Restore-Mailbox";
            Collection<PSObject> psObjects = RunCommand(cmd1, argsList, retryCount);

            // Success is only an exact single result; none or several returned objects give false.
            if (psObjects != null && psObjects.Count == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Treats an identity as a public folder database when Get-PublicFolderDatabase returns any
        /// object for it; null or empty results give false.
        /// </summary>
        protected static bool IsPublicFolder(string dbIdParameter)
        {
            Collection<PSObject> psObjects = GetPublicFolderDatabases(dbIdParameter);

            // A null result, after all retries failed, is treated the same as not found.
            if (psObjects == null || psObjects.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the Mounted status of one database, using the public folder cmdlet when
        /// IsPublicFolder finds it and the mailbox cmdlet otherwise. Returns false when no status
        /// value comes back.
        /// </summary>
        protected static bool IsMounted(string dbIdParameter)
        {
            Collection<PSObject> psObjects = null;

            // This adds one Get-PublicFolderDatabase call before each status query, so every mount
            // check costs at least two cmdlet runs.
            if (IsPublicFolder(dbIdParameter))
            {
                psObjects = GetPublicFolderDatabaseStatus(dbIdParameter);
            }
            else
            {
                psObjects = GetMailboxDatabaseStatus(dbIdParameter);
            }

            string[] mountedValues = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                      "Mounted",
                                                                      null);
            if (mountedValues == null || mountedValues.Length == 0)
            {
                return false;
            }
            // The third argument true makes the comparison ignore case, so True and TRUE both mean
            // mounted.
            return (0 == String.Compare("True", mountedValues[0], true));
        }

        //
        // Checks if the DB is mounted. If Get-MailboxDatabase fails, then retry once 
        // using -DomainController option.
        //
        protected static string IsMounted(string dbIdParameter, string adminUserName, string adminPassWord, out bool isMounted)
        {
            // isMounted is set first so the out value is defined even when the method throws
            // below.
            isMounted = false;
            string errString = string.Empty;
            Collection<PSObject> psObjects = null;

            if (string.IsNullOrEmpty(dbIdParameter))
            {
                throw new ArgumentNullException("IsMounted dbIdParameter is null or empty.");
            }

            if (IsPublicFolder(dbIdParameter))
            {
                psObjects = GetPublicFolderDatabaseStatus(dbIdParameter);
            }
            else
            {
                psObjects = GetMailboxDatabaseStatus(dbIdParameter);
            }

            string[] mountedValues = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                      "Mounted",
                                                                      null);
            // No status usually means the first query could not read the database; the fallback
            // retries as the stored administrator against the domain's PDC role owner.
            if (mountedValues == null || mountedValues.Length == 0)
            {
                //
                // The DB may not be in open or mount state. Impersonation is actually required 
                // when the DB is either Dismounted or in Offline state.
                // Get the local domain and PDC. 
                // Impersonate with administrator privilege and get the DB status.
                //
                string domainName = Domain.GetComputerDomain().Name;
                // Domain.GetComputerDomain throws when the computer is not in a domain, and that
                // exception leaves this method.
                string domainController = Domain.GetComputerDomain().PdcRoleOwner.Name;
                if (!string.IsNullOrEmpty(domainName) && !string.IsNullOrEmpty(domainController))
                {
                    Collection<PSObject> psImpObjects = null;
                    try
                    {
                        // The impersonation object is disposed at the end of the using block, so
                        // only the status query runs under the administrator account.
                        using (new NmmImpersonateUser(domainName, adminUserName, adminPassWord))
                        {
                            // Get the details once again.
                            psImpObjects = GetMailboxDatabaseStatus(dbIdParameter,
                                                                    domainController);
                        }
                    }
                    catch (Exception e)
                    {
                        errString = e.Message;
                    }

                    string[] mountedImpValues = Utils.GetPSPropertyInfoStringValues(psImpObjects,
                                                                             "Mounted",
                                                                              null);
                    // If the impersonated query also gives no value, the method throws instead of
                    // returning; IsSGDBMounted then turns the exception into its message.
                    if (mountedImpValues == null || mountedImpValues.Length == 0)
                    {
                        throw new ArgumentNullException("IsMounted could not get the Status of Database.");
                    }

                    isMounted = 0 == String.Compare("True",
                                                     mountedImpValues[0],
                                                     true);
                }
                else
                {
                    // Reached when the domain or PDC name is empty, so no fallback query can be
                    // targeted.
                    throw new ArgumentNullException("IsMounted domain or domainController is null or empty.");

                }
            }
            else
            {
                //
                // Get the mounted status from results of first retry.
                //
                isMounted = 0 == String.Compare("True",
                                                 mountedValues[0],
                                                 true);
            }
            return errString;
        }

        /// <summary>
        /// Runs Get-MailboxDatabase -Identity with the -Status switch, which is what populates the
        /// Mounted property read by IsMounted.
        /// </summary>
        protected static Collection<PSObject> GetMailboxDatabaseStatus(string dbIdParameter)
        {
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbIdParameter));
            // A null value makes Status a bare switch rather than a quoted argument.
            argsList.Add(new KeyValuePair<string, object>("Status", null));

            return RunCommand("Get-MailboxDatabase",
                                argsList, retryCount);
        }

        /// <summary>
        /// Same query as the overload above but sent to a specific domain controller through
        /// -DomainController; used only by the impersonated fallback in IsMounted.
        /// </summary>
        protected static Collection<PSObject> GetMailboxDatabaseStatus(string dbIdParameter, string domainController)
        {
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbIdParameter));
            argsList.Add(new KeyValuePair<string, object>("Status", null));
            // Example: the identity EX1\SG1\DB1 with controller DC1 gives Get-MailboxDatabase
            // -Identity 'EX1\SG1\DB1' -Status -DomainController 'DC1'.
            argsList.Add(new KeyValuePair<string, object>("DomainController", domainController));

            return RunCommand("Get-MailboxDatabase",
                                argsList, retryCount);
        }

        /// <summary>
        /// Runs Get-PublicFolderDatabase with the -Status switch so that Mounted is filled in for
        /// public folder databases.
        /// </summary>
        protected static Collection<PSObject> GetPublicFolderDatabaseStatus(string dbIdParameter)
        {
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbIdParameter));
            argsList.Add(new KeyValuePair<string, object>("Status", null));

            return RunCommand("Get-PublicFolderDatabase",
                                argsList, retryCount);
        }

        /// <summary>
        /// Runs Mount-Database without confirmation and returns the mount state read afterwards.
        /// </summary>
        protected static bool MountDatabase(string dbIdParameter)
        {
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbIdParameter));
            argsList.Add(new KeyValuePair<string, object>("Confirm:$false", null));

            // The cmdlet's own result is not inspected; a failure that returns null still reaches
            // the status check.
            RunCommand("Mount-Database", argsList, retryCount);

            // Returns true only when the follow-up status read reports True for Mounted.
            return IsMounted(dbIdParameter);
        }

        /// <summary>
        /// Runs Dismount-Database without confirmation and returns true when the database no longer
        /// reports mounted.
        /// </summary>
        public static bool DismountDatabase(string dbIdParameter)
        {
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbIdParameter));
            argsList.Add(new KeyValuePair<string, object>("Confirm:$false", null));

            RunCommand("Dismount-Database", argsList, retryCount);

            // IsMounted also returns false when no status is available, so a database whose status
            // cannot be read counts as dismounted.
            return !IsMounted(dbIdParameter);
        }

        /// <summary>
        /// Looks up a public folder database by identity; IsPublicFolder only checks whether this
        /// returns any object.
        /// </summary>
        protected static Collection<PSObject> GetPublicFolderDatabases(string dbIdParameter)
        {
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbIdParameter));

            return RunCommand("Get-PublicFolderDatabase", argsList, retryCount);
        }

        /// <summary>
        /// Returns the Name of the first mailbox server matching serverName, or null when
        /// Get-MailBoxServer returns nothing.
        /// </summary>
        protected static string StripDomainNameFromServer(string serverName)
        {
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", serverName));

            Collection<PSObject> psObjects = RunCommand("Get-MailBoxServer", argsList, retryCount);
            if (psObjects != null && psObjects.Count != 0)
            {
                return Utils.GetPSPropertyInfoStringValues(psObjects,
                                                    "Name",
                                                     null)[0];
            }
            return null;
        }

        /// <summary>
        /// Reports whether mailbox database dbId has Recovery equal to True; false when the
        /// database is not found or has no value. delete_database relies on it.
        /// </summary>
        protected static bool IsRSGDb(string dbId)
        {
            string cmd = "Get-MailBoxDatabase";
            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("Identity", dbId));
            Collection<PSObject> psObjects = RunCommand(cmd, argsList, retryCount);

            if (psObjects != null && psObjects.Count != 0)
            {
                string[] toReturn = Utils.GetPSPropertyInfoStringValues(psObjects,
                                                                   "Recovery",
                                                                    null);
                if (toReturn != null && toReturn.Length != 0)
                {
                    // Case-sensitive comparison, matching IsRSG for storage groups.
                    return (0 == String.Compare(toReturn[0], "True"));
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the string form of the first matched property's value, or an empty string when
        /// the collection is null or the value is null.
        /// </summary>
        static protected string StringFromPSPropertyInfoValue(ReadOnlyPSMemberInfoCollection<PSPropertyInfo> info)
        {
            string result = String.Empty;
            // An empty string stands for a missing value, which the permission check below treats
            // as not matching.
            if (info != null && info[0].Value != null)
            {
                result = info[0].Value.ToString();
            }
            return result;
        }

        /// <summary>
        /// Gets a value indicating whether the logged in user has both Send As
        /// and Receive As Permissions that are required to perform the Granular 
        /// Restore operation.
        /// </summary>
        /// <param name="serverName">Exchange server name</param>
        /// <returns>True if the logged in user has permissions, false otherwise.</returns>
        /// <remarks>
        /// Requires Exchange Server 2007/2010.
        /// </remarks>
        public static bool GetSendAsReceiveAsPermissions(string serverName)
        {
            // Reports whether the stored administrator holds both Receive-As and Send-As on
            // serverName. Each Get-ADPermission entry counts only when its identity equals
            // serverName ignoring case, its first access right is ExtendedRight, and it is neither
            // inherited nor a deny. Only the first extended right of each entry is examined.
            // Example: explicit allow entries for Receive-As and Send-As give true; if the Send-As
            // entry is inherited, the result is false.
            string adminUserName = string.Empty;
            string adminPassword = string.Empty;
            bool isReceiveAs = false;
            bool isSendAs = false;
            ReadUserCredentials.GetUserDetails(out adminUserName, 
                                               out adminPassword);

            List<KeyValuePair<string, object>> argsList = new List<KeyValuePair<string, object>>();
            argsList.Add(new KeyValuePair<string, object>("identity", serverName));
            argsList.Add(new KeyValuePair<string, object>("user", adminUserName));

            // The user filter is the administrator name read above, not the account running the
            // process.
            Collection<PSObject> psObjects = RunCommand("Get-ADPermission", argsList, retryCount);
            if (psObjects != null && psObjects.Count > 0)
            {
                string identity;
                string extendedRights;
                string accessRights;
                string isInherited;
                string deny;

                foreach (PSObject psObject in psObjects)
                {
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> identityInfo = psObject.Properties.Match("Identity");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> extendedRightsInfo = psObject.Properties.Match("ExtendedRights");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> accessRightsInfo = psObject.Properties.Match("AccessRights");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> isInheritedInfo = psObject.Properties.Match("IsInherited");
                    ReadOnlyPSMemberInfoCollection<PSPropertyInfo> denyInfo = psObject.Properties.Match("Deny");

                    // These three are reset for every entry so a value from a previous entry
                    // cannot satisfy the check for this one.
                    identity = string.Empty;
                    extendedRights = string.Empty;
                    accessRights = string.Empty;

                    // IsInherited and Deny come back as the text False or True, compared below
                    // ignoring case.
                    isInherited = StringFromPSPropertyInfoValue(isInheritedInfo);
                    deny = StringFromPSPropertyInfoValue(denyInfo);

                    if (identityInfo != null && identityInfo[0].Value != null)
                    {
                        identity = identityInfo[0].Value.ToString();
                    }

                    if (extendedRightsInfo != null && extendedRightsInfo[0].Value != null)
                    {
                        // ExtendedRights holds an array; an entry listing several rights is judged
                        // by the first one only.
                        object[] extendedRightsValues = (object[])(extendedRightsInfo[0].Value);
                        if (extendedRightsValues.GetLength(0) > 0)
                        {
                            extendedRights = extendedRightsValues[0].ToString();
                        }
                    }

                    if (accessRightsInfo != null && accessRightsInfo[0].Value != null)
                    {
                        // AccessRights holds an array of ActiveDirectoryRights values; its first
                        // element's name must be ExtendedRight.
                        ActiveDirectoryRights[] accessRightsValues = (ActiveDirectoryRights[])(accessRightsInfo[0].Value);
                        if (accessRightsValues.GetLength(0) > 0)
                        {
                            accessRights = accessRightsValues[0].ToString();
                        }
                    }

                    // Every field must be present, so an entry missing any one of them is skipped
                    // rather than failing.
                    if (!String.IsNullOrEmpty(identity) &&
                        !String.IsNullOrEmpty(extendedRights) &&
                        !String.IsNullOrEmpty(accessRights) &&
                        !String.IsNullOrEmpty(isInherited) &&
                        !String.IsNullOrEmpty(deny) &&
                        serverName.Equals(identity, StringComparison.CurrentCultureIgnoreCase) &&
                        accessRights.Equals("ExtendedRight", StringComparison.CurrentCultureIgnoreCase) &&
                        isInherited.Equals("False", StringComparison.CurrentCultureIgnoreCase) &&
                        deny.Equals("False", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Extended rights other than Receive-As and Send-As leave both flags
                        // unchanged.
                        if (extendedRights.Equals("Receive-As", StringComparison.CurrentCultureIgnoreCase))
                        {
                            isReceiveAs = true;
                        }
                        else if (extendedRights.Equals("Send-As", StringComparison.CurrentCultureIgnoreCase))
                        {
                            isSendAs = true;
                        }
                    }

                    // The loop ends early once both rights are found; remaining entries cannot
                    // change the result.
                    if (isReceiveAs && isSendAs)
                    {
                        break;
                    }
                }
            }

            // The result is true only when both flags were set, that is Receive-As and Send-As
            // together.
            if (isReceiveAs)
            {
                return isSendAs;
            }

            return false;
        }
    }
}
