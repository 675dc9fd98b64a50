/*
 * Holds one backup version of a save set: its name, description, backup level, and backup and
 * expiry times, with the times stored as long Unix-time values. The DateTime properties are views
 * that convert through NwTime on every read and write, so only the long fields hold state.
 * Equality needs matching backup time and level, hashing uses the time alone, and sorting compares
 * only the backup time.
 */
using RENRILIO.RalsaFen.PlugInUtility;
using NWSSMSAddinApp.Properties;
using System;
using System.Xml.Serialization;
using NWSSMSAddinApp.Common.BusinessLogic;

namespace NWSSMSAddinApp.Common.Model
{
    /// <summary>
    /// One backup of a save set, with its level and times stored as RalsaFen Unix-time longs.
    /// </summary>
    [Serializable]
    public sealed class NWSqlVersion : BaseObjectModel, IComparable<NWSqlVersion>
    {
        string saveSetName;
        string saveSetDesc;
        BackupLevel backupLevel;
        long ralsafenBackupTime;
        long ralsafenExpiryTime;

        public NWSqlVersion(string savesetName, string savesetDesc, BackupLevel backupLevel, long saveTime, long expiryTime)
        {
            // Null, empty or whitespace-only names and descriptions become Resources.Unknown, so
            // values built here are never blank.
            SaveSetName = string.IsNullOrWhiteSpace(savesetName) ? Resources.Unknown : savesetName;
            SaveSetDescription = string.IsNullOrWhiteSpace(savesetDesc) ? Resources.Unknown : savesetDesc;
            BackupLevel = backupLevel;
            RalsafenBackupTime = saveTime;
            RalsafenExpiryTime = expiryTime;
        }

        /// <summary>
        /// The expiry time is not assigned here and stays at the field default of 0, the same as
        /// the backup time.
        /// </summary>
        internal NWSqlVersion()
        {
            SaveSetName = Resources.Unknown;
            SaveSetDescription = Resources.Unknown;
            BackupLevel = BackupLevel.Unknown;
            RalsafenBackupTime = 0;
        }

        [Cloneable(true)]
        public string SaveSetName
        {
            get { return saveSetName; }
            set { saveSetName = value; }
        }

        [Cloneable(true)]
        public string SaveSetDescription
        {
            get { return saveSetDesc; }
            set { saveSetDesc = value; }
        }

        [Cloneable(true)]
        public BackupLevel BackupLevel
        {
            get { return backupLevel; }
            set { backupLevel = value; }
        }

        /// <summary>
        /// DateTime view over RalsafenBackupTime; setting it converts back, and any precision lost
        /// in that conversion is lost from the stored value.
        /// </summary>
        public DateTime BackupTime
        {
            get { return NwTime.ConvertUnixTimeToDateTime(RalsafenBackupTime); }
            set { RalsafenBackupTime = NwTime.ConvertDateTimeToUnixTime(value); }
        }
        [Cloneable(true)]
        public long RalsafenBackupTime
        {
            get { return ralsafenBackupTime; }
            set { ralsafenBackupTime = value; }
        }

        public DateTime ExpiryTime
        {
            get { return NwTime.ConvertUnixTimeToDateTime(RalsafenExpiryTime); }
            set { RalsafenExpiryTime = NwTime.ConvertDateTimeToUnixTime(value); }
        }

        [Cloneable(true)]
        public long RalsafenExpiryTime
        {
            get { return ralsafenExpiryTime; }
            set { ralsafenExpiryTime = value; }
        }

        /// <summary>
        /// Both the backup time and the level must match, so two versions saved at the same moment
        /// with different levels are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is NWSqlVersion)
                return (this.RalsafenBackupTime == ((NWSqlVersion)obj).RalsafenBackupTime
                    && this.BackupLevel == ((NWSqlVersion)obj).BackupLevel);
            return false;
        }

        /// <summary>
        /// Hashing on the time alone keeps equal versions hashing alike, since they always share a
        /// backup time.
        /// </summary>
        public override int GetHashCode()
        {
            return RalsafenBackupTime.GetHashCode();
        }

        public override string ToString()
        {
            // Produces the level's enum name, then "on", then the converted backup time in the
            // current culture's DateTime format.
            return string.Format("{0} on {1}", this.BackupLevel, this.BackupTime);
        }
        /// <summary>
        /// Orders by backup time only, so two versions with the same time but different levels
        /// compare as 0 even though Equals returns false.
        /// </summary>
        public int CompareTo(NWSqlVersion other)
        {
            return this.RalsafenBackupTime.CompareTo(other.RalsafenBackupTime);
        }
    }
}
