using System;
using System.Xml.Serialization;

namespace MountService.Common
{
    /// <summary>
    /// One backup of a mount record, written to XML as a Backup element's attributes. MountObj is
    /// the plug-in's handle of the mounted backup and stays in memory.
    /// </summary>
    [Serializable]
    public class MountBackupInfo
    {
        [XmlAttribute]
        public string Name = String.Empty;

        [XmlAttribute]
        public string Time = String.Empty;

        [XmlAttribute]
        public string Level = String.Empty;

        [XmlAttribute]
        public string SSId = String.Empty;

        [XmlAttribute]
        public string MountPath = String.Empty;

        [XmlIgnore]
        public IntPtr MountObj = IntPtr.Zero;

        public MountBackupInfo()
        {
        }

        public MountBackupInfo(string name, string time, string level, string ssId, string mountPath)
        {
            this.Name = name;
            this.Time = time;
            this.Level = level;
            this.SSId = ssId;
            this.MountPath = mountPath;
        }

        public MountBackupInfo(string name, string time, string level, string ssId, string mountPath, IntPtr mountObj)
            : this(name, time, level, ssId, mountPath)
        {
            this.MountObj = mountObj;
        }
    }
}
