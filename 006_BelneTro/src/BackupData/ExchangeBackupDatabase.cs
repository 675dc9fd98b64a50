using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Microsoft.Win32;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using BelneTro.Properties;
using System.Management.Automation.Remoting;


namespace BelneTro.BackupData
{
    /// <summary>
    /// Per-database entry of a backup. Every field except Identity, Guid and BackupID is optional
    /// when reading, to allow older records.
    /// </summary>
    [Serializable]
    public class ExchangeBackupDatabase : ISerializable
    {
        public ExchangeBackupDatabase()
        {
            // Nothing
        }

        public ExchangeBackupDatabase(string identity, string backupID)
        {
            this.Identity = identity;
            this.BackupID = backupID;
            // false marks the database as active.
            this.removeState = false; //Active DB
        }

        /// <summary>
        /// Method to deserialize an ExchangeBackupDatabase from a serialized form.
        /// </summary>
        /// <param name="info">
        /// Object storing serialized version of the object
        /// </param>
        /// <param name="context">
        /// Streaming context
        /// </param>
        public ExchangeBackupDatabase(SerializationInfo info, StreamingContext context)
        {
            this.Identity = info.GetString("Identity");
            // Guid is stored as its string form. A missing or malformed value throws instead of
            // falling back.
            this.Guid = new Guid(info.GetString("Guid"));
            this.BackupID = info.GetString("BackupID");
            try
            {
                this.DatabaseFileBackupID = info.GetString("DatabaseFileBackupID");
            }
            catch (SerializationException)
            {
                // Records without this key get an empty string, not null.
                this.DatabaseFileBackupID = "";
            }
            try
            {
                this.LogFilesBackupID = info.GetString("LogFilesBackupID");
            }
            catch (SerializationException)
            {
                this.LogFilesBackupID = "";
            }
            try
            {
                this.EdbFilePath = info.GetString("EdbFilePath");
            }
            catch (SerializationException)
            {
                this.EdbFilePath = "";
            }
            try
            {
                this.LogFolderPath = info.GetString("LogFolderPath");
            }
            catch (SerializationException)
            {
                this.LogFolderPath = "";
            }

	     try
            {
                // Records without removeState are treated as active databases.
                this.removeState = info.GetBoolean("removeState");
            }
            catch (SerializationException)
            {
                this.removeState = false;
            }
        }

        /// <summary>
        /// Method to serialize an instance of ExchangeBackupDatabase into
        /// a format suitable for storage in the zmq metadata
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Identity", this.Identity);
            // Written as a string so that it round-trips through new Guid(string) in the
            // constructor.
            info.AddValue("Guid", this.Guid.ToString());
            info.AddValue("BackupID", this.BackupID);
            info.AddValue("DatabaseFileBackupID", this.DatabaseFileBackupID);
            info.AddValue("LogFilesBackupID", this.LogFilesBackupID);
            info.AddValue("EdbFilePath", this.EdbFilePath);
            info.AddValue("LogFolderPath", this.LogFolderPath);
	    info.AddValue("removeState", this.removeState);
        }

        /// <summary>
        /// Exchange identity for this database.
        /// </summary>
        public string Identity
        {
            get;
            set;
        }

        /// <summary>
        /// Exchange globally unique identifier for the database
        /// </summary>
        public Guid Guid
        {
            get;
            set;
        }

        /// <summary>
        /// Backup ID as reported by cloneclient
        /// </summary>
        public string BackupID
        {
            get;
            set;
        }

        /// <summary>
        /// Backup ID corresponding to the database file
        /// </summary>
        public string DatabaseFileBackupID
        {
            get;
            set;
        }

        /// <summary>
        /// Backup ID corresponding to the logfiles
        /// </summary>
        public string LogFilesBackupID
        {
            get;
            set;
        }

        /// <summary>
        /// Path of the database file, FQDN
        /// </summary>
        public string EdbFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// Path of the log directory, FQDN
        /// </summary>
        public string LogFolderPath
        {
            get;
            set;
        }

	/// <summary>
        /// Database Remove State
        /// </summary>
        public bool removeState
        {
            get;
            set;
        }

    }
}
