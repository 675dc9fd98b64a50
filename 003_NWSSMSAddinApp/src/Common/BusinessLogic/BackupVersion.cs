using System;
using NWSSMSAddinApp.Common.Model;

namespace NWSSMSAddinApp.Common.BusinessLogic
{
    /// <summary>
    /// One backup of a database chosen for restore; it adds itself to a restore command builder.
    /// </summary>
    public abstract class BackupVersion
    {
        protected BackupVersion(string saveSetName, string saveSetDescription, NWSqlDatabase database, BackupLevel backupLevel, DateTime backupTime, DateTime expiryTime)
        {
            SaveSetName = saveSetName;
            SaveSetDescription = saveSetDescription;
            Database = database;
            BackupLevel = backupLevel;
            BackupTime = backupTime;
            ExpiryTime = expiryTime;
        }

        public string SaveSetName { get; private set; }
        public string SaveSetDescription { get; private set; }
        public NWSqlDatabase Database { get; private set; }
        public BackupLevel BackupLevel { get; private set; }
        public DateTime BackupTime { get; private set; }
        public DateTime ExpiryTime { get; private set; }
        public string InstanceName { get; protected set; }

        public string IndexPath
        {
            get { return Database.IndexPath; }
        }

        public abstract void AddToCommandLine(RestoreCommandBuilder builder);

        public override string ToString()
        {
            return Database.Name + " " + BackupTime;
        }
    }
}
