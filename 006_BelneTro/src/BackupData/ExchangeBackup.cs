using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using BelneTro.BackupData;

namespace BelneTro.BackupData
{
    /// <summary>
    /// Backup record stored in the zmq metadata. It reads both the older flat formats and the
    /// current array-based fields.
    /// </summary>
    [Serializable]
    public class ExchangeBackup : ISerializable
    {
        public ExchangeBackup(string clientName, string[] ddhost, string[] ddhostpath, string exchangeVersion)
        {
            ClientName = clientName;
            DataDomainHost = ddhost;
            DataDomainHostPath = ddhostpath;
            ExchangeVersion = exchangeVersion;
            // Only this constructor starts Bookmarks. After the parameterless constructor it is
            // null, and GetObjectData would throw.
            Bookmarks = new List<string>();
        }

        public ExchangeBackup()
        {
            //Nothing
        }

        /// <summary>
        /// Constructor to deserialize a backup from a stored serialization
        /// </summary>
        /// <param name="info">
        /// Serialized form of the object, being deserialized
        /// </param>
        /// <param name="context">
        /// Streaming context associated with the deserialization
        /// </param>
        protected ExchangeBackup(SerializationInfo info, StreamingContext context)
        {
            BackupDateTimeUTC = info.GetDateTime("BackupDateTime");
            BackupID = info.GetString("BackupID");

            BackupExpiryDateTimeUTC = info.GetDateTime("BackupExpiryTime");


            ClientName = info.GetString("ClientName");
            // Previous versions of the module used to store the DD host
            // as a string
            try
            {
                string oldDataDomainHost = info.GetString("DataDomainHost");
                DataDomainHost = new string[1] { oldDataDomainHost };
            }
            catch (SerializationException)
            {
            }
            // Old versions of the module stored the DD host path
            // as a string
            try
            {
                string oldDataDomainHostPath = info.GetString("DataDomainHostPath");
                
                DataDomainHostPath = new string[1] { oldDataDomainHostPath };
            }
            catch (SerializationException)
            {   
            }

            ExchangeVersion = info.GetString("ExchangeVersion");
            Level = info.GetString("Level");
            Successful = info.GetBoolean("Successful");

            // Read in the bookmarks
            Bookmarks = new List<string>();
            UInt64 bookmarkCount = info.GetUInt64("BookmarkCount");
            for (UInt64 i = 0; i < bookmarkCount; ++i)
            {
                Bookmarks.Add(info.GetString("Bookmark" + i.ToString()));
            }

            // Read in the databases
            UInt64 backupCount = info.GetUInt64("BackupCount");
            // One database entry is read per count, but the entries share the same key names. Each
            // one reads the same Identity, Guid and other values.
            BackupDatabases = new ExchangeBackupDatabase[backupCount];
            for (UInt64 i = 0; i < backupCount; i++)
            {
                this.BackupDatabases[i] = new ExchangeBackupDatabase(info, context);
            }

            // Read in the list of static images
            try
            {
            
                UInt64 imageCount = info.GetUInt64("ImageCount");
                StaticImages = new ExchangeBackupDDStaticImage[imageCount];
                for (UInt64 i = 0; i < imageCount; i++)
                {
                    this.StaticImages[i] = new ExchangeBackupDDStaticImage(info, context);
                }
            }
            catch (SerializationException e)
            {
               // Not fatal, backup just won't have static images
            }

            // Read out the underlying serialization form of the zmq metadata.
            try
            {
                // These three reads share one try block, so a missing StaticImages key also skips
                // the host arrays that follow. The values kept are the ones from the flat-string
                // fallbacks above.
                this.StaticImages = (ExchangeBackupDDStaticImage[])info.GetValue("StaticImages", typeof(ExchangeBackupDDStaticImage[]));
                this.DataDomainHost = (string[])info.GetValue("DataDomainHost", typeof(string[]));
                this.DataDomainHostPath = (string[])info.GetValue("DataDomainHostPath", typeof(string[]));

            }
            catch (SerializationException)
            {
                // Not fatal
            }
        }

        /// <summary>
        /// Method to serialize an ExchangeBackup into a format suitable
        /// for storing in the zmq metadata text
        /// </summary>
        /// <param name="info">
        /// Object storing all the data for serializing or deserializing
        /// an instance of ExchangeBackup
        /// </param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("BackupDateTime", this.BackupDateTimeUTC);
            info.AddValue("BackupExpiryTime", this.BackupExpiryDateTimeUTC);
            info.AddValue("BackupID", this.BackupID);
            info.AddValue("ClientName", this.ClientName);
            // The key "DataDomainHostPath" is written with a string[] value. The flat-string
            // reader above then fails on it and falls back through the catch.
            info.AddValue("DataDomainHostPath", this.DataDomainHostPath);
            info.AddValue("ExchangeVersion",this.ExchangeVersion);
            info.AddValue("Level", this.Level);
            info.AddValue("Successful", this.Successful);

            // Get the number of bookmarks. It's a 64 bit integer, so we need a LINQ IEnumerable count
            info.AddValue("BookmarkCount", this.Bookmarks.LongCount());
            UInt64 bookmarkIndex = 0;
            foreach (string bookmark in Bookmarks)
            {
                // Bookmarks are stored as Bookmark0, Bookmark1 and so on, in list order, matching
                // the reader's index loop.
                info.AddValue("Bookmark" + bookmarkIndex, bookmark);
                bookmarkIndex++;
            }

            // Get the number of backups.
            info.AddValue("BackupCount", BackupDatabases.LongLength);

            // Write out each backup
            foreach (ExchangeBackupDatabase dbBackup in this.BackupDatabases)
            {
                // Each database writes the same key names into the shared info, so a second
                // database throws because those keys already exist.
                dbBackup.GetObjectData(info, context);
            }

            // Write out the underlying serialization form of the zmq metadata.
            // Makes it easier to deserialize from zmq later
            info.AddValue("StaticImages", this.StaticImages);
            info.AddValue("DataDomainHost", this.DataDomainHost);
            info.AddValue("DataDomainHostPathCount", this.DataDomainHostPath);

            return;
        }

        public string ExchangeVersion
        {
            get;
            set;
        }

        public DateTime BackupDateTimeUTC
        {
            get;
            set;
        }


        public DateTime BackupExpiryDateTimeUTC
        {
            get;
            set;
        }

        public ExchangeBackupDatabase[] BackupDatabases
        {
            get;
            set;
        }

        public string Level
        {
            get;
            set;
        }

        public string BackupID
        {
            get;
            set;
        }

        public bool Successful
        {
            get;
            set;
        }

        public string ClientName
        {
            get;
            set;
        }

        public string[] DataDomainHost
        {
            get;
            set;
        }

        public string[] DataDomainHostPath
        {
            get;
            set;
        }

        public List<string> Bookmarks
        {
            get;
            set;
        }

        public ExchangeBackupDDStaticImage[] StaticImages
        {
            get;
            set;
        }
    }
}
