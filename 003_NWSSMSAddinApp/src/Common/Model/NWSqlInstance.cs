using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using NWSSMSAddinApp.Common.BusinessLogic;

namespace NWSSMSAddinApp.Common.Model
{
    /// <summary>
    /// Instance
    /// </summary>
    [Serializable]
    public sealed class NWSqlInstance : BaseObjectModel
    {
        #region FIELDS

        /// <summary>
        /// Name of instance
        /// </summary>
        String name;

        /// <summary>
        /// preferred name of the instance for the NMM
        /// </summary>
        private String prefferedName;

        
        /// <summary>
        /// Alias names for the instance; when any are present the first one is what GetInstanceName
        /// returns instead of Name.
        /// </summary>
        private List<string> m_secondaryNames = null;

        /// <summary>
        /// directory to real dbs name mapping
        /// </summary>
        private SerializableSortedDictionary<string, string> m_DirDbNames;

        /// <summary>
        /// List of SqlDatabases
        /// </summary>
        private List<NWSqlDatabase> m_Databases = null;

        /// <summary>
        /// temp list of databases added
        /// </summary>
        [NonSerialized]
        List<NWSqlDatabase> tmpList = null;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Parameterless constructor for serialization and cloning; Name starts as the localized
        /// Unknown text and the directory map starts empty, while the database list is created on
        /// first access.
        /// </summary>
        public NWSqlInstance()
        {
            Name    = Properties.Resources.Unknown;
            DirDbNames = new SerializableSortedDictionary<string, string>();
        }

        /// <summary>
        /// Every database name becomes a key in DirDbNames with an empty value, so two databases
        /// with the same Name make Add throw before the list is stored.
        /// </summary>
        public NWSqlInstance(string name, IEnumerable<NWSqlDatabase> databases)
        {
            Name = name;
            DirDbNames = new SerializableSortedDictionary<string, string>();
            // The sequence is enumerated here and again by ToList, so a lazy sequence runs twice.
            foreach (NWSqlDatabase db in databases)
            {
                DirDbNames.Add(db.Name, "");
            }
            // IEnumerable to List<> conversion LINQ is awesome!! 
            m_Databases = databases.ToList();
        }

        #endregion

        #region PROPERTIES
        /// <summary>
        /// SQL server instance name
        /// </summary>
        [Cloneable(true)]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The secondary names for an instance (in case it has aliases.. like for clusters)
        /// </summary>
        public List <string> SecondaryNames
        {
            get
            {
                // Double-checked creation under LockObject, so concurrent first readers share one
                // list instead of each replacing it.
                if (m_secondaryNames == null)
                {
                    lock (LockObject)
                    {
                        if (m_secondaryNames == null)
                        {
                            m_secondaryNames = new List<string>();
                        }
                    }
                }

                return m_secondaryNames;
            }
            set
            {
                lock (LockObject)
                {
                    m_secondaryNames = value;
                }
            }
        }

        /// <summary>
        /// Adds the name only if an equal string is not already present; the comparison is
        /// case-sensitive, unlike instance equality.
        /// </summary>
        public void AddSecondaryName(string  secondaryName )
        {
            if (m_secondaryNames == null)
            {
                lock (LockObject)
                {
                    m_secondaryNames = new List<string>();
                }
            }

            // The duplicate check and the add share one lock, so two callers cannot both add the
            // same name.
            lock (LockObject)
            {
                if (!m_secondaryNames.Contains(secondaryName))
                {
                    m_secondaryNames.Add(secondaryName);
                }
            }
        }

        /// <summary>
        /// preferred name of the instance for the NMM
        /// </summary>
        public string preferredName
        {
            get { return prefferedName; }
            set { prefferedName = value; }
        }

        /// <summary>
        /// The first secondary name wins over Name, so the order in which aliases are added decides
        /// the name used.
        /// </summary>
        public string GetInstanceName()
        {
            if ((m_secondaryNames != null) &&
                (m_secondaryNames.Count > 0))
            {
                return m_secondaryNames[0];
            }

            return Name;
        }

        /// <summary>
        /// directory names to db names mapping
        /// </summary>
        [Cloneable(true)]
        public SerializableSortedDictionary<string, string> DirDbNames
        {
            get { return m_DirDbNames; }
            set { m_DirDbNames = value; }
        }

        /// <summary>
        /// List of SqlDatabases
        /// </summary>
        public List<NWSqlDatabase> SqlDatabases
        {
            get
            {
                // Same double-checked lazy creation as SecondaryNames; the getter never returns
                // null.
                if (m_Databases == null)
                {
                    lock (LockObject)
                    {
                        if (m_Databases == null)
                        {
                            m_Databases = new List<NWSqlDatabase>();
                        }
                    }
                }

                return m_Databases;
            }
            set
            {
                // The setter merges the given list into the current one instead of replacing the
                // reference, then marks the instance Loaded.
                Utilities.MergeList<NWSqlDatabase>(SqlDatabases, value);
                LoadingStatus = LoadStatus.Loaded;
            }
        }

        /// <summary>
        /// Starts a batch: clears or creates the pending list that AddDatabase appends to.
        /// AddDatabase needs this call first, since the pending list is null until then.
        /// </summary>
        public void BeginAddDatabases()
        {
            if (tmpList == null)
                tmpList = new List<NWSqlDatabase>();
            else
                tmpList.Clear();
        }

        public void AddDatabase(NWSqlDatabase database)
        {
            tmpList.Add(database);
        }

        public void RemoveDatabase(NWSqlDatabase db)
        {
            // Works on the backing field directly, so it needs SqlDatabases to have been read or
            // set first.
            m_Databases.Remove(db);
        }
        /// <summary>
        /// set Instances list with value specified; Marks the instance to Loaded with
        /// status appropriately
        /// </summary>
        public void EndAddDatabases()
        {
            // Merges the batch before clearing the pending list; the order matters because the
            // same list object was passed to the merge.
            SqlDatabases = tmpList;
            tmpList.Clear();
        }

        #endregion

        #region OVERRIDES

        /// <summary>
        /// override object.Equals to compare only two instances only via name
        /// </summary>
        public override bool Equals(object obj)
        {
            // Instances match by Name ignoring case, and GetHashCode uses the same case-insensitive
            // comparer, so "SRV" and "srv" are equal and hash alike.
            if (obj is NWSqlInstance)
                return this.Name.Equals(((NWSqlInstance)obj).Name, StringComparison.InvariantCultureIgnoreCase);

            return false;
        }

        public override int GetHashCode()
        {
            if (Name != null)
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name);
            return base.GetHashCode();
        }

        /// <summary>
        /// Selected sql databases
        /// </summary>
        [XmlIgnore]
        public NWSqlDatabase SelectedSqlDatabase
        {
            get
            {
                // Returns the first selected database in list order, or null when none is
                // selected.
                var q = (from x in SqlDatabases
                         where x.Selected
                         select x);

                return q.FirstOrDefault();
            }
            set
            {
                // get index of the given SqlDatabase and throw an exception if not found
                int index = SqlDatabases.IndexOf(value);

                // A value not in the list throws, unless it is null, which clears every selection.
                if (index == -1)
                {
                    if (value != null)
                        throw new ArgumentOutOfRangeException("SqlDatabase not found");
                    else
                    {
                        // if a null value is given set all database to be unselected.
                        foreach (NWSqlDatabase db in SqlDatabases)
                        {
                            db.Selected = false;
                        }
                    }
                }
                else
                {
                    // set all SqlDatabase to unselect and then set the selected index to true
                    foreach (NWSqlDatabase db in SqlDatabases.Where(x => x != value))
                    {
                        db.Selected = false;
                    }
                    value.Selected = true;
                }
            }
        }

        [XmlIgnore]
        public List<NWSqlDatabase> SelectedSqlDatabases
        {
            get
            {
                return SqlDatabases.Where(x => x.Selected).ToList();
            }
        }

        [XmlIgnore]
        public int SelectedSqlDatabaseIndex
        {
            get
            {
                // Gives -1 when nothing is selected, because IndexOf(null) finds no entry.
                return SqlDatabases.IndexOf(SelectedSqlDatabase);
            }
            set
            {
                // Both -1 and any index past the end clear the selection; other negative values
                // such as -2 are not caught here and make the list indexer throw.
                if (value == -1 || value >= SqlDatabases.Count)
                {
                    SelectedSqlDatabase = null;
                    return;
                }

                SelectedSqlDatabase = SqlDatabases[value];
            }
        }

        /// <summary>
        /// Override base ToString
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Base override to call Reset for SqlDatabases
        /// </summary>
        public override void Reset()
        {
            // Each database is reset before the list is emptied, then the base state is reset
            // last.
            foreach (var db in SqlDatabases)
            {
                db.Reset();
            }
            m_Databases.Clear();
            base.Reset();
        }

        #endregion

        /// <summary>
        /// Counts every selected database, which can be more than one when selection is set on the
        /// databases directly rather than through SelectedSqlDatabase.
        /// </summary>
        public int SelectedSqlDatabaseCount
        {
            get
            {
                return SqlDatabases.Where(x => x.Selected).Count();
            }
        }


    }
}
