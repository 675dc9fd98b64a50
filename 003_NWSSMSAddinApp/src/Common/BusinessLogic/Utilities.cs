/*
 * Gathers shared helpers for the add-in. They merge fresh data into existing lists, combo boxes
 * and grids in place, post work to the UI thread and convert backup levels. They also read the
 * current server, client, instance and database selection from UIPersistentStorage, escape
 * identifiers for command lines, and call native NWInterop routines for error info, instant file
 * initialization and GLR checks. UIContext must be set before ExecuteOnUIThread is used.
 * SerializableSortedDictionary adds XML serialization to a sorted dictionary, and Constants holds
 * shared file names, limits and times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Management;
using NWSSMSAddinApp.Common.Model;
using MountService.Common;
using System.Net;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Threading;
using RENRILIO.RalsaFen.MarshalUtility.HelperClasses;
using DNWSSMSAddinApp.Common.UI;
using RENRILIO.RalsaFen.MarshalUtility;
using System.Windows.Forms.VisualStyles;
using System.Data.SqlClient;
using SQLUtilNS;
using System.Diagnostics;


namespace NWSSMSAddinApp.Common.BusinessLogic
{
    public static class Utilities
    {
        /// <summary>
        /// Must be assigned the UI thread's context before ExecuteOnUIThread runs, because Post is
        /// called on it without a null check.
        /// </summary>
        internal static SynchronizationContext UIContext = null;

        /// <summary>
        /// ThreadStatic gives each thread its own copy. ExecuteOnUIThread sets it on the UI thread
        /// to the stack trace of the code that posted the action.
        /// </summary>
        [ThreadStatic]
        private static string CallerStackTrace = null;

        /// <summary>
        /// Makes dest match src in content and order while keeping the existing objects. Items
        /// missing from src are removed first, then each src item is placed at its src index, so
        /// dest[i] equals src[i] afterwards. Equality comes from the type's default comparer.
        /// </summary>
        internal static void MergeList<T>(this IList<T> dest, IList<T> src) where T : BaseObjectModel
        {
            List<T> removedItems = dest.Except(src, EqualityComparer<T>.Default).ToList();

            foreach (T item in removedItems)
            {
                dest.Remove(item);
            }

            for (int index = 0; index < src.Count; index++)
            {
                MergeItemToList(dest, src[index], index);
            }
        }

        internal static void MergeRange<T>(this IList<T> dest, List<T> src) where T : BaseObjectModel, IComparable<T>
        {
            if (src.Count() == 0)
            {
                return;
            }

            // The direction of src is read from its first and last items; for example, src [9, 7,
            // 5] is descending.
            bool ascending = true;
            if (src.First().CompareTo(src.Last()) > 0)
            {
                ascending = false;
            }

            T min = src.Min();
            T max = src.Max();
            // Only dest items between the smallest and the largest item of src are replaced; items
            // outside that range are left alone.
            IEnumerable<T> itemsInRange = dest.Where(x => x.CompareTo(min) >= 0 && x.CompareTo(max) <= 0);
            T firstInRange = itemsInRange.FirstOrDefault();

            // When no dest items fall in range, an ascending src is inserted at the front and a
            // descending one at the end. Otherwise the merge starts where the first in-range item
            // sits.
            int startIndex = ascending ? 0 : dest.Count();
            if (firstInRange != null)
            {
                startIndex = dest.IndexOf(firstInRange);
            }

            List<T> removedItems = itemsInRange.Except(src, EqualityComparer<T>.Default).ToList();
            foreach (T item in removedItems)
            {
                dest.Remove(item);
            }

            for (int index = 0; index < src.Count; index++)
            {
                MergeItemToList(dest, src[index], startIndex + index);
            }
        }

        /// <summary>
        /// Inserts item at position when no equal item exists. Otherwise Clone copies item's data
        /// into the existing object, which is then moved. For example, an existing item at index 5
        /// with position 2 is removed from 5 and reinserted at 2, shifting the items at 2 to 4 down
        /// by one.
        /// </summary>
        internal static void MergeItemToList<T>(IList<T> dest, T item, int position) where T : BaseObjectModel
        {
            T existing = dest.FirstOrDefault(x => EqualityComparer<T>.Default.Equals(x, item));

            if (existing == null)
            {
                dest.Insert(position, item);
            }
            else
            {
                existing.Clone(item);
                int index = dest.IndexOf(existing);
                if (index != position)
                {
                    dest.RemoveAt(Math.Max(position, index));
                    dest.Insert(Math.Min(position, index), existing);
                }
            }
        }

        /// <summary>
        /// Keeps the longest run of leading items that already match data under ordinal string
        /// comparison, removes everything after that run and appends the rest of data. Items [a, b,
        /// c] with data [a, b, d, e] keep a and b, drop c, and add d and e.
        /// </summary>
        internal static void MergeDataToComboBox(ComboBox source, IEnumerable<string> data)
        {
            int lastMatchIndex = -1;
            List<string> dataList = data.ToList();

            for (int index = 0; index < Math.Min(source.Items.Count, dataList.Count); index++)
            {
                if (string.Equals(source.Items[index].ToString(), dataList[index], StringComparison.Ordinal))
                {
                    lastMatchIndex++;
                }
                else
                {
                    break;
                }
            }

            for (int index = source.Items.Count - 1; index > lastMatchIndex; index--)
            {
                source.Items.RemoveAt(index);
            }

            for (int index = lastMatchIndex + 1; index < dataList.Count; index++)
            {
                source.Items.Add(dataList[index]);
            }
        }

        /// <summary>
        /// Uses the same prefix merge as MergeDataToComboBox. compareGridRow decides whether the
        /// row at an index already shows that item, and createRow builds the rows for the rest.
        /// </summary>
        internal static void MergeDataToDataGridView<T>(DDBMADataGridView source, IEnumerable<T> data, Func<int, T, bool> compareGridRow, Func<T, DataGridViewRow> createRow)
        {
            int lastMatchIndex = -1;
            List<T> dataList = data.ToList();

            for (int index = 0; index < Math.Min(source.Rows.Count, dataList.Count); index++)
            {
                if (compareGridRow(index, dataList[index]))
                {
                    lastMatchIndex++;
                }
                else
                {
                    break;
                }
            }

            for (int index = source.Rows.Count - 1; index > lastMatchIndex; index--)
            {
                source.Rows.RemoveAt(index);
            }

            for (int index = lastMatchIndex + 1; index < dataList.Count; index++)
            {
                DataGridViewRow row = createRow(dataList[index]);
                source.Rows.Add(row);
            }
        }

        /// <summary>
        /// Posts asynchronously, so the call returns before action runs. The caller's stack trace
        /// is captured here and passed as state, so it is in CallerStackTrace while action runs. A
        /// null action does nothing.
        /// </summary>
        internal static void ExecuteOnUIThread<T>(Action<T> action, T state)
        {
            if (action != null)
            {
                string stackTrace = Environment.StackTrace;
                UIContext.Post(obj =>
                {
                    CallerStackTrace = Convert.ToString(obj);
                    action(state);
                }, stackTrace);
            }
        }

        /// <summary>
        /// Matching ignores case; "1" maps to Differential, and any other text throws
        /// ArgumentException.
        /// </summary>
        internal static BackupLevel ConvertToBackupLevel(string level)
        {
            switch (level.ToLower())
            {
                case "incr":
                    return BackupLevel.Logs;
                case "full":
                    return BackupLevel.Full;
                case "1":
                    return BackupLevel.Differential;
            }

            throw new ArgumentException("Unknown backup level:" + level);
        }

        /// <summary>
        /// Returns the localized display text for each level; any other value, such as Unknown,
        /// throws.
        /// </summary>
        internal static string ConvertBackupLeveltoString(BackupLevel level)
        {
            switch (level)
            {
                case BackupLevel.Full:
                    return Properties.Resources.Backup_Full;
                case BackupLevel.Differential:
                    return Properties.Resources.Backup_Differential;
                case BackupLevel.Logs:
                    return Properties.Resources.Backup_TransactionLog;
                default:
                    throw new ArgumentException("No backup level string for:" + level.ToString());
            }
        }

        /// <summary>
        /// Matching ignores case. The three known names map to lowercase short forms, and any other
        /// input comes back unchanged, in its original case.
        /// </summary>
        internal static string levelMapping(string backupLevel)
        {
            string mappedLevel = string.Empty;

            switch (backupLevel.ToLower())
            {
                case "full":
                    mappedLevel = "full";
                    break;
                case "cumulative_incr":
                    mappedLevel = "diff";
                    break;
                case "logs_only":
                    mappedLevel = "log";
                    break;
                default:
                    mappedLevel = backupLevel;
                    break;
            }

            return mappedLevel;
        }

        /// <summary>
        /// Times at or past FOREVER_TIME are shown as no expiry. The comparison uses the raw
        /// RalsafenExpiryTime, while the displayed text comes from ExpiryTime.
        /// </summary>
        internal static string ConvertExpiryTimeToString(NWSqlVersion version)
        {
            if (version.RalsafenExpiryTime >= Constants.FOREVER_TIME)
            {
                return Properties.Resources.NoExpiry;
            }

            return version.ExpiryTime.ToString();
        }

        /// <summary>
        /// Shows a message box and returns true when the native pointer carries an error; a zero
        /// pointer shows nothing and returns false.
        /// </summary>
        public static bool DispError(IntPtr error)
        {
            bool isError = false;
            NwErrInfo errInfo = GetError(error);

            if (errInfo != null)
            {
                MessageBox.Show(errInfo.Errstr, Program.MessageBoxCaption, MessageBoxButtons.OK);
                isError = true;
            }

            return isError;
        }

        /// <summary>
        /// The native error is freed in the finally block even if copying it into NwErrInfo throws,
        /// so the pointer must not be used after this call.
        /// </summary>
        public static NwErrInfo GetError(IntPtr error)
        {
            NwErrInfo errInfo = null;

            if (IntPtr.Zero != error)
            {
                try
                {
                    errInfo = new NwErrInfo(error);
                }
                finally
                {
                    NWInterop.idxbrowse_free_errinfo(error);
                }
            }

            return errInfo;
        }

        /// <summary>
        /// Reads the Name of the first MSCluster_Cluster instance with a non-empty name from the
        /// local WMI cluster namespace. Any exception, including failure to connect to that
        /// namespace, gives an empty string.
        /// </summary>
        public static string GetClusterNameForNode()
        {
            string clusterName = string.Empty;

            try
            {
                string clusterNamespace = "MSCluster";
                ManagementScope scope = new ManagementScope(string.Format("\\root\\{0}", clusterNamespace));
                scope.Connect();

                string clusterClass = "MSCluster_Cluster";
                using (ManagementClass managementClass = new ManagementClass(scope, new ManagementPath(clusterClass), null))
                {
                    managementClass.Get();
                    ManagementObjectCollection instances = managementClass.GetInstances();

                    foreach (ManagementObject instance in instances)
                    {
                        if (instance != null)
                        {
                            clusterName = instance["Name"].ToString();
                            if (!string.IsNullOrEmpty(clusterName))
                            {
                                instance.Dispose();
                                break;
                            }
                        }
                    }
                }
            }
            catch (ManagementException)
            {
            }
            catch (Exception)
            {
            }

            return clusterName;
        }

        public static NWServer GetSelectedServer()
        {
            return UIPersistentStorage.Singleton.SelectedServer;
        }

        /// <summary>
        /// Each selection getter walks down from the selected server and returns null as soon as a
        /// level has nothing selected.
        /// </summary>
        public static NWClientResource GetSelectedClient()
        {
            NWServer server = GetSelectedServer();
            return server == null ? null : server.SelectedClientResource;
        }

        public static NWSqlInstance GetSelectedSqlInstance()
        {
            NWClientResource client = GetSelectedClient();
            return client == null ? null : client.SelectedSqlInstance;
        }

        public static NWSqlDatabase GetSelectedSqlDatabase()
        {
            NWSqlInstance instance = GetSelectedSqlInstance();
            return instance == null ? null : instance.SelectedSqlDatabase;
        }

        public static List<NWSqlDatabase> GetSelectedSqlDatabases()
        {
            NWSqlInstance instance = GetSelectedSqlInstance();
            // With no selected instance an empty list is returned, never null.
            return instance == null ? new List<NWSqlDatabase>() : instance.SelectedSqlDatabases;
        }

        public static NWSqlVersion GetSelectedSqlDatabaseVersion()
        {
            NWSqlDatabase database = GetSelectedSqlDatabase();

            if (database == null)
            {
                return null;
            }

            // When no version is selected, falls back to the database's first version, or to null
            // if it has none.
            return database.SelectedSqlVersion == null ? database.Versions.FirstOrDefault() : database.SelectedSqlVersion;
        }

        /// <summary>
        /// Returns an empty string when no database or more than one database is selected, so
        /// callers get a name only for a single selection.
        /// </summary>
        public static string GetSelectedDatabaseName()
        {
            List<NWSqlDatabase> databases = GetSelectedSqlDatabases();

            if (databases.Count > 1)
            {
                return string.Empty;
            }

            NWSqlDatabase database = databases.FirstOrDefault();
            return database == null ? string.Empty : database.Name;
        }

        /// <summary>
        /// Only the DD and ProtectPoint launch modes have a page size; any other mode throws.
        /// </summary>
        public static int GetQueryPageSize()
        {
            switch (Program.LaunchAppMode)
            {
                case AppMode.DD:
                case AppMode.ProtectPoint:
                    return UIPersistentStorage.Singleton.DDRestorePreferences.QuerySize;
                default:
                    throw new InvalidOperationException("Not supported configuration: " + Program.LaunchAppMode);
            }
        }

        /// <summary>
        /// Windows version 6.1 and later get the larger limit; older systems get the smaller one.
        /// </summary>
        public static int GetCmdArgLengthLimit()
        {
            if (Environment.OSVersion.Version >= new Version(6, 1))
            {
                return 32439;
            }

            return 1820;
        }

        /// <summary>
        /// Asks SQL Server for its process id over Windows authentication, then has the native
        /// check report whether that process can use instant file initialization. Returns false
        /// only when the user cancels a warning. The warning appears either because the feature is
        /// off or because a step failed, such as the connection or a non-zero native result; in
        /// every other case the method returns true.
        /// </summary>
        public static bool CheckForInstantFileInitialization(string destInstance)
        {
            try
            {
                int processId = -1;

                using (SqlConnection connection = new SqlConnection(string.Format("Server={0};Initial Catalog=master;Integrated Security=SSPI;", destInstance)))
                {
                    connection.Open();
                    using (SqlCommand command = new SqlCommand("select convert(int, SERVERPROPERTY('processID'))", connection))
                    {
                        processId = (int)command.ExecuteScalar();
                    }
                }

                bool isEnabled = false;
                int result = NWInterop.bsCheckInstantInitialization(IntPtr.Zero, processId, out isEnabled);
                if (result != 0)
                {
                    throw new InvalidOperationException("Unexpected error when checking for instant file initialization.");
                }

                if (!isEnabled)
                {
                    if (DialogResult.Cancel == MessageBox.Show(Properties.Resources.InstantFileInitializationNotEnabledWarning, Program.MessageBoxCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation))
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                if (DialogResult.Cancel == MessageBox.Show(Properties.Resources.InstantFileInitializationCheckError, Program.MessageBoxCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation))
                {
                    return false;
                }
            }

            return true;
        }

        public static string GetTargetFolder()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // Cancelling the dialog gives an empty string; a chosen path is trimmed.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath.Trim() : string.Empty;
            }
        }

        /// <summary>
        /// Returns the run of backslashes at the end of str, for example two backslashes for a path
        /// ending in two, and an empty string for null or empty input.
        /// </summary>
        private static string GetTrailingBackslashes(string str)
        {
            string backslashes = "";

            if (!string.IsNullOrEmpty(str))
            {
                for (int index = str.Length - 1; index >= 0; index--)
                {
                    if (str[index] == '\\')
                    {
                        backslashes = backslashes + '\\';
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return backslashes;
        }

        /// <summary>
        /// Doubles the trailing backslashes, so an argument ending in one backslash ends in two.
        /// Under the usual Windows rules for parsing command-line arguments, this keeps a closing
        /// double quote placed after the argument from being read as escaped.
        /// </summary>
        public static string EscapeCmdLineArgForDoubleQuotes(string arg)
        {
            return arg + GetTrailingBackslashes(arg);
        }

        /// <summary>
        /// Backslashes are escaped before dots so that the backslash added in front of each dot is
        /// not doubled again; "a.b\c" becomes "a\.b\\c".
        /// </summary>
        public static string EscapeSpecialCharacters(string identifier)
        {
            return identifier.Replace("\\", "\\\\").Replace(".", "\\.");
        }

        public static string EscapeExcludeDBSpecialCharacters(string identifier)
        {
            // The order matters as in EscapeSpecialCharacters. Existing backslashes are doubled
            // first, then each double quote becomes three backslashes and a quote, then each dot
            // gets one backslash, and finally the trailing backslashes are doubled.
            string escaped = identifier.Replace("\\", "\\\\").Replace("\"", "\\\\\\\"").Replace(".", "\\.");
            return EscapeCmdLineArgForDoubleQuotes(escaped);
        }

        public static bool GLRCapabilityCheck(string client, string server)
        {
            bool isCompatible = false;
            bool isNamedInstance = false;
            bool isVirtualServer = false;
            string instanceName = string.Empty;
            string hostName = string.Empty;
            List<string> messages;
            IntPtr entryRoot = IntPtr.Zero;

            // Relies on a selected instance and a selected database version, both read without
            // null checks.
            instanceName = GetSelectedSqlInstance().Name;
            // A name without a backslash is treated as the default instance and given the
            // MSSQLSERVER instance part, so the SQLUtil checks always see host\instance.
            string instancePath = !instanceName.Contains("\\") ? instanceName + "\\MSSQLSERVER" : instanceName;

            if (!SQLUtil.IsSQLDefaultInstance(instancePath))
            {
                isNamedInstance = true;
            }

            if (SQLUtil.IsSQLVirtualServerInstance(instancePath))
            {
                isVirtualServer = true;
            }

            hostName = SQLUtil.GetServerNameFromPath(instancePath);
            hostName = Dns.GetHostEntry(hostName).HostName.ToLower();

            long backupTime = GetSelectedSqlDatabaseVersion().RalsafenBackupTime;
            // A virtual server is passed as not named, whatever the default-instance check found;
            // both flags are passed as 0 or 1.
            IntPtr error = NWInterop.idxbrowse_mssql_build_entry_root(Convert.ToInt32(isVirtualServer ? false : isNamedInstance), Convert.ToInt32(isVirtualServer), instanceName, hostName, backupTime, ref entryRoot);

            // On a native error, the error is released through GetError and the check reports not
            // compatible. The messages from the compatibility check are not passed back to the
            // caller.
            if (IntPtr.Zero != error)
            {
                GetError(error);
            }
            else if (entryRoot != IntPtr.Zero)
            {
                isCompatible = NWInterop.is_saveset_glr_compatible(entryRoot, client, server, GetSelectedSqlDatabaseVersion().SaveSetName, out messages);
            }

            return isCompatible;
        }
    }

    /// <summary>
    /// A serializable collection of key-value pairs.  The type of the keys and the values
    /// must also be serializable.
    /// </summary>
    /// <typeparam name="TKey">A serializable key type.</typeparam>
    /// <typeparam name="TValue">A serializable value type.</typeparam>
    [XmlRoot("dictionary")]
    public class SerializableSortedDictionary<TKey, TValue> : SortedDictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Returning null is the expected value for IXmlSerializable types.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the layout that WriteXml produces: the wrapper element, then one item per entry
        /// holding a key element and a value element, each with the serialized object. An empty
        /// wrapper is consumed and nothing is added; a repeated key makes Add throw.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // The loop ends at the wrapper's end tag, which the final ReadEndElement consumes so
            // the reader is left after this element.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                this.Add(key, value);

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the item elements, in sorted key order; the wrapper element is written by
        /// the caller of WriteXml.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}

namespace NWSSMSAddinApp.Common
{
    public class Constants
    {
        /// <summary>
        /// saveset go under the root folder "MSSQL"
        /// </summary>
        public const string SavesetRoot = "MSSQL";
        public const string PATH_CACHE_FILE = "BRIBELIX";
        public const string NW_CACHE_FILE_NAME = "nwssmsaddinappcache.dat";
        public const string DD_CACHE_FILE_NAME = "obsavoappcache.dat";
        public const int ERR_NoRecords = 50002;
        public const long FOREVER_TIME = 2147483647;    // 19 January 2038
        public const int DEFAULT_DELETE_DEBUG_LOGS_DAYS = 30;   // 1 month

        public Constants()
        {
        }

        //some unix timestamp converter doesn't allow timestamps before 1/1 1970
        public static readonly DateTime BadTime = new DateTime(1970, 1, 1);
    }
}
