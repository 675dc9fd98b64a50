/*
 * Holds the attribute names and values that BackupJob looks up in the agent's parsed status
 * messages, such as step types, job state, counts, sizes and completion status. Because it derives
 * from JobMessages, the message type key and type values can be read through this class as well.
 */
namespace BelneTro.Backup
{
    class BackupJobMessages : JobMessages
    {
        public const string RAPATTR_TYPE = "type";
        public const string RAPATTR_TYPE_SAVEUNITINDEX = "SAVEUNITINDEX";
        public const string RAPATTR_TYPE_SAVEROOTINDEX = "SAVEROOTINDEX";
        public const string RAPATTR_TYPE_SAVEUNIT = "SAVEUNIT";
        public const string RAPATTR_TYPE_SAVEDATA = "SAVEDATA";
        public const string RAPATTR_TYPE_RUNJOBS = "RUNJOBS";

        public const string JOBATTR_JOB_STATE = "job state";
        public const string JOBATTR_JOB_STATE_STARTING = "starting";
        public const string JOBATTR_JOB_STATE_COMPLETED = "completed";

        public const string JOBATTR_FILE_COUNT = "file count";
        public const string JOBATTR_DATA_SIZE = "data size";
        public const string NSR_EXCHANGE_SOURCE_DB_GUID = "NSR_EXCHANGE_SOURCE_DB_GUID";
        public const string JOBATTR_SAVESET_NAME = "saveset name";
        public const string JOBATTR_CLIENTNAME = "NW Client name/id";
        public const string JOBATTR_SAVESET_ID = "saveset id";
        public const string JOBATTR_FILES = "files";
        public const string JOBATTR_COMPLETION_STATUS = "completion status";
        public const string JOBATTR_COMPLETION_STATUS_SUCCEEDED = "succeeded";
        public const string JOBATTR_COMPLETION_STATUS_FAILED = "failed";
        public const string JOBATTR_RETENTION_TIME = "retention time";

        /// <summary>
        /// The private constructor keeps the class from being instantiated; only its constants are
        /// used.
        /// </summary>
        private BackupJobMessages()
        {
        }
    }
}
