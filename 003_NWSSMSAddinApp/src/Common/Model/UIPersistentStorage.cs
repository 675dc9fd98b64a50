/*
 * Holds one shared, process-wide set of add-in settings: the lockbox path, the known servers and
 * log pools, the selected server and log pool, and the backup/restore preference objects. Callers
 * reach it through Singleton, which builds the instance on first use; each preference or list
 * property also creates its own default object the first time it is read. The selection indexes
 * are tied to their lists: shrinking or replacing a list clears an index that falls past its end.
 * Reset empties the lists, clears both selections and resets each preference object already
 * created, then marks the loading status as new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NWSSMSAddinApp.Common.UI;
using System.Diagnostics;
using NWSSMSAddinApp.ProtectPoint.Model;
using NWSSMSAddinApp.Common.BusinessLogic;


namespace NWSSMSAddinApp.Common.Model
{
    /// <summary>
	/// Class maintains the global application information.
	/// This class is also responsible for storing/loading it to a 
	/// a persistent storage medium
	/// </summary>
    [Serializable]
    public sealed class UIPersistentStorage : BaseObjectModel 
    { 
		#region Singleton
		/// <summary>
		/// Singleton object and locking object
		/// </summary>
		private static object lockObject = new Object();
		/// <summary>
		/// Set both by the Singleton getter and by the constructor, so a directly constructed
		/// instance also becomes the shared one.
		/// </summary>
		private static UIPersistentStorage singleton = null;
		#endregion

		#region Constructor
		/// <summary>
		/// Class constructor
		/// </summary>
		public UIPersistentStorage()
		{
			// Check if Singleton object is already instantiated
			if (singleton != null)
			{
				// In debug builds, a second construction is reported here, but the new instance
				// still replaces the old one below.
				Debug.Assert(false);
			}
			singleton = this;			
		}

		/// <summary>
		/// Singleton. This accessor returns the singleton object. 
		/// If the singleton doesn't exist, we create it. 
		/// </summary>
		public static UIPersistentStorage Singleton
		{
			get
			{
				// Double-checked creation: the unlocked test skips the lock once the instance
				// exists, and the second test inside the lock stops two threads that both saw null
				// from each building one.
				if (singleton == null)
				{
                    lock (lockObject)
					{
						if (singleton == null)
						{
							singleton = new UIPersistentStorage();
						}
					}
				}
				return singleton;
			}
		}
		#endregion

		#region Public Fields
		private string m_lockboxPath = string.Empty;
        /// <summary>
        /// The preference fields below start as null and are filled by their getters on first read,
        /// so a later Reset only touches the objects that were actually created.
        /// </summary>
        private PPBackupSettings m_PPBackupPrefs = null;        
        private PPRestoreSettings m_PPRestorePrefs = null;
        private PPVolumeRestoreSettings m_PPVolumeRestorePrefs = null;
        private PPTableRestoreSettings m_PPTableRestorePrefs = null;
        private PPInstantAccessSettings m_PPInstantAccessPrefs = null;
        /// <summary>
        /// Unlike the other lists, this one starts non-null, so the Servers getter only rebuilds it
        /// if it is later set to null.
        /// </summary>
        private List<NWServer> m_Servers = new List<NWServer>();
		private List<string> m_LogPools = null;
        private List<NWSSMSAddinApp.ProtectPoint.Model.RecoverPointServer> m_RecoverPointServers = null;
        private List<NWSSMSAddinApp.ProtectPoint.BusinessLogic.ECDMAppliance> m_ECDMAppliances = null;
        private PrefsDDBackupPage m_DDBackupPreferences = null;
        private PrefsRestorePage m_RestorePreferences = null;
        private PrefsDDRestorePage m_DDRestorePreferences = null;
        /// <summary>
        /// -1 means nothing is selected; otherwise it is a zero-based position in Servers, or in
        /// LogPools for the log pool index.
        /// </summary>
        private int m_SelectedServerIndex = -1;
        private int m_SelectedLogPoolIndex = -1;

        public string LockboxPath
        {
            get { return m_lockboxPath; }
            set { m_lockboxPath = value; }
        }

        public PPBackupSettings PPBackupPrefs
        {
            get 
            {
                // Same double-checked lazy creation as Singleton; assigning null through the
                // setter makes the next read build a fresh default object.
                if (m_PPBackupPrefs == null)
                {
                    lock (LockObject)
                    {
                        if (m_PPBackupPrefs == null)
                        {
                            m_PPBackupPrefs = new PPBackupSettings();
                        }
                    }
                }
                return m_PPBackupPrefs; 
            }
            set { m_PPBackupPrefs = value; }
        }

        public PPRestoreSettings PPRestorePrefs
        {
            get 
            {
                if (m_PPRestorePrefs == null)
                {
                    lock (LockObject)
                    {
                        if (m_PPRestorePrefs == null)
                        {
                            m_PPRestorePrefs = new PPRestoreSettings();
                        }
                    }
                }
                return m_PPRestorePrefs; 
            }
            set { m_PPRestorePrefs = value; }
        }

        public PPVolumeRestoreSettings PPVolumeRestorePrefs
        {
            get
            {
                if (m_PPVolumeRestorePrefs == null)
                {
                    lock (LockObject)
                    {
                        if (m_PPVolumeRestorePrefs == null)
                        {
                            m_PPVolumeRestorePrefs = new PPVolumeRestoreSettings();
                        }
                    }
                }
                return m_PPVolumeRestorePrefs;
            }
            set { m_PPVolumeRestorePrefs = value; }
        }

        public PPTableRestoreSettings PPTableRestorePrefs
        {
            get
            {
                if (m_PPTableRestorePrefs == null)
                {
                    lock (LockObject)
                    {
                        if (m_PPTableRestorePrefs == null)
                        {
                            m_PPTableRestorePrefs = new PPTableRestoreSettings();
                        }
                    }
                }
                return m_PPTableRestorePrefs;
            }
            set { m_PPTableRestorePrefs = value; }
        }

        public PPInstantAccessSettings PPInstantAccessPrefs
        {
            get
            {
                if (m_PPInstantAccessPrefs == null)
                {
                    lock (LockObject)
                    {
                        if (m_PPInstantAccessPrefs == null)
                        {
                            m_PPInstantAccessPrefs = new PPInstantAccessSettings();
                        }
                    }
                }
                return m_PPInstantAccessPrefs;
            }
            set { m_PPInstantAccessPrefs = value; }
        }

        public List<NWServer> Servers
        {
            get
            {
                if (m_Servers == null)
                {
                    lock (LockObject)
                    {
                        if (m_Servers == null)
                        {
                            m_Servers = new List<NWServer>();
                            // A rebuilt empty list can hold no selection, so the index is cleared
                            // with it.
                            m_SelectedServerIndex = -1;
                        }
                    }
                }
                return m_Servers;
            }

            set
            {
                // The incoming list is passed to MergeList along with the current list, which is
                // read through the getter so it is never null, rather than being assigned
                // directly.
                Utilities.MergeList<NWServer>(Servers, value);
                // If the list became shorter than the selection, for example a selected index of 4
                // after the merge leaves 3 servers, the selection is cleared to -1.
                if (m_SelectedServerIndex >= m_Servers.Count)
                {
                    m_SelectedServerIndex = -1;
                }
                LoadingStatus = LoadStatus.Loaded;
            }
        }

		public List<string> LogPools
		{
			get
			{
				if (m_LogPools == null)
				{
					lock (LockObject)
					{
						if (m_LogPools == null)
						{
							m_LogPools = new List<string>();
							m_SelectedLogPoolIndex = -1;
						}
					}
				}
				return m_LogPools;
			}
			set
			{
				m_LogPools = value;
                // Replaces the list outright, then drops a selected index that now points past its
                // end.
                if (m_SelectedLogPoolIndex >= m_LogPools.Count)
				{
					m_SelectedLogPoolIndex = -1;
				}
			}
		}

        public List<RecoverPointServer> RecoverPointServers
        {
            get
            {
                if (m_RecoverPointServers == null)
                {
                    lock (LockObject)
                    {
                        if (m_RecoverPointServers == null)
                        {
                            m_RecoverPointServers = new List<RecoverPointServer>();
                        }
                    }
                }
                return m_RecoverPointServers;
            }

            set
            {
                m_RecoverPointServers = value;
            }
        }

        internal List<NWSSMSAddinApp.ProtectPoint.BusinessLogic.ECDMAppliance> ECDMAppliances
        {
            get
            {
                if (m_ECDMAppliances == null)
                {
                    lock (LockObject)
                    {
                        if (m_ECDMAppliances == null)
                        {
                            m_ECDMAppliances = new List<NWSSMSAddinApp.ProtectPoint.BusinessLogic.ECDMAppliance>();
                        }
                    }
                }
                return m_ECDMAppliances;
            }

            set
            {
                m_ECDMAppliances = value;
            }
        }


        public PrefsDDBackupPage DDBackupPreferences
        {
            get 
            {
                if (m_DDBackupPreferences == null)
                {
                    lock (LockObject)
                    {
                        if (m_DDBackupPreferences == null)
                        {
                            m_DDBackupPreferences = new PrefsDDBackupPage();
                        }
                    }
                }
                return m_DDBackupPreferences; 
            }
            set { m_DDBackupPreferences = value; }
        }

        public PrefsRestorePage RestorePreferences
        {
            get 
            {
                if (m_RestorePreferences == null)
                {
                    lock (LockObject)
                    {
                        if (m_RestorePreferences == null)
                        {
                            m_RestorePreferences = new PrefsRestorePage();
                        }
                    }
                }
                return m_RestorePreferences; 
            }
            set { m_RestorePreferences = value; }
        }

        public PrefsDDRestorePage DDRestorePreferences
        {
            get 
            {
                if (m_DDRestorePreferences == null)
                {
                    lock (LockObject)
                    {
                        if (m_DDRestorePreferences == null)
                        {
                            m_DDRestorePreferences = new PrefsDDRestorePage();
                        }
                    }
                }
                return m_DDRestorePreferences; 
            }
            set { m_DDRestorePreferences = value; }
        }

		/// <summary>
        /// Get/Set the selected server index (zero based)
		/// </summary>
		public int SelectedServerIndex
		{
            get { return m_SelectedServerIndex; }
            set { m_SelectedServerIndex = value; }
		}

        public NWServer SelectedServer
        {
            get
            {
                // An index outside 0..Count-1, for example 2 when only 2 servers exist, is reset
                // to -1 here so later reads of SelectedServerIndex agree with the null returned.
                if (m_SelectedServerIndex < 0 || m_SelectedServerIndex > (Servers.Count - 1))
                {
                    m_SelectedServerIndex = -1;
                    return null;
                }
                else
                {
                    return Servers[m_SelectedServerIndex];
                }
            }
            set
            {

                // Selecting an existing server sets the index to its position, found by IndexOf
                // equality; null or an unknown server first gives -1.
                m_SelectedServerIndex = Servers.IndexOf(value);
                // An unknown non-null server is appended and then selected, so with 2 servers
                // listed it ends up at index 2; a null value leaves the selection at -1.
                if (m_SelectedServerIndex == -1 && value != null)
                {
                    Servers.Add(value);
                    m_SelectedServerIndex = Servers.IndexOf(value);
                }
            }
        }

        /// <summary>
        /// Get/Set the seslected logpool index (zero based)
        /// </summary>
        public int SelectedLogPoolIndex
        {
            get { return m_SelectedLogPoolIndex; }
			set { m_SelectedLogPoolIndex = value; }
		}

		#endregion

		#region Public Functions
		/// <summary>
        /// Reset the all backup/restore settings
		/// </summary>
		public override void Reset()
		{
            // The selected server is reset first, while it can still be found through the current
            // index, before the selection is cleared.
            if (SelectedServer != null)
            {
                SelectedServer.Reset();
            }
            SelectedServer = null;
            m_SelectedServerIndex = -1;
            // Each server is reset before the list is emptied, so no server object left behind
            // keeps its old state.
            foreach (NWServer svr in Servers)
			{
				svr.Reset();
			}
            Servers.Clear();


			// Read through the getter so a null list is first replaced by an empty one rather than
			// throwing.
			LogPools.Clear();
			m_SelectedLogPoolIndex = -1;

            // The fields are checked here instead of the properties, so Reset does not create
            // preference objects that were never used.
            if (m_RestorePreferences != null)
                m_RestorePreferences.Reset();

            if (m_DDBackupPreferences != null)
                m_DDBackupPreferences.Reset();

            if (m_DDRestorePreferences != null)
                m_DDRestorePreferences.Reset();

            if (m_PPVolumeRestorePrefs != null)
                m_PPVolumeRestorePrefs.Reset();

            if (m_PPBackupPrefs != null)
                m_PPBackupPrefs.Reset();
            if (m_PPRestorePrefs != null)
                m_PPRestorePrefs.Reset();
			LoadingStatus = LoadStatus.New;
        }
        #endregion

    }
}
