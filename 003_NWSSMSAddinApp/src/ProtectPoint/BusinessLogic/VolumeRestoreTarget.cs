/*
 * Describes where a restore goes: an instance and a name, plus pairs that map each backed-up file
 * and volume to its restore file and volume. BackupFiles and RestoreFiles project the two sides of
 * those pairs. GetRelocateToValue turns the pairs into a relocation argument through
 * RestoreCommandBuilder. The shared OriginalLocation instance has a null instance and name, no
 * mappings, and display text taken from resources.
 */
namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    using Common.BusinessLogic;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Represents the target of a restore operation: exposes the target instance,
    /// target instance name, and the files that are associated w/ the volumes of
    /// that instance.
    /// </summary>
    public class VolumeRestoreTarget
    {
        /// <summary>
        /// Equals compares Instance case-sensitively and Name case-insensitively. GetHashCode
        /// combines Instance, which is case-sensitive, with the upper-cased Name.
        /// </summary>
        public string Instance;
        public string Name;
        public string DisplayValue;
        public ReadOnlyCollection<KeyValuePair<FileAndVolume, FileAndVolume>> RestoreMappings;

        /// <summary>
        /// Public target that restores to the original location.
        /// </summary>
        public static readonly VolumeRestoreTarget OriginalLocation = new OriginalTargetImpl();

        public VolumeRestoreTarget(
            string instance,
            string name,
            IEnumerable<KeyValuePair<FileAndVolume, FileAndVolume>> restoreMappings)
        {
            this.Instance = instance;
            this.Name = name;

            // Example: instance "HOST\INST" and name "Target1" display as "HOST\INST - Target1";
            // the OriginalLocation subclass overwrites this text afterwards.
            this.DisplayValue = instance + " - " + name;

            this.RestoreMappings = restoreMappings
                .ToList()
                .AsReadOnly();
        }

        public IEnumerable<FileAndVolume> BackupFiles
        {
            get
            {
                return this.RestoreMappings.Select(mapping => mapping.Key);
            }

            private set {}
        }

        public IEnumerable<FileAndVolume> RestoreFiles
        {
            get
            {
                return this.RestoreMappings.Select(mapping => mapping.Value);
            }

            private set {}
        }

        public string GetRelocateToValue()
        {
            // Keys are backup file paths, so two mappings from the same backup file make
            // ToDictionary throw ArgumentException. Each value is the directory part of the
            // matching restore file. For OriginalLocation the dictionary is empty.
            Dictionary<string, string> backupToDirMapping = this.RestoreMappings.ToDictionary(
                backupToLocal => backupToLocal.Key.File.ToString(),
                backupToLocal => backupToLocal.Value.File.GetDirectoryName().ToString());

            return RestoreCommandBuilder.BuildRelocationMappings(backupToDirMapping);
        }


        public override string ToString()
        {
            return this.DisplayValue;
        }

        public override bool Equals(object obj)
        {
            var other = obj as VolumeRestoreTarget;
            // Both comparisons treat two nulls as equal, so OriginalLocation equals any target
            // whose Instance and Name are both null.
            return other != null
                && string.Equals(this.Instance, other.Instance, StringComparison.Ordinal)
                && string.Equals(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Example: with both fields null the hash stays 27, and with only Name set it is 13*27
            // plus the hash of the upper-cased Name. Overflow wraps silently in the default
            // unchecked context.
            var result = 27;

            if (this.Instance != null)
                result = (13 * result) + this.Instance.GetHashCode();

            if (this.Name != null)
                result = (13 * result) + this.Name.ToUpperInvariant().GetHashCode();

            return result;
        }

        private class OriginalTargetImpl : VolumeRestoreTarget
        {
            /// <summary>
            /// Empty mappings let BackupFiles, RestoreFiles and GetRelocateToValue work on this
            /// instance without null checks.
            /// </summary>
            public OriginalTargetImpl()
                : base(null, null, Enumerable.Empty<KeyValuePair<FileAndVolume,FileAndVolume>>())
            {
                this.DisplayValue = NWSSMSAddinApp.Properties.Resources.OriginalLocation;
            }
        }
    }
}
