using System.Collections.Generic;

namespace NWSSMSAddinApp.ProtectPoint.MSAgentAdmin
{
    /// <summary>
    /// Receives what ListOutputReader reads from the output of msagentadmin list.
    /// </summary>
    public interface ListOutputProcessor
    {
        void RecordStarted(string savesetName);
        void TimestampFound(long timestamp);
        void SnapshotSetIdFound(string snapshotSetId);
        void RecordFinished();
        void SnapshotTypesFound(List<SnapshotType> types);
        void VolumeFound(string id, IEnumerable<string> mountPaths);
        void DatabaseFileFound(string filename);
        void LogFileFound(string filename);
        void AAGSaveSetFound(string saveset);
        void AGNameFound(string name);
        void OutputComplete();
    }
}
