/*
 * Builds a list of BackupRecord objects from callbacks sent by a list-output parser, in the order
 * the parser reports them. RecordStarted opens a new current record, and the other "Found"
 * callbacks fill it in; any callback that arrives while no record is open is ignored. A record is
 * added to the list when RecordFinished is called, when the next RecordStarted arrives, or when
 * OutputComplete is called. GetBackupRecords blocks until OutputComplete signals the wait handle,
 * so the producer and consumer can run on different threads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NWSSMSAddinApp.ProtectPoint.MSAgentAdmin;

namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    public class BackupRecordAccumulator : ListOutputProcessor
    {
        List<BackupRecord> backupRecords = new List<BackupRecord>();

        public List<BackupRecord> GetBackupRecords()
        {
            // Waits until OutputComplete has run; if OutputComplete is never called, this call
            // never returns.
            finished.WaitOne();
            return backupRecords;
        }

        BackupRecord currentRecord = null;
        /// <summary>
        /// Manual reset keeps the handle signaled, so every later GetBackupRecords call returns at
        /// once.
        /// </summary>
        EventWaitHandle finished = new EventWaitHandle(false, EventResetMode.ManualReset);

        public void RecordStarted(string savesetName)
        {
            // If the previous record never got RecordFinished, it is still kept here rather than
            // lost.
            if (currentRecord != null)
            {
                backupRecords.Add(currentRecord);
            }
            currentRecord = new BackupRecord(savesetName);
        }

        public void TimestampFound(long timestamp)
        {
            if (currentRecord != null)
            {
                currentRecord.Time = timestamp;
            }
        }

        public void SnapshotSetIdFound(string snapshotSetId)
        {
            if (currentRecord != null)
            {
                currentRecord.SnapshotSetId = snapshotSetId;
            }
        }

        public void RecordFinished()
        {
            if (currentRecord != null)
            {
                backupRecords.Add(currentRecord);
                // Clearing the current record stops OutputComplete or the next RecordStarted from
                // adding it a second time.
                currentRecord = null;
            }
        }

        public void SnapshotTypesFound(List<SnapshotType> types)
        {
            if (currentRecord != null)
            {
                // The list replaces any earlier snapshot types on this record; it is not merged
                // with them.
                currentRecord.SnapshotTypes = types;
            }
        }

        public void VolumeFound(string id, IEnumerable<string> mountPaths)
        {
            if (currentRecord != null)
            {
                // Each mount path is wrapped in a FilesystemPath, and every call adds a separate
                // Volume entry.
                currentRecord.Volumes.Add(new Volume(id, mountPaths. Select(path => new FilesystemPath(path))));
            }
        }

        public void DatabaseFileFound(string filename)
        {
            if (currentRecord != null)
            {
                currentRecord.DatabaseFiles.Add(filename);
            }
        }

        public void LogFileFound(string filename)
        {
            if (currentRecord != null)
            {
                currentRecord.LogFiles.Add(filename);
            }
        }

        public void AAGSaveSetFound(string saveset)
        {
            if (currentRecord != null)
            {
                currentRecord.AAGSaveSetName = saveset;
            }
        }

        public void AGNameFound(string name)
        {
            if (currentRecord != null)
            {
                currentRecord.AGName = name;
            }
        }

        public void OutputComplete()
        {
            if (currentRecord != null)
            {
                // A record still open when output ends, because RecordFinished never came, is kept
                // before waiting callers are released.
                backupRecords.Add(currentRecord);
            }
            finished.Set();
        }
    }
}
