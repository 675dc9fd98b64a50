/*
 * Model of a client resource that belongs to a server and holds a list of SQL instances along with
 * a selected index into that list. The SqlInstances getter creates the list lazily under the
 * shared lock. The setter merges the incoming items into the existing list, pulls back an index
 * that has gone out of range, and marks the object Loaded, which runs its Loaded callbacks. For a
 * batch, callers first call BeginAddSqlInstances, then AddSqlInstance or AddSqlInstanceIfNotExist
 * to fill a temporary list, then EndAddSqlInstances to push it through the setter. The buffer
 * stays null until BeginAddSqlInstances runs, so that call must come first. Equality and hashing
 * use Name only.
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
    public sealed class NWClientResource : BaseObjectModel
    {
        private string m_name;
        private List<NWSqlInstance> m_SqlInstances = null;
        /// <summary>
        /// Batch buffer used between BeginAddSqlInstances and EndAddSqlInstances; left out of
        /// serialization.
        /// </summary>
        [NonSerialized]
        private List<NWSqlInstance> tmpList = null;
        [NonSerialized]
        private NWServer m_parentServer = null;
        
        [Cloneable()]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public List<NWSqlInstance> SqlInstances
        {
            get
            {
                if (m_SqlInstances == null)
                {
                    lock (LockObject)
                    {

                        // Checked a second time inside the lock, so two threads that both saw null
                        // create only one list.
                        if (m_SqlInstances == null)
                        {
                            m_SqlInstances = new List<NWSqlInstance>();
                            m_SelectedSqlInstanceIndex = -1;
                        }
                    }
                }
                return m_SqlInstances;
            }
            set
            {
                // Merges through MergeList instead of replacing the list, so callers holding the
                // existing list keep the same reference.
                this.SqlInstances.MergeList( value);
                // Example: with index 3 selected and a merged list of 3 items, valid indexes are 0
                // to 2, so the selection is cleared to -1.
                if (m_SelectedSqlInstanceIndex >= m_SqlInstances.Count)
                {
                    m_SelectedSqlInstanceIndex = -1;
                }
                this.LoadingStatus = LoadStatus.Loaded;
            }
        }


        /// <summary>
        /// this is an optimize version, do not use for frequency update
        /// </summary>
        public void BeginAddSqlInstances() {

            if (tmpList == null)
                tmpList = new List<NWSqlInstance>();
            else
                tmpList.Clear();
        }
        /// <summary>
        /// it's O(n2) operation
        /// </summary>
        public NWSqlInstance AddSqlInstanceIfNotExist(NWSqlInstance sqlInstance) {


            // Linear search by Name over the buffer. Each call scans everything added so far, so n
            // calls cost on the order of n squared comparisons.
            var instance = tmpList.Find(delegate(NWSqlInstance x)
            {
                return x.Name.Equals(sqlInstance.Name);
            });

            // When a name match exists, the item already buffered is returned and the new one is
            // dropped, so callers should go on with the returned object.
            if (instance == null)
            {
                tmpList.Add(sqlInstance);
                return sqlInstance;
            }
            else
                return instance;
        }

        public void AddSqlInstance(NWSqlInstance sqlInstance)
        {
            // Adds with no duplicate check.
            tmpList.Add(sqlInstance);
        }

        public void EndAddSqlInstances() {
            // The setter merges the buffered items and marks the resource Loaded; the buffer is
            // then emptied for the next batch.
            this.SqlInstances = tmpList;
            tmpList.Clear();
        }

        #region Properties
        public NWServer ParentNWServer
        {
            get { return m_parentServer; }
            set { m_parentServer = value; }
        }
        #endregion

        private int m_SelectedSqlInstanceIndex = -1;
        public NWClientResource()
        {
            this.Name = Res.Unknown;
        }
        public int SelectedSqlInstanceIndex
        {
            get { return m_SelectedSqlInstanceIndex; }
            set { m_SelectedSqlInstanceIndex = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj is NWClientResource)
            {
                // Two resources with the same Name are equal whatever else they hold, and
                // List.IndexOf relies on this when matching resources.
                return String.Equals(this.Name, ((NWClientResource)obj).Name);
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

        public NWSqlInstance SelectedSqlInstance
        {
            get
            {
                // An index outside 0 to Count-1 is reset to -1 as it is read. Example: index 2
                // with a 2-item list returns null and stores -1.
                if (m_SelectedSqlInstanceIndex < 0 ||
                    m_SelectedSqlInstanceIndex > SqlInstances.Count - 1)
                {
                    m_SelectedSqlInstanceIndex = -1;
                    return null;
                }
                else
                    return SqlInstances[m_SelectedSqlInstanceIndex];
            }
            set
            {
                // Setting null leaves the selection at -1 without an error; a non-null value that
                // is not in the list throws.
                m_SelectedSqlInstanceIndex = SqlInstances.IndexOf(value);
                if (m_SelectedSqlInstanceIndex == -1 && value != null)
                {
                    throw new ArgumentOutOfRangeException("SqlInstance not found");
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public override void Reset()
        {

            m_SelectedSqlInstanceIndex = -1;
            // Each child is reset before the list is cleared. Reading SqlInstances first makes
            // sure m_SqlInstances is non-null when Clear is called.
            foreach (var sql in this.SqlInstances)
            {
                sql.Reset();
            }
            m_SqlInstances.Clear();

            // Runs last, so the base class drops callbacks and sets New only after the children
            // are reset.
            base.Reset();
        }
    }
}
