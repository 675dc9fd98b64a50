/*
 * Model of a server that holds its client resources, using the same pattern of lazy list, merging
 * setter and selected index as the other models. The ClientResources setter merges the incoming
 * items, pulls back an index that has gone out of range, and marks the server Loaded. Reset works
 * down the tree: each client resource resets its own SQL instances before the list is cleared.
 * DDRInfo extends the server with connection and storage details. It compares itself by those
 * details instead of by Name, and offers two partial comparisons that each ignore one set of user
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Res = NWSSMSAddinApp.Properties.Resources;
using NWSSMSAddinApp.Common.BusinessLogic;

namespace NWSSMSAddinApp.Common.Model
{
    /// <summary>
    /// Lets XmlSerializer write and read DDRInfo objects where an NWServer is declared.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DDRInfo))]
    public class NWServer : BaseObjectModel
    {
        private string m_name;
        [Cloneable]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private List<NWClientResource> m_ClientResources = null;


        public List<NWClientResource> ClientResources
        {
            get
            {

                if (m_ClientResources == null)
                {
                    // Same double-checked lazy creation as the other models, guarded by the
                    // inherited LockObject.
                    lock (LockObject)
                    {
                        if (m_ClientResources == null)
                        {
                            m_ClientResources = new List<NWClientResource>();
                            m_SelectedClientResourceIndex = -1;
                        }
                    }
                }
                return m_ClientResources;
            }
            set
            {
                // Merges into the existing list instead of replacing it, then marks the server
                // Loaded, which runs its Loaded callbacks on the UI thread.
                ClientResources.MergeList(value);
                // Example: with index 4 selected and 4 resources after the merge, the selection
                // becomes -1.
                if (m_SelectedClientResourceIndex >= m_ClientResources.Count)
                {
                    m_SelectedClientResourceIndex = -1;
                }

                this.LoadingStatus = LoadStatus.Loaded;
            }
        }

        private int m_SelectedClientResourceIndex = -1;
        public NWServer()
        {
            this.Name = Res.Unknown;
        }

        public override bool Equals(object obj)
        {
            if (obj is NWServer)
            {
                // Identity is Name only, and GetHashCode below hashes the same Name, so equal
                // servers share a hash whenever Name is set.
                return String.Equals(this.Name, ((NWServer)obj).Name);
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

        public int SelectedClientResourceIndex
        {
            get { return m_SelectedClientResourceIndex; }
            set
            {
                m_SelectedClientResourceIndex = value;
            }
        }


        public NWClientResource SelectedClientResource
        {
            get
            {
                // An out-of-range index is reset to -1 as it is read, and null is returned.
                if (m_SelectedClientResourceIndex < 0 ||
                     m_SelectedClientResourceIndex > ClientResources.Count - 1)
                {
                    m_SelectedClientResourceIndex = -1;
                    return null;
                }
                else
                    return ClientResources[m_SelectedClientResourceIndex];
            }
            set
            {
                // IndexOf uses NWClientResource.Equals, which compares Name, so a different object
                // with the same name selects the stored resource's index.
                m_SelectedClientResourceIndex = ClientResources.IndexOf(value);
                // Null clears the selection; a non-null resource with no name match in the list
                // throws.
                if (m_SelectedClientResourceIndex == -1 && value != null)
                {
                    throw new ArgumentOutOfRangeException("ClientResource not found");
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public override void Reset()
        {
            m_SelectedClientResourceIndex = -1;
            // Reading ClientResources makes sure the list exists before m_ClientResources.Clear
            // runs. Each resource is reset first and cascades down to its SQL instances.
            foreach (var cr in ClientResources)
            {
                cr.Reset();
            }
            m_ClientResources.Clear();

            base.Reset();
        }



    }


    /// <summary>
    /// Server subclass holding connection details. Its identity comes from these details instead of
    /// the inherited Name.
    /// </summary>
    [Serializable]
    public class DDRInfo : NWServer
    {
        private string m_strIP;
        private string m_strFC_SERVICE_NAME;
        private string m_strUSER_NAME;
        private bool m_bVDISK_ENABLED;
        private string m_strVDISK_USER_NAME;
        /// <summary>
        /// Starts as an empty string rather than null, so equality checks on a fresh instance
        /// compare empty strings.
        /// </summary>
        private string storageUnit = String.Empty;

        public string IP
        {
            get { return m_strIP; }
            set { m_strIP = value; }
        }

        public string FC_SERVICE_NAME
        {
            get { return m_strFC_SERVICE_NAME; }
            set { m_strFC_SERVICE_NAME = value; }
        }

        public string USER_NAME
        {
            get { return m_strUSER_NAME; }
            set { m_strUSER_NAME = value; }
        }

        public bool VDISK_ENABLED
        {
            get { return m_bVDISK_ENABLED; }
            set { m_bVDISK_ENABLED = value; }
        }

        public string VDISK_USER_NAME
        {
            get { return m_strVDISK_USER_NAME; }
            set { m_strVDISK_USER_NAME = value; }
        }

        public string STORAGE_UNIT
        {
            get { return storageUnit; }
            set
            {
                // Adds a leading slash when one is missing: "unit1" is stored as "/unit1" and
                // "/unit1" is kept as it is. Null or empty is stored unchanged.
                if (!String.IsNullOrEmpty(value) &&
                    value[0] != '/')
                    storageUnit = "/" + value;
                else
                    storageUnit = value;
            }
        }

        public Boolean USE_FC()
        {
            // True when an FC service name is set that contains something other than whitespace.
            return !String.IsNullOrWhiteSpace(this.FC_SERVICE_NAME);
        }

        public DDRInfo()
        {

        }

        public override string ToString()
        {
            // Shows the IP instead of the inherited Name.
            return IP;
        }

        public override bool Equals(object obj)
        {
            if (obj is DDRInfo)
            {
                var info = obj as DDRInfo;
                // Compares every connection field but not Name, so two entries that differ only by
                // name are equal.
                return String.Equals(this.IP, info.IP) &&
                    String.Equals(this.storageUnit, info.storageUnit) &&
                    String.Equals(this.FC_SERVICE_NAME, info.FC_SERVICE_NAME) &&
                    String.Equals(this.USER_NAME, info.USER_NAME) &&
                    Object.Equals(this.VDISK_ENABLED, info.VDISK_ENABLED) &&
                    String.Equals(this.VDISK_USER_NAME, info.VDISK_USER_NAME);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes IP alone. This is consistent with Equals, because equal objects must have the
            // same IP.
            return this.IP.GetHashCode();
        }

        /// <summary>
        /// Determines whether [has boost and vdisk users]
        /// </summary>
        public Boolean HasBoostAndVdiskUsers()
        {
            // True only when both the boost user and the vdisk user names are non-empty.
            return !String.IsNullOrEmpty(this.USER_NAME) && !String.IsNullOrEmpty(this.VDISK_USER_NAME);
        }

        public bool EqualsByBoost(DDRInfo o)
        {
            // Compares the same fields as Equals minus the two vdisk fields, so vdisk settings are
            // ignored.
            return String.Equals(this.IP, o.IP) &&
                    String.Equals(this.storageUnit, o.storageUnit) &&
                    String.Equals(this.FC_SERVICE_NAME, o.FC_SERVICE_NAME) &&
                    String.Equals(this.USER_NAME, o.USER_NAME);
        }


        public bool EqualsByVdisk(DDRInfo o)
        {
            // Compares the same fields as Equals minus USER_NAME, so only the vdisk user settings
            // count.
            return String.Equals(this.IP, o.IP) &&
                    String.Equals(this.storageUnit, o.storageUnit) &&
                    String.Equals(this.FC_SERVICE_NAME, o.FC_SERVICE_NAME) &&
                    Object.Equals(this.VDISK_ENABLED, o.VDISK_ENABLED) &&
                    String.Equals(this.VDISK_USER_NAME, o.VDISK_USER_NAME);
        }

    }
}
