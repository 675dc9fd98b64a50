/*
 * Describes one mounted backup: its path, snapshot identifiers, volume and recovery details, and
 * lists of bookmarks and backup IDs, with runtime serialization written by hand through
 * ISerializable. GetObjectData stores each string under its property name and flattens each list
 * into a count followed by indexed entries, such as BookmarkCount = 2, Bookmark0, Bookmark1. The
 * protected constructor reads the same keys back in the same shape, so a key added on one side
 * must be added on the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using MountService.Common;
using System.Security;
using System.Runtime.Serialization;

namespace BelneTro.MountData
{
    [Serializable()]
    public class ExchangeMount : ISerializable
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can Add to them and GetObjectData
        /// can count them straight away.
        /// </summary>
        public ExchangeMount()
        {
            BackupID = new List<string>();
            Bookmark = new List<string>();
        }

        protected ExchangeMount(SerializationInfo info, StreamingContext context)
        {
            this.SnapshotSetID = info.GetString("SnapshotSetID");
            this.SnapshotID = info.GetString("SnapshotID");
            this.ShadowName = info.GetString("ShadowName");
            this.MountPath = info.GetString("MountPath");
            this.OriginalVolumeName = info.GetString("OriginalVolumeName");
            this.SnapshotDeviceObject = info.GetString("SnapshotDeviceObject");
            this.RecoveryPool = info.GetString("RecoveryPool");
            this.RecoveryGroup = info.GetString("RecoveryGroup");
            this.WWN = info.GetString("WWN");
            // If the PhysicalDrive key is absent, GetString throws SerializationException; the
            // catch sets the property to the empty string instead of failing the whole object.
            try
            {
                this.PhysicalDrive = info.GetString("PhysicalDrive");
            }
            catch (SerializationException)
            {
                //PhysicalDrive is null while deserializing
                this.PhysicalDrive = "";
            }
            // GetInt64 matches the Int64 written from LongCount. A count of 0 reads no indexed
            // entries and leaves the list empty.
            Int64 BookmarkCount = info.GetInt64("BookmarkCount");
            this.Bookmark = new List<string>();
            for (Int64 i = 0; i < BookmarkCount; i++)
                this.Bookmark.Add(info.GetString("Bookmark" + i));

            Int64 BackupCount = info.GetInt64("BackupCount");
            this.BackupID = new List<string>();
            for (Int64 i = 0; i < BackupCount; i++)
                this.BackupID.Add(info.GetString("BackupID" + i));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("SnapshotSetID", SnapshotSetID);
            info.AddValue("SnapshotID", SnapshotID);
            info.AddValue("ShadowName", ShadowName);
            info.AddValue("MountPath", MountPath);
            info.AddValue("OriginalVolumeName", OriginalVolumeName);
            info.AddValue("SnapshotDeviceObject", SnapshotDeviceObject);
            info.AddValue("RecoveryPool", RecoveryPool);
            info.AddValue("RecoveryGroup", RecoveryGroup);
            info.AddValue("WWN", WWN);
            info.AddValue("PhysicalDrive", PhysicalDrive);

            // The count is written before the entries so the reader knows how many indexed keys to
            // fetch; Bookmark and BackupID must be non-null here for LongCount and foreach.
            info.AddValue("BookmarkCount", Bookmark.LongCount());
            Int64 i = 0;
            foreach (string b in Bookmark)
            {
                info.AddValue("Bookmark" + i, b);
                i++;
            }

            info.AddValue("BackupCount", BackupID.LongCount());
            i = 0;
            foreach (string b in BackupID)
            {
                info.AddValue("BackupID" + i, b);
                i++;
            }
        }

        public string MountPath { get; set; }
        public string SnapshotSetID { get; set; }
        public string SnapshotID { get; set; }
        public string ShadowName { get; set; }
        public string OriginalVolumeName { get; set; }
        public string SnapshotDeviceObject { get; set; }
        public string RecoveryPool { get; set; }
        public string RecoveryGroup { get; set; }
        public string WWN { get; set; }
        public string PhysicalDrive { get; set; }
        public List<string> BackupID { get; set; }
        public List<string> Bookmark { get; set; }

    }
}
