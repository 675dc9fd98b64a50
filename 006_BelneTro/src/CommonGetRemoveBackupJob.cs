/*
 * Builds ExchangeBackup objects from the agent's line-by-line catalog output, for the jobs behind
 * Get-ExchangeBackup and Remove-ExchangeBackup. Each "fd KEY\tVALUE" message updates per-save-set
 * fields, and a VERSION message first closes the save set gathered so far. Closing a save set adds
 * it to the open backup set, or starts one. Consecutive save sets sharing a backup ID form one
 * backup set, and a new ID closes the set and writes it to Output. After the process exits,
 * callers must call CloseSaveSet and then CloseCurrentBackupSet to flush the last save set and
 * backup set.
 */
using System;
using System.Management.Automation;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Data.SQLite;
using BelneTro.BackupData;

namespace BelneTro
{
    /// <summary>
    /// Common code for the Get-ExchangeBackup and Remove-ExchangeBackup commands
    /// </summary>
    abstract class CommonGetRemoveBackupJob : CommonDDJob
    {
        /// <summary>
        /// Set by the CLIENT message and passed to every new backup set, so it must arrive before
        /// the VERSION messages it applies to.
        /// </summary>
        private string canonicalClientName;
        /// <summary>
        /// Backup ID of the backup set being built, null when none is open; a save set with a
        /// different ID closes that set first.
        /// </summary>
        private string currentSessionId;
        /// <summary>
        /// These per-save-set values are filled from VERSION_* messages and cleared again by each
        /// VERSION message.
        /// </summary>
        private string currentSaveSetName;
        private string currentSaveSetDeleteStatus;
        private string currentLevel;
        private string currentSaveSetTime;
        private string currentSaveSetExpiryTime;
        private string currentBackupID;
        private string currentDatabaseBackupTime;
        private string currentLogFilesBackupTime;
        private string currentDatabaseFilePath;
        private string currentLogFolderPath;
        /// <summary>
        /// Raw tab-separated image records of the current save set, turned into static images when
        /// the save set closes.
        /// </summary>
        private List<String> currentStaticImageData;
        /// <summary>
        /// The backup set being assembled; it is written to Output only by CloseCurrentBackupSet.
        /// </summary>
        private ExchangeBackup currentBackupSet;
        private List<ExchangeBackupDatabase> currentDatabaseList;
        /// <summary>
        /// Attribute values of the current save set, keyed by name, with every value kept; null
        /// means no save set is open.
        /// </summary>
        private Dictionary<string, List<string>> currentAttributes;

        /// <summary>
        /// Create an exception unique to the subclass
        /// </summary>
        /// <param name="value">message to include in the exception</param>
        /// <returns>Exception instance</returns>
        protected abstract Exception GetException(string value);

        /// <summary>
        /// Constructs a CommonGetRemoveBackupJob instance
        /// </summary>
        /// <param name="cmdlet">The Cmdlet instance for logging</param>
        public CommonGetRemoveBackupJob(CommonDDCmdlet cmdlet): base(cmdlet)
        {
        }
        
        /// <summary>
        /// Handles a single message received from the MSAgentAdmin process.
        /// </summary>
        /// <param name="message">message to write out, excluding the fd (e.g. "1 ")</param>
        /// <returns>true, not used for stop process</returns>
        protected override bool HandleMessage(string message)
        {
            // Look at the message, removing the fd
            int typeStart = message.IndexOf(" ") + 1;
            // Drops the fd prefix, e.g. "1 VERSION\tx" gives "VERSION\tx"; with no space, IndexOf
            // gives -1 and the whole message is kept.
            string content = message.Substring(typeStart);
            int tabPosition = content.IndexOf('\t');
            // Messages without a tab, or starting with one (empty key), are ignored.
            if (tabPosition > 0)
            {
                string key = content.Substring(0, tabPosition);
                string value = content.Substring(tabPosition + 1);
                switch (key)
                {
                    // Only VERSION opens a save set, so SAVESET lines carry nothing that is kept.
                    case "SAVESET":
                        break;

                    case "TIME":
                    case "VERSION_IS_POINT_IN_TIME":
                    case "VERSION_APP_ID":
                        // Skip these, we don't need them
                        break;

                    case "ERROR":
                        // Reported as a non-terminating error; parsing continues with the next
                        // message.
                        AddError(new ErrorRecord(GetException(value), "ExchangeFailure-ErrorMessage", ErrorCategory.FromStdErr, this));
                        break;

                    case "CLIENT":
                        // Only backup sets started after this message receive the name.
                        canonicalClientName = value;
                        break;

                    case "VERSION":
                        // A VERSION (which can be the start of a new backup or simply a different object
                        // in the existing backup)
                        CloseSaveSet();
                        currentSaveSetName = value;
                        currentLevel = null;
                        currentSaveSetTime = null;
                        currentSaveSetExpiryTime = null;
                        currentBackupID = null;
                        currentDatabaseBackupTime = null;
                        currentLogFilesBackupTime = null;
                        currentDatabaseFilePath = null;
                        currentLogFolderPath = null;
                        // Creating the dictionary marks a save set as open for CloseSaveSet. The
                        // remove state is not cleared here, so it carries over until the next
                        // VERSION_REMOVE_STATE.
                        currentStaticImageData = new List<string>();
                        currentAttributes = new Dictionary<string, List<string>>();
                        break;

                    case "VERSION_LEVEL":
                        currentLevel = value;
                        break;

                    case "VERSION_TIME":
                        currentSaveSetTime = value;
                        break;

                    case "VERSION_EXPIRY_TIME":
                        currentSaveSetExpiryTime = value;
                        break;

                    case "VERSION_ATTRIBUTE":
                        ProcessVersionAttribute(value);
                        break;

                    case "VERSION_BACKUP_ID":
                        currentBackupID = value;
                        break;

                    case "VERSION_DB_TIME":
                        currentDatabaseBackupTime = value;
                        break;


                    case "VERSION_LOG_TIME":
                        currentLogFilesBackupTime = value;
                        break;

                    case "VERSION_DATABASE_FILEPATH":
                        currentDatabaseFilePath = value;
                        break;

                    case "VERSION_LOGFILES_FILEPATH":
                        // Only the folder is kept, e.g. "D:\Logs\E00.log" gives "D:\Logs".
                        currentLogFolderPath = Path.GetDirectoryName(value);
                        break;

                    case "VERSION_STATIC_IMAGE":
                        // The list is null until the first VERSION, so earlier images are dropped.
                        if (currentStaticImageData != null)
                            currentStaticImageData.Add(value);
                        break;

                    case "VERSION_REMOVE_STATE":
                        currentSaveSetDeleteStatus = value;
                        break;

                    default:
                        WriteDebug("Ignored: " + content);
                        break;
                }
            }
            // Always true, so no message stops the process.
            return true;
        }

        /// <summary>
        /// Splits "name\tvalue" and appends the value to that name's list, e.g. two
        /// "RP_BOOKMARKS\tA" and "RP_BOOKMARKS\tB" attributes give ["A", "B"]. It needs a preceding
        /// VERSION to have created currentAttributes.
        /// </summary>
        private void ProcessVersionAttribute(string value)
        {
            int tabPosition = value.IndexOf('\t');
            if (tabPosition > 0)
            {
                string key = value.Substring(0, tabPosition);
                string attributeValue = value.Substring(tabPosition + 1);
                WriteDebug("Adding version attribute " + key + "=" + attributeValue);
                if (!currentAttributes.ContainsKey(key))
                    currentAttributes.Add(key, new List<string>());
                currentAttributes[key].Add(attributeValue);
            }
        }

        /// <summary>
        /// Merges the closed save set into the current backup set. The name decides the role:
        /// without a database part it starts the backup set with its own time and ID, and with one
        /// it adds an ExchangeBackupDatabase entry.
        /// </summary>
        private void ProcessSaveSet()
        {
            // The first value of *NSR_BACKUP_GENERATIONID wins, then NSR_BACKUP_GENERATIONID, then
            // NSR_SNAPSHOT_SESSIONID; with none of them the ID is null.
            string backupID = currentAttributes.ContainsKey("*NSR_BACKUP_GENERATIONID") ? currentAttributes["*NSR_BACKUP_GENERATIONID"].First() : null;
            if (backupID == null)
                backupID = currentAttributes.ContainsKey("NSR_BACKUP_GENERATIONID") ? currentAttributes["NSR_BACKUP_GENERATIONID"].First() : null;
            if (backupID == null)
                backupID = currentAttributes.ContainsKey("NSR_SNAPSHOT_SESSIONID") ? currentAttributes["NSR_SNAPSHOT_SESSIONID"].First() : null;
            
            string databaseGuid = currentAttributes.ContainsKey("NSR_EXCHANGE_SOURCE_DB_GUID") ? currentAttributes["NSR_EXCHANGE_SOURCE_DB_GUID"].First() : null;
            List<string> bookmarks = currentAttributes.ContainsKey("RP_BOOKMARKS") ? currentAttributes["RP_BOOKMARKS"] : null;

            // If the session ID has changed...
            if (currentSessionId != null && currentSessionId != backupID)
            {
                // A null ID also differs from an open session, so it closes the set too; when no
                // set is open nothing is closed.
                CloseCurrentBackupSet();
            }
            currentSessionId = backupID;

            // E.g. "APPLICATIONS:\Microsoft Exchange V1\DB01" gives components "V1\DB01", version
            // "V1" and database identity "DB01"; without a backslash, "V1" is both components and
            // version.
            if (currentSaveSetName.StartsWith("APPLICATIONS:\\Microsoft Exchange "))
            {
                // Extract the name components out of the saveset name
                string nameComponents = currentSaveSetName.Substring("APPLICATIONS:\\Microsoft Exchange ".Length);
                int dbIndicator = nameComponents.IndexOf('\\');
                string exchangeVersion = dbIndicator > 0 ? nameComponents.Substring(0, dbIndicator) : nameComponents;
                if (currentBackupSet == null)
                {
                    // A name without a database part starts the set with its own level, time,
                    // backup ID and expiry.
                    if (dbIndicator < 0)
                    {
                        currentBackupSet = StartNewBackupSet(exchangeVersion, currentLevel, currentSaveSetTime, currentBackupID);
                        currentBackupSet.BackupExpiryDateTimeUTC = UnixTimestampToDate(currentSaveSetExpiryTime);

                        // We have already consumed the current values, so reset these ready for the next item
                        currentLevel = null;
                        currentSaveSetTime = null;
                        currentSaveSetExpiryTime = null;
                        currentBackupID = null;
                        currentDatabaseBackupTime = null;
                        currentLogFilesBackupTime = null;
                        currentDatabaseFilePath = null;
                        currentLogFolderPath = null;
                    }
                    else
                    {
                        // A set started from a database save set has no BackupID yet;
                        // CloseCurrentBackupSet later takes it from the newest database.
                        currentBackupSet = StartNewBackupSet(exchangeVersion, currentLevel, null, null);
                        currentBackupSet.BackupDateTimeUTC = UnixTimestampToDate(currentSaveSetTime);
                        currentBackupSet.BackupExpiryDateTimeUTC = UnixTimestampToDate(currentSaveSetExpiryTime);
                    }
                    currentDatabaseList = new List<ExchangeBackupDatabase>();
                }
                // The first bookmark list is adopted as is; later lists only add bookmarks not
                // already present.
                if (bookmarks != null)
                {
                    if (currentBackupSet.Bookmarks == null)
                    {
                        currentBackupSet.Bookmarks = bookmarks;
                    }
                    else
                    {
                        foreach (string bookmark in bookmarks)
                        {
                            if (!currentBackupSet.Bookmarks.Contains(bookmark))
                                currentBackupSet.Bookmarks.Add(bookmark);
                        }
                    }
                    // The dictionary no longer refers to the list, which may now belong to the
                    // backup set.
                    currentAttributes["RP_BOOKMARKS"] = null;
                }
                if (currentStaticImageData != null && currentStaticImageData.Count > 0)
                {
                    List<ExchangeBackupDDStaticImage> list;
                    if (currentBackupSet.StaticImages == null)
                    {
                        list = new List<ExchangeBackupDDStaticImage>();
                    }
                    else
                    {
                        list = currentBackupSet.StaticImages.ToList();
                    }
                    foreach (string currentStaticImage in currentStaticImageData)
                    {
                        string[] values = currentStaticImage.Split('\t');
                        // Images are matched on their first field, so an image name already in the
                        // set is not added again.
                        if (list.Find(delegate(ExchangeBackupDDStaticImage image) { return image.Name == values[0]; }) == null)
                        {
                            list.Add(new ExchangeBackupDDStaticImage(values));
                        }
                    }
                    currentBackupSet.StaticImages = list.ToArray();
                }
                currentStaticImageData = new List<string>();
                
                // A name starting with a backslash (dbIndicator 0) adds no database entry.
                if (dbIndicator > 0 && currentDatabaseList != null)
                {
                    ExchangeBackupDatabase db = new ExchangeBackupDatabase();
                    db.Identity = nameComponents.Substring(dbIndicator + 1);
                    string applicationType = "";
                    // The backup ID, or failing that the save set time, becomes the database ID.
                    // With no backup ID the application type stays "", so a database time of 123
                    // gives ":123".
                    if (currentBackupID != null)
                    {
                        db.BackupID = currentBackupID;
                        applicationType = new BackupIdentifier(currentBackupID).ApplicationType;
                    }
                    else if (currentSaveSetTime != null)
                        db.BackupID = currentSaveSetTime;
                    if (currentDatabaseBackupTime != null)
                        db.DatabaseFileBackupID = applicationType + ":" + currentDatabaseBackupTime;
                    if (currentLogFilesBackupTime != null)
                        db.LogFilesBackupID = applicationType + ":" + currentLogFilesBackupTime;
                    if (currentDatabaseFilePath != null)
                        db.EdbFilePath = currentDatabaseFilePath;
                    if (currentLogFolderPath != null)
                        db.LogFolderPath = currentLogFolderPath;
                    if (currentSaveSetDeleteStatus != null)
                        db.removeState = currentSaveSetDeleteStatus == "true" ? true : false;
                    if (databaseGuid != null)
                    {
                        // A GUID that does not parse is ignored, and Guid keeps its default value.
                        try
                        {
                            db.Guid = new Guid(databaseGuid);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    currentDatabaseList.Add(db);
                }
            }
        }

        /// <summary>
        /// BackupID and BackupDateTimeUTC are set only when a save set time is given. The ID is the
        /// backup ID if present, else the time itself.
        /// </summary>
        private ExchangeBackup StartNewBackupSet(string exchangeVersion, string level, string saveSetTime, string backupID)
        {
            ExchangeBackup result = new ExchangeBackup(canonicalClientName, commonDDCmdlet.DataDomainHost, commonDDCmdlet.DataDomainHostPath, exchangeVersion);
            if (level != null)
                result.Level = level;
            if (saveSetTime != null)
            {
                result.BackupDateTimeUTC = UnixTimestampToDate(saveSetTime);
                if (backupID != null)
                    result.BackupID = backupID;
                else
                    result.BackupID = saveSetTime;
            }
            result.Successful = true;
            WriteDebug("Starting new backup set, backup ID " + result.BackupID);
            return result;
        }

        /// <summary>
        /// Does nothing when no save set is open, so calling it again, or before the first VERSION,
        /// is harmless.
        /// </summary>
        protected void CloseSaveSet()
        {
            // If the exited process did not finish the backup set, output what we have . . .
            if (currentAttributes != null)
            {
                WriteDebug("Closing save set, current ID=" + currentSessionId);
                ProcessSaveSet();
                currentAttributes = null;
            }
        }
        
        protected void CloseCurrentBackupSet()
        {
            CloseCurrentBackupSet(true);
        }

        /// <summary>
        /// Does nothing when no set is open, but always resets the session, so the next save set
        /// starts a new set.
        /// </summary>
        protected void CloseCurrentBackupSet(bool success)
        {
            // If the exited process did not finish the backup set, output what we have . . .
            if (currentBackupSet != null)
            {
                // Databases are sorted by the save time in their backup IDs, newest first.
                currentBackupSet.BackupDatabases = currentDatabaseList.OrderBy<ExchangeBackupDatabase, DateTime>((key) => UnixTimestampToDate(new BackupIdentifier(key.BackupID).BackupSaveTime)).Reverse().ToArray();
                currentBackupSet.Successful = success;
                // For sets started from a database save set, the newest database supplies the ID
                // and time.
                if ((currentBackupSet.BackupID == null) && currentBackupSet.BackupDatabases.Length > 0)
                {
                    currentBackupSet.BackupID = currentBackupSet.BackupDatabases[0].BackupID;
                    currentBackupSet.BackupDateTimeUTC = UnixTimestampToDate(new BackupIdentifier(currentBackupSet.BackupID).BackupSaveTime);
                }
                WriteDebug("Closing current backup set, ID=" + currentBackupSet.BackupID);
                Output.Add(new PSObject(currentBackupSet));
            }
            currentDatabaseList = null;
            currentBackupSet = null;
            currentSessionId = null;
        }

        protected override void WriteStdin(StreamWriter stream)
        {
            // We are not delivering anything in the stdin file
        }
    }
}
