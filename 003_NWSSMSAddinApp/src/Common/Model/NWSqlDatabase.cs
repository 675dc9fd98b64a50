/*
 * Model of a database whose versions and files load separately, each with its own status that
 * feeds the single inherited LoadingStatus. When either sub-status becomes Loading, the whole
 * object becomes Loading at once. When one becomes Loaded, the whole object becomes Loaded only if
 * the other is Loaded too. Setting LoadingStatus directly to any value other than Loading writes
 * that value into both sub-statuses. Versions are created lazily. They are filled either through
 * the merging setter, which marks the database Loaded, or through BeginAddVersions,
 * AddDatabaseVersion and EndAddVersions, which change no status. NWSqlDatabaseFile is a plain
 * record of one database file whose fields are all copied by Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Res = NWSSMSAddinApp.Properties.Resources;
using NWSSMSAddinApp.Common.BusinessLogic;

namespace NWSSMSAddinApp.Common.Model
{
    [Serializable]
    public sealed class NWSqlDatabase : BaseObjectModel
    {
        private bool m_Selected = false;
        [NonSerialized]
        private LoadStatus m_VersionLoadingStatus = LoadStatus.New;
        [NonSerialized]
        private LoadStatus m_fileLoadingStatus = LoadStatus.New;
        #region vars
        private string m_name;
        private string m_subspace;
        private string m_indexPath;
        private DateTime m_backupTime;
        private string m_fileIndexPath;
        /// <summary>
        /// Versions are excluded from binary serialization here and from XML by the property's
        /// XmlIgnore, while the Files list is serialized.
        /// </summary>
        [NonSerialized]
        private List<NWSqlVersion> m_Versions = null;
        private List<NWSqlDatabaseFile> m_Files = null;
        [NonSerialized]
        private List<NWSqlVersion> tmpList = null;

        #endregion


        [Cloneable()]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        [Cloneable()]
        public string Subspace
        {
            get { return m_subspace; }
            set { m_subspace = value; }
        }

        [Cloneable()]
        public string IndexPath
        {
            get { return m_indexPath; }
            set { m_indexPath = value; }
        }

        [Cloneable()]
        public DateTime BackupTime
        {
            get { return m_backupTime; }
            set { m_backupTime = value; }
        }

        [Cloneable()]
        public string FileIndexPath
        {
            get { return m_fileIndexPath; }
            set { m_fileIndexPath = value; }
        }

        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                m_Selected = value;
            }
        }
        [XmlIgnore]
        public LoadStatus VersionLoadingStatus
        {
            get
            {
                return m_VersionLoadingStatus;
            }
            set
            {
                m_VersionLoadingStatus = value;
                // Example: files already Loaded, then versions set to Loaded, so the check passes
                // and the whole database becomes Loaded. If versions are set to Loaded first,
                // nothing happens yet.
                switch (value)
                {
                    case LoadStatus.Loaded:
                        if (m_fileLoadingStatus == value)
                        {
                            LoadingStatus = value;
                        }
                        break;
                    case LoadStatus.Loading:
                        LoadingStatus = value;
                        break;
                    // Cached and New change only this sub-status and leave the overall status
                    // alone.
                    case LoadStatus.Cached:
                        break;
                    case LoadStatus.New:
                        break;
                }
            }
        }
        [XmlIgnore]
        public LoadStatus FileLoadingStatus
        {
            get
            {
                return m_fileLoadingStatus;
            }
            set
            {
                m_fileLoadingStatus = value;
                switch (value)
                {
                    case LoadStatus.Loaded:
                        // Mirror of the versions rule: Loaded spreads upward only when versions
                        // are Loaded too.
                        if (m_VersionLoadingStatus == value)
                        {
                            LoadingStatus = value;
                        }
                        break;
                    case LoadStatus.Loading:
                        LoadingStatus = value;
                        break;
                    case LoadStatus.Cached:
                        break;
                    case LoadStatus.New:
                        break;
                }

            }
        }
        public override LoadStatus LoadingStatus
        {
            get
            {
                return base.LoadingStatus;
            }
            set
            {
                // Loading is not copied down, so one loader starting does not mark the other as
                // loading. Example: versions Loaded, files set to Loading makes the whole database
                // Loading while versions stay Loaded, so the later files-Loaded check still
                // passes.
                if (value != LoadStatus.Loading)
                {
                    m_fileLoadingStatus = value;
                    m_VersionLoadingStatus = value;
                }
                // The base setter then runs the callbacks for the new status and raises
                // PropertyChanged.
                base.LoadingStatus = value;
            }
        }

        #region nested
        [XmlIgnore]
        public List<NWSqlVersion> Versions
        {
            get
            {
                if (m_Versions == null)
                {
                    lock (LockObject)
                    {
                        if (m_Versions == null)
                        {
                            m_Versions = new List<NWSqlVersion>();
                            m_SelectedSqlDatabaseVersionIndex = -1;
                        }
                    }
                }
                return m_Versions;
            }
            set
            {
                // Merges into the existing list, so the selected index is checked against the new
                // count below.
                this.Versions.MergeList(value);
                
                if (m_SelectedSqlDatabaseVersionIndex >= m_Versions.Count)
                {
                    m_SelectedSqlDatabaseVersionIndex = -1;
                }
                // Goes through the override, so both sub-statuses also become Loaded.
                this.LoadingStatus = LoadStatus.Loaded;
            }
        }
        public List<NWSqlDatabaseFile> Files
        {
            get
            {
                if (m_Files == null)
                {
                    lock (LockObject)
                    {
                        if (m_Files == null)
                        {
                            m_Files = new List<NWSqlDatabaseFile>();
                        }
                    }
                }
                return m_Files;
            }
            set
            {
                // Replaces the list reference outright with no merge and no status change; null is
                // stored as given and recreated on the next read.
                m_Files = value;
            }
        }

        /// <summary>
        /// this is an optimize version, do not use for frequency update
        /// </summary>
        public void BeginAddVersions()
        {

            if (tmpList == null)
                tmpList = new List<NWSqlVersion>();
            else
                tmpList.Clear();
        }
        public void AddDatabaseVersion(NWSqlVersion ver)
        {
            // The buffer is null until BeginAddVersions runs, so that call must come first.
            tmpList.Add(ver);
        }
        /// <summary>
        /// Merges into the version list through the lazy getter, creating the list if needed.
        /// No status change happens here.
        /// </summary>
        public void EndAddVersions()
        {
            
            // Merges straight into the list rather than through the Versions setter, so the
            // selected index is not checked here.
            Versions.MergeRange(tmpList);
            tmpList.Clear();
        }

        #endregion

        #region ctor
        private int m_SelectedSqlDatabaseVersionIndex = -1;

        public NWSqlDatabase()
        {
            this.Name = Res.Unknown;
            this.Subspace = Res.Unknown;
        }

        public NWSqlDatabase(string name, IEnumerable<NWSqlVersion> versions)
        {
            this.Name = name;
            this.Subspace = Res.Unknown;
            // Copies the sequence into a new list, and a null sequence throws. The selection stays
            // -1, the overall status keeps the base default Cached, and both sub-statuses stay
            // New.
            this.m_Versions = versions.ToList();
        }
        #endregion

     
        public int SelectedSqlDatabaseVersionIndex
        {
            get { return m_SelectedSqlDatabaseVersionIndex; }
            set { m_SelectedSqlDatabaseVersionIndex = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj is NWSqlDatabase)
            {
                return String.Equals(this.Name, ((NWSqlDatabase)obj).Name);
            }
            else
                return false;
        }

        public override int GetHashCode()
        {
            if (this.Name != null)
            {
                return this.Name.GetHashCode();
            }
            else
            {
                return base.GetHashCode();
            }
        }
        public NWSqlVersion SelectedSqlVersion
        {
            get
            {
                // An out-of-range index is reset to -1 as it is read, and null is returned.
                if (m_SelectedSqlDatabaseVersionIndex < 0 ||
                    m_SelectedSqlDatabaseVersionIndex > Versions.Count - 1)
                {
                    m_SelectedSqlDatabaseVersionIndex = -1;
                    return null;
                }
                else
                    return Versions[m_SelectedSqlDatabaseVersionIndex];
            }
            set
            {
                // Unlike the selected-item setters in the other models, this never throws. A value
                // that is null or missing simply sets the index to -1.
                m_SelectedSqlDatabaseVersionIndex = Versions.IndexOf(value);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public override void Reset()
        {

            m_SelectedSqlDatabaseVersionIndex = -1;
            // Each version is reset before the list is cleared. Reading Versions first makes sure
            // m_Versions is non-null.
            foreach (var ver in Versions)
            {
                ver.Reset();
            }
            m_Versions.Clear();

            // The base class sets New through the overridden setter, and since New is not Loading,
            // both sub-statuses also become New.
            base.Reset();
        }
    }

    /// <summary>
    /// Every property here is marked Cloneable, so Clone copies all four from another instance.
    /// </summary>
    [Serializable]
    public class NWSqlDatabaseFile : BaseObjectModel
    {
        private string m_fileName;
        private string m_fileGroupName;
        private string m_OSPath;
        private UInt64 m_size;

        [Cloneable()]
        public string FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }
        [Cloneable()]
        public string FileGroupName
        {
            get { return m_fileGroupName; }
            set { m_fileGroupName = value; }
        }
        [Cloneable()]
        public string OSPath
        {
            get { return m_OSPath; }
            set { m_OSPath = value; }
        }
        [Cloneable()]
        public UInt64 Size
        {
            get { return m_size; }
            set { m_size = value; }
        }
    }
}
