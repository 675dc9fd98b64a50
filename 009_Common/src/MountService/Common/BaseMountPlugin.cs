using System;
using System.Collections.Concurrent;

namespace MountService.Common
{
    /// <summary>
    /// Base of the mount plug-ins: keeps the mounted records by mount point name and answers the
    /// queries from them; the plug-in does the mounting.
    /// </summary>
    public abstract class BaseMountPlugin : IMountPlugin
    {
        protected ConcurrentDictionary<string, MountInfo> mountPointsDic = new ConcurrentDictionary<string, MountInfo>();

        protected BaseMountPlugin(string name, string mountType, string descType)
        {
            this.Name = name;
            this.MountType = mountType;
            this.MountDescType = descType;
        }

        public string Name { get; private set; }

        public string TypeName
        {
            get { return typeof(IMountPlugin).FullName; }
        }

        /// <summary>
        /// The type clients ask for (BBB, VFS, ...); the service finds the plug-in by it.
        /// </summary>
        public string MountType { get; private set; }

        public string MountDescType { get; private set; }

        public string LastError { get; protected set; } = String.Empty;

        public bool IsInitialized { get; set; }

        public void ClearLastError()
        {
            this.LastError = String.Empty;
        }

        public virtual bool Initialize()
        {
            this.IsInitialized = true;
            return true;
        }

        public abstract bool MountPaths(MountInfo info, ref string[] mountPaths);

        public abstract bool DisMount(string name);

        public abstract bool DisMountAll();

        public bool IsMount()
        {
            return !this.mountPointsDic.IsEmpty;
        }

        public bool IsMount(string name)
        {
            return this.mountPointsDic.ContainsKey(name);
        }

        public MountPoints GetMountPoints()
        {
            MountPoints mountPoints = new MountPoints();
            foreach (MountInfo info in this.mountPointsDic.Values)
            {
                info.SetTypeInfo(this.MountType, this.MountDescType);
                mountPoints.MountInfoList.Add(info);
            }
            return mountPoints;
        }
    }
}
