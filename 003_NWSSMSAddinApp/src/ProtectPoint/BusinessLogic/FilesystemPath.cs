namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    using System;

    /// <summary>
    /// A file system path compared the Windows way: case-insensitively, whichever separator it
    /// uses, and without its trailing separators.
    /// </summary>
    public class FilesystemPath
    {
        private static readonly char[] Separators = { '\\', '/' };
        private readonly string path;

        public FilesystemPath(string path)
        {
            this.path = path;
        }

        private string Key
        {
            get { return this.path.Replace('/', '\\').TrimEnd('\\').ToUpperInvariant(); }
        }

        /// <summary>
        /// True when this path is the given one or lies below it.
        /// </summary>
        public bool StartsWith(FilesystemPath other)
        {
            return this.Key == other.Key || (this.Key + "\\").StartsWith(other.Key + "\\", StringComparison.Ordinal);
        }

        public FilesystemPath GetDirectoryName()
        {
            return new FilesystemPath(this.path.Substring(0, Math.Max(0, this.path.TrimEnd(Separators).LastIndexOfAny(Separators))));
        }

        public override string ToString()
        {
            return this.path;
        }

        public override bool Equals(object obj)
        {
            return obj is FilesystemPath && this == (FilesystemPath)obj;
        }

        public override int GetHashCode()
        {
            return this.Key.GetHashCode();
        }

        public static bool operator ==(FilesystemPath lhs, FilesystemPath rhs)
        {
            return ReferenceEquals(lhs, rhs) || (!ReferenceEquals(lhs, null) && !ReferenceEquals(rhs, null) && lhs.Key == rhs.Key);
        }

        public static bool operator !=(FilesystemPath lhs, FilesystemPath rhs)
        {
            return !(lhs == rhs);
        }
    }
}
