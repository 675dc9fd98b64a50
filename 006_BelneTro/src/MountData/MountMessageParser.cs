using System;
using System.Management.Automation;
using System.Collections.Generic;
using BelneTro.MountData;

namespace BelneTro.MountData
{
    public class MountMessageParser
    {
        private ExchangeMount currentItem;

        /// <summary>
        /// Creates an ExchangeMount from the saveset list details.
        /// </summary>
        /// <param name="dictionary">The mount details.</param>
        public ExchangeMount CreateMountFromDictionary(Dictionary<String, List<String>> dictionary)
        {
            // An empty status yields no mount.
            if (dictionary.Count == 0)
            {
                return null;
            }

            ExchangeMount mount = new ExchangeMount();
            foreach (KeyValuePair<String, List<String>> entry in dictionary)
            {
                foreach (String listEntry in entry.Value)
                {
                    this.SetProperty(mount, entry.Key, listEntry);
                }
            }

            // Do some sanity checks
            if (mount.SnapshotSetID != null && mount.SnapshotID != null &&
                mount.BackupID.Count > 0 && mount.Bookmark.Count > 0)
            {
                return mount;
            }

            return null;
        }

        /// <summary>
        /// Processes the messages to create the snapshot output object.
        /// </summary>
        /// <param name="message">The output from the process.</param>
        /// <param name="output">Output collection to add entries to.</param>
        public bool HandleMessage(String message, PSDataCollection<PSObject> output)
        {
            // An empty line ends the current record; an empty line while no record is open falls
            // through and returns false.
            if (String.IsNullOrEmpty(message) && currentItem != null)
            {
                // End of message, save current item
                output.Add(new PSObject(currentItem));
                currentItem = null;
                return true;
            }

            /*
             * Format:
             *   MountPath <TAB> Path
             *   SnapshotSetID <TAB> Guid
             *   SnapshotID <TAB> Guid
             *   ShadowName <TAB> VSS Shadow Name
             *   OriginalVolumeName <TAB> OriginalVolumeName
             *   SnapshotDeviceObject <TAB> Snapshot Device Object
             *   RecoveryPool <TAB> Pool Name
             *   RecoveryGroup <TAB> Group Name
             *   WWN <TAB> LUN
             *   PhysicalDrive <TAB> Physical Drive
             *   Bookmark <TAB> Bookmark
             *   SaveTime <TAB> BackupID
             */

            // Check the format and set the properties accordingly
            string[] pieces = (message ?? String.Empty).Split(new char[] {'\t'}, 2);
            if (pieces.Length == 2)
            {
                if (currentItem == null)
                {
                    currentItem = new ExchangeMount();
                }

                this.SetProperty(currentItem, pieces[0], pieces[1]);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Signals the end of an input stream.
        /// </summary>
        /// <param name="output">Closes the final entry.</param>
        public void Close(PSDataCollection<PSObject> output)
        {
            if (currentItem != null)
            {
                // End of message, save current item
                output.Add(new PSObject(currentItem));
                currentItem = null;
            }
        }

        /// <summary>
        /// Unknown keys are ignored. Bookmark and SaveTime add to lists, while a repeated scalar
        /// key overwrites its earlier value.
        /// </summary>
        protected void SetProperty(ExchangeMount mount, String key, String value)
        {
            switch (key)
            {
                case "SnapshotSetID":
                    mount.SnapshotSetID = value;
                    break;

                case "SnapshotID":
                    mount.SnapshotID = value;
                    break;

                case "ShadowName":
                    mount.ShadowName = value;
                    break;

                case "MountPath":
                    mount.MountPath = value;
                    break;

                case "OriginalVolumeName":
                    mount.OriginalVolumeName = value;
                    break;

                case "SnapshotDeviceObject":
                    mount.SnapshotDeviceObject = value;
                    break;

                case "RecoveryPool":
                    mount.RecoveryPool = value;
                    break;

                case "RecoveryGroup":
                    mount.RecoveryGroup = value;
                    break;

                case "WWN":
                    mount.WWN = value;
                    break;

                case "PhysicalDrive":
                    mount.PhysicalDrive = value;
                    break;

                case "Bookmark":
                    mount.Bookmark.Add(value);
                    break;

                case "SaveTime":
                    mount.BackupID.Add(value);
                    break;
            }
        }
    }
}
