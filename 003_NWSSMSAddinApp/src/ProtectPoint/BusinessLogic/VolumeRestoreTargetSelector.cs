namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Management;
    using SQLUtilNS;
    using Common.Model;

    /// <summary>
    /// Determines which restore targets are available for a specific database.
    ///
    /// Restore targets are considered available for a backup set when all database
    /// files are mapped to unique volumes on the database server and each volume has
    /// file mounted that contains all backup files on that volume.
    /// </summary>
    internal class VolumeRestoreTargetSelector
    {
        private ReadOnlyCollection<Volume> LocalVolumes;
        private ReadOnlyCollection<LocalDatabase> LocalDatabases;

        /// <summary>
        /// Volumes and local databases are read once here, so targets found later reflect the
        /// machine as it was when this selector was built.
        /// </summary>
        public VolumeRestoreTargetSelector()
        {
            using (
                ManagementObjectSearcher disk = new ManagementObjectSearcher(
                    "SELECT DeviceID, Name FROM Win32_Volume"
                )
            )
            using (ManagementObjectCollection volumeInformation = disk.Get())
            {
                // WMI returns one row per mount path, so rows are grouped by DeviceID to give one
                // Volume holding all of its mount paths.
                LocalVolumes = volumeInformation
                    .Cast<ManagementObject>()
                    .GroupBy(managementObject => (string)managementObject["DeviceID"])
                    .Select(
                        grouping =>
                            new Volume(
                                grouping.Key,
                                grouping.Select(
                                    managementObject =>
                                        new FilesystemPath((string)managementObject["Name"])
                                )
                            )
                    )
                    .ToList()
                    .AsReadOnly();
            }

            // Each running instance contributes its databases; an instance with none adds nothing.
            LocalDatabases = SQLUtil.GetRunningInstanceLogonNames()
                .SelectMany(logonName => FindLocalDatabasesForInstance(logonName))
                .ToList()
                .AsReadOnly();
        }

        public bool Validate(IEnumerable<VolumeRestoreTarget> targets)
        {
            // For validation, null targets are acceptable, because they're filled in
            // if they match one of the database targets and left null otherwise.
            // If any item is null, they all must be.
            int numNullTargets = targets.Count(target => target == null);
            // A mix of null and non-null targets is rejected; all null passes without checking any
            // files, and so does an empty sequence.
            if (numNullTargets != 0)
            {
                return numNullTargets == targets.Count();
            }

            // Files are compared by their path after the volume mount, so the same layout on a
            // different drive letter or mount point still matches.
            List<HashSet<FilesystemPath>> backupFilesByVolume =
                GroupByVolume(targets.SelectMany(target => target.BackupFiles)).ToList();

            List<HashSet<FilesystemPath>> restoreFilesByVolume =
                GroupByVolume(targets.SelectMany(target => target.RestoreFiles)).ToList();

            foreach (HashSet<FilesystemPath> backupFilesForVolume in backupFilesByVolume)
            {
                // Each volume has a set of backup files, and a unique set of restore files.
                // The sets are equal if the database has all its files on the same volume.
                // The sets are disjoint if none of the database files are on that volume.
                // Each volume must have exactly one of these outcomes.  If not, the restore target is invalid.
                HashSet<FilesystemPath> matchingSet = restoreFilesByVolume
                    .Where(filesInVolume => filesInVolume.SetEquals(backupFilesForVolume))
                    .FirstOrDefault();
                // No restore volume holds exactly this volume's backup files, so files would be
                // split or mixed across volumes.
                if (matchingSet == null)
                {
                    return false;
                }

                // Removing the match stops one restore volume from satisfying two backup volumes.
                restoreFilesByVolume.Remove(matchingSet);
            }

            // We should have found equal sets for every backup set.
            // We removed them from the restore set list as we went along, so if there
            // are any more to the restore sets list, the validation fails.
            return restoreFilesByVolume.Count == 0;
        }

        /// <summary>
        /// Files that share a Volume become one set of paths relative to that volume's mount path.
        /// </summary>
        private IEnumerable<HashSet<FilesystemPath>> GroupByVolume(IEnumerable<FileAndVolume> files)
        {
            return files.GroupBy(file => file.Volume)
                .Select(group => new HashSet<FilesystemPath>(group.Select(fileAndVolume => fileAndVolume.PathAfterVolume())));
        }

        /// <summary>
        /// The original location is always the first entry, even when no local database matches.
        /// </summary>
        public IEnumerable<VolumeRestoreTarget> FindRestoreTargets(
            PPVolumeRestoreFormUserControl.SnapshotSet snapshotSet, NWSqlDatabase database)
        {
            List<VolumeRestoreTarget> restoreTargets = new List<VolumeRestoreTarget>();

            restoreTargets.Add(VolumeRestoreTarget.OriginalLocation);

            // Database files that lie under no known mount path are dropped here and take no part
            // in matching.
            var backupFilesByVolume = GroupByVolume(
                snapshotSet.Volumes,
                database.Files.Select(file => new FilesystemPath(file.OSPath)));

            restoreTargets.AddRange(
                LocalDatabases
                .Select(localDatabase => TryBuildRestoreTarget(backupFilesByVolume, localDatabase))
                .Where(restoreTarget => restoreTarget != null));

            return restoreTargets;
        }

        /// <summary>
        /// Returns null unless every backup volume maps to exactly one of the local database's
        /// volumes.
        /// </summary>
        private VolumeRestoreTarget TryBuildRestoreTarget(
            List<HashSet<FileAndVolume>> backupFilesByVolume,
            LocalDatabase localDatabase)
        {
            var localFilesByVolume = GroupByVolume(LocalVolumes, localDatabase.Files.Select(f => new FilesystemPath(f)));
            IEnumerable<KeyValuePair<FileAndVolume, FileAndVolume>> mapping = new Dictionary<FileAndVolume, FileAndVolume>();
            foreach (var backupFileSet in backupFilesByVolume)
            {
                // SingleOrDefault throws if two local volumes both fit this backup volume, and
                // gives null if none does.
                var mappings = localFilesByVolume
                    .Select(localFiles => BuildMappingsForOneVolume(localFiles, backupFileSet))
                    .Where(localMapping => localMapping != null)
                    .SingleOrDefault();
                if (mappings == null)
                {
                    return null;
                }

                // Union is deferred, so the mapping is only built when the target enumerates it.
                mapping = mapping.Union(mappings);
            }

            return new VolumeRestoreTarget(localDatabase.Instance, localDatabase.Name, mapping);
        }

        private struct LocalDatabase
        {
            public string Instance;
            public string Name;
            public ReadOnlyCollection<string> Files;

            public LocalDatabase(string instance, string name, IEnumerable<string> files)
            {
                Instance = instance;
                Name = name;
                Files = files.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Maps each backup file to the first local file with the same path after the volume.
        /// Returns null as soon as one backup file has no match; with no backup files it returns an
        /// empty map.
        /// </summary>
        private static Dictionary<FileAndVolume, FileAndVolume> BuildMappingsForOneVolume(
            IEnumerable<FileAndVolume> localFiles,
            IEnumerable<FileAndVolume> backupFiles)
        {
            Dictionary<FileAndVolume, FileAndVolume> mapping = new Dictionary<FileAndVolume, FileAndVolume>();
            foreach (FileAndVolume backupFile in backupFiles)
            {
                FilesystemPath pathAfterVolume = backupFile.PathAfterVolume();
                FileAndVolume? maybeCorrespondingFile = null;
                foreach (FileAndVolume localFile in localFiles)
                {
                    FilesystemPath localPathAfterVolume = localFile.PathAfterVolume();
                    if (pathAfterVolume == localPathAfterVolume)
                    {
                        maybeCorrespondingFile = localFile;
                        break;
                    }
                }

                if (!maybeCorrespondingFile.HasValue)
                {
                    return null;
                }

                // Add throws on a duplicate key, but the backup files come from a HashSet so each
                // key appears once.
                mapping.Add(backupFile, maybeCorrespondingFile.Value);
            }

            return mapping;
        }

        /// <summary>
        /// Returns one set per volume; the order follows the first file seen on each volume.
        /// </summary>
        private List<HashSet<FileAndVolume>> GroupByVolume(IEnumerable<Volume> volumes, IEnumerable<FilesystemPath> files)
        {
            return
                files.Select(backupFile => TryLinkFileWithVolume(volumes, backupFile))
                .Where(maybeFileAndVolume => maybeFileAndVolume.HasValue)
                .Select(maybeFileAndVolume => maybeFileAndVolume.Value)
                .GroupBy(backupFile => backupFile.Volume)
                .Select(backupFiles => new HashSet<FileAndVolume>(backupFiles))
                .ToList();
        }

        private IEnumerable<LocalDatabase> FindLocalDatabasesForInstance(string instancePath)
        {
            return
                SQLUtil.GetSQLDatabasesAndFiles(instancePath)
                .Select(dbAndFiles => new LocalDatabase(instancePath, dbAndFiles.Key, dbAndFiles.Value));
        }

        /// <summary>
        /// The longest matching mount path wins, so a file under a folder mount such as C:\Mnt\Data
        /// links to that volume and not to C:\. Returns null when no mount path is a prefix of the
        /// file.
        /// </summary>
        public static FileAndVolume? TryLinkFileWithVolume(IEnumerable<Volume> volumes, FilesystemPath file)
        {
            List<FileAndVolume> matches =
                volumes.SelectMany(volume => volume.MountPaths.Select(path => Tuple.Create(volume, path)))
                .Where(volumeAndPath => file.StartsWith(volumeAndPath.Item2))
                .OrderByDescending(volumeAndPath => volumeAndPath.Item2.ToString().Length)
                .Select(volumeAndPath => new FileAndVolume(file, volumeAndPath.Item1, volumeAndPath.Item2))
                .ToList();

            FileAndVolume? result = null;
            if (matches.Count > 0)
            {
                result = matches.First();
            }

            return result;
        }
    }
}
