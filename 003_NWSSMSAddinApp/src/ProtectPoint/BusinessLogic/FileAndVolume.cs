namespace NWSSMSAddinApp.ProtectPoint.BusinessLogic
{
    /// <summary>
    /// A file linked with the volume it lies on and the mount path of that volume it was found under.
    /// </summary>
    public struct FileAndVolume
    {
        public FilesystemPath File;
        public Volume Volume;
        public FilesystemPath MountPath;

        public FileAndVolume(FilesystemPath file, Volume volume, FilesystemPath mountPath)
        {
            this.File = file;
            this.Volume = volume;
            this.MountPath = mountPath;
        }

        /// <summary>
        /// The file's path below the mount path, e.g. \data\db.mdf for E:\data\db.mdf on E:\.
        /// </summary>
        public FilesystemPath PathAfterVolume()
        {
            return new FilesystemPath(this.File.ToString().Substring(this.MountPath.ToString().TrimEnd('\\', '/').Length));
        }
    }
}
