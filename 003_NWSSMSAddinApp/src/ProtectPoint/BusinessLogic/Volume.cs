/*
 * Represents a storage volume as a string Id plus the read-only list of paths it is mounted at.
 * Equality, the == and != operators and the hash all ignore the case of Id (the hash uses the
 * upper-invariant form), so Volumes that differ only in Id case match in sets and dictionaries.
 * MountPaths never takes part in comparisons.
 */
namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public struct Volume : IComparable<Volume>
    {
        public string Id;
        public ReadOnlyCollection<FilesystemPath> MountPaths;

        public Volume(FilesystemPath path)
        {
            // A single-path volume uses that path's text as its Id.
            this.Id = path.ToString();

            this.MountPaths = new List<FilesystemPath>(new FilesystemPath[] { path })
                .AsReadOnly();
        }

        public Volume(string id, IEnumerable<FilesystemPath> mountPaths)
        {
            this.Id = id;

            // ToList copies the sequence, so later changes to the source do not show in
            // MountPaths.
            this.MountPaths = mountPaths
                .ToList()
                .AsReadOnly();
        }

        public override string ToString()
        {
            return this.Id;
        }

        public override bool Equals(object obj)
        {
            return obj is Volume && this == (Volume)obj;
        }

        public override int GetHashCode()
        {
            return this.Id.ToUpperInvariant().GetHashCode();
        }

        public int CompareTo(Volume other)
        {
            // Ordering uses String.CompareTo, which is culture-sensitive and does not ignore case
            // the way == does.
            return this.Id.CompareTo(other.Id);
        }

        public static bool operator ==(Volume lhs, Volume rhs)
        {
            return String.Equals(lhs.Id, rhs.Id, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool operator !=(Volume lhs, Volume rhs)
        {
            return !(lhs == rhs);
        }
    }
}
