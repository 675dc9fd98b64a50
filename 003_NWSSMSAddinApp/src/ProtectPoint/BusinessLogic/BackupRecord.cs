/*
 * Models one backup record from a saveset listing and turns it into SQL database file
 * descriptions. The backup's name, time, snapshot set id, availability-group saveset and group
 * name, snapshot types, volumes, and database and log file paths are all filled in after
 * construction. The instance and database names are taken from backslash-separated segments of the
 * saveset names and URL-decoded through NWInterop. CreateFiles maps the collected paths to
 * NWSqlDatabaseFile objects, and the static and instance predicates sort records into database and
 * VM-direct availability-group records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NWSSMSAddinApp.Common.Model;
using NWSSMSAddinApp.ProtectPoint.MSAgentAdmin;

namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    /// <summary>
    /// Represents a record from the output of MSAgentAdmin.exe -c list.
    /// </summary>
    public class BackupRecord
    {
        long time;

        public long Time { get => time; set => time = value; }
        string savesetName;

        public string SavesetName
        {
            get => savesetName;
            private set => savesetName = value;
        }

        string snapshotSetId;
        string aagSaveSetName;
        string agName;

        public string InstanceName
        {
            get
            {
                // For a saveset name "a\b\c\d", the split gives four parts, and parts[2] ("c") is
                // decoded as the instance name; with fewer than three parts the result is null.
                var parts = SavesetName.Split('\\');
                if (parts.Length < 3)
                    return null;
                return NWInterop.AppAgentUrlDecode(parts[2]);
            }
            private set
            {
            }
        }
        public string SecondaryInstanceName
        {
            get
            {
                // Reads the same third segment, but from AAGSaveSetName instead of SavesetName.
                var parts = AAGSaveSetName.Split('\\');
                if (parts.Length < 3)
                    return null;
                return NWInterop.AppAgentUrlDecode(parts[2]);
            }
            private set
            {
            }
        }
        public string DatabaseName
        {
            get
            {
                // The fourth segment is the database name: "a\b\c\d" yields "d", while "a\b\c"
                // yields null.
                var parts = SavesetName.Split('\\');
                if (parts.Length < 4)
                    return null;
                return NWInterop.AppAgentUrlDecode(parts[3]);
            }
            private set
            {
            }
        }

        public string SnapshotSetId { get => snapshotSetId; set => snapshotSetId = value; }
        public string AAGSaveSetName { get => aagSaveSetName; set => aagSaveSetName = value; }
        public string AGName { get => agName; set => agName = value; }

        List<SnapshotType> snapshotTypes;

        public List<SnapshotType> SnapshotTypes { get => snapshotTypes; set => snapshotTypes = value; }

        List<Volume> volumes;

        public List<Volume> Volumes
        {
            get => volumes;
            private set => volumes = value;
        }

        List<string> databaseFiles;

        public List<string> DatabaseFiles
        {
            get => databaseFiles;
            private set => databaseFiles = value;
        }

        List<string> logFiles;

        public List<string> LogFiles
        {
            get => logFiles;
            private set => logFiles = value;
        }

        public BackupRecord(string savesetName)
        {
            SavesetName = savesetName;
            // The three lists start empty so the accumulator can append to them right away;
            // SnapshotTypes gets no default here and stays null until assigned.
            Volumes = new List<Volume>();
            DatabaseFiles = new List<string>();
            LogFiles = new List<string>();
        }

        public IEnumerable<NWSqlDatabaseFile> CreateFiles()
        {
            // Both sequences are lazy, so files added to the lists before the result is enumerated
            // still appear; database files always come before log files.
            var dbFiles = DatabaseFiles.Select(filename => CreateFile(filename, "DatabaseFiles"));
            var logFiles = LogFiles.Select(filename => CreateFile(filename, "LogFiles"));
            return dbFiles.Concat(logFiles);
        }

        static NWSqlDatabaseFile CreateFile(string filename, string groupName)
        {
            // FileName drops both directory and extension, so "C:\data\db.mdf" becomes "db".
            return new NWSqlDatabaseFile
            {
                FileGroupName = groupName,
                OSPath = filename,
                FileName = Path.GetFileNameWithoutExtension(filename),
            };
        }

        public static bool IsDatabaseRecord(BackupRecord r)
        {
            // True only when the saveset name has at least four segments and the fourth decodes to
            // a non-blank string.
            return !string.IsNullOrWhiteSpace(r.DatabaseName);
        }

        /// <summary>
        /// Is this a record for an AAG under VM direct?
        /// </summary>
        public bool IsVMDirectAAGRecord()
        {
            // Both conditions must hold: the app runs in VM mode and an availability-group saveset
            // name was recorded.
            return Program.LaunchAppMode == AppMode.VM &&
                !string.IsNullOrEmpty(AAGSaveSetName);
        }
    }
}
